/*
 * Reads and writes contact phone records through IContactPhoneDAL, and turns DAL results into a
 * ContactPhone, a Guid key or a success flag. GetRow is public and can map any record that carries
 * the phone, phone type and country columns.
 */
using TALTETRA.Config;
using System.Data;
using System;

namespace TALTETRA
{
    public class ContactPhoneBL : IContactPhoneBL
    {
        private readonly IContactPhoneDAL dal;
        private readonly IAppConfig config;

        public ContactPhoneBL(IContactPhoneDAL _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<bool> UpdateStatus(ContactPhone obj)
        {
            return (await dal.SetStatus(obj)) > 0 ? true : false;
        }

        public async Task<ContactPhone> GetById(Guid phoneId)
        {
            using (var rd = await dal.Get(phoneId))
            {
                if (rd.Read())
                {
                    return GetRow(rd);
                }
            }

            // When no row matches, a new blank ContactPhone is returned rather than null.
            return new ContactPhone();
        }

        public async Task<Guid> Save(ContactPhone obj)
        {

            var key = await dal.Insert(obj);
            // Unlike the other Save methods, this returns the new key itself. DBNull from the DAL
            // becomes Guid.Empty; any other value must be a boxed Guid.
            return key != DBNull.Value ? (Guid)key : Guid.Empty;
        }

        public async Task<bool> Update(ContactPhone obj)
        {
            return (await dal.Set(obj)) > 0 ? true : false;
        }

        public ContactPhone GetRow(IDataRecord rw)
        {

            // PhoneId, CountryId, PhoneTypeName, CountryName and Number are cast directly, so
            // DBNull in any of them throws. IsPrimary goes through Convert.ToBoolean, so a numeric
            // flag such as 1 also reads as true.
            var obj = new ContactPhone()
            {
                PhoneId = (Guid)rw["PhoneId"],
                CountryId = (int)rw["CountryId"],
                PhoneType = new PhoneType() { PhoneTypeName = (string)rw["PhoneTypeName"] },
                PhoneTypeId = rw["PhoneTypeId"] != DBNull.Value ? (int?)rw["PhoneTypeId"] : null,
                Country = new Country() { CountryName = (string)rw["CountryName"], TelephoneDialCode = rw["TelephoneDialCode"] != DBNull.Value ? (string)rw["TelephoneDialCode"] : string.Empty },
                Number = (string)rw["Number"],
                IsPrimary = Convert.ToBoolean(rw["IsPrimary"])
            };

            return obj;
        }
    }
}
