/*
 * Runs the council routines through IDbHelper on the TALTETRA connection string from IAppConfig.
 * The two Get overloads return open readers that CouncilBL disposes. Insert, Set and SetStatus
 * read a single scalar and return it as an int, with DBNull mapped to 0.
 */
using TALTETRA.Config;
using System.Data;
using Data.Access;

namespace TALTETRA
{
    public class CouncilDAL : ICouncilDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public CouncilDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int councilId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, 
                "Proc_Council_GetById", councilId));
        }

        /// <summary>
        /// This bool overload runs the status query and Get(int) runs the id lookup, so the
        /// argument type alone decides which routine runs.
        /// </summary>
        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, 
                "Proc_Council_GetByStatus", active));
        }

        public async Task<int> Insert(Council obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString, 
                "Proc_Council_Insert", obj.CouncilName, obj.CouncilCode,
                obj.CreatedBy));

            // The scalar must be a boxed int. DBNull maps to 0, which CouncilBL treats as failure.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(Council obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString, 
                "Proc_Council_Update", obj.CouncilId, obj.CouncilName, obj.CouncilCode,
                obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(Council obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString, 
                "Proc_Council_UpdateStatus", obj.CouncilId, obj.Active, 
                obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
