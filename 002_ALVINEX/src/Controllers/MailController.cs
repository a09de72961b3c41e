/*
 * Manages mail templates in an MVC controller. The list, add, edit and soft-delete screens call
 * the IMailTemplateBL layer, and a JSON endpoint passes staff notifications to IStaffNotifyBL.
 * Every write goes through SetAudit first, which stamps the current login session's email address
 * as both creator and updater. The add and edit forms need a dropdown of master templates, so
 * SetViewBags must run before any of those views is rendered or shown again. Caught failures are
 * logged with Startup.EventId and shown as a model error, or they redirect to the list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Logging;
using TALTETRA.Notify.Interfaces;
using TALTETRA.Security;
using System;
using System.Threading.Tasks;
using MailCommunication;

namespace ALVINEX.Controllers
{
    /// <summary>
    /// Applies to every action, including the NotifyStaff endpoint, so each request needs an
    /// authenticated user.
    /// </summary>
    [Authorize]
    public class MailController : Controller
    {
        private readonly IMailTemplateBL _mail;
        private readonly ILoginSessionBL _user;
        /// <summary>
        /// Used only by LoggedInUser, which resolves the session from the current request's
        /// context.
        /// </summary>
        private readonly IHttpContextAccessor _httpContext;
        private readonly IStaffNotifyBL _staffNotify;
        private readonly ILogger<MailController> _logger;

        public MailController(IMailTemplateBL mail, ILoginSessionBL user, IHttpContextAccessor httpContext, ILogger<MailController> logger, IStaffNotifyBL staffNotify)
        {
            _mail = mail;
            _logger = logger;
            _user = user;
            _httpContext = httpContext;
            _staffNotify = staffNotify;
        }

        /// <summary>
        /// Fills ViewBag.TemplateList with a SelectList whose values are MailId and whose texts are
        /// MailName; templateId marks the preselected entry, and the default null leaves none
        /// selected.
        /// </summary>
        private async Task SetViewBags(int? templateId = null)
        {
            var templateList = await _mail.GetMasterTemplates(true, true);
            ViewBag.TemplateList = new SelectList(templateList, "MailId", "MailName", templateId);
        }

        [HttpGet]
        public async Task<IActionResult> MailList()
        {
            var result = await _mail.GetByStatus(true);
            return View(result);
        }

        [HttpGet]
        public async Task<IActionResult> Add()
        {
            await SetViewBags();
            // A new form starts with Active set to true.
            return View("add", new MailTemplate() { Active = true });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(MailTemplate input)
        {
            try
            {
                // The record is made active whatever the form posted.
                input.Active = true;
                var result = await _mail.Save(SetAudit(input));
                if (!result)
                {
                    // A form shown again needs the dropdown again, because ViewBag is not carried
                    // over from the GET request that first rendered it.
                    await SetViewBags();

                }

                // On success an empty error is added, but the redirect that follows discards it.
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                if (!result) return View(input);
                return RedirectToAction("maillist", "mail");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "MailController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                await SetViewBags();
                return View(input);
            }

        }

        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // int.Parse throws for a null or non-numeric id, and the catch turns that into a
                // redirect to the list.
                var result = await _mail.GetById(int.Parse(id));
                // A MailId of zero or below means no record was found; the dropdown is loaded only
                // for a found record, with its TemplateId preselected.
                if (result.MailId > 0)
                {
                    await SetViewBags(result.TemplateId);
                }

                if (result.MailId <= 0) return RedirectToAction("maillist", "mail");
                return View(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "MailController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("maillist", "mail");
            }
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(MailTemplate input)
        {
            try
            {
                // A false result from Update shows the edit form again with the UpdateAlreadyExist
                // message and the dropdown preselected on the posted TemplateId.
                var result = await _mail.Update(SetAudit(input));
                if (!result)
                {
                    await SetViewBags(input.TemplateId);
                }
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                if (!result) return View("edit", input);
                return RedirectToAction("maillist", "mail");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "MailController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                await SetViewBags(input.TemplateId);
                // An exception here renders the edit view again, still holding the submitted
                // data.
                return View("edit", input);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                // Unlike Edit, the fetched record is rendered without checking its id.
                var result = await _mail.GetById(int.Parse(id));
                return View(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "MailController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("maillist", "mail");
            }
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(MailTemplate input)
        {
            try
            {
                //Delete
                input.Active = false;//soft delete
                // UpdateStatus receives the audited input with Active false; a false result
                // renders the delete view again with the posted data.
                var result = await _mail.UpdateStatus(SetAudit(input));
                if (!result) return View(input);
                return RedirectToAction("maillist", "mail");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, "MailController");
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        [HttpPost]
        public async Task<bool> NotifyStaff([FromBody] NotifyStaffRequest request)
        {
            try
            {
                // A missing MailData is replaced by an empty array, so the notifier never receives
                // null for it.
                await _staffNotify.SendStaffNotification(request.RoleId, request.MailId, request.MailData ?? Array.Empty<object>());
                return true;
            }
            catch (Exception)
            {
                // Any exception reaches the caller only as false, and nothing is logged.
                return false;
            }
        }

        /// <summary>
        /// Mutates and returns the same instance, so calls can wrap the argument inline; both audit
        /// fields get the same email on add, update and status change.
        /// </summary>
        private MailTemplate SetAudit(MailTemplate input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }

        /// <summary>
        /// Evaluated on each read, so SetAudit asks _user for the session twice per call.
        /// </summary>
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
    }

    /// <summary>
    /// Bound from the JSON body of NotifyStaff; MailData may be left out, which NotifyStaff allows
    /// for.
    /// </summary>
    public class NotifyStaffRequest
    {
        public int RoleId { get; set; }
        public int MailId { get; set; }
        public object[] MailData { get; set; }
    }
}
