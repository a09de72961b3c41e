/*
 * Lists, adds, edits and deactivates designation types for authenticated users, handing each
 * request to the designation-type business layer and turning its result into a view or a redirect
 * to the designation list. SetAudit stamps the current user's email on the record before every
 * save, update or status change, fetching that user from the HTTP context each time. The GET Edit
 * and Delete actions load a record by parsing the route id, and a parse or load failure sends the
 * user back to the list. Deletion clears Active rather than removing the record, and the list asks
 * only for active entries.
 */
using TALTETRA;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using TALTETRA.Security;

namespace ALVINEX.Controllers
{

    [Authorize]
    public class DesignationTypeController : Controller
    {
        private readonly IDesignationTypeBL _desigtype;
        private readonly ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<DesignationTypeController> _logger;
        public DesignationTypeController(IDesignationTypeBL desigtype, ILoginSessionBL user, IHttpContextAccessor httpContext, ILogger<DesignationTypeController> logger)
        {
            _desigtype = desigtype;
            _logger = logger;
            _user = user;
            _httpContext = httpContext;
        }

        [HttpGet]
        public async Task<IActionResult> DesignationList()
        {
            // True limits the list to active designation types, so ones deactivated through Delete
            // are not shown.
            var result = await _desigtype.GetByStatus(true);
            return View(result);
        }

        [HttpGet]
        public IActionResult Add()
        {
            var model = new DesignationType();
            // A new DesignationType gives the add form empty fields; the failing POST redisplays
            // it through the default view for its action name.
            return View("add", model);
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(DesignationType input)
        {
            try
            {
                var res = await _desigtype.Save(SetAudit(input));
                // False from Save becomes an already-exists error under the empty key and the form
                // comes back with the posted values; true redirects to the list.
                ModelState.AddModelError("", res ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                return !res ? View(input) : RedirectToAction("designationlist", "designationtype");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DesignationTypeController));
                // Any exception from the business layer or the session lookup is logged with the
                // controller name and the input is shown again with a general error.
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // Non-numeric or missing ids, for example "x1", throw in int.Parse and end in the
                // catch's redirect; "7" parses to 7.
                var cid = int.Parse(id);
                var model = await _desigtype.GetById(cid);
                // A DesignationTypeId of zero or below is treated as no matching record and
                // redirects to the list.
                return model.DesignationTypeId > 0 ? View(model) :
                    RedirectToAction("designationlist", "designationtype");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DesignationTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("designationlist", "designationtype");
            }
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(DesignationType input)
        {
            try
            {
                var res = await _desigtype.Update(SetAudit(input));
                // When Update returns false the edit view is rendered again with the
                // already-exists message.
                ModelState.AddModelError("", res ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                return !res ? View("edit", input) : RedirectToAction("designationlist", "designationtype");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DesignationTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View("edit", input);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                var cid = int.Parse(id);
                var model = await _desigtype.GetById(cid);
                // No id check is made here; whatever GetById returns is handed to the confirmation
                // view.
                return View(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DesignationTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("designationlist", "designationtype");
            }
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(DesignationType input)
        {
            try
            {
                // Setting Active to false before UpdateStatus keeps the record stored but marks it
                // inactive.
                input.Active = false;
                var designationType = SetAudit(input);
                var res = await _desigtype.UpdateStatus(designationType);
                // A false status result shows the confirmation view again; true returns to the
                // list.
                return !res ? View(input) : RedirectToAction("designationlist", "designationtype");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DesignationTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        private DesignationType SetAudit(DesignationType input)
        {
            // CreatedBy and UpdatedBy both receive the current email; the same object is modified
            // and returned, and each LoggedInUser access calls GetUser again.
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
    }
}
