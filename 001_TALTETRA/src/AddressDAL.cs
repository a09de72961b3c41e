/*
 * Sends address reads and writes to stored procedures through the injected database helper, and
 * every call uses the configured TALTETRA connection string. The read methods return the
 * IDataReader without reading it, so the caller must read and dispose it. SetStatus and Set turn
 * their scalar result into an int. Insert passes its scalar back unchanged.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA
{
    public class AddressDAL : IAddressDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public AddressDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<int> SetStatus(Address obj)
        {
            object val = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Address_UpdateStatus", obj.AddressId, obj.Active, obj.UpdatedBy);

            // A DBNull result becomes 0. Any other value must be a boxed int, or the cast throws.
            return (val != DBNull.Value) ? (int)val : 0;
        }

        public async Task<IDataReader> Get(Guid addressId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Address_GetById", addressId);
        }

        public async Task<IDataReader> AuditGet(Guid addressId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_AddressAudit_GetByAddressId", addressId);
        }

        public async Task<IDataReader> GetPhysicalAddress(int institutionId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionPhysicalAddress_GetByInstitutionId", institutionId);
        }

        /// <summary>
        /// Unlike SetStatus and Set, this returns the scalar as received, with no DBNull check, so
        /// the caller decides what the value means.
        /// </summary>
        public async Task<object> Insert(Address obj)
        {
            return await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Address_Insert", obj.AddressTypeId, obj.CityId, obj.AddressLine1, obj.AddressLine2, obj.AddressLine3, obj.AddressLine4, obj.PostalCode, obj.GPSLongitude, obj.GPSLatitude, obj.CreatedBy);
        }

        public async Task<int> Set(Address obj)
        {
            // This takes the same field list as Insert, with AddressId added first and UpdatedBy
            // in place of CreatedBy.
            object val = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Address_Update", obj.AddressId, obj.AddressTypeId, obj.CityId, obj.AddressLine1, obj.AddressLine2, obj.AddressLine3, obj.AddressLine4, obj.PostalCode, obj.GPSLongitude, obj.GPSLatitude, obj.UpdatedBy);

            return (val != DBNull.Value) ? (int)val : 0;
        }
    }
}
