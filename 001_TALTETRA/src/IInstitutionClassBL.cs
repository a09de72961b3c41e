/*
 * Gets institution classes by id or active flag; writes report success as bool.
 */
namespace TALTETRA;

public interface IInstitutionClassBL
{
    Task<InstitutionClass> GetById(int institutionClassId);
    Task<List<InstitutionClass>> GetByStatus(bool active);
    Task<bool> Save(InstitutionClass obj);
    Task<bool> Update(InstitutionClass obj);
    Task<bool> UpdateStatus(InstitutionClass obj);
}
