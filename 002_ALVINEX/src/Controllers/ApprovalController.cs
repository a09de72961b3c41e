/*
 * Lists institution approvals and passes edits on to the institution controller. ApprovalList
 * stores the incoming id in ViewBag but loads every approval without filtering by it. Edit only
 * checks that the id is numeric before redirecting to the institution's edit action.
 */
using System;
using System.Threading.Tasks;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Config;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;


namespace ALVINEX.Controllers;

[Authorize]
public class ApprovalController : Controller
{
    private readonly ILoginSessionBL _user;

    private readonly IAppConfig _config;
    private readonly IInstitutionApprovalBL _approval;

    private readonly IHttpContextAccessor _httpContext;
    private readonly ILogger<ApprovalController> _logger;

    public ApprovalController(ILoginSessionBL user, IAppConfig config,IHttpContextAccessor httpContext,
     IInstitutionApprovalBL approval,ILogger<ApprovalController> logger)
    {
        _user = user;
        _config = config;
        _approval = approval;
        _httpContext = httpContext;
        _logger = logger;
    }

      #region Primary Methods

    [HttpGet]
    public async Task<IActionResult> ApprovalList(string id)
    {
        // Only exposed to the view; the query below does not use it.
        ViewBag.InstitutionId = id;
        var approvalList = await _approval.GetAllApprovals();
        return View(approvalList);
    }

    [HttpGet]
    public IActionResult Edit(string id)
    {
        try {
            // int.Parse rejects non-numeric ids before the redirect; a failure lands in the catch
            // and returns to the approval list.
            var institutionId = int.Parse(id);
            return RedirectToAction("edit", "institution", new { id = institutionId });
           }
        catch (Exception ex)
        {
            _logger.LogError(AppLogging.ErrorTemplate, ex, "FeeController");
            ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
            return RedirectToAction("approvallist","approval");
        }
    }

    #endregion


   private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);

}
