/*
 * Runs the status lookup procedure with the active flag as its only positional argument and
 * returns the open reader to InvoiceStatusBL.
 */
using System.Data;
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA
{
    public class InvoiceStatusDAL : IInvoiceStatusDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public InvoiceStatusDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(bool active) => await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InvoiceStatus_GetByStatus", new object[] { active });
    }
}
