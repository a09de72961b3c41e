/*
 * Lists, adds, edits and soft-deletes countries for signed-in users by passing each request to the
 * injected country business layer and choosing a view or a redirect to the country list from the
 * boolean or model it returns. Every write first goes through SetAudit, which stamps the current
 * user's email on the record, and that user is looked up from the live HTTP context each time it
 * is read. Deleting only marks the record inactive, and the list shows active records alone, so a
 * deleted country drops out of the list while its row remains.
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
    public class CountryController : Controller
    {
        private readonly ICountryBL _country;
        private readonly ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<CountryController> _logger;
        public CountryController(ICountryBL country, ILoginSessionBL user, IHttpContextAccessor httpContext, ILogger<CountryController> logger)
        {
            _country = country;
            _logger = logger;
            _user = user;
            _httpContext = httpContext;
        }

        [HttpGet]
        public async Task<IActionResult> CountryList()
        {
            // Passing true asks for active countries only, which is what hides records deactivated
            // by the Delete POST.
            var result = await _country.GetByStatus(true);
            return View(result);
        }

        [HttpGet]
        public IActionResult Add()
        {
            var model = new Country();
            // An empty Country backs the blank form; the POST below redisplays with View(input),
            // which resolves the view from its action name.
            return View("add", model);
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(Country input)
        {
            try
            {
                var res = await _country.Save(SetAudit(input));
                // A false result is shown as an already-exists error under the model-wide key and
                // the posted input is redisplayed; a true result redirects to the list instead.
                ModelState.AddModelError("", res ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                return !res ? View(input) : RedirectToAction("countrylist", "country");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(CountryController));
                // Here the general error travels through ViewBag, whereas the other actions add it
                // to ModelState.
                ViewBag.ErrorMessage = SystemMessages.Message.ErrorMessage;
                return View(input);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // A null or non-numeric id, such as "abc", makes int.Parse throw and the catch
                // redirects to the list; "12" simply becomes 12.
                var cid = int.Parse(id);
                var model = await _country.GetById(cid);
                // A returned model with an id of zero or less counts as not found and redirects to
                // the list.
                return model.CountryId > 0 ? View(model) :
                    RedirectToAction("countrylist", "country");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(CountryController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("countrylist", "country");
            }
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(Country input)
        {
            try
            {
                var res = await _country.Update(SetAudit(input));
                // A false update result redisplays the edit view with the already-exists message
                // and the user's input kept.
                ModelState.AddModelError("", res ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                return !res ? View("edit", input) : RedirectToAction("countrylist", "country");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(CountryController));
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
                var model = await _country.GetById(cid);
                // Unlike Edit, the fetched model goes straight to the confirmation view without an
                // id check.
                return View(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(CountryController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("countrylist", "country");
            }
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(Country input)
        {
            try
            {
                // Clearing Active before UpdateStatus makes this a soft delete.
                input.Active = false;
                var res = await _country.UpdateStatus(SetAudit(input));
                return !res ? View(input) : RedirectToAction("countrylist", "country");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(CountryController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        private Country SetAudit(Country input)
        {
            // Both audit fields get the same email; the passed instance is changed in place and
            // returned, and each LoggedInUser read calls GetUser again.
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
    }
}
