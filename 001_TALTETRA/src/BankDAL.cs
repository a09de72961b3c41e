/*
 * Fetches banks by active flag through IDbHelper and the IAppConfig connection string, handing the
 * open reader back for the caller to read and dispose.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA
{
    public class BankDAL : IBankDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public BankDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> GetAll(bool active)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Bank_GetByStatus", active);
        }
    }
}
