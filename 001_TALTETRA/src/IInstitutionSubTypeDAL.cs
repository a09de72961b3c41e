/*
 * Raw sub-type reads via Get overloads on id or active flag; writes return int.
 */
namespace TALTETRA;

using System.Data;

public interface IInstitutionSubTypeDAL
{
    Task<IDataReader> Get(int institutionSubTypeId);
    Task<IDataReader> Get(bool active);
    Task<int> Insert(InstitutionSubType obj);
    Task<int> Set(InstitutionSubType obj);
    Task<int> SetStatus(InstitutionSubType obj);
}
