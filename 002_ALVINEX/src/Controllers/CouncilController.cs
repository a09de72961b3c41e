/*
 * Serves the council screens: a list of active councils and add, edit and soft-delete forms backed
 * by ICouncilBL. Every write stamps the signed-in user's email through SetAudit before the
 * business call. A false result or an exception shows the form again with a model error, and
 * exceptions are logged.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using TALTETRA;

namespace ALVINEX.Controllers
{
    [Authorize]
    public class CouncilController : Controller
    {
        private readonly TALTETRA.Security.ILoginSessionBL _user;
        private readonly ICouncilBL _council;
        private readonly Microsoft.AspNetCore.Http.IHttpContextAccessor _httpContext;
        private readonly ILogger<CouncilController> _logger;
        public CouncilController(ICouncilBL council, 
        TALTETRA.Security.ILoginSessionBL user,
        Microsoft.AspNetCore.Http.IHttpContextAccessor httpContext,
        ILogger<CouncilController> logger)
        {
            _council = council;
            _logger = logger;
            _user = user;
            _httpContext = httpContext;
        }

        [HttpGet]
        public async Task<IActionResult> CouncilList()
        {
           // Passing true limits the list to active councils, so councils deactivated by Delete no
           // longer appear.
           List<Council> result = await _council.GetByStatus(true);
           return View(result);
        }

        [HttpGet]
        public IActionResult Add () {
            return View("add", new Council());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(Council input)
        {
            try
            {
                // A false result from Save is shown as the already-exists message with the posted
                // form. A true result redirects to CouncilList.
                bool isSaved = await _council.Save(SetAudit(input));
                ModelState.AddModelError("", isSaved ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                return !isSaved ? View(input) : RedirectToAction("councillist", "council");
            }
            catch (Exception ex)
            {
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                _logger.LogError(ex, nameof(CouncilController));
                return View(input); 
            }
            
        }

        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // int.Parse throws on a non-numeric id, and the catch turns that into a redirect.
                // A CouncilId of zero or less is treated as not found and also redirects.
                int itemId = int.Parse(id);
                TALTETRA.Council result = await _council.GetById(itemId);
                return result.CouncilId > 0 ? View(result) : RedirectToAction("councillist", "council");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(CouncilController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("councillist", "council");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(TALTETRA.Council input)
        {
            try
            {
                // A false result from Update shows the update-already-exists message on the edit
                // view. A true result returns to the list.
                bool isUpdated = await _council.Update(SetAudit(input));
                ModelState.AddModelError("", isUpdated ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                return !isUpdated ? View("edit", input) : RedirectToAction("councillist", "council");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(CouncilController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View("edit", input); 
            }
        }

        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                // A non-numeric id throws here, and the catch redirects to the list.
                int itemId = int.Parse(id);
                TALTETRA.Council result = await _council.GetById(itemId);
                return View(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(CouncilController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("councillist", "council");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(TALTETRA.Council input)
        {
            try
            {
                // This is a soft delete: Active is cleared and UpdateStatus stores it with the
                // audit fields. The row remains but drops out of CouncilList. On false, the
                // confirmation view is shown again.
                input.Active = false;
                TALTETRA.Council request = SetAudit(input);
                bool isDeleted = await _council.UpdateStatus(request);
                return !isDeleted ? View(input) : RedirectToAction("councillist", "council");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(CouncilController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input); 
            }
        }

        /// <summary>
        /// Sets both CreatedBy and UpdatedBy to the current user's email and returns the same, now
        /// changed, instance.
        /// </summary>
        private Council SetAudit(Council input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }


        /// <summary>
        /// Reads the login session for the current request each time it is accessed.
        /// </summary>
        private TALTETRA.Security.LoginSession LoggedInUser
        {
            get { return _user.GetUser(_httpContext.HttpContext); }
        }

    }
}
