/*
 * Raw person phone rows, per person or across all, plus insert.
 */
namespace TALTETRA;

using System.Data;

public interface IPersonPhoneDAL
{
    Task<IDataReader> GetAll(long personId);
    Task<IDataReader> GetAllContactPhones();
    Task<int> Insert(PersonPhone obj);
}
