/*
 * Data holder for a role: id, name, description, a read-write flag, an active flag and audit
 * fields. RoleBL fills only the id, name, description and ReadWrite when reading.
 */
namespace TALTETRA
{
    public class Role
    {
        public int RoleId
        { get; set; }
        public string RoleName
        { get; set; }
        public string RoleDescription
        { get; set; }
        public bool ReadWrite
        { get; set; }
        public bool Active
        { get; set; }
        public string CreatedBy
        { get; set; }
        public string UpdatedBy
        { get; set; }
        public DateTime DateCreatedUtc
        { get; set; }
        public DateTime? DateLastUpdatedUtc
        { get; set; }
    }
}
