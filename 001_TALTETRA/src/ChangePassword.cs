/*
 * Input for password changes: PersonLoginBL.UpdatePassword checks OldPassword against UserName,
 * then stores Password hashed under PersonId.
 */
namespace TALTETRA
{
    public class ChangePassword
    {
        public long PersonId
        { get; set; }
        public string UserName
        { get; set; }
        public string Password
        { get; set; }
        public string? OldPassword
        { get; set; }
        public string UpdatedBy
        { get; set; }
    }
}
