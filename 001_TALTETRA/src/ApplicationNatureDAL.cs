/*
 * Wraps the ApplicationNature stored procedures in async calls. Readers come back open, for the
 * caller to consume and dispose. Insert and update calls turn the scalar result into an int. Every
 * call uses the same configured connection string.
 */
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA
{
    public class ApplicationNatureDAL : IApplicationNatureDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public ApplicationNatureDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int natureId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_ApplicationNature_GetById",
                natureId);
        }

        /// <summary>
        /// The compiler picks this overload over Get(int) by argument type alone, so passing true
        /// or false lists natures by active flag, not by id.
        /// </summary>
        public async Task<IDataReader> Get(bool active)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_ApplicationNature_GetByStatus",
                active);
        }

        public async Task<int> Insert(ApplicationNature obj)
        {
            object insertedId = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_ApplicationNature_Insert",
            obj.NatureOfApplication, obj.CreatedBy);
            // A DBNull scalar becomes 0. Any other value is unboxed, so the procedure must return
            // an int, not a long or decimal.
            return insertedId != DBNull.Value ? (int)insertedId : 0;
        }

        public async Task<int> Set(ApplicationNature obj)
        {
            object rowCount = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_ApplicationNature_Update",
            obj.ApplicationNatureId, obj.NatureOfApplication, obj.UpdatedBy);
            return rowCount != DBNull.Value? (int)rowCount : 0;
        }

        public async Task<int> SetStatus(ApplicationNature obj)
        {
            object rowCount = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_ApplicationNature_UpdateStatus",
            obj.ApplicationNatureId, obj.Active, obj.UpdatedBy);
            return rowCount != DBNull.Value? (int)rowCount : 0;
        }
    }
}
