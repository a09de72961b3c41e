/*
 * Runs the country routines through IDbHelper on the connection string from IAppConfig. The two
 * Get overloads return open readers for CountryBL to read and dispose. Insert, Set and SetStatus
 * read one scalar each and return it as an int, with DBNull mapped to 0.
 */
using TALTETRA.Config;
using System.Data;
using Data.Access;

namespace TALTETRA
{
    public class CountryDAL : ICountryDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public CountryDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int countryId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_Country_GetById", countryId));
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_Country_GetByStatus", active));
        }

        public async Task<int> Insert(Country obj)
        {
            // Values are positional: name, alias, code and dial code, then CreatedBy. The update
            // sends CountryId first and ends with UpdatedBy instead.
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_Country_Insert", obj.CountryName, obj.CountryAlias,
                obj.CountryCode, obj.TelephoneDialCode, obj.CreatedBy));

            // The scalar must be a boxed int. DBNull becomes 0, which CountryBL reports as false.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(Country obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_Country_Update", obj.CountryId, obj.CountryName, obj.CountryAlias,
                obj.CountryCode, obj.TelephoneDialCode, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(Country obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_Country_UpdateStatus", obj.CountryId, obj.Active,
                obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
