/*
 * Runs the city stored procedures through IDbHelper against the TALTETRA connection string from
 * IAppConfig. Read methods hand back an IDataReader that the caller must dispose. Write methods
 * take a scalar result and map DBNull to 0, so callers can test for a positive key.
 */
using TALTETRA.Config;
using System.Data;
using Data.Access;

namespace TALTETRA
{
    public class CityDAL : ICityDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public CityDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int cityId)
        {
            // The reader is returned unread; CityBL reads it and disposes it through its using
            // block.
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, 
                "Proc_City_GetById", cityId));
        }

        public async Task<IDataReader> GetAll(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, 
                "Proc_City_GetByStatus", active));
        }

        public async Task<IDataReader> GetAll(int countryId, bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, 
                "Proc_City_GetByCountryId", countryId, active));
        }

        /// <summary>
        /// Filters by province; called by CityBL.GetByProvince.
        /// </summary>
        public async Task<IDataReader> FetchAll(int provinceId, bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString, 
                "Proc_City_GetByProvinceId", provinceId, active));
        }

        public async Task<int> Insert(City obj)
        {
            // ProvinceId is an int?, so a city with no province is sent as null; the scalar is
            // cast to int only when it is not DBNull.
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString, 
                "Proc_City_Insert", obj.CountryId, obj.ProvinceId, obj.CityName,
                obj.CityCode, obj.CreatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(City obj)
        {
            // Unlike Insert, this also sends CityId to pick the row and sends UpdatedBy instead of
            // CreatedBy; the same DBNull-to-0 rule follows.
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString, 
                "Proc_City_Update", obj.CityId, obj.CountryId, obj.ProvinceId, obj.CityName,
                obj.CityCode, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(City obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString, 
                "Proc_City_UpdateStatus", obj.CityId, obj.Active, 
                obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
