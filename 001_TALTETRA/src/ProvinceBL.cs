/*
 * Maps province rows from IProvinceDAL into Province objects, each carrying a nested Country, and
 * turns province writes into yes-or-no results. Read methods dispose the reader through a using
 * block and share GetRow, so a column change needs only one edit. Write methods count any positive
 * result from the data layer as success.
 */
using System.Data;

namespace TALTETRA
{
    public class ProvinceBL : IProvinceBL
    {
        private readonly IProvinceDAL dal;
        public ProvinceBL(IProvinceDAL _dal)
        {
            dal = _dal;
        }

        public async Task<Province> GetById(int provinceId)
        {
            using (var rd = await dal.Get(provinceId))
            {
                // With no matching row an empty Province is returned rather than null.
                if (rd.Read())
                {
                    return GetRow(rd);
                }
            }

            return new Province();
        }

        public async Task<List<Province>> GetByCountry(int countryId, bool active)
        {
            var dataList = new List<Province>();
            using (var rd = await dal.GetAll(countryId, active))
            {
                while (rd.Read())
                {
                    dataList.Add(GetRow(rd));
                }

                return dataList;
            }
        }

        public async Task<List<Province>> GetByStatus(bool active)
        {
            var dataList = new List<Province>();
            // This list uses the Get overload that takes a bool, not GetAll as the country filter
            // does.
            using (var rd = await dal.Get(active))
            {
                while (rd.Read())
                {
                    dataList.Add(GetRow(rd));
                }

                return dataList;
            }
        }

        public async Task<bool> Save(Province obj)
        {
            // Zero or a negative value means failure, and the bool does not pass on the value
            // itself.
            return (await dal.Insert(obj)) > 0 ? true : false;
        }

        public async Task<bool> Update(Province obj)
        {
            return (await dal.Set(obj)) > 0 ? true : false;
        }

        public async Task<bool> UpdateStatus(Province obj)
        {
            return (await dal.SetStatus(obj)) > 0 ? true : false;
        }

        /// <summary>
        /// CountryId fills both the province and its nested Country. CountryId, ProvinceId,
        /// ProvinceName and CountryName must not be DBNull or the cast throws, while the optional
        /// country columns become empty strings.
        /// </summary>
        private static Province GetRow(IDataRecord rw)
        {

            return new Province()
            {
                CountryId = (int)rw["CountryId"],
                ProvinceId = (int)rw["ProvinceId"],
                ProvinceName = (string)rw["ProvinceName"],
                Country = new Country()
                {
                    CountryId = (int)rw["CountryId"],
                    CountryName = (string)rw["CountryName"], 
                    CountryAlias = rw["CountryAlias"] != DBNull.Value ? (string)rw["CountryAlias"] : string.Empty, 
                    CountryCode = rw["CountryCode"] != DBNull.Value ? (string)rw["CountryCode"] : string.Empty,
                    TelephoneDialCode = rw["TelephoneDialCode"] != DBNull.Value ? (string)rw["TelephoneDialCode"] : string.Empty 
                }
            };
        }
    }
}
