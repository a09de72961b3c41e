/*
 * Lets signed-in users list, add, edit and deactivate unit subtypes through the subtype business
 * layer. Each write action stamps the posted entity with the current user's email via SetAudit
 * before saving it. A false result shows the form again with an already-exists message, an
 * exception shows it with a general error, and success redirects to the list. The edit and delete
 * pages parse the route id as an int, and any parse or lookup failure is logged and leads back to
 * the list.
 */
using AutoMapper;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Models;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;

namespace ALVINEX.Controllers
{
    [Authorize]
    public class UnitSubTypeController : Controller
    {
        private readonly IUnitSubTypeBL _subtype;
        private readonly ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<UnitSubTypeController> _logger;
        public UnitSubTypeController(
            IUnitSubTypeBL subtype,
            ILoginSessionBL user,
            IHttpContextAccessor httpContext,
            ILogger<UnitSubTypeController> logger)
        {
            _subtype = subtype;
            _logger = logger;
            _user = user;
            _httpContext = httpContext;

        }

        [HttpGet]
        public async Task<IActionResult> UnitSubTypeList()
        {
            // The view receives whatever GetByStatus returns when given true.
            var list = await _subtype.GetByStatus(true);
            return View(list);
        }

        [HttpGet]
        public IActionResult Add()
        {
            return View("add", new UnitSubType());
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(UnitSubType input)
        {
            try
            {
                // A false result from Save brings the add-already-exists message, and the form is
                // shown again with the posted values.
                bool result = await _subtype.Save(SetAudit(input));
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                return !result ? View(input) : RedirectToAction("unitsubtypeList", "unitsubtype");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(UnitSubTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
            
        }

        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // int.Parse throws on a non-numeric or overflowing id; the catch logs it and
                // redirects to the list.
                int subtypeId = int.Parse(id);
                var subtype = await _subtype.GetById(subtypeId);
                // A loaded subtype whose UnitSubTypeId is zero or less counts as not found.
                return subtype.UnitSubTypeId <= 0 ? RedirectToAction("unitsubtypeList", "unitsubtype") : View(subtype);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(UnitSubTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("unitsubtypeList", "unitsubtype");
            }
           
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(UnitSubType input)
        {
            try
            {
                // A false result from Update shows the edit view again with the
                // update-already-exists message.
                bool result = await _subtype.Update(SetAudit(input));
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                return !result ? View("edit", input) : RedirectToAction("unitsubtypeList", "unitsubtype");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(UnitSubTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View("edit", input);
            }
           
        }

        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                int subtypeId = int.Parse(id);
                var subtype = await _subtype.GetById(subtypeId);
                return View(subtype);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(UnitSubTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("unitsubtypeList", "unitsubtype");
            }
           
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(UnitSubType input)
        {
            try
            {
                // Delete clears Active and saves it through UpdateStatus, so this action
                // deactivates the record and calls no removal.
                input.Active = false;
                UnitSubType subtype = SetAudit(input);
                bool result = await _subtype.UpdateStatus(subtype);
                return !result ? View(input) : RedirectToAction("unitsubtypeList", "unitsubtype");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(UnitSubTypeController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }
        /// <summary>
        /// Sets both CreatedBy and UpdatedBy to the user's email, changing and returning the same
        /// object. Each read of LoggedInUser is a fresh GetUser call.
        /// </summary>
        private UnitSubType SetAudit(UnitSubType input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;

            return input;
        }
        /// <summary>
        /// Looks up the session for the current HTTP context on every access.
        /// </summary>
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
    }
}
