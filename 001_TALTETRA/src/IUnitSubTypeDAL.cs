/*
 * Declares raw data access for unit sub-types, where reads return an IDataReader and writes return
 * an int.
 */
namespace TALTETRA;

public interface IUnitSubTypeDAL
{
    Task<IDataReader> Get(int unitSubTypeId);
    Task<IDataReader> GetAll(bool active);
    Task<int> Insert(UnitSubType obj);
    Task<int> Set(UnitSubType obj);
    Task<int> SetStatus(UnitSubType obj);
}
