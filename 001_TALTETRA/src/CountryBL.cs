/*
 * Maps CountryDAL readers to Country objects and DAL integer results to success flags. Each read
 * disposes its reader with a using block. A lookup by id that finds nothing returns a blank
 * Country with CountryId 0, and status lists are empty rather than null. Writes report true only
 * for a positive returned value.
 */
using System.Data;

namespace TALTETRA
{
    public class CountryBL : ICountryBL
    {
        private readonly ICountryDAL dal;
        public CountryBL(ICountryDAL _dal)
        {
            dal = _dal;
        }

        public async Task<Country> GetById(int countryId)
        {
            using (var rd = await dal.Get(countryId))
            {
                if (rd.Read())
                {
                    return GetRow(rd);
                }
            }

            // Reached only when the reader had no row; the reader has already been disposed by the
            // using block.
            return new Country();
        }

        public async Task<List<Country>> GetByStatus(bool active)
        {
            var dataList = new List<Country>();
            using (var rd = await dal.Get(active))
            {
                while (rd.Read())
                {
                    dataList.Add(GetRow(rd));
                }

                return dataList;
            }
        }

        public async Task<bool> Save(Country obj)
        {
            return (await dal.Insert(obj)) > 0 ? true : false;
        }

        public async Task<bool> Update(Country obj)
        {
            return (await dal.Set(obj)) > 0 ? true : false;
        }

        public async Task<bool> UpdateStatus(Country obj)
        {
            return (await dal.SetStatus(obj)) > 0 ? true : false;
        }

        /// <summary>
        /// Unlike the City and Province mappers, this one reads Active, so each listed country
        /// carries its own flag. Active, CountryId and CountryName must be non-null or the casts
        /// throw; alias, code and dial code fall back to string.Empty.
        /// </summary>
        private static Country GetRow(IDataRecord rw)
        {

            var obj = new Country()
            {
                Active = (bool)rw["Active"],
                CountryId = (int)rw["CountryId"],
                CountryName = (string)rw["CountryName"], 
                CountryAlias = rw["CountryAlias"] != DBNull.Value ? (string)rw["CountryAlias"] : string.Empty, 
                CountryCode = rw["CountryCode"] != DBNull.Value ? (string)rw["CountryCode"] : string.Empty, 
                TelephoneDialCode = rw["TelephoneDialCode"] != DBNull.Value ? (string)rw["TelephoneDialCode"] : string.Empty
            };

            return obj;
        }
    }
}
