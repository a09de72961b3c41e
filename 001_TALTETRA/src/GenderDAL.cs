/*
 * Fetches genders filtered by active flag through the named procedure; the reader comes back open
 * and unread, and disposing it closes its connection.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class GenderDAL : IGenderDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public GenderDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_Gender_GetByStatus", active));
        }
    }
}
