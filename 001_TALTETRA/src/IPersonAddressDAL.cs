/*
 * Raw address rows for a long person id, plus insert.
 */
namespace TALTETRA;

using System.Threading.Tasks;
using System.Data;

public interface IPersonAddressDAL
{
    Task<IDataReader> GetAll(long personId);
    Task<int> Insert(PersonAddress obj);
}
