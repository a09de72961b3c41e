/*
 * Wraps practitioner status stored procedures on the TALTETRA connection string. Get takes an int
 * id for one row or a bool for the rows with that active flag, and returns the reader unread for
 * the caller to consume and dispose. Insert, Set and SetStatus send their values positionally and
 * return the procedure's scalar as an int, or 0 when it is DBNull.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class PractitionerStatusDAL : IPractitionerStatusDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public PractitionerStatusDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int statusId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_PractitionerStatus_GetById", statusId));
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_PractitionerStatus_GetByStatus", active));
        }

        public async Task<int> Insert(PractitionerStatus obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_PractitionerStatus_Insert", obj.StatusName, obj.CreatedBy));

            // DBNull becomes 0; any other value must be a boxed int, or the unboxing cast throws.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(PractitionerStatus obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_PractitionerStatus_Update", obj.StatusId, obj.StatusName, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(PractitionerStatus obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_PractitionerStatus_UpdateStatus", obj.StatusId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
