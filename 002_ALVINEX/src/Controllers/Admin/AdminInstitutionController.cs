/*
 * Serves the admin screens for institution records under admin/institution: a paged grid feed, an
 * edit form, duplicate detection, and lists of pending change and deletion requests. No action
 * here writes an institution directly. Edits and deletions become ChangeRequest rows with status
 * "Pending" that hold original and proposed data and a readable description, and each saved
 * request gets an audit entry. Duplicate detection first scores name-based candidates with
 * CalculateSimilarity, then adds registration-number, email and phone matches at fixed scores, and
 * each later pass skips institutions already found. Every action catches all exceptions, logs
 * them, and then redirects to the list with a TempData message or returns an error JSON.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using AutoMapper;
using TALTETRA;
using Solrivel.Encryption;
using TALTETRA.Security;
using Microsoft.Extensions.Configuration;
using System.Linq;
using System.Threading.Tasks;
using TALTETRA.Common;
using Microsoft.AspNetCore.Mvc.Rendering;
using TALTETRA.Models;
using Newtonsoft.Json;
using MailCommunication;
using TALTETRA.Dto;
using SystemMessages;
using ALVINEX.Models;

namespace ALVINEX.Controllers.Admin
{
    /// <summary>
    /// Every action requires an authenticated user, and each route below is relative to this
    /// prefix, so the grid feed answers at admin/institution/get-institution-list.
    /// </summary>
    [Authorize]
    [Route("admin/institution")]
    public class AdminInstitutionController : Controller
    {

        /// <summary>
        /// Business-layer services are injected once per controller instance; _user and
        /// _httpContext are used together only through LoggedInUser to resolve the signed-in
        /// session.
        /// </summary>
        private readonly ILoginSessionBL _user;
        private readonly IInstitutionBL _institution;
        private readonly IChangeRequestBL _changeRequest;
        private readonly IAuditLogBL _audit;
        private readonly IMapper _mapper;
        private readonly ILogger<AdminInstitutionController> _logger;
        private readonly IHttpContextAccessor _httpContext;
        private readonly IInstitutionTypeBL _institutionType;
        private readonly IInstitutionSubTypeBL _institutionSubType;
        private readonly IDesignationTypeBL _designationType;
        private readonly IRegistrationStatusBL _registrationStatus;
        private readonly IInstitutionNatureBL _institutionNature;
        private readonly ICouncilBL _council;
        private readonly IInstitutionClassBL _instclass;
        private readonly ICityBL _city;
        private readonly ICountryBL _country;
        private readonly IInstitutionAddressBL _instaddress;
        private readonly IInstitutionPhoneBL _contactPhone;
        private readonly IInstitutionEmailBL _contactEmail;
        private readonly IInstitutionUnitBL _unit;
        private readonly IPractitionerBL _practitioner;


        /// <summary>
        /// All dependencies come from the DI container and are only stored here, so any failure
        /// from these services appears later inside an action's try block, where it is logged.
        /// </summary>
        public AdminInstitutionController(
           ILoginSessionBL user,
            IInstitutionBL institution,
            IChangeRequestBL changeRequest,
            IAuditLogBL audit,
            IMapper mapper,
            ILogger<AdminInstitutionController> logger,
            IHttpContextAccessor httpContext,
            IInstitutionTypeBL institutionType,
            IInstitutionSubTypeBL institutionSubType,
            IDesignationTypeBL designationType,
            IRegistrationStatusBL registrationStatus,
            IInstitutionNatureBL institutionNature,
            ICouncilBL council,
            IInstitutionClassBL instclass,
            ICityBL city,
            ICountryBL country,
            IInstitutionAddressBL instaddress,
            IInstitutionPhoneBL contactPhone,
            IInstitutionEmailBL contactEmail,
            IInstitutionUnitBL unit,
            IPractitionerBL practitioner)
        {
            _user = user;
            _institution = institution;
            _changeRequest = changeRequest;
            _audit = audit;
            _mapper = mapper;
            _logger = logger;
            _httpContext = httpContext;
            _institutionType = institutionType;
            _institutionSubType = institutionSubType;
            _designationType = designationType;
            _registrationStatus = registrationStatus;
            _institutionNature = institutionNature;
            _council = council;
            _instclass = instclass;
            _city = city;
            _country = country;
            _instaddress = instaddress;
            _contactPhone = contactPhone;
            _contactEmail = contactEmail;
            _unit = unit;
            _practitioner = practitioner;

        }


        /// <summary>
        /// Returns the list view with no model; the catch redirects to Home/Error rather than back
        /// to the list.
        /// </summary>
        [HttpGet("list")]
        public IActionResult InstitutionList()
        {
            try
            {
                return View("~/Views/Admin/Institution/InstitutionList.cshtml");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminInstitutionController));
                return RedirectToAction("Error", "Home");
            }
        }

        /// <summary>
        /// Paging, search text and sort settings from the request are passed through to
        /// GetByStatusOptimized with active status true, which returns one page of rows plus the
        /// total count and the count after filtering.
        /// </summary>
        [HttpGet("get-institution-list")]
        public async Task<IActionResult> GetInstitutionList(DataTablesRequest request)
        {
            try
            {
                // Call the optimized method with SQL-level pagination, search, sorting
                var (data, recordsTotal, recordsFiltered) = await _institution.GetByStatusOptimized(
                    true,
                    request.PageNumber,
                    request.PageSize,
                    request.SearchTerm,
                    request.SortColumn,
                    request.SortOrder
                );

                // Each row is flattened to the property names the grid reads. Missing related
                // lookups become empty strings rather than null, and the action column is
                // pre-built HTML whose link points to FindDuplicatesById for that row's id.
                var gridData = data.Select(item => new
                    {
                        action = $"<a href='{Url.Action("FindDuplicatesById", "AdminInstitution", new { id = item.InstitutionId })}' class='btn btn-warning btn-xs find-duplicates'><i class='fa fa-search'></i> Find Duplicates</a>",
                        registrationNumber = item.RegistrationNumber,
                        institutionName = item.InstitutionName,
                        institutionType = item.InstitutionType?.InstitutionTypeName ?? "",
                        institutionSubType = item.InstitutionSubType?.InstitutionSubTypeName ?? "",
                        designationType = item.DesignationType?.DesignationTypeName ?? "",
                        council = item.Council?.CouncilName ?? "",
                        registrationDate = $"{item.RegistrationDate: dd MMM yyyy}"
                    }).ToList<object>();

                // Keys draw, recordsTotal, recordsFiltered and data follow the DataTables
                // server-side reply shape. draw is echoed back unchanged so the client can match
                // the reply to its request, and the two counts let the pager work even though only
                // one page of rows is sent.
                var result = new
                {
                    draw = request.Draw,
                    recordsTotal = recordsTotal,
                    recordsFiltered = recordsFiltered,
                    data = gridData
                };

                return Json(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminInstitutionController));
                // On failure the reply carries only an error key, with no draw, counts or data.
                return Json(new { error = "An error occurred while processing your request." });
            }
        }

        /// <summary>
        /// Builds the edit form for one institution, but only when no change request for it is
        /// pending.
        /// </summary>
        [HttpGet("edit/{id}")]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // int.Parse throws on a non-numeric id such as "abc"; the catch below turns that
                // into a redirect to the list.
                int institutionId = int.Parse(id);


                // GetByEntity returns the institution's change requests of every status, so the
                // pending one has to be picked out next.
                var existingChangeRequest = await _changeRequest.GetByEntity("Institution", institutionId);


                // Any pending request blocks editing, whether it is an update or a deletion,
                // because only Status is checked here and not ChangeType.
                var pendingChangeRequest = existingChangeRequest.Find(cr => cr.Status == "Pending");
                if (pendingChangeRequest != null)
                {
                    TempData["Message"] = "There is already a pending change request for this institution. Please wait for it to be reviewed before submitting new changes.";
                    TempData["MessageType"] = "warning";
                    return RedirectToAction("InstitutionList");
                }

                // The loaded record is used both as the model's Institution and as the source of
                // the selected ids for SetViewBags; a null result would throw inside the try and
                // end in a redirect to the list.
                var result = await _institution.GetById(institutionId);

                var address = await _instaddress.GetAddress(institutionId);
                var contactPhone = await _contactPhone.GetContactPhones(institutionId);
                var contactEmail = await _contactEmail.GetContactEmails(institutionId);
                var institutionUnit = await _unit.GetInstitutionUnits(institutionId);
                // Two practitioner lookups are made: the one in charge and all linked to the
                // institution, and both go into the model.
                var practitioner = await _practitioner.GetPractitionerInCharge(institutionId);
                var practitioners = await _practitioner.GetAllByInstitutionId(institutionId);


                var model = new InstitutionEditModel
                {
                    Institution = result,
                    Address = address,
                    ContactPhone = contactPhone,
                    ContactEmail = contactEmail,
                    InstitutionUnit = institutionUnit,
                    Practitioner = practitioner,
                    Practitioners = practitioners
                };

                // City and country are passed as null, so SetViewBags leaves the city list empty
                // and selects nothing in the country list.
                await SetViewBags(
                result.InstitutionTypeId,
                result.InstitutionSubTypeId,
                result.DesignationTypeId,
                result.StatusId,
                result.InstitutionNatureId,
                result.CouncilId,
                null, null,
                result.InstitutionClassId);


                return View("~/Views/Admin/Institution/Edit.cshtml", model);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminInstitutionController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("InstitutionList");
            }
        }


        /// <summary>
        /// Accepts the edited institution as a JSON string and saves it as a pending change request
        /// of type Update; only the change request and audit tables are written, never the
        /// institution itself.
        /// </summary>
        [HttpPost("submit-changes")]
        public async Task<IActionResult> SubmitChanges(string input)
        {
            try
            {
                // An input of the JSON literal null deserializes to null, which skips the whole
                // block and redirects to the list with no message.
                var updatedInstitution = JsonConvert.DeserializeObject<InstitutionDto>(input);
                if (updatedInstitution != null)
                {
                    // Get the original institution
                    var originalInstitution = await _institution.GetById(updatedInstitution.InstitutionId);

                    // Create change request
                    var changeRequest = new ChangeRequest
                    {
                        EntityType = "Institution",
                        EntityId = updatedInstitution.InstitutionId,
                        ChangeDescription = await GenerateChangeDescription(originalInstitution, updatedInstitution),
                        SubmittedBy = LoggedInUser.EmailAddress,
                        CreatedBy = LoggedInUser.EmailAddress,
                        Status = "Pending",
                        SubmissionDate = DateTime.Now,
                        ChangeType = "Update"
                    };


                    // The before and after objects are stored as they are, next to the summary
                    // text. SetInstitutionDetail instead passes JSON strings it serializes itself.
                    changeRequest.SetOriginalData(originalInstitution);
                    changeRequest.SetProposedData(updatedInstitution);

                    // Save the change request
                    var changeRequestId = await _changeRequest.Save(changeRequest);


                    // Save returns the new request id; zero or below is treated as failure, and
                    // then no audit entry is written.
                    if (changeRequestId > 0)
                    {
                        // Log in audit trail
                        await _audit.CreateAuditLog("ChangeRequest", changeRequestId.ToString(),
                            new { Entity = "Institution", InstitutionId = updatedInstitution.InstitutionId }, "CREATE", LoggedInUser.EmailAddress);

                        // TempData keeps the message across the redirect so the list page can show
                        // it once.
                        TempData["Message"] = "Your changes have been submitted for approval.";
                        TempData["MessageType"] = "success";
                    }
                    else
                    {
                        TempData["Message"] = "Failed to submit changes.";
                        TempData["MessageType"] = "error";
                    }

                    return RedirectToAction("InstitutionList");
                }

                return RedirectToAction("InstitutionList");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminInstitutionController));
                TempData["Message"] = SystemMessages.Message.ErrorMessage;
                TempData["MessageType"] = "error";
                return RedirectToAction("InstitutionList");
            }
        }


        [HttpGet("pending-changes")]
        public async Task<IActionResult> PendingChanges()
        {
            try
            {
                // Loads every pending request and keeps the institution ones. Both update and
                // delete requests pass this filter because ChangeType is not checked, and
                // ChangeType is not copied into the view model.
                var pendingChangeRequests = await _changeRequest.GetByStatus("Pending");
                var institutionChanges = pendingChangeRequests.FindAll(cr => cr.EntityType == "Institution");

                var viewModel = new List<ChangeRequestViewModel>();

                foreach (var request in institutionChanges)
                {
                    // One GetById call is made per request to get the display name; EntityId is
                    // cast to int for that call.
                    var institution = await _institution.GetById((int)request.EntityId);
                    viewModel.Add(new ChangeRequestViewModel
                    {
                        ChangeRequestId = request.ChangeRequestId,
                        EntityType = request.EntityType,
                        EntityId = request.EntityId,
                        EntityName = institution.InstitutionName,
                        ChangeDescription = request.ChangeDescription,
                        SubmissionDate = request.SubmissionDate,
                        SubmittedBy = request.SubmittedBy,
                        Status = request.Status
                    });
                }

                return View("~/Views/Admin/Institution/PendingChanges.cshtml", viewModel);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminInstitutionController));
                return RedirectToAction("Error", "Home");
            }
        }


        /// <summary>
        /// Runs the same change-request flow as SubmitChanges but answers with a JsonFeedback
        /// carrying Success and Message instead of redirecting. No ChangeType is assigned here, so
        /// saved requests keep whatever default ChangeRequest gives that property.
        /// </summary>
        [HttpPost("set-institution-detail")]
        public async Task<IActionResult> SetInstitutionDetail(string input)
        {
            try
            {
                var institution = JsonConvert.DeserializeObject<InstitutionDto>(input);
                if (institution != null)
                {
                    // Get the original institution
                    var originalInstitution = await _institution.GetById(institution.InstitutionId);

                    // Create change request
                    var changeRequest = new ChangeRequest
                    {
                        EntityType = "Institution",
                        EntityId = institution.InstitutionId,
                        ChangeDescription = await GenerateChangeDescription(originalInstitution, institution),
                        SubmittedBy = LoggedInUser.EmailAddress,
                        CreatedBy = LoggedInUser.EmailAddress,
                        Status = "Pending",
                        SubmissionDate = DateTime.Now
                    };

                    // Set original and proposed data
                    changeRequest.SetOriginalData(JsonConvert.SerializeObject(originalInstitution));
                    // Both snapshots are serialized to JSON strings before being handed to the
                    // change request.
                    changeRequest.SetProposedData(JsonConvert.SerializeObject(institution));

                    // Save the change request
                    var changeRequestId = await _changeRequest.Save(changeRequest);

                    if (changeRequestId > 0)
                    {
                        // Log in audit trail
                        await _audit.CreateAuditLog("ChangeRequest", changeRequestId.ToString(),
                            new { Entity = "Institution", InstitutionId = institution.InstitutionId }, "CREATE", LoggedInUser.EmailAddress);

                        return Json(new JsonFeedback { Message = "Your changes have been submitted for approval.", Success = true });
                    }
                    else
                    {
                        return Json(new JsonFeedback { Message = "Failed to submit changes.", Success = false });
                    }
                }

                // Reached when the input deserializes to null.
                return Json(new JsonFeedback { Message = SystemMessages.Message.UpdateFailed, Success = false });
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminInstitutionController));
                return Json(new JsonFeedback { Message = SystemMessages.Message.ErrorMessage, Success = false });
            }
        }

        /// <summary>
        /// Records a pending Delete change request for an institution; the institution itself is
        /// not removed by this action.
        /// </summary>
        [HttpPost("request-delete")]
        public async Task<IActionResult> RequestDeletion(int institutionId, string reason)
        {
            try
            {
                _logger.LogInformation("RequestDeletion started for institutionId: {InstitutionId}, reason: {Reason}", institutionId, reason);
                
                // Get institution details for better logging and change request description
                var institution = await _institution.GetById(institutionId);
                _logger.LogInformation("Institution retrieved: {InstitutionExists}", institution != null);
                
                // A null result and a record whose InstitutionId is 0 both count as not found, and
                // the check happens before any change request is looked up.
                if (institution == null || institution.InstitutionId == 0)
                {
                    _logger.LogWarning("Institution not found for ID: {InstitutionId}", institutionId);
                    TempData["Message"] = "Institution not found.";
                    TempData["MessageType"] = "error";
                    return RedirectToAction("InstitutionList");
                }

                _logger.LogInformation("Found institution: {InstitutionName}, {RegistrationNumber}", institution.InstitutionName, institution.RegistrationNumber);

                // Create change request for deletion with better description
                _logger.LogInformation("Checking for pending delete requests");
                var existingDeleteRequests = await _changeRequest.GetByEntity("Institution", institutionId);
                _logger.LogInformation("Found {Count} change requests for this institution", existingDeleteRequests?.Count ?? 0);
                
                // Only a pending Delete blocks a new deletion request, so a pending Update for the
                // same institution does not. Edit, by contrast, refuses on any pending request.
                var pendingDeleteRequest = existingDeleteRequests.Find(cr => cr.Status == "Pending" && cr.ChangeType == "Delete");
                _logger.LogInformation("Pending delete request exists: {PendingExists}", pendingDeleteRequest != null);

                if (pendingDeleteRequest != null)
                {
                    _logger.LogWarning("Pending deletion request already exists for institution ID: {InstitutionId}", institutionId);
                    TempData["Message"] = "There is already a pending deletion request for this institution.";
                    TempData["MessageType"] = "warning";
                    return RedirectToAction("InstitutionList");
                }

                _logger.LogInformation("Creating change request for deletion");
                // The description embeds name, registration number and the caller's free-text
                // reason, so a reviewer sees the reason without opening the snapshot.
                var changeRequest = new ChangeRequest
                {
                    EntityType = "Institution",
                    EntityId = institutionId,
                    ChangeDescription = $"Request to delete duplicate institution: {institution.InstitutionName} ({institution.RegistrationNumber}). Reason: {reason}",
                    SubmittedBy = LoggedInUser.EmailAddress,
                    CreatedBy = LoggedInUser.EmailAddress,
                    Status = "Pending",
                    SubmissionDate = DateTime.Now,
                    ChangeType = "Delete"
                };

                // Only the original snapshot is stored; a deletion carries no proposed data.
                changeRequest.SetOriginalData(institution);

                var changeRequestId = await _changeRequest.Save(changeRequest);
                _logger.LogInformation("Change request saved with ID: {ChangeRequestId}", changeRequestId);
                
                // The audit action here is DELETE_REQUEST rather than CREATE, which keeps deletion
                // requests apart from edit submissions in the audit trail.
                if (changeRequestId > 0)
                {
                    // Log in audit trail
                    await _audit.CreateAuditLog("ChangeRequest", changeRequestId.ToString(),
                        new { Entity = "Institution", InstitutionId = institutionId, Action = "DELETE_REQUEST" }, "DELETE_REQUEST", LoggedInUser.EmailAddress);

                    TempData["Message"] = "Deletion request has been submitted for approval.";
                    TempData["MessageType"] = "success";
                }
                else
                {
                    TempData["Message"] = "Failed to submit deletion request.";
                    TempData["MessageType"] = "error";
                }

                return RedirectToAction("InstitutionList");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminInstitutionController));
                TempData["Message"] = SystemMessages.Message.ErrorMessage;
                TempData["MessageType"] = "error";
                return RedirectToAction("InstitutionList");
            }
        }

        /// <summary>
        /// Builds the duplicates page for one institution in four passes: name similarity,
        /// registration number, shared email, shared phone. The passes run in this fixed order, and
        /// each later pass skips institutions already listed, so an institution keeps the score and
        /// reason of the first pass that found it.
        /// </summary>
        [HttpGet("find-duplicates-by-id/{id}")]
        public async Task<IActionResult> FindDuplicatesById(string id)
        {
            try
            {
                // A non-numeric id throws here and ends in a redirect to the list with the generic
                // error message.
                var institutionId = int.Parse(id);
                var sourceInstitution = await _institution.GetById(institutionId);
                if (sourceInstitution == null || sourceInstitution.InstitutionId == 0)
                {
                    TempData["Message"] = "Institution not found.";
                    TempData["MessageType"] = "error";
                    return RedirectToAction("InstitutionList");
                }

                // All active institutions are loaded once and reused by both the name pass and the
                // registration pass.
                var allInstitutions = await _institution.GetByStatus(true);
                var duplicates = new List<DuplicateInstitutionViewModel>();


                // Candidates must contain the source name as a substring, ignoring case: a source
                // named "City Clinic" picks up "City Clinic North" but not "Clinic City". Only
                // these candidates are scored.
                var potentialDuplicates = allInstitutions.Where(i =>
                    i.InstitutionId != institutionId &&
                    !string.IsNullOrEmpty(i.InstitutionName) &&
                    !string.IsNullOrEmpty(sourceInstitution.InstitutionName) &&
                    i.InstitutionName.ToLower().Contains(sourceInstitution.InstitutionName.ToLower())
                ).ToList();

                foreach (var institution in potentialDuplicates)
                {
                    // Pairs scoring below 70 are dropped. CalculateSimilarity gives the name field
                    // a point only for an exact match, so a candidate whose name merely contains
                    // the source name must reach 70 through the other fields.
                    var similarityScore = CalculateSimilarity(sourceInstitution, institution);
                    if (similarityScore >= 70)
                    {
                        duplicates.Add(new DuplicateInstitutionViewModel
                        {
                            PrimaryInstitution = sourceInstitution,
                            DuplicateInstitution = institution,
                            SimilarityScore = similarityScore,
                            MatchReason = GetMatchReason(sourceInstitution, institution)
                        });
                    }
                }


                if (!string.IsNullOrEmpty(sourceInstitution.RegistrationNumber))
                {
                    // Registration numbers that match exactly, ignoring case, are added at a fixed
                    // 90. These candidates also come from active institutions only.
                    var regNumberMatches = allInstitutions.Where(i =>
                        i.InstitutionId != institutionId &&
                        !string.IsNullOrEmpty(i.RegistrationNumber) &&
                        i.RegistrationNumber.ToLower() == sourceInstitution.RegistrationNumber.ToLower()
                    ).ToList();

                    foreach (var institution in regNumberMatches)
                    {
                        // Skips institutions the name pass already added, so those keep their
                        // computed score and reason.
                        if (!duplicates.Any(d => d.DuplicateInstitution.InstitutionId == institution.InstitutionId))
                        {
                            duplicates.Add(new DuplicateInstitutionViewModel
                            {
                                PrimaryInstitution = sourceInstitution,
                                DuplicateInstitution = institution,
                                SimilarityScore = 90,
                                MatchReason = "Same registration number: " + institution.RegistrationNumber
                            });
                        }
                    }
                }


                // All contact emails are loaded at once, and the source's own addresses are picked
                // out to match against everyone else's. Candidates in this pass are not limited to
                // active institutions, because the email list is not filtered by status.
                var allEmails = await _contactEmail.GetAllContactEmails();
                var institutionEmails = allEmails.Where(e => e.InstitutionId == institutionId).ToList();

                foreach (var email in institutionEmails)
                {
                    var emailMatches = allEmails.Where(e =>
                        e.InstitutionId != institutionId &&
                        !string.IsNullOrEmpty(e.EmailAddress) &&
                        !string.IsNullOrEmpty(email.EmailAddress) &&
                        e.EmailAddress.ToLower() == email.EmailAddress.ToLower()
                    ).Select(e => e.InstitutionId).Distinct().ToList();

                    // Each matched institution is fetched by id. When a second source address
                    // points to an institution already listed, the Any check skips it, so the
                    // first shared address stays as the reason.
                    foreach (var matchingInstitutionId in emailMatches)
                    {
                        var matchingInstitution = await _institution.GetById(matchingInstitutionId);
                        if (matchingInstitution != null && !duplicates.Any(d => d.DuplicateInstitution.InstitutionId == matchingInstitutionId))
                        {
                            duplicates.Add(new DuplicateInstitutionViewModel
                            {
                                PrimaryInstitution = sourceInstitution,
                                DuplicateInstitution = matchingInstitution,
                                SimilarityScore = 85,
                                MatchReason = "Same email address: " + email.EmailAddress
                            });
                        }
                    }
                }


                var allPhones = await _contactPhone.GetAllContactPhones();
                var institutionPhones = allPhones.Where(p => p.InstitutionId == institutionId).ToList();

                foreach (var phone in institutionPhones)
                {
                    // Numbers are compared after removing spaces and hyphens only, so "012-345
                    // 678" and "012345678" match, but a form with brackets or a country prefix
                    // does not. A source phone that is null or ends up empty is skipped.
                    var normalizedPhone = phone.Number?.Replace(" ", "").Replace("-", "");
                    if (!string.IsNullOrEmpty(normalizedPhone))
                    {
                        var phoneMatches = allPhones.Where(p =>
                            p.InstitutionId != institutionId &&
                            !string.IsNullOrEmpty(p.Number) &&
                            p.Number.Replace(" ", "").Replace("-", "") == normalizedPhone
                        ).Select(p => p.InstitutionId).Distinct().ToList();

                        foreach (var matchingInstitutionId in phoneMatches)
                        {
                            var matchingInstitution = await _institution.GetById(matchingInstitutionId);
                            if (matchingInstitution != null && !duplicates.Any(d => d.DuplicateInstitution.InstitutionId == matchingInstitutionId))
                            {
                                // Phone matches get 80, the lowest fixed score, and the reason
                                // shows the source number as stored rather than its normalized
                                // form.
                                duplicates.Add(new DuplicateInstitutionViewModel
                                {
                                    PrimaryInstitution = sourceInstitution,
                                    DuplicateInstitution = matchingInstitution,
                                    SimilarityScore = 80,
                                    MatchReason = "Same phone number: " + phone.Number
                                });
                            }
                        }
                    }
                }


                // The source id is passed separately because the model list is empty when no
                // duplicates are found.
                ViewBag.SourceInstitutionId = institutionId;
                return View("~/Views/Admin/Institution/Duplicates.cshtml", duplicates);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminInstitutionController));
                TempData["Message"] = SystemMessages.Message.ErrorMessage;
                TempData["MessageType"] = "error";
                return RedirectToAction("InstitutionList");
            }
        }

        /// <summary>
        /// Lists pending institution change requests whose ChangeType is Delete. A null list from
        /// GetByStatus gives an empty page rather than an error, and an institution that can no
        /// longer be loaded is shown as "Unknown Institution".
        /// </summary>
        [HttpGet("deletion-requests")]
        public async Task<IActionResult> DeletionRequests()
        {
            try
            {
                _logger.LogInformation("DeletionRequests started");
                
                var pendingChangeRequests = await _changeRequest.GetByStatus("Pending");
                var deletionRequests = new List<ChangeRequestViewModel>();
                
                if (pendingChangeRequests != null)
                {
                    var institutionDeletionRequests = pendingChangeRequests.FindAll(cr => cr.EntityType == "Institution" && cr.ChangeType == "Delete");
                    _logger.LogInformation("Found {Count} institution deletion requests", institutionDeletionRequests?.Count ?? 0);
                    
                    if (institutionDeletionRequests != null && institutionDeletionRequests.Count > 0)
                    {
                        // Map ChangeRequest entities to ChangeRequestViewModel
                        foreach (var request in institutionDeletionRequests)
                        {
                            // Get institution name for display
                            var institution = await _institution.GetById((int)request.EntityId);
                            var institutionName = institution?.InstitutionName ?? "Unknown Institution";
                            
                            deletionRequests.Add(new ChangeRequestViewModel
                            {
                                ChangeRequestId = request.ChangeRequestId,
                                EntityType = request.EntityType,
                                EntityId = request.EntityId,
                                EntityName = institutionName,
                                ChangeDescription = request.ChangeDescription,
                                SubmissionDate = request.SubmissionDate,
                                SubmittedBy = request.SubmittedBy,
                                Status = request.Status,
                                ChangeType = request.ChangeType
                            });
                        }
                    }
                }

                return View("~/Views/Admin/Institution/DeletionRequests.cshtml", deletionRequests);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(AdminInstitutionController));
                TempData["Message"] = SystemMessages.Message.ErrorMessage;
                TempData["MessageType"] = "error";
                return RedirectToAction("InstitutionList");
            }
        }



        /// <summary>
        /// Builds the readable summary stored on a change request by comparing each tracked field
        /// of the stored record with the submitted DTO, resolving lookup ids to names through their
        /// services. For example, a name change from "A" to "B" plus a council change from id 3 to
        /// id 5 gives "Institution Name: A → B, Council: (name of 3) → (name of 5)"; with no
        /// differences the result is an empty string.
        /// </summary>
        private async Task<string> GenerateChangeDescription(Institution original, InstitutionDto updated)
        {
            var changes = new List<string>();

            // Compare institution fields
            if (original.InstitutionName != updated.InstitutionName)
                changes.Add($"Institution Name: {original.InstitutionName} → {updated.InstitutionName}");

            if (original.RegistrationNumber != updated.RegistrationNumber)
                changes.Add($"Registration Number: {original.RegistrationNumber} → {updated.RegistrationNumber}");

            if (original.InstitutionCode != updated.InstitutionCode)
                changes.Add($"Institution Code: {original.InstitutionCode} → {updated.InstitutionCode}");

            // Fetch entity names for IDs
            if (original.InstitutionTypeId != updated.InstitutionTypeId)
            {
                // The type id is nullable on the entity but not on the DTO. A null original
                // therefore differs from any DTO value and is looked up with id 0.
                var oldType = await _institutionType.GetById(original.InstitutionTypeId.GetValueOrDefault());
                var newType = await _institutionType.GetById(updated.InstitutionTypeId);
                changes.Add($"Institution Type: {oldType?.InstitutionTypeName} → {newType?.InstitutionTypeName}");
            }

            if (original.InstitutionSubTypeId != updated.InstitutionSubTypeId)
            {
                // Both sides are nullable here, so a missing id skips its lookup and its name
                // appears as empty in the text.
                var oldSubType = original.InstitutionSubTypeId.HasValue
                    ? await _institutionSubType.GetById(original.InstitutionSubTypeId.Value)
                    : null;
                var newSubType = updated.InstitutionSubTypeId.HasValue
                    ? await _institutionSubType.GetById(updated.InstitutionSubTypeId.Value)
                    : null;
                changes.Add($"Institution Sub-Type: {oldSubType?.InstitutionSubTypeName} → {newSubType?.InstitutionSubTypeName}");
            }

            if (original.DesignationTypeId != updated.DesignationTypeId)
            {
                var oldDesignation = await _designationType.GetById(original.DesignationTypeId.GetValueOrDefault());
                var newDesignation = await _designationType.GetById(updated.DesignationTypeId);
                changes.Add($"Designation Type: {oldDesignation?.DesignationTypeName} → {newDesignation?.DesignationTypeName}");
            }

            if (original.InstitutionNatureId != updated.InstitutionNatureId)
            {
                var oldNature = original.InstitutionNatureId.HasValue
                    ? await _institutionNature.GetById(original.InstitutionNatureId.Value)
                    : null;
                var newNature = updated.InstitutionNatureId.HasValue
                    ? await _institutionNature.GetById(updated.InstitutionNatureId.Value)
                    : null;
                changes.Add($"Institution Nature: {oldNature?.NatureOfInstitution} → {newNature?.NatureOfInstitution}");
            }

            if (original.StatusId != updated.StatusId)
            {
                var oldStatus = original.StatusId.HasValue
                    ? await _registrationStatus.GetById(original.StatusId.Value)
                    : null;
                var newStatus = updated.StatusId.HasValue
                    ? await _registrationStatus.GetById(updated.StatusId.Value)
                    : null;
                changes.Add($"Status: {oldStatus?.StatusName} → {newStatus?.StatusName}");
            }

            if (original.CouncilId != updated.CouncilId)
            {
                var oldCouncil = original.CouncilId.HasValue
                    ? await _council.GetById(original.CouncilId.Value)
                    : null;
                // The DTO's council id is not nullable, so the new council is always looked up; a
                // lookup that returns null appears as empty.
                var newCouncil = await _council.GetById(updated.CouncilId);
                changes.Add($"Council: {oldCouncil?.CouncilName} → {newCouncil?.CouncilName}");
            }

            if (original.InstitutionClassId != updated.InstitutionClassId)
            {
                var oldClass = original.InstitutionClassId.HasValue
                    ? await _instclass.GetById(original.InstitutionClassId.Value)
                    : null;
                var newClass = updated.InstitutionClassId.HasValue
                    ? await _instclass.GetById(updated.InstitutionClassId.Value)
                    : null;
                changes.Add($"Institution Class: {oldClass?.InstitutionClassName} → {newClass?.InstitutionClassName}");
            }

            // Entries are joined with a comma and a space, in the order the fields are checked
            // above.
            return string.Join(", ", changes);
        }

        /// <summary>
        /// Fills the select lists the edit view reads from ViewBag. Each list is built from active
        /// entries and marks the given id as selected, and any service returning null is replaced
        /// with an empty list.
        /// </summary>
        private async Task SetViewBags(
            int? institutionTypeId = null,
            int? institutionSubTypeId = null,
            int? designationTypeId = null,
            int? statusId = null,
            int? institutionNatureId = null,
            int? councilId = null,
            int? cityId = null,
            int? countryId = null,
            int? classId = null)
        {
            var institutionTypeList = await _institutionType.GetByStatus(true) ?? new List<InstitutionType>();
            var institutionSubTypeList = await _institutionSubType.GetByStatus(true) ?? new List<InstitutionSubType>();
            var designationTypeList = await _designationType.GetByStatus(true) ?? new List<DesignationType>();
            var statusList = await _registrationStatus.GetByStatus(true) ?? new List<RegistrationStatus>();
            var institutionNatureList = await _institutionNature.GetByStatus(true) ?? new List<InstitutionNature>();
            var councilList = await _council.GetByStatus(true) ?? new List<Council>();
            // Cities are loaded only when a city id is given, using the given country or country
            // id 1 when none is passed; without a city id the list is empty.
            var cityList = cityId.HasValue ? await _city.GetByCountry(countryId ?? 1, true) : new List<City>();
            var countryList = await _country.GetByStatus(true) ?? new List<Country>();
            var classList = await _instclass.GetByStatus(true) ?? new List<InstitutionClass>();

            // The value and text names must match the entity property names exactly, because
            // SelectList reads those properties by name.
            ViewBag.InstitutionTypeList = new SelectList(institutionTypeList, "InstitutionTypeId", "InstitutionTypeName", institutionTypeId);
            ViewBag.InstitutionSubTypeList = new SelectList(institutionSubTypeList, "InstitutionSubTypeId", "InstitutionSubTypeName", institutionSubTypeId);
            ViewBag.DesignationTypeList = new SelectList(designationTypeList, "DesignationTypeId", "DesignationTypeName", designationTypeId);
            ViewBag.StatusList = new SelectList(statusList, "StatusId", "StatusName", statusId);
            ViewBag.InstitutionNatureList = new SelectList(institutionNatureList, "InstitutionNatureId", "NatureOfInstitution", institutionNatureId);
            ViewBag.CouncilList = new SelectList(councilList, "CouncilId", "CouncilName", councilId);
            ViewBag.CityList = new SelectList(cityList, "CityId", "CityName", cityId);
            ViewBag.CountryList = new SelectList(countryList, "CountryId", "CountryName", countryId);
            ViewBag.InstitutionClassList = new SelectList(classList, "InstitutionClassId", "InstitutionClassName", classId);
        }

        /// <summary>
        /// Calls GetUser on each access, so an action that reads it several times resolves the
        /// session each time.
        /// </summary>
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);

        /// <summary>
        /// Returns a score from 0 to 100 built from six fields, each compared only when both sides
        /// have a value. An equal registration number adds 2; an equal name, code, registration
        /// date, institution type or designation type adds 1. With integer division, all six
        /// present and equal gives 700/7 = 100, and only name and registration number present and
        /// equal gives 300/3 = 100. Only a name present and equal gives 100/2 = 50, and five
        /// present with registration numbers differing gives 400/6 = 66.
        /// </summary>
        private int CalculateSimilarity(Institution i1, Institution i2)
        {
            var score = 0;
            var totalFields = 0;

            // Compare Institution Name
            if (!string.IsNullOrEmpty(i1.InstitutionName) && !string.IsNullOrEmpty(i2.InstitutionName))
            {
                totalFields++;
                if (i1.InstitutionName.Equals(i2.InstitutionName, StringComparison.OrdinalIgnoreCase))
                    score += 1;
            }

            // Compare Registration Number (high weight as it's a unique identifier)
            if (!string.IsNullOrEmpty(i1.RegistrationNumber) && !string.IsNullOrEmpty(i2.RegistrationNumber))
            {
                totalFields++;
                // Registration number carries double weight here, which is why a matching number
                // can offset a missing or differing field elsewhere.
                if (i1.RegistrationNumber.Equals(i2.RegistrationNumber, StringComparison.OrdinalIgnoreCase))
                    score += 2;
            }

            // Compare Institution Code
            if (!string.IsNullOrEmpty(i1.InstitutionCode) && !string.IsNullOrEmpty(i2.InstitutionCode))
            {
                totalFields++;
                if (i1.InstitutionCode.Equals(i2.InstitutionCode, StringComparison.OrdinalIgnoreCase))
                    score += 1;
            }

            // Compare Registration Date
            if (i1.RegistrationDate.HasValue && i2.RegistrationDate.HasValue)
            {
                totalFields++;
                // Only the date part is compared, so two records registered at different times on
                // the same day still match.
                if (i1.RegistrationDate.Value.Date == i2.RegistrationDate.Value.Date)
                    score += 1;
            }

            // Compare Institution Type
            if (i1.InstitutionTypeId.HasValue && i2.InstitutionTypeId.HasValue)
            {
                totalFields++;
                if (i1.InstitutionTypeId.Value == i2.InstitutionTypeId.Value)
                    score += 1;
            }

            // Compare Designation Type
            if (i1.DesignationTypeId.HasValue && i2.DesignationTypeId.HasValue)
            {
                totalFields++;
                if (i1.DesignationTypeId.Value == i2.DesignationTypeId.Value)
                    score += 1;
            }

            // If no fields were compared, return 0
            if (totalFields == 0)
                return 0;

            // Adding 1 to denominator to prevent perfect scores with minimal data
            return (score * 100) / (totalFields + 1);
        }

        /// <summary>
        /// Lists the fields that agree, joined by a comma and a space, as the reason text for
        /// name-pass matches. string.Equals treats two nulls as equal, so two records that both
        /// lack a registration number or code are reported as the same here, whereas
        /// CalculateSimilarity skips such fields. Designation type is scored there but not listed
        /// here.
        /// </summary>
        private string GetMatchReason(Institution i1, Institution i2)
        {
            var reasons = new List<string>();

            if (string.Equals(i1.InstitutionName, i2.InstitutionName, StringComparison.OrdinalIgnoreCase))
                reasons.Add("Same institution name");

            if (string.Equals(i1.RegistrationNumber, i2.RegistrationNumber, StringComparison.OrdinalIgnoreCase))
                reasons.Add("Same registration number");

            if (string.Equals(i1.InstitutionCode, i2.InstitutionCode, StringComparison.OrdinalIgnoreCase))
                reasons.Add("Same institution code");

            // Dates and type ids need values on both sides, unlike the string fields above.
            if (i1.RegistrationDate.HasValue && i2.RegistrationDate.HasValue &&
                i1.RegistrationDate.Value.Date == i2.RegistrationDate.Value.Date)
                reasons.Add("Same registration date");

            if (i1.InstitutionTypeId.HasValue && i2.InstitutionTypeId.HasValue &&
                i1.InstitutionTypeId.Value == i2.InstitutionTypeId.Value)
                reasons.Add("Same institution type");

            return string.Join(", ", reasons);
        }
    }
}
