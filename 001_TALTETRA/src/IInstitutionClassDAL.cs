/*
 * Overloaded Get reads classes by active flag or by id; writes return an int.
 */
namespace TALTETRA;

using System.Data;

public interface IInstitutionClassDAL
{
    Task<IDataReader> Get(bool active);
    Task<IDataReader> Get(int institutionClassId);
    Task<int> Insert(InstitutionClass obj);
    Task<int> Set(InstitutionClass obj);
    Task<int> SetStatus(InstitutionClass obj);
}
