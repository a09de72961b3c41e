/*
 * Data holder for one login status: id, name, description, whether it permits login, an active
 * flag and audit fields. LoginStatusBL fills only the id, name, description and AllowLogin from
 * the database.
 */
namespace TALTETRA
{
    public class LoginStatus
    {
        public int StatusId
        { get; set; }
        public string StatusName
        { get; set; }
        public string StatusDescription
        { get; set; }
        public bool AllowLogin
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
