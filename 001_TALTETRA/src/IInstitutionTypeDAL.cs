/*
 * Raw institution type reads via Get overloads on id or flag; writes return int.
 */
namespace TALTETRA;

using System.Data;

public interface IInstitutionTypeDAL
{
    Task<IDataReader> Get(int institutionTypeId);
    Task<IDataReader> Get(bool active);
    Task<int> Insert(InstitutionType obj);
    Task<int> Set(InstitutionType obj);
    Task<int> SetStatus(InstitutionType obj);
}
