/*
 * Data holder for a login account: the person and role it belongs to, its status, username, hashed
 * password and salt, PIN fields, a remember-login flag and audit data, plus optional nested
 * Person, Status and Role objects.
 */
namespace TALTETRA
{
    public class PersonLogin
    {
        public long PersonId
        { get; set; }
        public int RoleId
        { get; set; }
        public int StatusId
        { get; set; }
        public string UserName
        { get; set; }
        public string Password
        { get; set; }
        /// <summary>
        /// Stored next to Password; PersonLoginBL rehashes a candidate password with this salt and
        /// compares the result with Password.
        /// </summary>
        public string PasswordSalt
        { get; set; }
        public string PINPassword
        { get; set; }
        public string PINSalt
        { get; set; }
        public string CreatedBy
        { get; set; }
        public string UpdatedBy
        { get; set; }
        public bool RememberLogin
        { get; set; }
        public DateTime DateCreatedUtc
        { get; set; }
        public DateTime? DateLastUpdatedUtc
        { get; set; }

        public Person? Person
        { get; set; }
        public LoginStatus? Status
        { get; set; }
        public Role? Role
        { get; set; }
    }
}
