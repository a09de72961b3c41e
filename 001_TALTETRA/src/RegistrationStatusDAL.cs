/*
 * Handles registration status storage with one stored procedure per operation on the TALTETRA
 * connection string. The reads return an open IDataReader, by id for an int argument or by active
 * flag for a bool, which the caller reads and disposes. The writes pass values in the procedure's
 * expected order and return its scalar as an int, treating DBNull as 0.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class RegistrationStatusDAL : IRegistrationStatusDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public RegistrationStatusDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int statusId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_RegistrationStatus_GetById", statusId));
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_RegistrationStatus_GetByStatus", active));
        }

        public async Task<int> Insert(RegistrationStatus obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_RegistrationStatus_Insert", obj.StatusName, obj.CreatedBy));

            // Example: a scalar of boxed 3 returns 3; DBNull returns 0.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(RegistrationStatus obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_RegistrationStatus_Update", obj.StatusId, obj.StatusName, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(RegistrationStatus obj)
        {
            // Only id, active flag and updater are passed; StatusName does not travel with a
            // status change.
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_RegistrationStatus_UpdateStatus", obj.StatusId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
