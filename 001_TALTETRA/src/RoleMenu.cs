/*
 * Links one role to one menu entry, with an access flag, audit fields, and optional nested Role
 * and ApplicationMenu objects; RoleMenuId is nullable so a link can exist before it has a key.
 */
namespace TALTETRA
{
    public class RoleMenu
    {
        public Guid? RoleMenuId
        { get; set; }
        public int MenuId
        { get; set; }
        public int RoleId
        { get; set; }
        public bool AccessAllowed
        { get; set; }
        public string CreatedBy
        { get; set; }
        public string UpdatedBy
        { get; set; }
        public DateTime DateCreatedUtc
        { get; set; }
        public DateTime? DateLastUpdatedUtc
        { get; set; }

        public Role? Role
        { get; set; }
        public ApplicationMenu? Menu
        { get; set; }
    }
}
