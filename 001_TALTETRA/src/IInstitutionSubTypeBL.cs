/*
 * Sub-type lookups by id or active flag; save, update and status change each return bool.
 */
namespace TALTETRA;

public interface IInstitutionSubTypeBL
{
    Task<InstitutionSubType> GetById(int institutionSubTypeId);
    Task<List<InstitutionSubType>> GetByStatus(bool active);
    Task<bool> Save(InstitutionSubType obj);
    Task<bool> Update(InstitutionSubType obj);
    Task<bool> UpdateStatus(InstitutionSubType obj);
}
