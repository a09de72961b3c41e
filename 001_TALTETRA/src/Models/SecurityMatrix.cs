/*
 * View models for the role-to-menu access matrix: menus, roles, per-role menu rows and a role
 * paired with its rows; MappingProfile maps the first three to and from their entities.
 */
using System.ComponentModel.DataAnnotations;
using Data.Access;

namespace TALTETRA.Models
{
    public class ApplicationMenuModel
    {
        public int MenuId { get; set; }

        /// <summary>
        /// Nullable, so a menu can exist with no parent.
        /// </summary>
        public int? ParentId { get; set; }
        public short Position { get; set; }
        public bool Active { get; set; }
        public string? MenuCaption { get; set; }
        public string? MenuDescription { get; set; }
        public string? DefaultIcon { get; set; }
    }

    public class RoleMenuModel
    {
        /// <summary>
        /// Nullable Guid, so a row may carry no id.
        /// </summary>
        public Guid? RoleMenuId { get; set; }
        public int MenuId { get; set; }
        public int RoleId { get; set; }
        public bool AccessAllowed { get; set; }
        public ApplicationMenuModel? Menu { get; set; }
    }

    public class RoleModel
    {
        public int RoleId { get; set; }
        public string? RoleName { get; set; }
    }

    public class SecurityMatrixModel
    {
        public RoleModel? Role { get; set; }
        public List<RoleMenuModel>? RoleMenus { get; set; }
    }
}
