/*
 * Reads by id go through Get and by active flag through GetAll; writes return int.
 */
namespace TALTETRA;

using System.Data;

public interface IPaymentTypeDAL
{
    Task<int> Insert(PaymentType obj);
    Task<int> Set(PaymentType obj);
    Task<int> SetStatus(PaymentType obj);
    Task<IDataReader> Get(int paymentTypeId);
    Task<IDataReader> GetAll(bool active);
}
