/*
 * Turns the address data layer's raw results into Address objects and yes/no outcomes. Each
 * reading method awaits a reader from IAddressDAL, disposes it through a using block, and maps
 * rows through GetRow, which InstitutionAddressBL also calls for its own reader. Single-row
 * lookups return a blank Address rather than null when nothing comes back, and write methods turn
 * the procedure's scalar into a bool or a Guid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace TALTETRA
{
    public class AddressBL : IAddressBL
    {
        private readonly IAddressDAL dal;

        public AddressBL(IAddressDAL _dal)
        { dal = _dal; }

        /// <summary>
        /// True when the status procedure reports a positive value; AddressDAL.SetStatus maps
        /// DBNull to 0, so 1 gives true and 0 or DBNull gives false.
        /// </summary>
        public async Task<bool> UpdateStatus(Address obj)
        {
            int val = await dal.SetStatus(obj);
            return val > 0;
        }

        /// <summary>
        /// Only the first row is read. With no row the caller gets an Address whose AddressId is
        /// Guid.Empty and whose strings and nested objects are null, not null itself.
        /// </summary>
        public async Task<Address> GetById(Guid addressId)
        {
            using (IDataReader reader = await dal.Get(addressId))
            {
                if (reader.Read())
                {
                    return GetRow(reader);
                }

                return new Address();
            }
        }

        /// <summary>
        /// Returns one Address per audit row in reader order, or an empty list when there are none.
        /// </summary>
        public async Task<List<Address>> GetAuditById(Guid addressId)
        {
            List<Address> dataList = new List<Address>();
            using (IDataReader reader = await dal.AuditGet(addressId))
            {
                while (reader.Read())
                {
                    dataList.Add(GetRow(reader));
                }

                return dataList;
            }
        }

        /// <summary>
        /// The insert procedure's scalar is taken as the new AddressId; a DBNull result becomes
        /// Guid.Empty, which callers can check before linking the address to an institution.
        /// </summary>
        public async Task<Guid> Save(Address obj)
        {
            object val = await dal.Insert(obj);

            return (val != DBNull.Value) ? (Guid)val : Guid.Empty;
        }

        public async Task<bool> Update(Address obj)
        {
            int val = await dal.Set(obj);
            return val > 0;
        }

        /// <summary>
        /// Same first-row-or-blank rule as GetById, but the lookup is keyed by institution id.
        /// </summary>
        public async Task<Address> GetPhysicalAddress(int institutionId)
        {
            using (IDataReader reader = await dal.GetPhysicalAddress(institutionId))
            {
                if (reader.Read())
                {
                    return GetRow(reader);
                }

                return new Address();
            }
        }

        /// <summary>
        /// Public so InstitutionAddressBL can map its own rows; any record passed in must carry the
        /// joined type, city, province and country columns.
        /// </summary>
        public Address GetRow(IDataRecord rw)
        {
            // Nullable text columns become empty strings and a DBNull ProvinceId becomes null,
            // while the other columns are cast directly. The GPS columns are read as strings and
            // parsed with decimal.Parse under the current culture, so "12.5" becomes 12.5m.
            return new Address()
            {
                Active = (bool)rw["Active"],
                AddressId = (Guid)rw["AddressId"],
                AddressType = new AddressType()
                {
                    AddressTypeName = (string)rw["AddressTypeName"]
                },
                AddressTypeId = (int)rw["AddressTypeId"],
                City = new City() { CityName = (rw["CityName"] != DBNull.Value) ? (string)rw["CityName"] : string.Empty, CountryId = (int)rw["CountryId"], ProvinceId = (rw["ProvinceId"] != DBNull.Value) ? (int?)rw["ProvinceId"] : null, Province = new Province() { ProvinceName = (rw["ProvinceName"] != DBNull.Value) ? (string)rw["ProvinceName"] : string.Empty }, Country = new Country() { CountryName = (string)rw["CountryName"] } },
                CityId = (int)rw["CityId"],
                AddressLine1 = (rw["AddressLine1"] != DBNull.Value) ? rw["AddressLine1"].ToString() : string.Empty,
                AddressLine2 = (rw["AddressLine2"] != DBNull.Value) ? rw["AddressLine2"].ToString() : string.Empty,
                AddressLine3 = (rw["AddressLine3"] != DBNull.Value) ? rw["AddressLine3"].ToString() : string.Empty,
                AddressLine4 = (rw["AddressLine4"] != DBNull.Value) ? rw["AddressLine4"].ToString() : string.Empty,
                PostalCode = (rw["PostalCode"] != DBNull.Value) ? rw["PostalCode"].ToString() : string.Empty,
                GPSLatitude = (rw["GPSLatitude"] != DBNull.Value) ? decimal.Parse((string)rw["GPSLatitude"]) : null,
                GPSLongitude = (rw["GPSLongitude"] != DBNull.Value) ? decimal.Parse((string)rw["GPSLongitude"]) : null
            };
        }
    }
}
