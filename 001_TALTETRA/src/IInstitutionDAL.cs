/*
 * Institution data access in which every read returns a raw IDataReader and every write returns
 * int, except Insert.
 */
namespace TALTETRA;

using System.Data;
using TALTETRA.Dto;

public interface IInstitutionDAL
{
    Task<IDataReader> Get(int institutionId);
    Task<IDataReader> GetAllOptimized(bool active, int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder);
    Task<IDataReader> GetAllStatusOptimized(bool active, int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder, string status);
    Task<IDataReader> GetAll(bool active);
    Task<IDataReader> GetAll(long practitionerId, bool active);
    /// <summary>
    /// Insert returns object rather than int, so callers convert the result themselves.
    /// </summary>
    Task<object> Insert(InstitutionDto obj);
    Task<int> Set(InstitutionDto obj);
    Task<int> SetStatus(InstitutionDto obj);
    Task<int> Register(InstitutionDto obj);
    Task<int> Renew(InstitutionDto obj);
    Task<int> Closure(InstitutionDto obj);
    Task<int> Renewal(InstitutionDto obj);
    Task<int> ReOpen(InstitutionDto obj);
    Task<int> Inspect(InstitutionDto obj);
    Task<int> Inspected(InstitutionDto obj);
    /// <summary>
    /// The three GetAll overloads take (bool), (long, bool) and (int, bool), so an int argument
    /// binds to this feeId overload, not the practitioner one.
    /// </summary>
    Task<IDataReader> GetAll(int feeId, bool active);
    Task<int> Approve(InstitutionDto obj);
    Task<int> Import(long applicationId, string updatedBy);
    Task<int> DeleteByInstitutionId(int institutionId, string deletedBy);
    Task<int> UpdateConditions(InstitutionDto obj);
}
