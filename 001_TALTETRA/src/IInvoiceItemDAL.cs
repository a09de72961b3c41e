/*
 * Reads the raw line-item rows of one invoice as an IDataReader.
 */
namespace TALTETRA;

using System.Data;

public interface IInvoiceItemDAL
{
    Task<IDataReader> GetAll(long invoiceId);
}
