/*
 * Lists invoice statuses for the given bool active flag.
 */
namespace TALTETRA;

public interface IInvoiceStatusBL
{
    Task<List<InvoiceStatus>> GetByStatus(bool active);
}
