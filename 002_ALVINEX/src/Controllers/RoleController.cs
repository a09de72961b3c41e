/*
 * Manages roles and the menus each role may open. Add, Edit and Delete pass the posted Role
 * through SetAudit, which stamps it with the current user's email, before calling the role
 * business layer. On success the user is sent to the list; on a false result or an error the form
 * is shown again with a message. Delete is soft: it clears Active and saves the change with
 * UpdateStatus. For the security matrix, GetRoleSecurity returns the role's menus as a JSON tree,
 * and SaveRoleAccess takes the checked menu ids back, packs them into XML and saves them in one
 * bulk call.
 */
using AutoMapper;
using TALTETRA;
using TALTETRA.Common;
using TALTETRA.Models;
using TALTETRA.Security;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Security.Claims;
using System.Text;

namespace ALVINEX.Controllers
{
    /// <summary>
    /// The attribute sits on the class, so every action requires an authenticated user.
    /// </summary>
    [Authorize]
    public class RoleController : Controller
    {
        private readonly IRoleBL _role;
        private readonly IMapper _mapper;
        private readonly ILoginSessionBL _user;
        private readonly IRoleMenuBL _roleMenu;
        private readonly IHttpContextAccessor _httpContext;
        private readonly ILogger<RoleController> _logger;
        public RoleController(
            IRoleBL role, 
            ILoginSessionBL user, 
            IRoleMenuBL roleMenu, 
            IMapper mapper,
            IHttpContextAccessor httpContext,
            ILogger<RoleController> logger)
        {
            _user = user;
            _role = role;
            _logger = logger;
            _mapper = mapper;
            _roleMenu = roleMenu;
            _httpContext = httpContext;

        }

        #region Role
        [HttpGet]
        public async Task<IActionResult> RoleList()
        {
            List<Role> roles = await _role.GetByStatus(true);
            return View(roles);
        }

