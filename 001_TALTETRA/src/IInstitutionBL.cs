/*
 * Declares the asynchronous business operations on institutions: lookups, paged searches, and
 * lifecycle actions such as approval, renewal, closure, reopening and inspection, most taking an
 * InstitutionDto and returning an int.
 */
namespace TALTETRA;

using System.Collections.Generic;
using TALTETRA.Dto;

public interface IInstitutionBL
{
    Task<Institution> GetById(int institutionId);
    Task<List<Institution>> GetByStatus(bool active);
    /// <summary>
    /// Returns one page of matches together with two separate counts in a named tuple; the sort
    /// column and sort order arrive as plain strings.
    /// </summary>
    Task<(List<Institution> Items, int TotalCount, int FilteredCount)> GetByStatusOptimized(bool active, int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder);
    /// <summary>
    /// Same shape as GetByStatusOptimized, with an extra status string.
    /// </summary>
    Task<(List<Institution> Items, int TotalCount, int FilteredCount)> GetByFilteredStatusOptimized(bool active, int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder, string status);
    Task<List<Institution>> GetByPractitioner(long practitionerId, bool active);
    /// <summary>
    /// Unlike the other writes, Save returns a nullable int.
    /// </summary>
    Task<int?> Save(InstitutionDto obj);
    Task<int> Update(InstitutionDto obj);
    Task<int> UpdateStatus(InstitutionDto obj);
    Task<int> Register(InstitutionDto obj);
    Task<List<Institution>> GetByFeeId(int feeId, bool active);
    Task<int> Approve(InstitutionDto obj);
    Task<int> Import(long applicationId, string updatedBy);
    Task<int> Renew(InstitutionDto obj);
    Task<int> Renewal(InstitutionDto obj);
    Task<int> Closure(InstitutionDto obj);
    Task<int> ReOpen(InstitutionDto obj);
    Task<int> Inspect(InstitutionDto obj);
    Task<int> Inspected(InstitutionDto obj);
    Task<int> UpdateConditions(InstitutionDto obj);
    Task<int> DeleteByInstitutionId(int institutionId, string deletedBy);
}
