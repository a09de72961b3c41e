/*
 * Serves the city screens: a list of active cities, JSON lookups of provinces by country and
 * cities by province, and add, edit and soft-delete forms. Each action that shows a form first
 * calls SetViewBag to fill the country and province dropdowns. Each write passes the bound City
 * through SetAudit, which stamps the signed-in user's email on it before the ICityBL call.
 * Failures are logged and answered by showing the form again or redirecting to the list.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using TALTETRA;

namespace ALVINEX.Controllers
{
    [Authorize]
    public class CityController : Controller
    {
        private readonly TALTETRA.Security.ILoginSessionBL _user;
        private readonly ICityBL _city;
        private readonly ICountryBL _country;
        private readonly IProvinceBL _province;
        private readonly Microsoft.AspNetCore.Http.IHttpContextAccessor _httpContext;
        private readonly ILogger<CityController> _logger;
        public CityController(IProvinceBL province, ICountryBL country, ICityBL city,
        TALTETRA.Security.ILoginSessionBL user,
        Microsoft.AspNetCore.Http.IHttpContextAccessor httpContext,
        ILogger<CityController> logger)
        {
            _user = user;
            _city = city;
            _logger = logger;
            _country = country;
            _province = province;
            _httpContext = httpContext;
        }

        [HttpGet]
        public async Task<IActionResult> CityList()
        {
           // Passing true limits the list to active cities, so cities deactivated by Delete no
           // longer appear here.
           List<City> result = await _city.GetByStatus(true);
           return View(result);
        }

        /// <summary>
        /// Returns the active provinces of a country as JSON, using the same query SetViewBag uses
        /// for the province dropdown.
        /// </summary>
        [HttpGet]
        public async Task<JsonResult> GetProvinceList(int countryId)
        {
           List<Province> result = await _province.GetByCountry(countryId, true);
           return Json(result);
        }

        [HttpGet]
        public async Task<JsonResult> GetCityList(int provinceId)
        {
           List<City> result = await _city.GetByProvince(provinceId, true);
           return Json(result);
        }

        /// <summary>
        /// Countries are always loaded, but provinces only when countryId is given; otherwise the
        /// list is empty, so a fresh Add form shows no provinces. The optional ids become the
        /// selected values of each SelectList: SetViewBag(3, 12) lists the provinces of country 3
        /// with province 12 preselected.
        /// </summary>
        private async Task SetViewBag(int? countryId = null, int? provinceId = null)
        {
            List<Country> countryList = await _country.GetByStatus(true);
            List<Province> provinceList = countryId.HasValue ? await _province.GetByCountry(countryId.Value, true) : new List<Province>();
            ViewBag.CountryList = new Microsoft.AspNetCore.Mvc.Rendering.SelectList(countryList, "CountryId", "CountryName", countryId);
            ViewBag.ProvinceList = new Microsoft.AspNetCore.Mvc.Rendering.SelectList(provinceList, "ProvinceId", "ProvinceName", provinceId);
        }

        [HttpGet]
        public async Task<IActionResult> Add () {
            await SetViewBag();
            return View("add", new City());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(City input)
        {
            try
            {
                // SetAudit changes and returns the same input instance. A false result is shown as
                // the already-exists message, and the form comes back with its dropdowns rebuilt
                // for the posted country and province. A true result redirects to the list.
                bool isSaved = await _city.Save(SetAudit(input));
                if (!isSaved) await SetViewBag(input.CountryId, input.ProvinceId);
                ModelState.AddModelError("", isSaved ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                return !isSaved ? View(input) : RedirectToAction("citylist", "city");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(CityController));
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
                // int.Parse throws on a non-numeric id, and the catch turns that into a redirect
                // to the list. A CityId of zero or less is handled as not found.
                int itemId = int.Parse(id);
                TALTETRA.City result = await _city.GetById(itemId);
                if(result.CityId > 0)
                {
                    await SetViewBag(result.CountryId, result.ProvinceId);
                    return View(result);
                }
                return RedirectToAction("citylist", "city");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(CityController), id);
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("citylist", "city");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(TALTETRA.City input)
        {
            try
            {
                // Follows the same flow as Add, but calls Update and uses the
                // update-already-exists message.
                bool isUpdated = await _city.Update(SetAudit(input));
                if (!isUpdated) await SetViewBag(input.CountryId, input.ProvinceId);
                ModelState.AddModelError("", isUpdated ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                return !isUpdated ? View("edit", input) : RedirectToAction("citylist", "city");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(CityController), input);
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                await SetViewBag(countryId: input.CountryId, provinceId: input.ProvinceId);
                return View("edit", input); 
            }
        }

        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                int itemId = int.Parse(id);
                TALTETRA.City result = await _city.GetById(itemId);
                // The dropdowns are filled from the stored city's own country and province.
                await SetViewBag(result.CountryId, result.ProvinceId);
                return View(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(CityController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("citylist", "city");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(TALTETRA.City input)
        {
            try
            {
                // This is a soft delete: Active is cleared and UpdateStatus stores it along with
                // the audit fields. The record stays, but it no longer appears in CityList.
                input.Active = false;
                TALTETRA.City request = SetAudit(input);
                bool isDeleted = await _city.UpdateStatus(request);
                return !isDeleted ? View(input) : RedirectToAction("citylist", "city");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(CityController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input); 
            }
        }

        private City SetAudit(City input)
        {
            // Both CreatedBy and UpdatedBy get the current user's email on every add, edit and
            // delete. Each read of LoggedInUser resolves the session again.
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }


        /// <summary>
        /// Resolves the login session from the current request through ILoginSessionBL on every
        /// access.
        /// </summary>
        private TALTETRA.Security.LoginSession LoggedInUser
        {
            get { return _user.GetUser(_httpContext.HttpContext); }
        }

    }
}
