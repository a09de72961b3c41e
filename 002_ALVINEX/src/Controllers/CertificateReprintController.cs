/*
 * Handles certificate reprints: listing the reprint queue, authorising a reprint for a certificate
 * id, and printing a queued reprint. Both write actions pass the signed-in user's email, read
 * through LoggedInUser from the current HttpContext, to the business layer. AuthoriseReprint
 * reports its outcome through TempData and redirects to the institution list. PrintCertificate
 * answers with a JsonFeedback object serialised as JSON.
 */
using System;
using System.Threading.Tasks;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Models;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ALVINEX.Controllers;

[Authorize]
public class CertificateReprintController : Controller
{
    private readonly ICertificateReprintBL _reprint;
    private readonly ILoginSessionBL _user;
    private readonly IHttpContextAccessor _httpContext;
    private readonly ILogger<CityController> _logger;
    public CertificateReprintController(ICertificateReprintBL reprint,
        ILoginSessionBL user,IHttpContextAccessor httpContext, ILogger<CityController> logger)
    {
        _reprint = reprint;
        _user = user;
        _logger = logger;
        _httpContext = httpContext;
    }
    [HttpGet]
    public async Task<IActionResult> ReprintQueue()
    {
        var queue = await _reprint.GetReprintQueue();
        return View(queue);
    }
    
    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> AuthoriseReprint(int id,int institutionId)
    {
        try 
        {
            var result = await _reprint.AuthoriseReprint(id,LoggedInUser.EmailAddress);
            // A result above 0 counts as success, and 0 or a negative value selects the failure
            // text; TempData carries the message across the redirect.
            var message = result >0 ? "Certificate has been added to reprint queue" : 
                    "Failed to add certificate to reprint queue";
            TempData["Message"] = message;
            return RedirectToAction("institutionlist", "institution");
        }
        catch(Exception ex) 
        {
            _logger.LogError(ex, nameof(InstitutionController));
            TempData["Message"] = SystemMessages.Message.ErrorMessage;
            return RedirectToAction("institutionlist", "institution");
        }
    }
    [HttpPost]
    public async Task<IActionResult> PrintCertificate(int reprintId)
    {
        try 
        {
            var result = await _reprint.PrintCertificate(reprintId,LoggedInUser.EmailAddress);
            // The value PrintCertificate returns is not inspected: any call that completes reports
            // Success true, and only an exception yields Success false.
            return Json(new JsonFeedback()
            {
                ActionPath = string.Empty,
                Message = "Repritnt authorised",
                Success = true,
                
            });
        }
        catch(Exception ex) 
        {
            _logger.LogError(ex, nameof(InstitutionController));
            return Json(new JsonFeedback()
            {
                ActionPath = string.Empty,
                Message = "Repritnt authorised",
                Success = false,
                
            });
        }
    }
    private City SetAudit(City input)
    {
        input.CreatedBy = LoggedInUser.EmailAddress;
        input.UpdatedBy = LoggedInUser.EmailAddress;
        
        return input;
    }
    /// <summary>
    /// Each access asks the login-session service for the user of the current request.
    /// </summary>
    private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
    
}
