/*
 * Handles the full life of stored documents: upload, listing, inline download, edit and
 * soft-delete, each tied to either an institution or an application. Route ids and form posts are
 * parsed to ints and passed to the upload business layer, and the results come back as views,
 * partials, JSON or a file response. An upload buffers the whole file in memory, saves or updates
 * depending on whether DocumentId is set, emails three staff roles and writes an audit entry. Any
 * action that re-renders a form must call SetViewBags first so its dropdowns are filled. Every
 * write is stamped with the user that LoggedInUser resolves from the current request.
 */
using System.Text.Json;
using AutoMapper;
using ClosedXML;
using ClosedXML.Excel;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Config;
using TALTETRA.Notify.Interfaces;
using TALTETRA.Security;
using TALTETRA.Upload;
using TALTETRA.Upload.Dto;
using TALTETRA.Upload.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;

namespace ALVINEX.Controllers
{
    
    /// <summary>
    /// The policy applies to every action in the class, and no action adds its own role check.
    /// </summary>
    [Authorize]
    public class UploadController : Controller
    {
        /// <summary>
        /// Resolves the signed-in session. LoggedInUser uses it for audit stamps and for the
        /// role-filtered document type list.
        /// </summary>
        private readonly ILoginSessionBL _user;

        /// <summary>
        /// Business layer that stores document rows, including the raw file bytes, and answers
        /// compliance and status queries.
        /// </summary>
        private readonly IUploadBL _document;

        private readonly IDocumentTypeBL _documentType;

        private readonly IDocumentCategoryBL _documentCategory;

        private readonly IInstitutionBL _institution;

        private readonly IApplicationBL _application;

        /// <summary>
        /// Supplies the mail template key and the role identifiers that choose which staff get
        /// notified.
        /// </summary>
        private readonly TALTETRA.Config.IAppConfig _config;

        private readonly IMapper _mapper;

        /// <summary>
        /// Read only by LoggedInUser, to hand the current HttpContext to the session lookup.
        /// </summary>
        private readonly IHttpContextAccessor _httpContext;

        private readonly IStaffNotifyBL _staffNotify;

        private readonly ILogger<UploadController> _logger;

        /// <summary>
        /// Receives audit entries from auditDocument, each built from a document's resolved type
        /// and category names.
        /// </summary>
        private readonly IAuditLogBL _audit;

        public UploadController(ILoginSessionBL user, IHttpContextAccessor httpContext, IUploadBL document,IDocumentTypeBL documentType, IDocumentCategoryBL documentCategory, IInstitutionBL institution,
        IApplicationBL application, TALTETRA.Config.IAppConfig config,IMapper mapper, IStaffNotifyBL staffNotify, ILogger<UploadController> logger, IAuditLogBL audit)
        {
            // The container injects every dependency; the constructor only stores them and does no
            // other work.
            _logger = logger;

            _user = user;

            _config = config;

            _document = document;

            _documentType = documentType;

            _documentCategory = documentCategory;

            _institution = institution;

            _application = application;

            _mapper = mapper;

            _httpContext = httpContext;

            _staffNotify = staffNotify;

            _audit = audit;            
        }

         [HttpGet]        
        public async  Task<IActionResult> DocumentList(string id)
        {
            // int.Parse throws on a null or non-numeric id, and nothing here catches it, so such a
            // request fails outright.
            var institutionId = int.Parse(id);

            ViewBag.InstitutionId = institutionId;

            var institution = await _institution.GetById(institutionId);
            
            // Both values stay at zero, the same values the unfiltered Add page sends, so the list
            // and add pages query compliance with identical arguments.
            int workflowStage = 0; int documentCategoryId = 0;
            
            List<Document> uploaded = await _document.GetInstitutionDocuments(institutionId);
            
            var compliance = await _document.GetDocumentComplianceStatus(institutionId, workflowStage, documentCategoryId);
            
            var model = new DocumentListModel()
            {
                Uploaded = uploaded,
                Compliance = compliance
            };

            return View(model);                                
        }
        
