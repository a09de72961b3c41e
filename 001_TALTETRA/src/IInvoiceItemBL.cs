/*
 * Lists the typed line items of one invoice, by long id.
 */
namespace TALTETRA;

public interface IInvoiceItemBL
{
    Task<List<InvoiceItem>> GetAll(long invoiceId);
}
