/*
 * Raw link storage between practitioners and institutions, with removal by a long link id.
 */
namespace TALTETRA;

using System.Data;

public interface IPractitionerInstitutionDAL
{
    Task<int> Insert(PractitionerInstitution obj);
    Task<int> InsertBulk(PractitionerInstitution obj);
    Task<IDataReader> GetAll(long practitionerId);
    Task<int> Remove(long practitionerInstitutionId);
    /// <summary>
    /// Takes createdBy as its own argument, whereas the business-layer save receives an
    /// InstitutionPractitionerDto.
    /// </summary>
    Task<int> InsertInstitutionPractitioner(int institutionId, int practitionerId, string createdBy);
    Task<int> RemoveInstitutionPractitioner(int institutionId, int practitionerId);
    Task<int> UpdatePractitionerStatus(int institutionId, int practitionerId, bool isPrimaryContact);
}
