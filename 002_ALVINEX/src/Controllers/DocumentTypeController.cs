/*
 * Serves the list, add, edit and delete screens for document types, passing each request to the
 * injected document type business layer. Every write action stamps the current user's email onto
 * the record through SetAudit before saving. Edit and Delete first load the record by a numeric id
 * from the route and then post the edited model back. Delete does not remove anything: it clears
 * the Active flag and saves that status. Any failure is logged and shows a generic error message
 * instead of an exception page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Http;
using System.Text.Json;
using TALTETRA;
using TALTETRA.Security;
using System.Data;
using ClosedXML.Excel;
namespace ALVINEX.Controllers;
[Authorize]
public class DocumentTypeController : Controller
{
    private readonly IDocumentTypeBL _doctype;
    private readonly ILoginSessionBL _user;
    private readonly IHttpContextAccessor _httpContext;
    private readonly ILogger<DocumentTypeController> _logger;
    public DocumentTypeController(IDocumentTypeBL doctype, ILoginSessionBL user, IHttpContextAccessor httpContext, ILogger<DocumentTypeController> logger)
    {
        _doctype = doctype;
        _logger = logger;
        _user = user;
        _httpContext = httpContext;
    }
    [HttpGet]
    public async Task<IActionResult> DocumentTypeList()
    {
        // Passes the flag true and the current user's role id to the business layer, and renders
        // whatever list it returns.
        var result =await _doctype.GetByStatus(true, LoggedInUser.RoleId);
        return View(result);
    }

    [HttpGet]
    public IActionResult Add() => View("add", new DocumentType());
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Add(DocumentType input)
    {
        try
        {

            // Save returns false when the record is rejected, and the view then shows the
            // already-exists message. SetAudit must run first so the audit fields are filled in
            // before the save.
            var IsAdded=await _doctype.Save(SetAudit(input));
            ModelState.AddModelError("", IsAdded?string.Empty: SystemMessages.Message.AddAlreadyExist);
         
            // Success redirects to the list, which drops the model state. Failure re-renders the
            // form with the user's input and the error.
            return IsAdded ? RedirectToAction("documenttypelist", "documenttype") : View(input);

        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DocumentTypeController));
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return View(input);
        }
      
    }
    [HttpGet]
    public async Task<IActionResult> Edit(string id)
    {
        try
        {
            // int.Parse throws on an id that is empty or not numeric, for example "abc". The catch
            // below turns that into a redirect to the list.
            int doctypeId = int.Parse(id);
            var result = await _doctype.GetById(doctypeId);
            // An id of 0 or less on the loaded record is taken to mean nothing was found, so the
            // user goes back to the list instead of an empty form.
            return result.DocumentTypeId > 0 ? View(result) :  RedirectToAction("documenttypelist", "documenttype");
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DocumentTypeController));
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return RedirectToAction("documenttypelist", "documenttype");
        }
        

    }
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Edit(DocumentType input)
    {
        try
        {

            var IsUpdated = await _doctype.Update(SetAudit(input));
            ModelState.AddModelError("", IsUpdated ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
            return IsUpdated ? RedirectToAction("documenttypelist", "documenttype") : View("edit", input);


        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DocumentTypeController));
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return View("edit", input);
        }
        
    }
    [HttpGet]
    public async Task<IActionResult> Delete(string id)
    {

        try
        {
            // Parses and loads the record the same way as Edit, but renders the confirmation view
            // without checking whether the record was found.
            int doctypeId = int.Parse(id);
            var result = await _doctype.GetById(doctypeId);
            return View(result);
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DocumentTypeController));
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return RedirectToAction("documenttypelist", "documenttype");
        }
       
    }
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(DocumentType input)
    {
        try
        {
            // This is a soft delete: the row stays and only its Active flag is set to false before
            // the status update.
            input.Active = false;
            var item = SetAudit(input);
            // Only the status is written through UpdateStatus, so other edited fields posted with
            // the form are not saved by this call.
            bool IsUpdated=await _doctype.UpdateStatus(item);
            return IsUpdated ? 
                RedirectToAction("documenttypelist", "documenttype") : 
                View(input);

        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DocumentTypeController));
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return View(input);
        }
       
    }
    /// <summary>
    /// Changes the passed instance in place and returns that same instance. Both CreatedBy and
    /// UpdatedBy get the current email on every call, whether the record is new or existing.
    /// </summary>
    private DocumentType SetAudit(DocumentType input)
    {
        input.CreatedBy = LoggedInUser.EmailAddress;
        input.UpdatedBy = LoggedInUser.EmailAddress;
        return input;
    }

    /// <summary>
    /// Has no cache: each read calls GetUser with the current HttpContext, so SetAudit asks for the
    /// session twice.
    /// </summary>
    private LoginSession LoggedInUser
    {
        get
        {

            return _user.GetUser(_httpContext.HttpContext);

        }
    }
}
