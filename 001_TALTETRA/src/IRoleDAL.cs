/*
 * Role data access: readers for all, one or by status, and integer-returning writes.
 */
namespace TALTETRA;

public interface IRoleDAL
{
    Task<IDataReader> GetAll();
    Task<IDataReader> Get(int roleId);
    Task<IDataReader> Get(bool active);
    Task<int> Insert(Role obj);
    Task<int> Set(Role obj);
    Task<int> SetStatus(Role obj);
}
