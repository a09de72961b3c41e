/*
 * Handles the user administration pages: listing users, and adding or editing a person together
 * with their login and email details. SetViewBags puts the dropdowns for roles, email types and
 * login statuses into ViewBag. ViewBag starts empty on each request, so every failed post shows
 * its form again through ErrorView, which rebuilds those lists. SetAudit stamps each write with
 * the signed-in user's email before it is passed to the person business layer.
 */
using TALTETRA;
using TALTETRA.Config;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace ALVINEX.Controllers
{
    [Authorize]
    public class ProfileController : Controller
    {
        private readonly IPersonBL _person;
        private readonly IRoleBL _role;
        private readonly IAppConfig _config;
        private readonly IEmailTypeBL _emailType;
        private readonly ILoginSessionBL _user;
        private readonly ILoginStatusBL _status;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<ProfileController> _logger;

        public ProfileController(IPersonBL person, IRoleBL role,
            IAppConfig config, IEmailTypeBL emailType, ILoginSessionBL user, ILoginStatusBL status, IHttpContextAccessor httpContext, ILogger<ProfileController> logger)
        {
            _user = user;
            _role = role;
            _config = config;
            _person = person;
            _status = status;
            _emailType = emailType;
            _logger = logger;
            _httpContext = httpContext;
        }
        /// <summary>
        /// Carries no HTTP verb attribute, so it answers any method. It shows the users returned by
        /// the person business layer.
        /// </summary>
        public async Task<IActionResult> UserList()
        {   
            return View(await _person.GetUsers());
        }
        /// <summary>
        /// The role list is always built. The email type list is built only in add mode and the
        /// status list only in edit mode, so emailTypeId is ignored when editMode is true and
        /// statusId when it is false. Each id preselects its option, and a null leaves none
        /// selected.
        /// </summary>
        private async Task SetViewBags(bool editMode, int? roleId = null, int? emailTypeId = null, int? statusId = null)
        {
            ViewBag.RoleList = new SelectList(await _role.GetByStatus(true), "RoleId", "RoleName", roleId);
            if (!editMode)
            {
                ViewBag.EmailTypeList = new SelectList(await _emailType.GetByStatus(true), "EmailTypeId", "EmailTypeName", emailTypeId);
            }
            if (editMode)
            {
                ViewBag.StatusList = new SelectList(await _status.GetByStatus(true), "StatusId", "StatusName", statusId);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Add()
        {
            //load any necessary domain info
            await SetViewBags(false);
            Person input = new();

            return View("add", input);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(Person input)
        {
            try
            {
                input = SetAudit(input);
                // Save yields a nullable id. A lifted comparison such as null > 0 is false, so a
                // null, zero or negative id all count as failure and are reported as an existing
                // user.
                long? personId = await _person.Save(input);              
                if (personId > 0)
                {
                    return RedirectToAction("userlist", "profile");
                }
                ModelState.AddModelError("", SystemMessages.Message.AddAlreadyExist);
                return await ErrorView(input, false);

            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(ProfileController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);               
                return await ErrorView(input, false);
            }
        }
        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                int personId = int.Parse(id);
                Person result = await _person.GetById(personId);
                // The lists are built before the PersonId check. If the returned person has no
                // Login or Email object, reading these ids throws, and the catch redirects to the
                // list.
                await SetViewBags(true, statusId: result.Login.StatusId, emailTypeId: result.Email.EmailTypeId, roleId: result.Login.RoleId);
                return result.PersonId > 0 ? View(result) : RedirectToAction("userlist", "profile");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(ProfileController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("userlist", "profile");
            }
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(Person input)
        {
            try
            {
                input = SetAudit(input);
                bool result = await _person.Update(input);
               
                // Only an explicit true redirects. Anything else keeps the user on the edit form
                // with the update-failed message.
                if (result == true)
                {
                    return RedirectToAction("userlist", "profile");
            }
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.UpdateFailed);
                return await ErrorView(input, true);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(ProfileController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return await ErrorView(input, true);
            }
        }

        /// <summary>
        /// Preselects the role, email type and status from the submitted data. Email is read with
        /// ?. so a missing email object gives no preselection, but Login must be present or this
        /// call throws.
        /// </summary>
        private async Task<IActionResult> ErrorView(Person input, bool editMode)
        {
            await SetViewBags(editMode, input.Login.RoleId, input.Email?.EmailTypeId, input.Login.StatusId);            
            return View(editMode ? "edit" : "add", input);
        }

        private IActionResult AccessDenied()
        {
            return View("Permission");
        }


        /// <summary>
        /// Sets both audit fields to the current user's email and returns the same instance, which
        /// lets Add and Edit reassign input to the result.
        /// </summary>
        private Person SetAudit(Person input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }

        /// <summary>
        /// Looked up from the current request's HttpContext on every read.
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
