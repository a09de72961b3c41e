/*
 * Declares practitioner business operations: creating, updating, deleting, paged search, and
 * lookups by id, institution or status.
 */
namespace TALTETRA;

public interface IPractitionerBL
{
    Task<long> Save(Practitioner obj);
    Task<bool> Update(Practitioner obj);
    Task<(List<Practitioner> Items, int TotalCount, int FilteredCount)> GetAllPractitioners(int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder);
    Task<List<Practitioner>> GetPractitionerList(long practitionerId);
    Task<Practitioner> GetPractitioner(long practitionerId);
    Task<Practitioner> GetPractitionerInCharge(int institutionId);
    Task<List<Practitioner>> GetAllByInstitutionId(int institutionId);
    Task<List<Practitioner>> GetAllByStatus(int status);
    /// <summary>
    /// This overload of GetPractitionerList selects by a single string of institutions rather than
    /// by a practitioner id.
    /// </summary>
    Task<List<Practitioner>> GetPractitionerList(string institutionList);
    Task<int> DeleteByPractitionerId(long practitionerId, string deletedBy);
}
