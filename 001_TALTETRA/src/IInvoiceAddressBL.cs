/*
 * Fetches the invoice address for one long invoice id.
 */
namespace TALTETRA;

public interface IInvoiceAddressBL
{
    Task<InvoiceAddress> GetByInvoiceId(long invoiceId);
}
