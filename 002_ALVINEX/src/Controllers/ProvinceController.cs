/*
 * Serves the province admin pages: a list, add, edit and a soft delete, plus a JSON endpoint that
 * returns the provinces of a country. Forms that pick a country rely on SetViewBag to place the
 * country dropdown in ViewBag. The GET add, edit and delete actions call it first, and so do
 * failed add and edit posts, passing the province's CountryId to preselect it. SetAudit stamps
 * each write with the signed-in user's email before it goes to the province business layer.
 * Success redirects to the list, and failure shows the form again with a message.
 */
using TALTETRA;
using TALTETRA.Config;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging;

namespace ALVINEX.Controllers
{
    [Authorize]
    public class ProvinceController : Controller
    {
        private readonly IProvinceBL _province;
        private readonly ICountryBL _country;
        private readonly ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<ProvinceController> _logger;

        public ProvinceController(IProvinceBL province, ICountryBL country, ILoginSessionBL user, IHttpContextAccessor httpContext, ILogger<ProvinceController> logger)
        {
            _logger = logger;
            _country = country;
            _province = province;
            _user = user;
            _httpContext = httpContext;
        }

        [HttpGet]
        public async Task<IActionResult> ProvinceList()
        {
            return View(await _province.GetByStatus(true));
        }

        /// <summary>
        /// Returns data rather than a view: the provinces of the given country fetched with flag
        /// true, serialised as JSON. If the request carries no countryId, it binds to 0.
        /// </summary>
        [HttpGet]
        public async Task<JsonResult> GetProvinceList(int countryId)
        {
            return Json(await _province.GetByCountry(countryId, true));
        }

        /// <summary>
        /// Country options are those fetched with flag true. countryId preselects one, and null
        /// leaves none selected.
        /// </summary>
        private async Task SetViewBag(int? countryId = null)
        {
            ViewBag.CountryList = new SelectList(await _country.GetByStatus(true), "CountryId", "CountryName", countryId);
        }

        [HttpGet]
        public async Task<IActionResult> Add()
        {
            //load any nesscary domain info
            await SetViewBag();
            Province input = new();
            return View("add", input);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(Province input)
        {
            try
            {
                bool result = await _province.Save(SetAudit(input));
                // ViewBag starts empty on each request, so the country list is rebuilt only when
                // the form is about to be shown again.
                if (!result) await SetViewBag(input.CountryId);

                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                return !result ? View(input) : RedirectToAction("provincelist", "province");
               

            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(ProvinceController));
                // Unlike the other failure paths, this error text goes into ViewBag.ErrorMessage
                // rather than ModelState, so the add view has to read it from there.
                ViewBag.ErrorMessage = SystemMessages.Message.ErrorMessage;
                await SetViewBag(input.CountryId);
                return View(input);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                int provinceId = int.Parse(id);
                Province result = await _province.GetById(provinceId);
                // A ProvinceId of zero or less counts as not found. The country list is built only
                // when the form will actually render.
                if (result.ProvinceId > 0)
                {
                    //load any nesscary domain info
                    await SetViewBag(result.CountryId);
                    return View(result);
                }
                return RedirectToAction("provincelist", "province");
            }
            catch (Exception ex)
            {
                // The raw id is passed to the logger as an argument alongside the exception.
                _logger.LogError(Startup.EventId, ex, nameof(ProvinceController), id);
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("provincelist", "province");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(Province input)
        {
            try
            {
                bool result = await _province.Update(SetAudit(input));
                // As in Add, only the failed path shows the form again, so only that path needs
                // the country list.
                if (!result) await SetViewBag(input.CountryId);

                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                return !result ? View("edit", input) : RedirectToAction("provincelist", "province");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(ProvinceController), input);
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                await SetViewBag(input.CountryId);
                return View("edit", input);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                int provinceId = int.Parse(id);
                Province result = await _province.GetById(provinceId);
                // The delete confirmation view receives the country list with the province's own
                // country preselected.
                await SetViewBag(result.CountryId);
                return View(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(ProvinceController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("provincelist", "province");
            }
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(Province input)
        {
            try
            {
                // Soft delete: the row is kept with Active set to false, and UpdateStatus saves
                // that flag together with the audit fields.
                input.Active = false;
                bool result = await _province.UpdateStatus(SetAudit(input));
                return !result ? View(input) : RedirectToAction("provincelist", "province");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(ProvinceController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        /// <summary>
        /// Fills both audit fields with the current user's email on the same instance that it
        /// returns.
        /// </summary>
        private Province SetAudit(Province input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }

        /// <summary>
        /// Re-read from the current request's HttpContext on every access.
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
