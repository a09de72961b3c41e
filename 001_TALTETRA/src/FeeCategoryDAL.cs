/*
 * Runs fee category procedures through IDbHelper on the configured connection, passing values by
 * position in each procedure's declared order. The Get overloads differ only by argument type: a
 * bool filters by status and an int picks one category. Readers stay open for the caller to
 * dispose.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class FeeCategoryDAL : IFeeCategoryDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public FeeCategoryDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_FeeCategory_GetByStatus", active));
        }

        public async Task<IDataReader> Get(int categoryId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_FeeCategory_GetById", categoryId));
        }

        /// <summary>
        /// Id and Active are not sent on insert.
        /// </summary>
        public async Task<int> Insert(FeeCategory obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_FeeCategory_Insert", obj.CategoryName, obj.CreatedBy));

            // 0 stands for no row or a NULL key, and a non-int key throws InvalidCastException.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(FeeCategory obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_FeeCategory_Update", obj.CategoryId, obj.CategoryName, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        /// <summary>
        /// Sends id, Active and updater, in that order.
        /// </summary>
        public async Task<int> SetStatus(FeeCategory obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_FeeCategory_UpdateStatus", obj.CategoryId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
