/*
 * Unit reads by long unit id or by int institution id; Insert returns int.
 */
namespace TALTETRA;

using System.Data;

public interface IInstitutionUnitDAL
{
    Task<IDataReader> Get(long unitId);
    Task<int> Insert(InstitutionUnit obj);
    Task<int> Set(InstitutionUnit obj);
    Task<int> SetStatus(InstitutionUnit obj);
    Task<IDataReader> GetAll(int institutionId);
}
