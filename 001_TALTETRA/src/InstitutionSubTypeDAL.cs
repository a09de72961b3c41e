/*
 * Forwards institution sub-type requests to stored procedures on the TALTETRA connection string
 * via IDbHelper. Lookups return an open IDataReader, so reading and disposing it is the caller's
 * job. Insert passes name and creator, Set adds the id and swaps in the updater, and SetStatus
 * sends only the id, flag and updater. Each write turns the procedure's scalar into an int and
 * returns 0 when it is DBNull.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class InstitutionSubTypeDAL : IInstitutionSubTypeDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public InstitutionSubTypeDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        /// <summary>
        /// Picked by overload resolution for an int argument; a call such as Get(true) goes to the
        /// status query below instead.
        /// </summary>
        public async Task<IDataReader> Get(int institutionSubTypeId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_InstitutionSubType_GetById", institutionSubTypeId));
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_InstitutionSubType_GetByStatus", active));
        }

        public async Task<int> Insert(InstitutionSubType obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionSubType_Insert", obj.InstitutionSubTypeName, obj.CreatedBy));

            // Example: a scalar of boxed 7 returns 7, while DBNull returns 0.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(InstitutionSubType obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionSubType_Update", obj.InstitutionSubTypeId, obj.InstitutionSubTypeName, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(InstitutionSubType obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionSubType_UpdateStatus", obj.InstitutionSubTypeId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
