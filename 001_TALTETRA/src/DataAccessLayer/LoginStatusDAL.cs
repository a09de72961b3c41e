/*
 * Reads login statuses filtered by their active flag through one stored procedure on the
 * configured connection, handing back an open data reader that LoginStatusBL reads to the end and
 * disposes.
 */
using Data.Access;
using TALTETRA.Config;
using System.Data;

namespace TALTETRA.DataAccessLayer
{
    public class LoginStatusDAL : ILoginStatusDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public LoginStatusDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(bool active)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_LoginStatus_GetByStatus", active);
        }
    }
}
