/*
 * Serves the dashboard page and its JSON statistics endpoints, switching each query by the
 * signed-in user's role. Council users are sent to the application list before any statistics
 * load. When the user's role matches the configured practitioner role, most queries are scoped by
 * the user's PersonId; otherwise the unscoped overloads run. The current user is read afresh from
 * the HTTP context on every property access, and no action here catches exceptions.
 */
using TALTETRA;
using TALTETRA.Config;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace ALVINEX.Controllers
{
    [Authorize]
    public class DashboardController : Controller
    {
        private readonly IDashboardBL _dashboard;
        private readonly IAppConfig _config;
        private readonly ILogger<DashboardController> _logger;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILoginSessionBL _user;
        public DashboardController(ILogger<DashboardController> logger, IDashboardBL dashboard,
            IAppConfig config, ILoginSessionBL user, IHttpContextAccessor httpContext)
        {
            _user = user;
            _logger = logger;
            _config = config;
            _dashboard = dashboard;
            _httpContext = httpContext;
        }

        /// <summary>
        /// Compares the configured practitioner role id with the session's RoleId; each read of
        /// this property fetches the session again.
        /// </summary>
        private bool IsPractionerMode { get { return _config.Security.Role.Practitioner == LoggedInUser.RoleId; } }
        /// <summary>
        /// The practitioner's scope key is the session's PersonId, read only when IsPractionerMode
        /// is true.
        /// </summary>
        private long PractitionerId { get { return LoggedInUser.PersonId; } }

        [HttpGet]
        public async Task<IActionResult> Index()
        {
            // The councils check runs first, so councils never reach the statistics queries below.
            if (LoggedInUser.RoleId == _config.Security.Role.Councils)
            {
                return RedirectToAction("ApplicationList", "Application");
            }
            var stats = IsPractionerMode == true ?
                await _dashboard.GetAllTimeStatistics(this.PractitionerId) :
                await _dashboard.GetAllTimeStatistics();
            // The flag is copied onto the model so the view can tell scoped figures from
            // system-wide ones.
            stats.IsPractionerMode = IsPractionerMode;
            return View(stats);
        }


        [HttpGet]
        public async Task<JsonResult> RegistrationStatusStatistics()
        {
            var result = IsPractionerMode == true ?
                await _dashboard.GetRegistrationStatusStatistics(this.PractitionerId) :
                await _dashboard.GetRegistrationStatusStatistics();
            return Json(result);
        }

        [HttpGet]
        public async Task<JsonResult> MonthlyRegistrationStatistics()
        {
            // This endpoint has no practitioner branch, so every role gets the same unscoped
            // monthly figures.
            var result = await _dashboard.GetMonthlyRegistrationStatistics();
            return Json(result);
        }

        [HttpGet]
        public async Task<JsonResult> YearlyRegistrationStatistics()
        {
            var result = IsPractionerMode == true ?
                await _dashboard.GetYearlyRegistrationStatistics(this.PractitionerId) :
                await _dashboard.GetYearlyRegistrationStatistics();
            return Json(result);
        }

        [HttpGet]
        public async Task<JsonResult> InstitutionTypeStatistics()
        {
            var result = IsPractionerMode == true ?
                await _dashboard.GetInstitutionTypeStatistics(this.PractitionerId) :
                await _dashboard.GetInstitutionTypeStatistics();
            return Json(result);
        }
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
    }
}
