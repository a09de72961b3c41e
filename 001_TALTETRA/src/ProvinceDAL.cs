/*
 * Runs the province routines through IDbHelper on the connection string from IAppConfig. The reads
 * return open readers that ProvinceBL disposes. The writes read one scalar each and return it as
 * an int, with DBNull mapped to 0.
 */
using TALTETRA.Config;
using System.Data;
using Data.Access;

namespace TALTETRA
{
    public class ProvinceDAL : IProvinceDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public ProvinceDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }
        public async Task<IDataReader> Get(int provinceId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, 
                "Proc_Province_GetById", provinceId));
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, 
                "Proc_Province_GetByStatus", active));
        }

        /// <summary>
        /// Arguments are positional: country id first, then the active flag, matching the routine's
        /// parameter order.
        /// </summary>
        public async Task<IDataReader> GetAll(int countryId, bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, 
                "Proc_Province_GetByCountryId", countryId, active));
        }

        public async Task<int> Insert(Province obj)
        {
            // Insert sends country id, name, code and creator, with no ProvinceId or Active value.
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString, 
                "Proc_Province_Insert", obj.CountryId, obj.ProvinceName, obj.ProvinceCode,
                obj.CreatedBy));

            // The scalar must be a boxed int. DBNull becomes 0, which ProvinceBL reads as failure.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(Province obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString, 
                "Proc_Province_Update", obj.ProvinceId, obj.CountryId, obj.ProvinceName, obj.ProvinceCode,
                obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(Province obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString, 
                "Proc_Province_UpdateStatus", obj.ProvinceId, obj.Active, 
                obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

    }
}
