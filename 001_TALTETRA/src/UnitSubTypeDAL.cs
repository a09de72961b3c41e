/*
 * Serves unit sub-type data from stored procedures on the TALTETRA connection string through
 * IDbHelper. Here the by-status read is called GetAll instead of a Get overload, so Get(int) is
 * the only Get. Both reads return an open IDataReader for the caller to read and dispose, and the
 * writes return the procedure's scalar as an int, with DBNull read as 0.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class UnitSubTypeDAL : IUnitSubTypeDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public UnitSubTypeDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int unitSubTypeId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_UnitSubType_GetById", unitSubTypeId));
        }

        public async Task<IDataReader> GetAll(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_UnitSubType_GetByStatus", active));
        }

        public async Task<int> Insert(UnitSubType obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_UnitSubType_Insert", obj.UnitSubTypeName, obj.CreatedBy));

            // Example: a boxed 12 returns 12 and DBNull returns 0; a non-int boxed value would
            // fail the cast.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(UnitSubType obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_UnitSubType_Update", obj.UnitSubTypeId, obj.UnitSubTypeName, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(UnitSubType obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_UnitSubType_UpdateStatus", obj.UnitSubTypeId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
