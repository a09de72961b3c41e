/*
 * Lists currencies by status only. It reads rows from CurrencyDAL, disposes the reader, and maps
 * each row to a Currency with a partial nested Country that holds just the id and code.
 */
using System.Data;

namespace TALTETRA
{
    public class CurrencyBL : ICurrencyBL
    {
        private readonly ICurrencyDAL dal;

        public CurrencyBL(ICurrencyDAL _dal)
        {
            dal = _dal;
        }

        public async Task<List<Currency>> GetByStatus(bool active)
        {
            var dataList = new List<Currency>();
            using (var rd = await dal.Get(active))
            {
                while (rd.Read())
                {
                    dataList.Add(GetRow(rd));
                }

                return dataList;
            }
        }

        /// <summary>
        /// CurrencyId, CurrencyName, CurrencyCode, CurrencySymbol, CountryId and Active must be
        /// non-null or the casts throw. DisplayText joins the name and code with " | ", so "Euro"
        /// and "EUR" give "Euro | EUR".
        /// </summary>
        private static Currency GetRow(IDataRecord rw)
        {

            var obj = new Currency()
            {
                Active = (bool)rw["Active"],
                CurrencyId = (int)rw["CurrencyId"],
                CurrencyName = (string)rw["CurrencyName"],
                Country = new Country { CountryId = (int)rw["CountryId"], CountryCode = rw["CountryCode"] != DBNull.Value ? (string)rw["CountryCode"] : string.Empty },
                CountryId = (int)rw["CountryId"],
                CurrencyCode = (string)rw["CurrencyCode"],
                CurrencyCulture = rw["CurrencyCulture"] != DBNull.Value ? (string)rw["CurrencyCulture"] : string.Empty,
                CurrencySymbol = (string)rw["CurrencySymbol"],
                DisplayText = string.Format("{0} | {1}", rw["CurrencyName"], rw["CurrencyCode"])
            };

            return obj;
        }
    }
}
