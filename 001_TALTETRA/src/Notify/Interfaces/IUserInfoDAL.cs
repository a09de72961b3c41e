/*
 * Contract for finding staff by role and recording a sent email.
 */
using TALTETRA.Notify.Entities;

namespace TALTETRA.Notify.Interfaces
{
    public interface IUserInfoDAL
    {
        Task<List<Person>> GetByRoleId(int roleId);
        Task SaveSentEmailAsync(string toEmail, string institutionName, DateTime dateSent);
    }
}
