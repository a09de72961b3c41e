/*
 * Serves the admin pages for professions: a list, add, edit and a delete that only deactivates the
 * record. Each write action first stamps the entity with the signed-in user's email through
 * SetAudit, which reads the session via LoggedInUser. It then hands the entity to the profession
 * business layer and either redirects to the list on success or shows the form again with a
 * message. The GET edit and delete actions take the id as a string and parse it themselves, so a
 * bad id ends in the catch block and a redirect.
 */
using TALTETRA;
using TALTETRA.Config;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace ALVINEX.Controllers
{
    /// <summary>
    /// Applies to every action in the class, so all of these pages need an authenticated user.
    /// </summary>
    [Authorize]
    public class ProfessionController : Controller
    {
        private readonly IProfessionBL _profession;
        private readonly ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<ProfessionController> _logger;
        public ProfessionController(IProfessionBL profession, ILoginSessionBL user, IHttpContextAccessor httpContext, ILogger<ProfessionController> logger)
        {
            _profession = profession;
            _logger = logger;
            _user = user;
            _httpContext = httpContext;
        }
        [HttpGet]
        public async Task<IActionResult> ProfessionList()
        {
            // Only records fetched with the status flag true are listed.
            return View(await _profession.GetByStatus(true));
        }
        [HttpGet]
        public IActionResult Add()
        {
            Profession input = new();
            return View("add", input);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(Profession input)
        {
            try
            {
                // SetAudit runs before Save so the audit fields are filled when the record is
                // stored. A false result means the business layer refused the record, and it is
                // reported as a duplicate.
                bool result = await _profession.Save(SetAudit(input));
        
                // The duplicate message only matters when result is false, since a true result
                // leaves the page by redirect.
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                return !result ? View(input) : RedirectToAction("professionlist", "profession");

            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(ProfessionController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }
        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // int.Parse throws for a null, empty or non-numeric id such as "abc", and the
                // catch below turns that into a logged redirect to the list.
                int profId = int.Parse(id);
                Profession result = await _profession.GetById(profId);
                // A ProfessionId of zero or less in the returned record counts as not found and
                // sends the user back to the list.
                return result.ProfessionId > 0 ? View(result) : RedirectToAction("professionlist", "profession");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(ProfessionController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("professionlist", "profession");
            }
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(Profession input)
        {
            try
            {           
                bool result = await _profession.Update(SetAudit(input));
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                return !result ? View("edit", input) : RedirectToAction("professionlist", "profession");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(ProfessionController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View("add", input);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                int profId = int.Parse(id);
                Profession result = await _profession.GetById(profId);
                return View(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(ProfessionController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("professionlist", "profession");
            }
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(Profession input)
        {
            try
            {
                // Deleting is a soft delete: the record is kept with Active set to false, and
                // UpdateStatus persists that flag together with the audit fields.
                input.Active = false;
                bool result = await _profession.UpdateStatus(SetAudit(input));
                return !result ? View(input) : RedirectToAction("professionlist", "profession");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(ProfessionController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }
        /// <summary>
        /// Writes the same email into both CreatedBy and UpdatedBy and returns the same instance,
        /// so callers can pass the call straight to the business layer.
        /// </summary>
        private Profession SetAudit(Profession input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }
        /// <summary>
        /// Resolved again from the current request's HttpContext on every access, so each SetAudit
        /// call looks up the session twice.
        /// </summary>
        private LoginSession LoggedInUser
        {
            get
            {
                return _user.GetUser(_httpContext.HttpContext);
            }
        }
    }
}
