/*
 * Payment type save, update and status change return bool; reads by id or active flag.
 */
namespace TALTETRA;

public interface IPaymentTypeBL
{
    Task<bool> Save(PaymentType obj);
    Task<bool> Update(PaymentType obj);
    Task<bool> UpdateStatus(PaymentType obj);
    Task<PaymentType> GetById(int paymentTypeId);
    Task<List<PaymentType>> GetByStatus(bool active);
}