        /// <summary>
        /// Fills the two dropdowns the add and edit views bind to. Document types are filtered by
        /// active status and the current user's role, so different roles can see different type
        /// lists.
        /// </summary>
        private async Task SetViewBags(int? documentTypeId = null, int? categoryId = null, int? institutionId = null)
        {
            var result = await _documentType.GetByStatus(true, LoggedInUser.RoleId);
            var docCategoryRes = await _documentCategory.GetByStatus(true);
            // The last argument preselects the matching item when a form is re-rendered; null
            // preselects nothing.
            ViewBag.DocumentTypeList = new SelectList(result, "DocumentTypeId", "DocumentTypeName", documentTypeId);
            ViewBag.DocumentCategoryList = new SelectList(docCategoryRes, "CategoryId", "CategoryName",  categoryId);
        }
        
        [HttpGet]
        public async Task<IActionResult> Add(string id, string type, int? categoryId = null)
        {
            // The comparison is case-sensitive, so any other value, including null or
            // "institution", takes the application branch and treats id as an application id.
            if (type == "Institution")
            {
                // An empty id becomes 0 rather than throwing, but a non-numeric id still throws.
                int institutionId = string.IsNullOrEmpty(id) ? 0 : int.Parse(id);
                await SetViewBags(null, categoryId, institutionId);
                
                var institution = await _institution.GetById(institutionId);
                // A missing categoryId is sent as 0, the same as the list page.
                var complianceInstitution = await _document.GetDocumentComplianceStatus(institutionId, 0, categoryId??0);

                ViewBag.Compliance = complianceInstitution;
                ViewBag.SelectedCategoryId = categoryId;

                // The prefilled model carries the owner id through the form. ApplicationId stays
                // 0, so the POST Add redirects back to the institution list.
                Document document = new Document()
                {
                    InstitutionId = institutionId,
                    CategoryId = categoryId??0
                };
                return View("add", document);
            }
            else
            {
                var applicationId = string.IsNullOrEmpty(id) ? 0 : int.Parse(id);
                await SetViewBags(null,categoryId);

                var application = await _application.GetById(applicationId);
                // The application id goes into the same first parameter that takes an institution
                // id in the other branch.
                var compliance = await _document.GetDocumentComplianceStatus(applicationId, 0,categoryId??0);
                ViewBag.Compliance = compliance;
                ViewBag.SelectedCategoryId = categoryId;
                return View("add", new Document()
                {
                    ApplicationId = applicationId,
                    
                    CategoryId = categoryId??0,
                    
                });
            }            
        }

        /// <summary>
        /// Returns only the _ComplianceTable partial. When both ids are positive the institution id
        /// wins; for example, institutionId=5 and applicationId=9 query with 5.
        /// </summary>
        [HttpGet]        
        public async  Task<IActionResult> GetComplianceByCategory(int categoryId = 0, int institutionId = 0, int applicationId = 0)
        {
           
            int workflowStage = 0;
            // Both branches replace this empty list. It is never rendered as is.
            var compliance = new List<DocumentComplianceStatusDto>();
            if (institutionId > 0)
            {
                compliance = await _document.GetDocumentComplianceStatus(institutionId, workflowStage,categoryId);
            }else{
                compliance = await _document.GetDocumentComplianceStatus(applicationId, workflowStage, categoryId);
            }
            
            return PartialView("_ComplianceTable", compliance);
        }  

         [HttpGet]        
        public async  Task<IActionResult> ApplicationDocumentList(string id)
        {
            // The parsed int is used for the query, while ViewBag keeps the original string.
            int applicationId = int.Parse(id);

            ViewBag.ApplicationId = id;
            
            List<Document> uploaded = await _document.GetApplicationDocuments(applicationId);
            
            
            return View(uploaded);                                
        }

