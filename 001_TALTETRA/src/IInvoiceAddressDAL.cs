/*
 * Reads raw invoice address rows for one long invoice id.
 */
namespace TALTETRA;

using System.Data;

public interface IInvoiceAddressDAL
{
    Task<IDataReader> Get(long invoiceId);
}
