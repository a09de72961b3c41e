/*
 * Turns city rows from the data layer into City objects and passes city writes down to it as
 * yes-or-no results. Each read method awaits a reader from ICityDAL, disposes it through a using
 * block, and maps every row with GetRow, so the single-city lookup and all three list lookups
 * share one mapping. Write methods treat a positive number from the data layer as success.
 */
using System.Data;

namespace TALTETRA
{
    public class CityBL : ICityBL
    {
        private readonly ICityDAL dal;
        public CityBL(ICityDAL _dal)
        {
            dal = _dal;
        }

        public async Task<City> GetById(int cityId)
        {
            using (var rd = await dal.Get(cityId))
            {
                // Only the first row is read; with no row an empty City comes back instead of
                // null, so callers get nothing null to test for.
                if (rd.Read())
                {
                    return GetRow(rd);
                }
            }

            return new City();
        }

        public async Task<List<City>> GetByStatus(bool active)
        {
            var dataList = new List<City>();
            using (var rd = await dal.GetAll(active))
            {
                // Rows are collected until the reader runs out; no rows gives an empty list, never
                // null.
                while (rd.Read())
                {
                    dataList.Add(GetRow(rd));
                }

                return dataList;
            }
        }

        public async Task<List<City>> GetByCountry(int countryId, bool active)
        {
            var dataList = new List<City>();
            using (var rd = await dal.GetAll(countryId, active))
            {
                while (rd.Read())
                {
                    dataList.Add(GetRow(rd));
                }

                return dataList;
            }
        }

        /// <summary>
        /// Uses the FetchAll method of the data layer for the province filter.
        /// </summary>
        public async Task<List<City>> GetByProvince(int provinceId, bool active)
        {
            var dataList = new List<City>();
            using (var rd = await dal.FetchAll(provinceId, active))
            {
                while (rd.Read())
                {
                    dataList.Add(GetRow(rd));
                }

                return dataList;
            }
        }

        public async Task<bool> Save(City obj)
        {
            // The data layer returns the key, or 0 when the procedure yields DBNull, so a key of
            // 42 gives true and DBNull gives false.
            return (await dal.Insert(obj)) > 0 ? true : false;
        }

        public async Task<bool> Update(City obj)
        {
            return (await dal.Set(obj)) > 0 ? true : false;
        }

        public async Task<bool> UpdateStatus(City obj)
        {
            return (await dal.SetStatus(obj)) > 0 ? true : false;
        }

        /// <summary>
        /// Columns read with a plain cast (CityId, CityName, Active, CountryName, CountryId) must
        /// not be DBNull, or the cast throws; the others fall back to an empty string or, for
        /// ProvinceId, to null.
        /// </summary>
        private static City GetRow(IDataRecord rw)
        {

            var city = new City()
            {
                CityId = (int)rw["CityId"],
                CityName = (string)rw["CityName"],
                Active = (bool)rw["Active"]
            };

            city.Country = new Country()
            {
                CountryName = (string)rw["CountryName"],
                CountryAlias = rw["CountryAlias"] != DBNull.Value ? (string)rw["CountryAlias"] : string.Empty, 
                CountryCode = rw["CountryCode"] != DBNull.Value ? (string)rw["CountryCode"] : string.Empty, 
                TelephoneDialCode = rw["TelephoneDialCode"] != DBNull.Value ? (string)rw["TelephoneDialCode"] : string.Empty
            };

            city.Province = new Province()
            {
                ProvinceCode = rw["ProvinceCode"] != DBNull.Value ? (string)rw["ProvinceCode"] : string.Empty,
                ProvinceName = rw["ProvinceName"] != DBNull.Value ? (string)rw["ProvinceName"] : string.Empty,
            };
            
            city.CityCode = rw["CityCode"] != DBNull.Value ? (string)rw["CityCode"] : string.Empty;
            city.CountryId = (int)rw["CountryId"];
            // A city without a province keeps ProvinceId null, while its Province object still
            // exists with an empty code and name.
            city.ProvinceId = rw["ProvinceId"] != DBNull.Value ? (int?)rw["ProvinceId"] : null;

            return city;
        }
    }
}
