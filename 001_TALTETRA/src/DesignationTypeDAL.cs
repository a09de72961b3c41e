/*
 * Reads and writes designation types through stored procedures, passing arguments to the injected
 * helper by position along with the configured connection string. Lookups return an open reader
 * for the caller to dispose. Insert, update and status changes return the procedure's scalar as an
 * int.
 */
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA
{
    public class DesignationTypeDAL : IDesignationTypeDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public DesignationTypeDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int designationTypeId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_DesignationType_GetById",
                designationTypeId);
        }

        public async Task<IDataReader> Get(bool active)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_DesignationType_GetByStatus",
                active);
        }

        public async Task<int> Insert(DesignationType obj)
        {
            // The insert sends the name and obj.UpdatedBy as its two arguments.
            object insertedId = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_DesignationType_Insert",
            obj.DesignationTypeName, obj.UpdatedBy);
            // A DBNull scalar becomes 0, so 0 means that no id came back from the insert.
            return insertedId != DBNull.Value ? (int)insertedId : 0;
        }

        public async Task<int> Set(DesignationType obj)
        {
            object updatedId = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_DesignationType_Update",
            obj.DesignationTypeId, obj.DesignationTypeName, obj.UpdatedBy);
            // The same DBNull-to-0 rule applies here.
            return updatedId != DBNull.Value? (int)updatedId : 0;
        }

        public async Task<int> SetStatus(DesignationType obj)
        {
            // Arguments are the id, the active flag and the updater, in that order.
            object activeId = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_DesignationType_UpdateStatus",
            obj.DesignationTypeId, obj.Active, obj.UpdatedBy);
            return activeId != DBNull.Value? (int)activeId : 0;
        }
    }
}
