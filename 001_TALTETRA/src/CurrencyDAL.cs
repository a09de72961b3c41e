/*
 * Runs the single currency query, filtered by the active flag, and returns its open reader for
 * CurrencyBL to read and dispose.
 */
using TALTETRA.Config;
using Data.Access;
using System.Data;

namespace TALTETRA
{
    public class CurrencyDAL : ICurrencyDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public CurrencyDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, 
                "Proc_Currency_GetByStatus", active));
        }
    }
}
