/*
 * Runs institution type lookups and changes as stored procedures on the TALTETRA connection
 * string. By-id and by-status reads share the name Get and differ only in parameter type, and both
 * return an open reader for the caller to dispose. Each write sends its values in a fixed order
 * with no names and returns the scalar result as an int, with DBNull read as 0.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class InstitutionTypeDAL : IInstitutionTypeDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public InstitutionTypeDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int institutionTypeId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_InstitutionType_GetById", institutionTypeId));
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_InstitutionType_GetByStatus", active));
        }

        public async Task<int> Insert(InstitutionType obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionType_Insert", obj.InstitutionTypeName, obj.CreatedBy));

            // The cast unboxes, so the procedure's scalar must arrive as a boxed int; DBNull is
            // checked first to avoid an invalid cast.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(InstitutionType obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionType_Update", obj.InstitutionTypeId, obj.InstitutionTypeName, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(InstitutionType obj)
        {
            // Only the id, the new flag and the updater travel with a status change.
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionType_UpdateStatus", obj.InstitutionTypeId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
