/*
 * Runs the invoice-address procedure for one invoice id on the TALTETRA connection and returns the
 * reader for the caller to map and dispose.
 */
using System.Data;
using System.Threading.Tasks;
using Data.Access;
using TALTETRA.Config;
namespace TALTETRA
{
    public class InvoiceAddressDAL : IInvoiceAddressDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public InvoiceAddressDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }


        public async Task<IDataReader> Get(long invoiceId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InvoiceAddress_GetByInvoiceId", invoiceId);
        }

    }
}
