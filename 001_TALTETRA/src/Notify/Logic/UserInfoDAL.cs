/*
 * Finds staff by role from the person logic's user list and records sent emails through a stored
 * procedure.
 */
using Data.Access;
using TALTETRA.Config;
using TALTETRA.Notify.Entities;
using TALTETRA.Notify.Interfaces;

namespace TALTETRA.Notify.Logic
{
    public class UserInfoDAL : IUserInfoDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;
        private readonly IPersonBL _person;
        public UserInfoDAL(IDbHelper _dal, IAppConfig _config, IPersonBL person)
        {
            dal = _dal;
            config = _config;
            this._person = person;
        }

        public async Task<List<Person>> GetByRoleId(int roleId)
        {
            // Fetches all users, then filters in memory by login role id; a user whose Login is
            // null makes the query throw.
            return (from u in await _person.GetUsers() where u.Login.RoleId == roleId select u).ToList();
        }

        public async Task SaveSentEmailAsync(string toEmail, string institutionName, DateTime dateSent)
        {
            var parameters = new
            {
                toEmail,
                institutionName,
                dateSent
            };
            // The anonymous object carries the three values to Proc_SaveSentEmail on the
            // configured connection.
            await dal.ExecuteNonQuery(config.TALTETRAConnectionString, "Proc_SaveSentEmail", parameters);
        }
    }
}
