/*
 * Data-access side of the dashboard, with one IDataReader query per statistic, split into
 * system-wide queries and overloads that take a practitioner id.
 */
using System.Data;
using Microsoft.Data.SqlClient;

namespace TALTETRA
{
    public interface IDashboardDAL
    {
        // Official
        Task<IDataReader> Get();
        Task<IDataReader> GetRegistrationStatus();
        Task<IDataReader> GetYearlyRegistration();
        /// <summary>
        /// Only the system-wide set has a monthly query.
        /// </summary>
        Task<IDataReader> GetMonthlyRegistration();
        Task<IDataReader> GetSubUnitsTypes();
        Task<IDataReader> GetInstitutionTypes();

        // Practitioner
        Task<IDataReader> Get(long practitionerId);
        Task<IDataReader> GetRegistrationStatus(long practitionerId);
        Task<IDataReader> GetYearlyRegistration(long practitionerId);
        Task<IDataReader> GetSubUnitsTypes(long practitionerId);
        Task<IDataReader> GetInstitutionTypes(long practitionerId);
    }
}
