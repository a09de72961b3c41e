/*
 * Person reads return raw rows; Insert returns object, while the other writes return int.
 */
namespace TALTETRA;

using System.Threading.Tasks;
using System.Data;
public interface IPersonDAL
{
    Task<IDataReader> Get(long personId);
    Task<IDataReader> GetAll();
    Task<object> Insert(Person obj);
    Task<int> Set(Person obj);
    Task<int> SetAvatar(Person obj);
}
