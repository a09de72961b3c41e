/*
 * Declares operations linking practitioners to institutions: saving single or bulk links, listing,
 * removing, and changing primary-contact status.
 */
namespace TALTETRA;

using Dto;

public interface IPractitionerInstitutionBL
{
    Task<bool> Save(PractitionerInstitution obj);
    Task<bool> SaveBulk(PractitionerInstitution obj);
    Task<List<PractitionerInstitution>> GetInstitutions(long practitionerId);
    Task<bool> Delete(long practitionerInstitutionId);
    Task<int> SaveInstitutionPractitioners(InstitutionPractitionerDto obj);
    /// <summary>
    /// Takes practitionerId as an int, while the other interfaces use long.
    /// </summary>
    Task<int> RemoveInstitutionPractitioner(int institutionId, int practitionerId);
    Task<int> UpdatePractitionerStatus(int institutionId, int practitionerId, bool isPrimaryContact);
}