        /// <summary>
        /// Creates a new document or replaces an existing one from a posted file. A post without a
        /// file, or with an empty file, saves nothing and only re-renders the form.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(Document input)
        {
            try
            {
                var docId = input.DocumentId;

                if (input.FormFile != null && input.FormFile.Length > 0)
                {
                    // Splits at the last dot, so "report.final.pdf" gives name "report.final" and
                    // extension ".pdf". A name with no dot gives an empty extension.
                    var fileName = Path.GetFileNameWithoutExtension(input.FormFile.FileName);
                    var ext = Path.GetExtension(input.FormFile.FileName);
                    int instId = input.InstitutionId;
                    int appId = input.ApplicationId;
                    // A fresh object is built so that only the listed fields are persisted.
                    // ContentType comes from the client's multipart header and is served back
                    // as-is by DownloadFileFromDatabase.
                    Document objDoc = new Document()
                    {
                        DocumentId = docId,
                        InstitutionId = instId,
                        ApplicationId = appId,

                        DocumentTypeId = input.DocumentTypeId,
                        CategoryId = input.CategoryId,
                        DateCreatedUtc = DateTime.UtcNow,
                        DocumentFileType = input.FormFile.ContentType,
                        DocumentFileExtension = ext,
                        DocumentName = fileName,
                        DocumentDescription = input.DocumentDescription
                    };

                    int result = 0;

                    // The whole file is buffered in memory before storage, so its size is bounded
                    // only by the framework's request limits.
                    using (var dataStream = new MemoryStream())
                    {
                        await input.FormFile.CopyToAsync(dataStream);
                        objDoc.Data = dataStream.ToArray();
                    }

                    // A null or zero DocumentId inserts a new row. Any other id overwrites that
                    // row with the new file and metadata.
                    if (docId == null || docId == 0)
                    {
                        result = await _document.Save(SetAudit(objDoc));
                    }
                    else
                    {
                        result = await _document.Update(SetAudit(objDoc));
                    }

                    // An institution id takes precedence over an application id. When neither is
                    // positive, the document is still saved but no mail or audit entry is
                    // produced.
                    if (input.InstitutionId > 0)
                    {
                        var institution = await _institution.GetById(input.InstitutionId);

                        // The mail template receives the owner name first and the list link
                        // second. The link is built from BaseUrl plus the list action and id.
                        object[] mailData =
                        [
                            institution.InstitutionName,
                            $"{BaseUrl}/documentlist/{input.InstitutionId}"
                        ];
                        var mailId = _config.MailKey.StaffNotificationDocumentUploaded;
                        // The three sends run one after another. If one throws, the catch block
                        // shows the error view even though the document is already saved.
                        await _staffNotify.SendStaffNotification(_config.Security.Role.SecretaryGeneral, mailId, mailData);
                        await _staffNotify.SendStaffNotification(_config.Security.Role.DeputySecretaryGeneral, mailId, mailData);
                        await _staffNotify.SendStaffNotification(_config.Security.Role.Finance,mailId,mailData);
                        await auditDocument(input.InstitutionId.ToString(), "UPLOAD", input);
                    }else if (input.ApplicationId > 0)
                    {
                        var application = await _application.GetById(input.ApplicationId);

                        object[] mailData =
                        [
                            application.InstitutionName,
                            $"{BaseUrl}/applicationdocumentlist/{input.ApplicationId}"
                        ];
                        var mailId = _config.MailKey.StaffNotificationDocumentUploaded;
                        await _staffNotify.SendStaffNotification(_config.Security.Role.SecretaryGeneral, mailId, mailData);
                        await _staffNotify.SendStaffNotification(_config.Security.Role.DeputySecretaryGeneral, mailId, mailData);
                        await _staffNotify.SendStaffNotification(_config.Security.Role.Finance,mailId,mailData);
                        await auditDocument(input.ApplicationId.ToString(), "UPLOAD", input);
                    }
                    // The dropdowns are filled here because both failure returns below re-render
                    // the form.
                    await SetViewBags(input.DocumentTypeId, input.CategoryId);

                    // The redirect target depends on the application id: 0 routes to the
                    // institution list. A result of zero or below counts as failure and keeps the
                    // user on the form.
                    if (appId == 0)
                    {
                        if(result <= 0){
                            return  View(input);
                        }else{
                            return RedirectToAction("documentlist", "upload", new {id = instId });
                        }
                    }else
                    {
                        if(result <= 0){
                            return  View(input);
                        }else{
                            return RedirectToAction("applicationdocumentlist", "upload", new {id = appId });
                        }
                    }                 
                }

                // Reached only when no file was posted, so nothing has been saved.
                await SetViewBags(input.DocumentTypeId,input.CategoryId);
                return View(input);
            }
            catch (Exception error)
            {
                // On failure the dropdowns are rebuilt with no preselection, so the user's earlier
                // choices are not reselected.
                _logger.LogError(Startup.EventId, error, "CityController");
                ViewBag.ErrorMessage = SystemMessages.Message.ErrorMessage;
                await SetViewBags();
                return View(input);
            }
        }

