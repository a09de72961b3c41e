/*
 * Declares data access for practitioners, returning an IDataReader for reads and numeric results
 * for writes.
 */
namespace TALTETRA;

using System.Data;

public interface IPractitionerDAL
{
    Task<long> Insert(Practitioner obj);
    Task<int> Set(Practitioner obj);
    /// <summary>
    /// The argument order puts searchTerm last, unlike IPractitionerBL.GetAllPractitioners, so
    /// positional calls between the two must be mapped carefully.
    /// </summary>
    Task<IDataReader> GetAll(int pageNumber, int pageSize, string sortColumn, string sortOrder, string searchTerm);
    Task<IDataReader> GetById(long practitionerId);
    Task<IDataReader> Get(int institutionId);
    Task<IDataReader> GetAllByInstitutionId(int institutionId);
    Task<IDataReader> GetAllByStatus(int status);
    Task<IDataReader> GetAll(string institutionList);
    Task<int> DeleteByPractitionerId(long practitionerId, string deletedBy);
}
