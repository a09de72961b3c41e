/*
 * Manages institution natures in an MVC controller whose list, add, edit and soft-delete actions
 * call IInstitutionNatureBL. Each write first passes through SetAudit, which writes the logged-in
 * user's email address into both audit fields. A false result from Save or Update shows the form
 * again with an already-exists message. Caught exceptions are logged with Startup.EventId and
 * either show the form again with a generic error or redirect to the list. No dropdown data is
 * loaded, so views are returned directly with their model.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TALTETRA;
using TALTETRA.Security;
using Microsoft.Extensions.Logging;

namespace ALVINEX.Controllers
{
    /// <summary>
    /// Every action here requires an authenticated user.
    /// </summary>
    [Authorize]
    public class NatureOfInstitutionController : Controller
    {
        private readonly IInstitutionNatureBL _nature;
        private readonly ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<NatureOfInstitutionController> _logger;

        public NatureOfInstitutionController(IInstitutionNatureBL nature, ILoginSessionBL user, IHttpContextAccessor httpContext, ILogger<NatureOfInstitutionController> logger)
        {
            _nature = nature;
            _logger = logger;
            _user = user;
            _httpContext = httpContext;
        }

        [HttpGet]
        public async Task<IActionResult> NatureList()
        {
            var result = await _nature.GetByStatus(true);

            return View(result);
        }

        [HttpGet]
        public IActionResult Add()
        {
            // The blank form gets a fresh InstitutionNature; Active keeps its default, and the
            // posted Add does not set it.
            return View("add", new InstitutionNature());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]

        public async Task<IActionResult> Add(InstitutionNature input)
        {
            try
            {
                // The boolean from Save chooses the path: true redirects to the list, false shows
                // AddAlreadyExist on the same form.
                var result = await _nature.Save(SetAudit(input));

                // The empty error added on success is dropped by the redirect.
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                if (!result) return View(input);
                return RedirectToAction("naturelist", "natureofinstitution");
            }
            catch (Exception error)
            {
                _logger.LogError(Startup.EventId, error, "NatureOfInstitutionController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }

        }

        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // A null or non-numeric id makes int.Parse throw and the catch redirects to the
                // list; an InstitutionNatureId of zero or below is treated as not found.
                var result = await _nature.GetById(int.Parse(id));
                if (result.InstitutionNatureId <= 0) return RedirectToAction("naturelist", "natureofinstitution");
                return View(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "NatureOfInstitutionController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("naturelist", "natureofinstitution");
            }
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(InstitutionNature input)
        {
            try
            {
                // A false result from Update shows the edit form again with the posted values and
                // the UpdateAlreadyExist message.
                var result = await _nature.Update(SetAudit(input));
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                if (!result) return View("edit", input);
                return RedirectToAction("naturelist", "natureofinstitution");
            }
            catch (Exception error)
            {
                _logger.LogError(Startup.EventId, error, "NatureOfInstitutionController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                // An exception renders the edit view again with the submitted input.
                return View("edit", input);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                // The record is shown for confirmation without checking its id, unlike Edit.
                var result = await _nature.GetById(int.Parse(id));
                return View(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "NatureOfInstitutionController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("naturelist", "natureofinstitution");
            }
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(InstitutionNature input)
        {
            try
            {
                //Delete
                input.Active = false;//soft delete
                // The record is soft-deleted through UpdateStatus with Active false; a false
                // result shows the delete view again with no message added.
                var result = await _nature.UpdateStatus(SetAudit(input));
                if (!result) return View(input);
                return RedirectToAction("naturelist", "natureofinstitution");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "NatureOfInstitutionController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        /// <summary>
        /// Mutates and returns the same instance; CreatedBy and UpdatedBy both get the current
        /// email on every add, update and status change.
        /// </summary>
        private InstitutionNature SetAudit(InstitutionNature input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }

        /// <summary>
        /// Looked up from the current request on each read, so SetAudit queries it twice.
        /// </summary>
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
    }
}
