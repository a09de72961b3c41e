/*
 * Manages institution class records, which are listed, added, edited and soft-deleted through
 * IInstitutionClassBL. Each POST stamps the record with the logged-in user's email via SetAudit
 * before calling the service. On success it redirects to the class list, and on a false result or
 * an exception it re-renders the same form with a model-level error. These forms have no
 * dropdowns, so failed posts re-render the view directly without a helper. All actions require an
 * authenticated user.
 */
using TALTETRA;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace ALVINEX.Controllers
{
    [Authorize]
    public class InstitutionClassController : Controller
    {
        private readonly IInstitutionClassBL _instclass;
        private readonly ILoginSessionBL _user;
        private readonly Microsoft.AspNetCore.Http.IHttpContextAccessor _httpContext;
        private readonly Microsoft.Extensions.Logging.ILogger<InstitutionClassController> _logger;

        public InstitutionClassController(IInstitutionClassBL instclass, ILoginSessionBL user,
            Microsoft.AspNetCore.Http.IHttpContextAccessor httpContext, Microsoft.Extensions.Logging.ILogger<InstitutionClassController> logger)
        {
            // The session service and the HTTP context accessor are used only to supply the audit
            // user.
            _instclass = instclass; _logger = logger;
            _user = user; _httpContext = httpContext;
        }

        #region GETS
        /// <summary>
        /// Lists the records that GetByStatus returns for true, which is the flag value the Delete
        /// POST clears.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> ClassList()
        {
            var recordList = await _instclass.GetByStatus(true);
            return View(recordList);
        }
        /// <summary>
        /// To add Institution Class
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public IActionResult Add()
        {
            // Needs no lookup data, so unlike the other GET actions it runs synchronously.
            var vm = new InstitutionClass();
            return View("add", vm);
        }
        #endregion

        #region POST

        /// <summary>
        /// Add instclass
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(InstitutionClass input)
        {
            try
            {
                // SetAudit changes the posted object and returns it, so Save receives the audited
                // record.
                bool status = await _instclass.Save(SetAudit(input));
                // Adds a model-level error either way, with empty text when the save worked and
                // the already-exists message when Save returned false.
                ModelState.AddModelError("", status ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                // check if everything is fine
                return !status ? View(input) : RedirectToAction("classlist", "institutionclass");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionClassController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }
        #endregion

        /// <summary>
        /// To edit instclass
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                int classId = int.Parse(id);
                var vm = await _instclass.GetById(classId);
                // A parse failure goes to the catch and back to the list, and a record whose id is
                // 0 or less is treated as not found.
                return vm.InstitutionClassId > 0 ? View(vm) : RedirectToAction("classlist", "institutionclass");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionClassController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("classlist", "institutionclass");
            }
        }

        /// <summary>
        /// Update instclass
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(InstitutionClass input)
        {
            try
            {
                bool status = await _instclass.Update(SetAudit(input));
                ModelState.AddModelError("", status ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                // check if everything is fine
                return !status ? View("edit", input) : RedirectToAction("classlist", "institutionclass");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionClassController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                // On an exception the edit view is rendered again.
                return View("edit", input);
            }
        }

        #region DELETE
        /// <summary>
        /// To delete instclass
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                int classId = int.Parse(id);
                var vm = await _instclass.GetById(classId);
                // Renders whatever GetById returns for confirmation, and only a parse or service
                // exception leads back to the list.
                return View( vm);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionClassController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("classlist", "institutionclass");
            }
        }

        /// <summary>
        /// Delete instclass
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(InstitutionClass input)
        {
            try
            {
                // Soft delete: Active is cleared on the posted record and saved through
                // UpdateStatus, and a false result re-renders the confirmation view.
                input.Active = false;
                bool status = await _instclass.UpdateStatus(SetAudit(input));
                // check if everything is fine
                return !status ? View(input) : RedirectToAction("classlist", "institutionclass");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, "InstitutionClassController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }
        #endregion
        #region GENERIC METHODS
        /// <summary>
        /// Stamps both CreatedBy and UpdatedBy with the current user's email and returns the same
        /// instance, so it can wrap the argument of each service call.
        /// </summary>
        private InstitutionClass SetAudit(InstitutionClass input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }
        /// <summary>
        /// Re-evaluated on each read, so SetAudit resolves the session once for each audit field.
        /// </summary>
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
        #endregion
    }
}
