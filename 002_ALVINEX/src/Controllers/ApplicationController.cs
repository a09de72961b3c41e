/*
 * Manages Application records: listing, adding, editing, reviewing and soft-deleting them. The
 * list and the dropdown lookups all pass true to their GetByStatus calls. Add and Edit posts stamp
 * the current user's email through SetAudit and treat a false result from the service as a
 * duplicate. Each form view needs SetViewBags to fill its four dropdowns from the record's ids.
 * Delete sets Active to false and calls UpdateStatus instead of removing the record.
 */
using System;
using System.Threading.Tasks;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging;

namespace ALVINEX.Controllers;

[Authorize]
public class ApplicationController : Controller
{
    #region Classes

    /// <summary>
    /// Application service; Save, Update and UpdateStatus report success as a bool.
    /// </summary>
    private readonly IApplicationBL _application;
    private readonly ILoginSessionBL _user;
    private readonly ILogger<ApplicationController> _logger;
    private readonly IHttpContextAccessor _httpContext;
    private readonly ICouncilBL _council;
    private readonly IRegistrationStatusBL _registrationStatus;
    private readonly IInstitutionNatureBL _institutionNature;
    private readonly IApplicationNatureBL _applicationNature;


    #endregion

    public ApplicationController
    ( IApplicationBL application, ILoginSessionBL user, 
        IHttpContextAccessor httpContext, ICouncilBL council, IRegistrationStatusBL registrationStatus, IInstitutionNatureBL institutionNature, IApplicationNatureBL applicationNature, 
        ILogger<ApplicationController> logger)
    {
        _application = application;
        _logger = logger;
        _user = user;
        _council = council;
        _registrationStatus = registrationStatus;
        _institutionNature = institutionNature;
        _applicationNature= applicationNature;

        _httpContext = httpContext;
    }

    #region Primary Methods

    [HttpGet]
    public async Task<IActionResult> ApplicationList()
    {
        // Passes true, the same flag SetViewBags uses for its lookup lists.
        var applications = await _application.GetByStatus(true);
        return View(applications);
    }

    #endregion



    /// <summary>
    /// Loads the council, status, institution nature and application nature lists and wraps each in
    /// a SelectList, preselecting the given id. A null id leaves no option selected. ViewBag does
    /// not survive a request, so every view that renders these dropdowns, including re-shown forms
    /// after a failed post, must call this first.
    /// </summary>
    private async Task SetViewBags(int? councilId = null, int? statusId = null, int? institutionNatureId = null, int? applicationNatureId = null ) {
        var councilList = await _council.GetByStatus(true);
        var statusList = await _registrationStatus.GetByStatus(true);
        var institutionNatureList = await _institutionNature.GetByStatus(true);
        var applicationNatureList = await _applicationNature.GetByStatus(true);


            // The value and text property names are strings resolved at runtime, so renaming those
            // properties on the lookup types breaks this without a compile error.
            ViewBag.CouncilList = new SelectList(councilList, "CouncilId", "CouncilName", councilId);
            ViewBag.StatusList = new SelectList(statusList, "StatusId", "StatusName", statusId);
            ViewBag.InstitutionNatureList = new SelectList(institutionNatureList, "InstitutionNatureId", "NatureOfInstitution", institutionNatureId);
            ViewBag.ApplicationNatureList = new SelectList(applicationNatureList, "ApplicationNatureId", "NatureOfApplication", applicationNatureId);
    }

    #region Add

    [HttpGet]
    public async Task<IActionResult> Add()
    {
        await SetViewBags();
        // A new, empty Application backs the blank form.
        return View("add", new Application());
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Add(Application input)
    {
        try
        {
            var result = await _application.Save(SetAudit(input));
            // An error is added in both cases; on success its message is empty and the redirect
            // below discards ModelState.
            ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.AddAlreadyExist);
            // Rebuilds the dropdowns with the posted ids so the user's selections stay chosen on
            // the re-shown form.
            if (!result) await SetViewBags(input.CouncilId, input.StatusId, input.InstitutionNatureId, input.ApplicationNatureId);
            if (!result) return View(input);

            return RedirectToAction("applicationlist","application");
        }
        catch (Exception ex)
        {
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            _logger.LogError(AppLogging.ErrorTemplate, ex, "ApplicationController");
            await SetViewBags(input.CouncilId, input.StatusId, input.InstitutionNatureId, input.ApplicationNatureId);
            return View(input);
        }
    }

