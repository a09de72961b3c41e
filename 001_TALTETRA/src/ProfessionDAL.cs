/*
 * Connects profession records to their stored procedures on the TALTETRA connection string via
 * IDbHelper. The Get overloads choose between lookup by id and listing by active flag purely by
 * argument type. Each write returns the scalar the procedure yields as an int, with DBNull turned
 * into 0, and each reader is left open for the caller to dispose.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class ProfessionDAL : IProfessionDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public ProfessionDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int professionId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_Profession_GetById", professionId));
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_Profession_GetByStatus", active));
        }

        public async Task<int> Insert(Profession obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_Profession_Insert", obj.ProfessionName, obj.CreatedBy));

            // The unboxing cast requires a boxed int scalar; DBNull is ruled out first and mapped
            // to 0.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(Profession obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_Profession_Update", obj.ProfessionId, obj.ProfessionName, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(Profession obj)
        {
            // Sends only the id, the flag and the updater, leaving the profession name out of a
            // status change.
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_Profession_UpdateStatus", obj.ProfessionId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
