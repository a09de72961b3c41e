/*
 * Business contract for dashboard figures in two sets. The parameterless methods give system-wide
 * statistics, and the overloads taking a practitioner id give the same kinds of figures for that
 * practitioner.
 */
using Microsoft.Extensions.Logging;
using System.Reflection.Metadata;

namespace TALTETRA
{
    public interface IDashboardBL
    {
        // official
        Task<Statistics> GetAllTimeStatistics();
        Task<List<GroupStatistics>> GetRegistrationStatusStatistics();
        Task<List<GroupStatistics>> GetMonthlyRegistrationStatistics();
        Task<List<GroupStatistics>> GetYearlyRegistrationStatistics();
        Task<List<GroupStatistics>> GetSubUnitsTypeStatistics();
        Task<List<GroupStatistics>> GetInstitutionTypeStatistics();

        // practitioner
        Task<Statistics> GetAllTimeStatistics(long practitionerId);
        Task<List<GroupStatistics>> GetRegistrationStatusStatistics(long practitionerId);
        /// <summary>
        /// The practitioner set has no monthly registration method, unlike the official set.
        /// </summary>
        Task<List<GroupStatistics>> GetYearlyRegistrationStatistics(long practitionerId);
        Task<List<GroupStatistics>> GetSubUnitsTypeStatistics(long practitionerId);
        Task<List<GroupStatistics>> GetInstitutionTypeStatistics(long practitionerId);
    }
}