        /// <summary>
        /// Has no verb attribute, so it answers any HTTP method. A null record or a record with id
        /// 0 returns 404.
        /// </summary>
        public async Task<IActionResult> DownloadFileFromDatabase(int id)
        {
            var file = await _document.GetById(id);

            if (file == null || file.DocumentId == 0)
            {
                return NotFound();
            }

            // IHeaderDictionary.Add throws if the key already exists, so any earlier value is
            // removed first.
            if (Response.Headers.ContainsKey("Content-Disposition"))
            {
                Response.Headers.Remove("Content-Disposition");
            }
            // "inline" asks the browser to display the file. SetHttpFileName writes both filename
            // and filename*, so names with non-ASCII characters still come through.
            var contentDisposition = new ContentDispositionHeaderValue("inline");
            contentDisposition.SetHttpFileName($"{file.DocumentName}{file.DocumentFileExtension}");
            Response.Headers.Add("Content-Disposition", contentDisposition.ToString());
            // nosniff stops the browser from guessing a different content type, and the policy
            // blocks scripts inside the displayed file.
            Response.Headers["X-Content-Type-Options"] = "nosniff";
            Response.Headers["Content-Security-Policy"] = "script-src 'none'";

            // Serves the stored bytes with the content type recorded at upload.
            return File(file.Data, file.DocumentFileType);
        }

        /// <summary>
        /// Takes a JSON-encoded Document and soft-deletes it, reading only DocumentId and
        /// InstitutionId. Invalid JSON throws and returns {success=false}. The literal "null" skips
        /// the update and lists institution 0.
        /// </summary>
        [HttpPost]        
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> SetStatus(string input)
        {
            List<Document> documents = new List<Document>();
            try
            {
                int institutionId = 0;

                
                Document doc = Newtonsoft.Json.JsonConvert.DeserializeObject<Document>(input);

                if (doc != null)
                {
                     institutionId = doc.InstitutionId;
                    
                     // The boolean result is not checked; the audit entry and the list refresh run
                     // whether or not the update succeeded.
                     bool updated = await _document.UpdateStatus(new Document()
                    {
                        Active = false,
                        DocumentId = doc.DocumentId,
                        UpdatedBy = LoggedInUser.EmailAddress
                    });

                    // Re-read after the update so the audit entry gets the stored type, category,
                    // name and description rather than the sparse posted values.
                    var document =  await _document.GetById(doc.DocumentId);

                    await auditDocument(institutionId.ToString(), "DELETE", document);
                }

                // Always lists by institution, so a document owned by an application reloads the
                // list for institution 0.
                documents = await _document.GetInstitutionDocuments(institutionId);
                
                return PartialView("_document", documents);
            }
            catch (Exception error)
            {
                _logger.LogError(Startup.EventId, error, "AddressController");

                return Json(new
                {
                    success = false
                });
            }
        }

        /// <summary>
        /// Parses the id and renders the same _document partial that SetStatus returns.
        /// </summary>
        private async Task<IActionResult> GetDocuments(string institutionId)
        {
              
            List<Document> documents = await _document.GetInstitutionDocuments(int.Parse(institutionId));

            return PartialView("_document", documents);
        }

