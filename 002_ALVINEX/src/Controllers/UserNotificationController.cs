/*
 * Serves the signed-in person's notifications as an HTML list and detail page, a JSON unread
 * count, a JSON page for a DataTables grid, and a delete action. Each action resolves the current
 * person through LoggedInUser, which asks the session service again on every access. Detail and
 * delete first call BelongsToCurrentUser, so an id that is not among the person's own
 * notifications just leads back to the list. Most actions catch exceptions, log them and fall back
 * to the list page or a zero count; the grid action has no such handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALVINEX.Models;
using TALTETRA;
using TALTETRA.Notify.Entities;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace ALVINEX.Controllers
{
    [Authorize]
    public class UserNotificationController: Controller
    {
        private readonly IUserNotificationBL _notificationService;
        private readonly ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<UserNotificationController> _logger;

        public UserNotificationController(
            IUserNotificationBL notificationService,
            ILoginSessionBL user,
            IHttpContextAccessor httpContext,
            ILogger<UserNotificationController> logger)
        {
            _notificationService = notificationService;
            _user = user;
            _httpContext = httpContext;
            _logger = logger;
        }

        /// <summary>
        /// Not cached, so each read calls GetUser on the current request again.
        /// </summary>
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);

        /// <summary>
        /// Loads the person's whole notification list and returns true only if the id is in it; a
        /// null list gives false, so the check costs one full fetch per call.
        /// </summary>
        private async Task<bool> BelongsToCurrentUser(long id)
        {
            var notifications = await _notificationService.GetByPersonId(LoggedInUser.PersonId);
            return notifications != null && notifications.Any(n => n.NotificationId == id);
        }

        [HttpGet]
        public async Task<IActionResult> NotificationList()
        {
            try
            {
                var currentUserId = LoggedInUser.PersonId;
                var notifications = await _notificationService.GetByPersonId(currentUserId);
                return View(notifications);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching notifications");
                ModelState.AddModelError("", "Unable to fetch notifications.");
                // On failure the same view still gets a non-null, empty model, with the error
                // added to ModelState for display.
                return View(new List<UserNotification>());
            }
        }

        [HttpGet]
        public async Task<IActionResult> ViewNotification(long id)
        {
            try
            {
                // Ownership is checked before GetById so another person's notification is never
                // loaded; a foreign id and a missing one both end at the list.
                if (!await BelongsToCurrentUser(id))
                {
                    return RedirectToAction(nameof(NotificationList));
                }
                var notification = await _notificationService.GetById(id);
                if (notification == null)
                {
                    return RedirectToAction(nameof(NotificationList));
                }
                return View(notification);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error viewing notification");
                ModelState.AddModelError("", "Unable to view notification.");
                return RedirectToAction(nameof(NotificationList));
            }
        }

        [HttpGet]
        public async Task<IActionResult> UnreadCount()
        {
            try
            {
                var currentUserId = LoggedInUser.PersonId;
                var count = await _notificationService.GetUnreadCount(currentUserId);
                // Serializes as an object with one property, count, named after the local
                // variable.
                return Json(new { count});
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching unread count");
                // Returns 0 on error so a client reading count always gets a number.
                return Json(new { count = 0 });
            }
        }


        [HttpGet]
        public async Task<IActionResult> GetUserNotificationList(DataTablesRequest request)
        {
            var currentUserId = LoggedInUser.PersonId;
            (List<UserNotification> data, int recordsTotal, int recordsFiltered) result = await _notificationService.GetByPersonIdPaged(currentUserId, request.PageNumber, request.PageSize, request.SearchTerm, request.SortColumn, request.SortOrder);
            // The action column carries ready HTML linking to ViewNotification with the id and
            // mode=0; the date format string starts with a space, so that space is part of the
            // text, and IsRead becomes "Yes" or "No".
            var data = result.data.Select(item => new
            {
                action = "<a href='" + Url.Action("ViewNotification", "UserNotification", new { id = item.NotificationId, mode = 0 }) + "' class='btn btn-info btn-xs edit'><i class='fa fa-edit'></i> View</a> ",
                subject = item.Subject,
                dateCreated = string.Format("{0: dd MMM yyyy HH:mm}", item.DateCreatedUtc),
                isRead = item.IsRead  ? "Yes" : "No",
            }).ToList<object>();

            // draw is echoed from the request so DataTables can match this reply to its call; the
            // two counts come straight from the paged query.
            return Json(new
            {
                draw = request.Draw,
                recordsFiltered = result.recordsFiltered,
                recordsTotal = result.recordsTotal,
                data = data
            });

        }

        [HttpPost]
        public async Task<IActionResult> DeleteNotification(long id)
        {
            try
            {
                // A foreign id redirects exactly like a successful delete, so the response does
                // not reveal whether the id exists.
                if (!await BelongsToCurrentUser(id))
                {
                    return RedirectToAction(nameof(NotificationList));
                }
                await _notificationService.Delete(id);
                return RedirectToAction(nameof(NotificationList));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error deleting notification");
                ModelState.AddModelError("", "Unable to delete notification.");
                return RedirectToAction(nameof(NotificationList));
            }
        }

    }
}
