/*
 * Maps title records onto stored procedures on the TALTETRA connection string. Unlike most sibling
 * entities, Insert and Set carry a description alongside the name. Reads pass the open reader
 * through to the caller, who must dispose it, and writes return the scalar result as an int, or 0
 * when the procedure yields DBNull.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class TitleDAL : ITitleDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public TitleDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int titleId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_Title_GetById", titleId));
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_Title_GetByStatus", active));
        }

        public async Task<int> Insert(Title obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_Title_Insert", obj.TitleName, obj.TitleDescription, obj.CreatedBy));

            // A non-DBNull result must be a boxed int, or the unboxing cast throws.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(Title obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_Title_Update", obj.TitleId, obj.TitleName, obj.TitleDescription, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(Title obj)
        {
            // A status change sends the id, flag and updater only, so name and description are not
            // part of it.
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_Title_UpdateStatus", obj.TitleId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