        /// <summary>
        /// Any failure, including a missing document that makes result null, is logged and
        /// redirects to documentlist without an id.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Delete(int id)
        {
            try
            {
                var result = await _document.GetById(id);
                await SetViewBags(result.DocumentTypeId, result.CategoryId);
                return View(result);
            }
            catch (Exception e)
            {
                _logger.LogError(Startup.EventId, e, "UploadController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("documentlist", "upload");
            }
        }

        /// <summary>
        /// Soft-deletes by setting Active to false and stamping the user. The owner is decided from
        /// the stored record, but the ids used for the audit entry and the redirect come from the
        /// posted form.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(Document input)
        {
            try
            {
                input.Active = false;
                var resultData = await _document.UpdateStatus(SetAudit(input));

                var document = await _document.GetById(input.DocumentId);

                
                if (document.InstitutionId > 0)
                {
                    await auditDocument(input.InstitutionId.ToString(), "DELETE", document);
                    return !resultData
                    ? View(input)
                    : RedirectToAction("documentlist", "upload", new { id = input.InstitutionId });
                }else if(document.ApplicationId > 0)
                {
                    await auditDocument(input.ApplicationId.ToString(), "DELETE", document);
                    return !resultData
                    ? View(input)
                    : RedirectToAction("applicationdocumentlist", "upload", new { id = input.ApplicationId });
                }
                // Fallback for a stored document that has neither owner id positive.
                return !resultData
                    ? View(input)
                    : RedirectToAction("documentlist", "upload", new { id = input.InstitutionId });
            }
            catch (Exception error)
            {
                _logger.LogError(Startup.EventId, error, "CityController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        /// <summary>
        /// A non-numeric documentId throws inside the try and returns {success=false}. Otherwise
        /// the whole Document, including its data bytes, goes into the JSON.
        /// </summary>
        public async Task<JsonResult> GetDocument(string documentId)
        {
            try
            {
                var document = await _document.GetById(int.Parse(documentId));

                return Json(new
                {
                    success = true,
                    document = document
                });
            }
            catch (Exception error)
            {
                _logger.LogError(Startup.EventId, error, "UploadController");


                return Json(new
                {
                    success = false
                });
            }
        }

        /// <summary>
        /// Follows the same lookup, dropdown and redirect-on-failure pattern as the Delete GET.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Edit(int id)
        {
            try
            {
                var result = await _document.GetById(id);
                await SetViewBags(result.DocumentTypeId, result.CategoryId);
                return View(result);
            }
            catch (Exception error)
            {
                _logger.LogError(Startup.EventId, error, "UploadController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("documentlist", "upload");
            }
        }

        /// <summary>
        /// Updates metadata from the posted fields only. No file is read here, so a new file is
        /// stored only through Add or Upload.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(Document input)
        {
            try
            {
                var resultData = await _document.Update(SetAudit(input));
                if (resultData > 0)
                {
                    if (input.ApplicationId > 0) return RedirectToAction("applicationdocumentlist", "upload", new { id = input.ApplicationId });
                    return RedirectToAction("documentlist", "upload", new { id = input.InstitutionId });
                }
                // Reaching this line means resultData is zero or below, so the message added is
                // always UpdateFailed.
                ModelState.AddModelError("", resultData > 0 ? string.Empty : SystemMessages.Message.UpdateFailed);
               
                return await ErrorView(input);
            }
            catch (Exception e)
            {
                _logger.LogError(Startup.EventId, e, "InstitutionController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View("add", input);
            }
        }

        /// <summary>
        /// Fills the dropdowns and renders the add view, which edit failures share.
        /// </summary>
        private async Task<IActionResult> ErrorView(Document input)
        {
            await SetViewBags(input.DocumentTypeId, input.CategoryId);
            return View("add", input);
        }

        /// <summary>
        /// Changes the passed instance in place and returns it, so calls can be nested. Both
        /// CreatedBy and UpdatedBy are set on every call; which one is kept is up to the business
        /// layer.
        /// </summary>
        private Document SetAudit(Document input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;

            return input;
        }

        /// <summary>
        /// Saves or updates the same way as Add, but always notifies staff with the institution's
        /// data and stays on the form instead of redirecting.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Upload(Document input)
        {
            try
            {
                int? docId = input.DocumentId;

                if (input.FormFile != null && input.FormFile.Length > 0)
                {
                    var fileName = Path.GetFileNameWithoutExtension(input.FormFile.FileName);
                    var ext = Path.GetExtension(input.FormFile.FileName);

                    Document objDoc = new Document()
                    {
                        DocumentId = input.DocumentId,
                        InstitutionId = input.InstitutionId,
                        ApplicationId = input.ApplicationId,
                        DocumentTypeId = input.DocumentTypeId,
                        CategoryId = input.CategoryId,
                        DateCreatedUtc = DateTime.UtcNow,
                        DocumentFileType = input.FormFile.ContentType,
                        DocumentFileExtension = ext,
                        DocumentName = fileName,
                        DocumentDescription = input.DocumentDescription
                    };

                    using (var dataStream = new MemoryStream())
                    {
                        await input.FormFile.CopyToAsync(dataStream);
                        objDoc.Data = dataStream.ToArray();
                    }

                    // The same rule as Add: a null or zero id inserts, any other id updates. The
                    // result is not checked before the notifications are sent.
                    var res = docId == null || docId == 0 ? await _document.Save(objDoc) : await _document.Update(objDoc);
                    
                    var institution = await _institution.GetById(input.InstitutionId);

                    object[] mailData =
                    [
                        institution.InstitutionName,
                                $"{BaseUrl}/documentlist/{input.InstitutionId}"
                    ];
                    var mailId = _config.MailKey.StaffNotificationDocumentUploaded;
                    await _staffNotify.SendStaffNotification(_config.Security.Role.SecretaryGeneral, mailId, mailData);
                    await _staffNotify.SendStaffNotification(_config.Security.Role.DeputySecretaryGeneral, mailId, mailData);
                    await _staffNotify.SendStaffNotification(_config.Security.Role.Finance,mailId,mailData);
                    
                    // The success text goes into the model-state errors so the view's validation
                    // summary shows it.
                    ModelState.AddModelError("", SystemMessages.Message.SaveSuccessful);

                    await SetViewBags(input.DocumentTypeId, input.CategoryId);

                    return View(input);
                }

                return View(input);
            }
            catch (Exception error)
            {
                _logger.LogError(Startup.EventId, error, "UploadController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }
        
        /// <summary>
        /// Looks up the type and category by id so the audit entry stores readable names. If either
        /// lookup returns null, the next property access throws back to the calling action.
        /// </summary>
        private async Task auditDocument(string primaryKey, string action, Document document)
        {
            var documentType = await _documentType.GetById(document.DocumentTypeId);
            var documentTypeName = documentType.DocumentTypeName;

            var category = await _documentCategory.GetById(document.CategoryId);

            var auditDocument = new
            {
                documentTypeName = documentTypeName,
                category = category.CategoryName,
                name = document.DocumentName,
                description = document.DocumentDescription
            };

            // Records the entity name, the owner id as key, the four-field snapshot, the action
            // label and the acting user's email.
            await _audit.CreateAuditLog("Document",
                primaryKey,
                auditDocument,
                action,
                LoggedInUser.EmailAddress);
        }

        /// <summary>
        /// Resolved again on every access, so SetAudit performs two session lookups for each call.
        /// </summary>
        private LoginSession LoggedInUser
        {
            get
            {
                return _user.GetUser(_httpContext.HttpContext);
            }
        }

        /// <summary>
        /// Joins scheme, host, path base and "/upload", so links in staff mail point back into this
        /// controller on whichever host served the request.
        /// </summary>
        private string BaseUrl
        {
            get
            {
                return $"{Request.Scheme}://{Request.Host}{Request.PathBase}/upload";
            }
        }
        
    }
}
