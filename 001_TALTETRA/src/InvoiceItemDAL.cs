/*
 * Fetches an invoice's line items by invoice id through the shared database helper and returns the
 * open reader for the caller to dispose.
 */
using System.Data;
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA
{
    public class InvoiceItemDAL : IInvoiceItemDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public InvoiceItemDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> GetAll(long invoiceId) => await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InvoiceItem_GetByInvoiceId", new object[] { invoiceId });
    }
}
