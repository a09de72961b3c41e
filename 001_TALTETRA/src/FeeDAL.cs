/*
 * Runs fee procedures through IDbHelper on the configured connection, passing values by position,
 * so argument order must follow each procedure's declaration. Reads return open readers that the
 * caller disposes; writes return the procedure's integer key, or 0 for no row or NULL.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class FeeDAL : IFeeDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public FeeDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_Fee_GetByStatus", active));
        }

        public async Task<IDataReader> Get(int feeId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_Fee_GetById", feeId));
        }

        /// <summary>
        /// Sends the five related ids and the creator; DisplayText and Active are not passed.
        /// </summary>
        public async Task<int> Insert(Fee obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_Fee_Insert", obj.CategoryId, obj.CurrencyId, obj.InstitutionClassId,
                obj.InstitutionSubTypeId, obj.UnitSubTypeId, obj.CreatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        /// <summary>
        /// FeeId goes first, then the same five ids as Insert, then the updater.
        /// </summary>
        public async Task<int> Set(Fee obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_Fee_Update", obj.FeeId, obj.CategoryId, obj.CurrencyId,
                obj.InstitutionClassId, obj.InstitutionSubTypeId, obj.UnitSubTypeId,
                obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(Fee obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_Fee_UpdateStatus", obj.FeeId, obj.Active, obj.UpdatedBy));

            // A non-int key throws InvalidCastException on unboxing.
            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
