/*
 * Institution nature lookups by id or active flag, with save, update and status changes returning
 * bool.
 */
namespace TALTETRA;

public interface IInstitutionNatureBL
{
    Task<InstitutionNature> GetById(int institutionNatureId);
    Task<List<InstitutionNature>> GetByStatus(bool active);
    Task<bool> Save(InstitutionNature obj);
    Task<bool> Update(InstitutionNature obj);
    Task<bool> UpdateStatus(InstitutionNature obj);
}
