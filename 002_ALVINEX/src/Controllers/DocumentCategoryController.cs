/*
 * Lists, adds, edits and deactivates document categories for authenticated users, sending each
 * request to the document-category business layer and mapping its result onto a view or a redirect
 * back to the category list. Before every save, update or status change SetAudit writes the
 * signed-in user's email onto the record, reading the user from the current HTTP context each
 * time. The edit and delete pages load a record from a parsed route id, and a parse or lookup
 * failure returns the user to the list. Deleting sets Active to false, and because the list
 * requests only active categories, a deleted one disappears from it.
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
    public class DocumentCategoryController : Controller
    {
        private readonly IDocumentCategoryBL _category;
        private readonly ILoginSessionBL _user;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<DocumentCategoryController> _logger;
        public DocumentCategoryController(IDocumentCategoryBL category, ILoginSessionBL user, IHttpContextAccessor httpContext, ILogger<DocumentCategoryController> logger)
        {
            _category = category;
            _logger = logger;
            _user = user;
            _httpContext = httpContext;
        }

        [HttpGet]
        public async Task<IActionResult> DocumentCategoryList()
        {
            // Requesting status true returns active categories only, so ones deactivated via
            // Delete are left out.
            var result = await _category.GetByStatus(true);
            return View(result);
        }

        [HttpGet]
        public IActionResult Add()
        {
            var model = new DocumentCategory();
            // The blank category fills the add form; the POST's failure path renders the view
            // resolved from its action name.
            return View("add", model);
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(DocumentCategory input)
        {
            try
            {
                var res = await _category.Save(SetAudit(input));
                // A false Save result is reported as an already-exists error for the whole model
                // and the entered values are redisplayed; true goes to the list.
                ModelState.AddModelError("", res ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                return !res ? View(input) : RedirectToAction("documentcategorylist", "documentcategory");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DocumentCategoryController));
                // Exceptions are logged with the controller name and the form is redisplayed with
                // a general error message.
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // An id that is null or not a whole number, such as "3.5", makes int.Parse throw
                // and the catch returns to the list; "42" becomes 42.
                var cid = int.Parse(id);
                var model = await _category.GetById(cid);
                // A CategoryId of zero or less is taken to mean nothing was found, so the user is
                // redirected to the list.
                return model.CategoryId > 0 ? View(model) :
                    RedirectToAction("documentcategorylist", "documentcategory");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DocumentCategoryController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("documentcategorylist", "documentcategory");
            }
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(DocumentCategory input)
        {
            try
            {
                var res = await _category.Update(SetAudit(input));
                // If Update returns false the edit view comes back with the already-exists message
                // and the posted values.
                ModelState.AddModelError("", res ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                return !res ? View("edit", input) : RedirectToAction("documentcategorylist", "documentcategory");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DocumentCategoryController));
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
                var model = await _category.GetById(cid);
                // The loaded category goes to the confirmation view with no id check, unlike Edit.
                return View(model);
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DocumentCategoryController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("documentcategorylist", "documentcategory");
            }
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(DocumentCategory input)
        {
            try
            {
                // Deletion only clears Active, then UpdateStatus saves that change with the audit
                // fields.
                input.Active = false;
                var documentCategory = SetAudit(input);
                var res = await _category.UpdateStatus(documentCategory);
                // The confirmation view is shown again when the status change returns false.
                return !res ? View(input) : RedirectToAction("documentcategorylist", "documentcategory");
            }
            catch (Exception ex)
            {
                _logger.LogError(AppLogging.ErrorTemplate, ex, nameof(DocumentCategoryController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }

        private DocumentCategory SetAudit(DocumentCategory input)
        {
            // Both audit fields are set to the same email on the instance passed in, which is then
            // returned; each LoggedInUser read calls GetUser again.
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;
            return input;
        }
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
    }
}
