/*
 * Payment writes return int; Remove and Get both take a long invoice id.
 */
namespace TALTETRA;

using System.Threading.Tasks;
using System.Data;

public interface IPaymentDAL
{
    Task<int> Insert(Payment obj);
    Task<int> Set(Payment obj);
    Task<int> Remove(long invoiceId);
    Task<IDataReader> Get(long invoiceId);
}
