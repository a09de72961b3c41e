/*
 * Supplies readers for dashboard statistics, each from a fixed named routine on the TALTETRA
 * connection. Each parameterless method runs an overall routine, and each overload taking a
 * practitionerId runs the matching practitioner routine with that id as its only argument. Every
 * method returns the open reader, which the caller owns and must dispose. The columns of each
 * result set are decided by the routine, not here.
 */
using Data.Access;
using TALTETRA.Config;
using System.Data;

namespace TALTETRA
{
    public class DashboardDAL : IDashboardDAL
    {

        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public DashboardDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get()
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Dashboard_GetAllTimeStats"));
        }

        public async Task<IDataReader> GetRegistrationStatus()
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Dashboard_GetRegStatusStats"));
        }

        public async Task<IDataReader> GetYearlyRegistration()
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Dashboard_GetYearlyRegistrationStats"));
        }

        /// <summary>
        /// Monthly registration has no practitioner overload; the five practitioner methods below
        /// cover all-time, status, yearly, sub-unit and institution figures only.
        /// </summary>
        public async Task<IDataReader> GetMonthlyRegistration()
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Dashboard_GetMonthlyRegistrationStats"));
        }

        public async Task<IDataReader> GetSubUnitsTypes()
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Dashboard_GetSubUnitsTypeStats"));
        }

        public async Task<IDataReader> GetInstitutionTypes()
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Dashboard_GetInstitutionTypeStats"));
        }


        /// <summary>
        /// Overload resolution picks this method over Get() only because of the long argument, so
        /// the caller chooses overall or per-practitioner figures by passing the id.
        /// </summary>
        public async Task<IDataReader> Get(long practitionerId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Dashboard_GetPractAllTimeStats", practitionerId));
        }

        public async Task<IDataReader> GetRegistrationStatus(long practitionerId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Dashboard_GetPractRegStatusStats", practitionerId));
        }

        public async Task<IDataReader> GetYearlyRegistration(long practitionerId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Dashboard_GetPractYearlyRegistrationStats", practitionerId));
        }

        public async Task<IDataReader> GetSubUnitsTypes(long practitionerId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Dashboard_GetPractSubUnitsTypeStats", practitionerId));
        }

        public async Task<IDataReader> GetInstitutionTypes(long practitionerId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Dashboard_GetPractInstitutionTypeStats", practitionerId));
        }
    }
}
