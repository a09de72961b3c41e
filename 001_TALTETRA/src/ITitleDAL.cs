/*
 * Title data access: readers by id or status, and integer-returning writes.
 */
namespace TALTETRA;

public interface ITitleDAL
{
    Task<IDataReader> Get(int titleId);
    Task<IDataReader> Get(bool active);
    Task<int> Insert(Title obj);
    Task<int> Set(Title obj);
    Task<int> SetStatus(Title obj);
}