    #endregion

    #region Edit

    [HttpGet]
    public async Task<IActionResult> Edit(string id)
    {
        try
        {
            // A non-numeric id makes int.Parse throw, and the catch sends the user back to the
            // list.
            var applicationId = int.Parse(id);
            var result = await _application.GetById(applicationId);
            // An ApplicationId of zero or less is treated as not found and redirects to the list.
            if (result.ApplicationId > 0) {
              await SetViewBags(result.CouncilId, result.StatusId, result.InstitutionNatureId, result.ApplicationNatureId);
              return View(result);
            } 
            return RedirectToAction("applicationlist","application");
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "ApplicationController");
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return RedirectToAction("applicationlist","application");
        }
    }


    /// <summary>
    /// Loads the record exactly as the Edit GET does but renders the Review view.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> Review(string id)
    {
        try
        {
            var applicationId = int.Parse(id);
            var result = await _application.GetById(applicationId);
            if (result.ApplicationId > 0) {
              await SetViewBags(result.CouncilId, result.StatusId, result.InstitutionNatureId, result.ApplicationNatureId);
              return View(result);
            } 
            return RedirectToAction("applicationlist","application");
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "ApplicationController");
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return RedirectToAction("applicationlist","application");
        }
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Edit(Application input)
    {
        try
        {
            _logger.LogInformation($"Editing the application >> Coucil ID"+ input.CouncilId);

            var result = await _application.Update(SetAudit(input));
            _logger.LogInformation($"Result of the the edit "+ result.ToString());
            // UpdateAlreadyExist is the message for a false result from Update.
            ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
             // The dropdowns are rebuilt before the result check, so this also runs when the
             // action redirects.
             await SetViewBags(input.CouncilId, input.StatusId, input.InstitutionNatureId, input.ApplicationNatureId);
            // The "edit" view is named explicitly because this POST action shares the name Edit
            // but could be routed with other view names.
            if (!result) return View("edit",input);
                return RedirectToAction("applicationlist","application");
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "ApplicationController");
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            await SetViewBags(input.CouncilId, input.StatusId, input.InstitutionNatureId, input.ApplicationNatureId);
            return View("edit",input);
        }
    }

    #endregion

    #region Delete

    [HttpGet]
    public async Task<IActionResult> Delete(string id)
    {
        try
        {
            var applicationId = int.Parse(id);
            var result = await _application.GetById(applicationId);
            // Unlike Edit and Review, there is no ApplicationId > 0 check before the confirmation
            // view is rendered.
            await SetViewBags(result.CouncilId, result.StatusId, result.InstitutionNatureId, result.ApplicationNatureId);
            return View(result);
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "ApplicationController");
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return RedirectToAction("applicationlist","application");
        }
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Delete(Application input)
    {
        try
        {
            // Soft delete: the record is flagged inactive and passed to UpdateStatus rather than
            // removed.
            input.Active = false;
            var application = SetAudit(input);
            var result = await _application.UpdateStatus(application);
            // A false result re-shows the posted model without rebuilding the ViewBag lists.
            if (!result) return View(input);

            return RedirectToAction("applicationlist","application");
        }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "ApplicationController");
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return View(input);
        }
    }

    #endregion
    
        #region Private Methods

            /// <summary>
            /// Mutates and returns the same instance, setting both CreatedBy and UpdatedBy to the
            /// current user's email on adds and edits alike.
            /// </summary>
            private Application SetAudit(Application input)
            {
                input.CreatedBy = LoggedInUser.EmailAddress;
                input.UpdatedBy = LoggedInUser.EmailAddress;
                return input;
            }

        #endregion

    /// <summary>
    /// Looked up from the current HttpContext each time SetAudit reads it.
    /// </summary>
    private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);

}