        [HttpGet]
        public IActionResult Add()
        {
            // The add form binds to a fresh Role, so its fields start at their default values.
            return View("add", new Role());
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(Role input)
        {
            try
            {
                // SetAudit changes the posted object in place and returns it, so the same instance
                // is saved and, on failure, shown again. A false result from Save is reported with
                // the already-exists message.
                bool result = await _role.Save(SetAudit(input));
                // A success adds an empty message, but the redirect that follows starts a new
                // request, so the user only ever sees the failure message.
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.AddAlreadyExist);
                return !result ? View(input) : RedirectToAction("rolelist", "role");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(RoleController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
           
        }

        [HttpGet]
        public async Task<IActionResult> Edit(string id)
        {
            try
            {
                // int.Parse throws on a non-numeric or out-of-range id; the catch logs it and
                // sends the user back to the list.
                int roleId = int.Parse(id);
                Role role = await _role.GetById(roleId);
                // A role with a RoleId of zero or less counts as not found and leads back to the
                // list. A null role would throw here and end in the catch.
                return role.RoleId <= 0 ? RedirectToAction("rolelist", "role") : View(role);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(RoleController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("rolelist", "role");
            }
           
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(Role input)
        {
            try
            {
                // A false result from Update shows the edit view again with the
                // update-already-exists message.
                bool result = await _role.Update(SetAudit(input));
                ModelState.AddModelError("", result ? string.Empty : SystemMessages.Message.UpdateAlreadyExist);
                return !result ? View("edit", input) : RedirectToAction("rolelist", "role");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(RoleController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View("edit", input);
            }
           
        }

        [HttpGet]
        public async Task<IActionResult> Delete(string id)
        {
            try
            {
                int roleId = int.Parse(id);
                Role role = await _role.GetById(roleId);
                return View(role);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(RoleController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("rolelist", "role");
            }
           
        }

        [HttpPost, ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(Role input)
        {
            try
            {
                // Delete only clears Active, then SetAudit stamps the user, and UpdateStatus saves
                // the flag; this action calls no removal.
                input.Active = false;
                Role role = SetAudit(input);
                bool result = await _role.UpdateStatus(role);
                return !result ? View(input) : RedirectToAction("rolelist", "role");
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(RoleController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return View(input);
            }
        }
        #endregion

        #region Role Security

        [HttpGet]
        public async Task<IActionResult> SecurityMatrix(string id)
        {
            try
            {
                int roleId = int.Parse(id);
                Role role = await _role.GetById(roleId);

                // Only the Role part of the matrix model is filled, mapped by AutoMapper from the
                // entity; GetRoleSecurity serves the menu tree.
                SecurityMatrixModel matrix = new()
                {
                    Role = _mapper.Map<RoleModel>(role),
                };

                return View(matrix);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(RoleController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return RedirectToAction("rolelist", "role");
            }
          
        }

        [HttpGet]
        public async Task<JsonResult> GetRoleSecurity(string id)
        {
            int roleId = int.Parse(id);

            // GetSecurityMatrix returns a flat list of menu entries for the role, each with its
            // Menu and an AccessAllowed flag; the tree is built here in memory.
            List<RoleMenu> roleMenuList = await _roleMenu.GetSecurityMatrix(roleId);
            // Roots are the entries whose ParentId is null, ordered by Position, and GetChildren
            // builds each root's subtree from the same flat list. The lowercase id, text, checked
            // and children names fix the JSON shape; @checked escapes the C# keyword.
            List<MenuModel> menus = roleMenuList.Where(l => l.Menu.ParentId == null).OrderBy(l => l.Menu.Position).Select(l => new MenuModel
            {
                id = l.MenuId,
                text = l.Menu.MenuCaption,
                @checked = l.AccessAllowed,
                children = GetChildren(roleMenuList, l.MenuId),
            }).ToList();

            return Json(menus);
        }
        [HttpPost, ValidateAntiForgeryToken]
        public async Task<JsonResult> SaveRoleAccess(int roleId, List<int> checkedIds)
        {
            try
            {
                // A null list returns false and saves nothing. An empty list is not null, so it
                // goes on and produces an empty Data element.
                if (checkedIds == null)
                {
                    return Json(false);
                }

                string xml = GetXML(checkedIds);
                // The acting user's email goes to SaveBulk for auditing.
                string emailAddress = LoggedInUser.EmailAddress;

                bool result = await _roleMenu.SaveBulk(roleId, xml, emailAddress);

                return Json(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(Startup.EventId, ex, nameof(RoleController));
                ModelState.AddModelError("", SystemMessages.Message.ErrorMessage);
                return Json(false);
            }
        }

        /// <summary>
        /// Builds the XML that SaveBulk receives. For example, ids 3 and 7 give
        /// &lt;Data&gt;&lt;Rec&gt;&lt;MenuId&gt;3&lt;/MenuId&gt;&lt;/Rec&gt;&lt;Rec&gt;&lt;MenuId&gt;7&lt;/MenuId&gt;&lt;/Rec&gt;&lt;/Data&gt;,
        /// and an empty list gives &lt;Data&gt;&lt;/Data&gt;.
        /// </summary>
        private static string GetXML(List<int> checkedIds)
        {
            string data = "Data";
            string rec = "Rec";
            string key = "MenuId";
            StringBuilder sb = new(string.Format("<{0}>", data));
            foreach (int id in checkedIds)
            {
                sb.Append(string.Format("<{0}><{1}>{2}</{1}></{0}>", rec, key, id));
            }
            sb.Append(string.Format("</{0}>", data));
            return sb.ToString();
        }
        /// <summary>
        /// Takes the entries whose ParentId equals parentId, orders them by Position and builds
        /// each one's subtree the same way. A leaf gets an empty children list. Each level scans
        /// the whole flat list.
        /// </summary>
        private List<MenuModel> GetChildren(List<RoleMenu> roleMenus, int parentId)
        {
            return roleMenus.Where(l => l.Menu.ParentId == parentId).OrderBy(l => l.Menu.Position).Select(l => new MenuModel
            {
                id = l.MenuId,
                text = l.Menu.MenuCaption,
                @checked = l.AccessAllowed,
                children = GetChildren(roleMenus, l.MenuId)
            }).ToList();
        }
        #endregion

        /// <summary>
        /// Writes the current user's email into both CreatedBy and UpdatedBy for every save, update
        /// or delete, and returns the same instance it changed.
        /// </summary>
        private Role SetAudit(Role input)
        {
            input.CreatedBy = LoggedInUser.EmailAddress;
            input.UpdatedBy = LoggedInUser.EmailAddress;

            return input;
        }
        /// <summary>
        /// Computed on every access, so each use asks the login-session layer again for the user of
        /// the current HTTP context.
        /// </summary>
        private LoginSession LoggedInUser => _user.GetUser(_httpContext.HttpContext);
    }
}
