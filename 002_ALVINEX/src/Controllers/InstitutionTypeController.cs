/*
 * Serves the MVC pages that list, add, edit and deactivate institution types through
 * IInstitutionTypeBL. Add and Edit pair a form-rendering GET with an anti-forgery-checked POST.
 * Each POST first runs the model through SetAudit to record the signed-in user's email and then
 * saves it. A false result from Save or Update re-renders the form with a duplicate message, while
 * success redirects to the list. Delete clears Active and calls UpdateStatus instead of removing
 * the row. The list shows only active records, so a deactivated type disappears from it.
 */
using TALTETRA;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace ALVINEX.Controllers
{
    /// <summary>
    /// All actions require authentication, and the audit stamping needs a logged-in session to read
    /// the email from.
    /// </summary>
    [Authorize]
    public class InstitutionTypeController : Controller
    {
        private readonly IInstitutionTypeBL _institutiontype;
        private readonly TALTETRA.Security.ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<InstitutionTypeController> _logger;
        public InstitutionTypeController(IInstitutionTypeBL institutiontype,TALTETRA.Security.ILoginSessionBL user, IHttpContextAccessor httpContext, ILogger<InstitutionTypeController> logger)
        {
            _institutiontype = institutiontype;
            _logger = logger;
            _user = user;
            _httpContext = httpContext;
        }

        [HttpGet]
        public async Task<IActionResult> InstitutionTypeList()
        {
            // Passing true limits the list to active institution types.
            var output = await _institutiontype.GetByStatus(true);
            return View(output);
           
        }
        [HttpGet]
        public IActionResult Add()
        {
            return View("add", new InstitutionType());
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(InstitutionType input)
        {
            try
            {
                var result = await _institutiontype.Save(SetAudit(input));
                // The empty message added on success is discarded by the redirect, so the user
                // sees only the AddAlreadyExist text shown when Save returns false.
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                if (!result)
                    return View(input);
                else
                    return RedirectToAction("institutiontypelist", "institutiontype");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(InstitutionTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }
        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // A null or non-numeric id, for example "12a", makes int.Parse throw, and the
                // catch answers with a redirect to the list instead of an error page.
                var institutionTypeId = int.Parse(id);
                var output = await _institutiontype.GetById(institutionTypeId);
                // A non-positive InstitutionTypeId on the result is taken as not found. A null
                // result throws here and ends in the same redirect through the catch.
                if (output.InstitutionTypeId <= 0)
                    return RedirectToAction("institutiontypelist", "institutiontype");
                else
                    return View(output);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(InstitutionTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("institutiontypelist", "institutiontype");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(InstitutionType input)
        {
            try
            {
                // When Update returns false, the edit view is shown again with the posted values
                // and the UpdateAlreadyExist message.
                var result = await _institutiontype.Update(SetAudit(input));
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                if (!result)
                    return View("edit", input);
                else
                    return RedirectToAction("institutiontypelist", "institutiontype");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(InstitutionTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                // An exception during update re-renders the input in the edit form.
                return View("edit", input);
            }
        }

        
        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                // As in Edit, an unparseable id goes to the catch and redirects to the list.
                var institutionTypeId = int.Parse(id);
                var output = await _institutiontype.GetById(institutionTypeId);
                return View(output);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(InstitutionTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("institutiontypelist", "institutiontype");
            }
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(InstitutionType input)
        {
            try
            {
                // Marks the type inactive rather than deleting it, then stamps the user and writes
                // only the status through UpdateStatus.
                input.Active = false;
                InstitutionType output = SetAudit(input);
                var result = await _institutiontype.UpdateStatus(output);
                // A false result shows the confirmation view again with the posted model and no
                // message added.
                if (!result)
                {
                    return View(input);

                }
                else
                    return RedirectToAction("institutiontypelist", "institutiontype");
            }
            catch (Exception ex)
            {

                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(InstitutionTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }
        /// <summary>
        /// Overwrites both audit fields with the current user's email on the passed object and
        /// returns that same object. This happens for every save, update and status change.
        /// </summary>
        private InstitutionType SetAudit(InstitutionType input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }
        /// <summary>
        /// Re-reads the session from the current HTTP context each time it is used.
        /// </summary>
        private TALTETRA.Security.LoginSession LoggedInUser
        {
            get
            {
                return _user.GetUser(_httpContext.HttpContext);
            }
        }
    }
}
