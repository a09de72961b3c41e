/*
 * Serves the fee administration pages, where fee records are listed, added, edited and
 * soft-deleted through the injected IFeeBL service. GET form actions load the record and fill the
 * dropdown lists through SetViewBags. Each POST first stamps the record with the logged-in user's
 * email via SetAudit, then hands it to the service. A true result redirects to the fee list. A
 * false result or an exception re-renders the form with a model-level error, using ErrorView so
 * that the dropdowns are rebuilt.
 */
using TALTETRA;
using TALTETRA.Security;
using ALVINEX;
using ALVINEX.Controllers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace ALVINEX.Controllers
{
	
	[Authorize]
	public class FeeController : Controller
    {
        private readonly IFeeBL _fee;
        private readonly IFeeCategoryBL _category;
        private readonly ICurrencyBL _currency;
        private readonly IInstitutionSubTypeBL _subType;
        private readonly IInstitutionClassBL _instclass;
        private readonly ILoginSessionBL _user;
        private readonly IUnitSubTypeBL _unitSubType;
        private readonly Microsoft.AspNetCore.Http.IHttpContextAccessor _httpContext;
        private readonly Microsoft.Extensions.Logging.ILogger<FeeController> _logger;

        public FeeController(IFeeBL fee, IFeeCategoryBL category, ICurrencyBL currency, ILoginSessionBL user,
            IInstitutionClassBL instclass, IInstitutionSubTypeBL subType, IUnitSubTypeBL unitSubType,
            Microsoft.AspNetCore.Http.IHttpContextAccessor httpContext, Microsoft.Extensions.Logging.ILogger<FeeController> logger)
        {
            _fee = fee;
            _user = user;
            _subType = subType;
            _category = category;
            _currency = currency;
            _instclass = instclass;
            _unitSubType = unitSubType;
            _logger = logger;
            _httpContext = httpContext;
        }

        #region GETS
        /// <summary>
        /// Fee list
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<IActionResult> FeeList()
        {
            // Passes true to GetByStatus, which is the flag value that the Delete POST clears by
            // setting Active to false.
            var recordList = await _fee.GetByStatus(true);
            return View(recordList);
        }

        // SET VIEW BAGS
        private async Task SetViewBags(int? categoryId = null, int? currencyId = null, int? classId = null, int? subtypeId = null, int? unitSubtypeId = null)
        {
            // The five lookups run one after another, each loading records with status true, and
            // all of them finish before any SelectList is built.
            List<FeeCategory> catList = await _category.GetByStatus(true);
            List<Currency> currList = await _currency.GetByStatus(true);
            List<InstitutionClass> classList = await _instclass.GetByStatus(true);
            List<InstitutionSubType> subTypeList = await _subType.GetByStatus(true);
            List<UnitSubType> unitSubtypeList = await _unitSubType.GetByStatus(true);

            // The string arguments name the value and text properties of each lookup type, and the
            // last argument preselects an option, so a null id leaves nothing selected.
            ViewBag.CategoryList = new SelectList(catList, "CategoryId", "CategoryName", categoryId);
            ViewBag.CurrencyList = new SelectList(currList, "CurrencyId", "DisplayText", currencyId);
            ViewBag.InstitutionClassList = new SelectList(classList, "InstitutionClassId", "InstitutionClassName", classId);
            ViewBag.InstitutionSubTypeList = new SelectList(subTypeList, "InstitutionSubTypeId", "InstitutionSubTypeName", subtypeId);
            ViewBag.UnitSubTypeList = new SelectList(unitSubtypeList, "UnitSubTypeId", "UnitSubTypeName", unitSubtypeId);
        }
        /// <summary>
        /// To add fee
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<IActionResult> Add()
        {
            // Called with no ids, so every dropdown opens with nothing preselected.
            await SetViewBags();
            var vm = new Fee();
            return View("add", vm);
        }
        #endregion

        #region POST

        /// <summary>
        /// Add fee
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(Fee input)
        {
            try
            {
                // SetAudit changes the posted object and returns that same instance, so Save
                // receives the stamped record.
                bool status = await _fee.Save(SetAudit(input));
                // A model-level error is added in both branches: on success its text is empty and
                // the redirect follows, and on failure it carries the already-exists message.
                ModelState.AddModelError("", status ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                // check if everything is fine
                return status ? RedirectToAction("feelist","fee") : await ErrorView("add", input);
            }
            catch (Exception ex)
            {
                // The exception is logged with the shared error template and the controller name,
                // while the user sees only the generic error message.
                _logger.LogError(AppLogging.ErrorTemplate, ex, "FeeController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return await ErrorView("add", input);
            }   
        }
        #endregion

        /// <summary>
        /// Re-renders a failed add or edit form with the posted data. Only the category and
        /// currency dropdowns keep their selection, because the class, subtype and unit subtype ids
        /// are passed as null.
        /// </summary>
        private async Task<IActionResult> ErrorView(string viewName, Fee input)
        {
            await SetViewBags(input.CategoryId, input.CurrencyId, null, null, null);
            return View(viewName, input);
        }

        /// <summary>
        /// To edit fee
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // int.Parse throws on a non-numeric or out-of-range id such as "abc" or
                // "99999999999", and the catch then logs it and redirects to the fee list.
                int feeId = int.Parse(id);
                var vm = await _fee.GetById(feeId);
                // All five stored ids are passed, so the edit form opens with each dropdown set to
                // the record's current value.
                await SetViewBags(vm.CategoryId, vm.CurrencyId, vm.InstitutionClassId, vm.InstitutionSubTypeId, vm.UnitSubTypeId);
                // A FeeId of 0 or less is treated as no record found and sends the user back to
                // the list.
                return vm.FeeId > 0 ? View(vm) : RedirectToAction("feelist", "fee");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, "FeeController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("feelist", "fee");
            }
        }
        /// <summary>
        /// Update fee
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(Fee input)
        {
            try
            {
                bool status = await _fee.Update(SetAudit(input));
                ModelState.AddModelError("", status ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                // check if everything is fine
                return status ? RedirectToAction("feelist","fee") : await ErrorView("edit", input);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, "FeeController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return await ErrorView("edit", input);
            }
        }

        #region DELETE
        /// <summary>
        /// To delete fee
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                int feeId = int.Parse(id);
                var vm = await _fee.GetById(feeId);
                // Loads the same data as the Edit GET, except that the unit subtype list gets no
                // preselected value.
                await SetViewBags(vm.CategoryId, vm.CurrencyId, vm.InstitutionClassId, vm.InstitutionSubTypeId, null);
                return vm.FeeId > 0 ? View(vm) : RedirectToAction("feelist", "fee");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, "FeeController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("feelist", "fee");
            }
        }

        /// <summary>
        /// Delete fee
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(Fee input)
        {
            try
            {
                // Deletion is soft: Active is cleared on the posted record and saved through
                // UpdateStatus, and no removal call is made here.
                input.Active = false;
                bool status = await _fee.UpdateStatus(SetAudit(input));
                // check if everything is fine
                return status ? RedirectToAction("feelist","fee") : View(input);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, "FeeController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }
        #endregion

        #region GENERIC METHODS
        /// <summary>
        /// Writes the current user's email into both CreatedBy and UpdatedBy and returns the same
        /// instance, so it can wrap the argument of each service call.
        /// </summary>
        private Fee SetAudit(Fee input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }

        /// <summary>
        /// Evaluated on every read, so SetAudit resolves the session twice, once for each audit
        /// field.
        /// </summary>
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
        #endregion
    }
}
