/*
 * Get is overloaded on an int id versus a bool active flag; writes return int.
 */
namespace TALTETRA;

using System.Data;

public interface IInstitutionNatureDAL
{
    Task<IDataReader> Get(int natureId);
    Task<IDataReader> Get(bool active);
    Task<int> Insert(InstitutionNature obj);
    Task<int> Set(InstitutionNature obj);
    Task<int> SetStatus(InstitutionNature obj);
}
