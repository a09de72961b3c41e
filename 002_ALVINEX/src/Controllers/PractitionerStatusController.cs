/*
 * Lets signed-in users list, add, edit and retire practitioner status records through MVC views
 * backed by IPractitionerStatusBL. Each form POST stamps the current user's email into CreatedBy
 * and UpdatedBy through SetAudit, then calls the matching business-layer save. Success redirects
 * to the StateList page, and failure shows the form again. Deleting keeps the row: Active is set
 * to false and the record goes through UpdateStatus.
 */
using AutoMapper;
using TALTETRA;
using TALTETRA.Security;
using ALVINEX.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Data;
using Microsoft.Extensions.Logging;

namespace ALVINEX.Controllers
{
    [Authorize]
    public class PractitionerStatusController : Controller
    {
        private readonly IPractitionerStatusBL _status;
        private readonly ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<PractitionerStatusController> _logger;

        public PractitionerStatusController(
            IPractitionerStatusBL status, 
            ILoginSessionBL user, 
            IHttpContextAccessor httpContext,
            ILogger<PractitionerStatusController> logger)
        {
            _status = status;
            _logger = logger;
            _user = user;
            _httpContext = httpContext;
        }

        [HttpGet]
        public async Task<IActionResult> StateList()
        {
            var model = await _status.GetByStatus(true);

            return View(model);
        }

        [HttpGet]
        public IActionResult Add()
        {
            return View("add", new PractitionerStatus());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(PractitionerStatus input)
        {
            bool isSaved;

            try
            {
                // Save returning false is reported as the already-exists message, so any rejection
                // by the business layer reads that way to the user.
                isSaved = await _status.Save(this.SetAudit(input));


                // On success an empty-string error is still added, but the redirect that follows
                // starts a new request and the ModelState entry does not reach the list page.
                ModelState.AddModelError("", isSaved ? string.Empty : SystemMessages.Message.AddAlreadyExist);

                return (!isSaved) ? View(input) : RedirectToAction("statelist", "practitionerstatus");

            }
            catch (Exception e)
            {
                _logger.LogError(Startup.EventId, e, "PractitionerStatusController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // A non-numeric id throws and the catch sends the user back to the list. A
                // StatusId of 0 or less from GetById also redirects there instead of showing the
                // form.
                int statusId = int.Parse(id);

                var model = await _status.GetById(statusId);

                return (model.StatusId <= 0) ? RedirectToAction("statelist", "practitionerstatus") : View(model);
            }
            catch (Exception e)
            {
                _logger.LogError(Startup.EventId, e, "PractitionerStatusController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("statelist", "practitionerstatus");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(PractitionerStatus input)
        {
            bool isSaved;

            try
            {
                // Update returning false is shown as the update-already-exists message on the edit
                // view, with the posted values kept.
                isSaved = await _status.Update(this.SetAudit(input));

                ModelState.AddModelError("", isSaved ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);

                return (!isSaved) ? View("edit", input) : RedirectToAction("statelist", "practitionerstatus");

            }
            catch (Exception e)
            {
                _logger.LogError(Startup.EventId, e, "PractitionerStatusController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                // If an exception is thrown, the input is shown again in the edit view.
                return View("edit", input);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                int statusId = int.Parse(id);

                var model = await _status.GetById(statusId);

                return View(model);
            }
            catch (Exception e)
            {
                _logger.LogError(Startup.EventId, e, "PractitionerStatusController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("statelist", "practitionerstatus");
            }
        }

        /// <summary>
        /// The posted record is stamped, Active is set to false, and UpdateStatus stores it. When
        /// UpdateStatus returns false, the delete view is shown again with no error message added.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(PractitionerStatus input)
        {
            try
            {
                var data = SetAudit(input);
                data.Active = false;

                var isSaved = await _status.UpdateStatus(data);

                return (!isSaved) ? View(input) : RedirectToAction("statelist", "practitionerstatus");
            }
            catch (Exception e)
            {
                _logger.LogError(Startup.EventId, e, "PractitionerStatusController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        /// <summary>
        /// Changes the given instance in place and returns it. Every save path, add and edit alike,
        /// writes the current user into both CreatedBy and UpdatedBy.
        /// </summary>
        private PractitionerStatus SetAudit(PractitionerStatus input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }

        private LoginSession LoggedInUser
        {
            get
            {
                // Reads the session user from the current request on each access, so SetAudit
                // calls GetUser twice.
                return _user.GetUser(_httpContext.HttpContext);
            }
        }
    }
}
