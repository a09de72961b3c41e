/*
 * Raw registration status reads by id or flag; writes return int.
 */
namespace TALTETRA;

using System.Data;

public interface IRegistrationStatusDAL
{
    Task<IDataReader> Get(int statusId);
    Task<IDataReader> Get(bool active);
    Task<int> Insert(RegistrationStatus obj);
    Task<int> Set(RegistrationStatus obj);
    Task<int> SetStatus(RegistrationStatus obj);
}
