/*
 * Institution type lookup by id or active flag, plus writes that return bool.
 */
namespace TALTETRA;

public interface IInstitutionTypeBL
{
    Task<InstitutionType> GetById(int institutionTypeId);
    Task<List<InstitutionType>> GetByStatus(bool active);
    Task<bool> Save(InstitutionType obj);
    Task<bool> Update(InstitutionType obj);
    Task<bool> UpdateStatus(InstitutionType obj);
}
