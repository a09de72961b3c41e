/*
 * Lists institution renewals for signed-in users: users with the configured Administrator or
 * SecretaryGeneral role id see every renewal, and everyone else sees only their own. Role checks
 * and the person id all read the login session from the current request.
 */
using System.Threading.Tasks;
using TALTETRA;
using TALTETRA.Config;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace ALVINEX.Controllers
{
    [Authorize]
    public class RenewalController : Controller
    {
        private readonly ILoginSessionBL _user;
		private readonly IAppConfig _config;
		private readonly IInstitutionRenewalBL _renewal;
        private readonly IHttpContextAccessor _httpContext;
        public RenewalController(ILoginSessionBL user, IAppConfig config, IHttpContextAccessor httpContext, IInstitutionRenewalBL renewal)
        {
            _user = user;
            _config = config;
            _renewal = renewal;
            _httpContext = httpContext;
        }

		private bool IsAdministrator
		{
			get
			{
				return this.LoggedInUser.RoleId == this._config.Security.Role.Administrator;
			}
		}
        private bool IsSG
        {
            get
            {
                return this.LoggedInUser.RoleId == this._config.Security.Role.SecretaryGeneral;
            }
        }

        [HttpGet]
        public async Task<IActionResult> RenewalList()
        {
            long currentuser = this.LoggedInUser.PersonId;

            // Either role check picks GetAllRenewals; otherwise GetRenewals filters by the
            // caller's person id.
            var renewals = IsAdministrator||IsSG ? await this._renewal.GetAllRenewals() : await this._renewal.GetRenewals(currentuser);
            // Only the administrator flag reaches the view, so IsSG users get the full list with
            // IsAdmin false.
            ViewBag.IsAdmin = IsAdministrator;
            return View(renewals);
        }


		private LoginSession LoggedInUser
		{
			get
			{
				// Fetched anew on each access and not cached, so RenewalList reads the session up
				// to three times.
				return this._user.GetUser(_httpContext.HttpContext);
			}
		}
	}
}
