/*
 * Loads the address pair attached to one invoice. It asks the data layer for a reader keyed by
 * invoice id and maps the first row into an InvoiceAddress. That object carries two full Address
 * graphs: one built from unprefixed columns for the organisation side, and one from
 * "Client"-prefixed columns. The reader is disposed as soon as that single row is mapped.
 */
using System.Data;

namespace TALTETRA
{
    public class InvoiceAddressBL : IInvoiceAddressBL
    {
        /// <summary>
        /// Each call returns a new reader, and this class disposes it once mapping is done.
        /// </summary>
        private readonly IInvoiceAddressDAL dal;
        private readonly IAddressBL bl;

        public InvoiceAddressBL(IInvoiceAddressDAL _dal, IAddressBL _bl)
        {
            dal = _dal;
            bl = _bl;
        }

        /// <summary>
        /// Only the first row is read and any further rows are ignored. When no row exists, a
        /// default-constructed InvoiceAddress is returned instead of null, so callers must check
        /// its fields to tell an absent invoice from a found one.
        /// </summary>
        public async Task<InvoiceAddress> GetByInvoiceId(long invoiceId)
        {
            using (IDataReader rdr = await dal.Get(invoiceId))
            {
                return rdr.Read() ? GetRow(rdr) : new InvoiceAddress();
            }
        }

        /// <summary>
        /// Required columns such as InvoiceId, AddressTypeName, CountryId and CountryName are cast
        /// directly, so a DBNull in any of them throws InvalidCastException. Optional text columns
        /// become empty strings, and ProvinceId becomes null. The organisation and client addresses
        /// read the same column shape, with the client set prefixed by "Client".
        /// </summary>
        private InvoiceAddress GetRow(IDataRecord rw)
        {
            // Client.AddressId is read from the same ClientAddressId column as the top-level
            // ClientAddressId, so the two always match. OrgAddress.AddressId comes from a separate
            // "AddressId" column rather than OrganisationAddressId.
            return new InvoiceAddress
            {
                InvoiceId = (long)rw["InvoiceId"]
                ,
                ClientAddressId = (Guid)rw["ClientAddressId"],
                OrganisationAddressId = (Guid)rw["OrganisationAddressId"],
                OrgAddress = new Address
                {
                    AddressId = (Guid)rw["AddressId"],
                    AddressType = new AddressType
                    {
                        AddressTypeName = (string)rw["AddressTypeName"]
                    },
                    AddressTypeId = (int)rw["AddressTypeId"]
                    ,
                    City = new City
                    {
                        CityName = rw["CityName"] != DBNull.Value ? (string)rw["CityName"] : string.Empty,
                        CountryId = (int)rw["CountryId"],
                        Province = new Province
                        {
                            ProvinceName = rw["ProvinceName"] != DBNull.Value ? (string)rw["ProvinceName"] : string.Empty
                        },
                        ProvinceId = rw["ProvinceId"] == DBNull.Value ? null : (int)rw["ProvinceId"],
                        Country = new Country
                        {
                            CountryName = (string)rw["CountryName"]
                        }
                    }
                    ,
                    CityId = (int)rw["CityId"],
                    AddressLine1 = rw["AddressLine1"] != DBNull.Value ? rw["AddressLine1"].ToString() : string.Empty,
                    AddressLine2 = rw["AddressLine2"] != DBNull.Value ? rw["AddressLine2"].ToString() : string.Empty,
                    AddressLine3 = rw["AddressLine3"] != DBNull.Value ? rw["AddressLine3"].ToString() : string.Empty,
                    AddressLine4 = rw["AddressLine4"] != DBNull.Value ? rw["AddressLine4"].ToString() : string.Empty,
                    PostalCode = rw["PostalCode"] != DBNull.Value ? rw["PostalCode"].ToString() : string.Empty
                },
                Client = new Address
                {
                    AddressId = (Guid)rw["ClientAddressId"],
                    AddressType = new AddressType
                    {
                        AddressTypeName = (string)rw["ClientAddressTypeName"]
                    },
                    AddressTypeId = (int)rw["ClientAddressTypeId"]
                    ,
                    City = new City
                    {
                        CityName = rw["ClientCityName"] != DBNull.Value ? (string)rw["ClientCityName"] : string.Empty,
                        CountryId = (int)rw["ClientCountryId"],
                        Province = new Province
                        {
                            ProvinceName = rw["ClientProvinceName"] != DBNull.Value ? (string)rw["ClientProvinceName"] : string.Empty
                        },
                        ProvinceId = rw["ClientProvinceId"] == DBNull.Value ? null : (int)rw["ClientProvinceId"],
                        Country = new Country
                        {
                            CountryName = (string)rw["ClientCountryName"]
                        }
                    }
                    ,
                    CityId = (int)rw["ClientCityId"],
                    AddressLine1 = rw["ClientAddressLine1"] != DBNull.Value ? rw["ClientAddressLine1"].ToString() : string.Empty,
                    AddressLine2 = rw["ClientAddressLine2"] != DBNull.Value ? rw["ClientAddressLine2"].ToString() : string.Empty,
                    AddressLine3 = rw["ClientAddressLine3"] != DBNull.Value ? rw["ClientAddressLine3"].ToString() : string.Empty,
                    AddressLine4 = rw["ClientAddressLine4"] != DBNull.Value ? rw["ClientAddressLine4"].ToString() : string.Empty,
                    PostalCode = rw["ClientPostalCode"] != DBNull.Value ? rw["ClientPostalCode"].ToString() : string.Empty
                }
            };
        }
    }
}
