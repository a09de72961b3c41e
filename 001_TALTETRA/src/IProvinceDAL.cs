/*
 * GetAll filters by country and active flag, Get by id or flag; writes return int.
 */
namespace TALTETRA;

using System.Data;

public interface IProvinceDAL
{
    Task<IDataReader> Get(int provinceId);
    Task<IDataReader> Get(bool active);
    Task<IDataReader> GetAll(int countryId, bool active);
    Task<int> Insert(Province obj);
    Task<int> Set(Province obj);
    Task<int> SetStatus(Province obj);
}
