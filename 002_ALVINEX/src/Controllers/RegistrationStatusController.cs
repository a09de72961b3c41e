/*
 * Serves signed-in MVC pages that list, add, edit and deactivate registration status records,
 * passing every read and write to the injected IRegistrationStatusBL. Before each write, SetAudit
 * stamps the record with the email of the session user, which LoggedInUser looks up from the
 * current HttpContext through ILoginSessionBL. A write that returns true redirects to StatusList.
 * A false result or an exception shows the form again with a model error. Exceptions are logged
 * under Startup.EventId before a generic message is shown.
 */
using System;
using System.Threading.Tasks;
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
    /// Authorize on the class applies to every action, so LoggedInUser is only read during
    /// authenticated requests.
    /// </summary>
    [Authorize]
    public class RegistrationStatusController : Controller
    {
        private readonly IRegistrationStatusBL _status;
        private readonly ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<RegistrationStatusController> _logger;
        public RegistrationStatusController(IRegistrationStatusBL registrationstatus,  ILoginSessionBL user, IHttpContextAccessor httpContext, ILogger<RegistrationStatusController> logger)
        {
            _status = registrationstatus;
            _logger = logger;
            _user = user;
            _httpContext = httpContext;
          
        }
        [HttpGet]
        public async Task<IActionResult> StatusList()
        {
            // The true argument goes straight to the business layer, and the view receives
            // whatever collection comes back.
            var list = await _status.GetByStatus(true);
            return View(list);
        }

        [HttpGet]
        public IActionResult Add()
        {
            // A new, empty model gives the add form a non-null object to bind against.
            return View("add", new RegistrationStatus());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(RegistrationStatus input)
        {
            try
            {
                // SetAudit changes input in place and returns it, so the redisplayed form model
                // also carries the audit fields. A false result is reported as the record already
                // existing.
                bool result = await this._status.Save(SetAudit(input));

                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                if (!result)
                {
                    return View(input);
                }
                else
                {
                    return RedirectToAction("statuslist", "registrationstatus");
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "RegistrationStatusController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }


        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // int.Parse throws on a null or non-numeric id such as "abc", and the catch below
                // turns that into a redirect to the list.
                int statusid = int.Parse(id);

                RegistrationStatus result = await this._status.GetById(statusid);
                // A StatusId of zero or less counts as not found.
                if (result.StatusId <= 0)
                {
                    return RedirectToAction("statuslist", "registrationstatus");
                }
                return View(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "RegistrationStatusController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("statuslist", "registrationstatus");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(RegistrationStatus input)
        {
            try
            {
               
                // Here a false result from Update is reported as UpdateAlreadyExist instead of
                // AddAlreadyExist.
                bool result = await this._status.Update(SetAudit(input));

             
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                if (!result)
                {
                    return View("edit", input);
                }
                else
                {
                    return RedirectToAction("statuslist", "registrationstatus");
                }


            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "RegistrationStatusController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View("edit", input);
            }
        }


        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                int statusid = int.Parse(id);

                // Unlike Edit, there is no StatusId check here, so the confirmation view gets the
                // record exactly as GetById returns it.
                RegistrationStatus result = await this._status.GetById(statusid);

                return View(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "RegistrationStatusController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("statuslist", "registrationstatus");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(RegistrationStatus input)
        {
            try
            {
                // The record is not removed. Active is cleared and saved through UpdateStatus, so
                // the row stays in the store as inactive.
                input.Active = false;
                var status = SetAudit(input);
                bool result = await this._status.UpdateStatus(status);

                // On a false result no model error is added, so the form comes back without a
                // message.
                if (!result)
                {
                    return View(input);
                }
                else
                {
                    return RedirectToAction("statuslist", "registrationstatus");
                }


            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "RegistrationStatusController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        /// <summary>
        /// Writes the same email into both CreatedBy and UpdatedBy on every call, whether the
        /// action is add, edit or delete.
        /// </summary>
        private RegistrationStatus SetAudit(RegistrationStatus input)
        {
            input.CreatedBy = this.LoggedInUser.EmailAddress;
            input.UpdatedBy = this.LoggedInUser.EmailAddress;
            return input;
        }
        /// <summary>
        /// Resolved again on each access, so SetAudit's two reads call GetUser twice for each
        /// write.
        /// </summary>
        private LoginSession LoggedInUser
        {
            get
            {
                return this._user.GetUser(_httpContext.HttpContext);
            }
        }
    } // class
} // ns
