/*
 * Payments are keyed by invoice id for both lookup and delete.
 */
namespace TALTETRA;

public interface IPaymentBL
{
    Task<bool> Save(Payment obj);
    Task<bool> Update(Payment obj);
    Task<bool> Delete(long invoiceId);
    Task<Payment> GetByInvoiceId(long invoiceId);
}
