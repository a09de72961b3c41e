/*
 * Lists the phone types for a given active flag by reading each row from the DAL's reader into a
 * PhoneType. The reader is disposed when the using block exits, after all rows are copied.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class PhoneTypeBL : IPhoneTypeBL
    {
        private readonly IPhoneTypeDAL dal;
        public PhoneTypeBL(IPhoneTypeDAL _dal)
        {
            dal = _dal;
        }        
        public async Task<List<PhoneType>> GetByStatus(bool active)
        {
            List<PhoneType> dataList = new List<PhoneType>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        private static PhoneType GetRow(IDataRecord rw)
        {
            // All three columns are unboxed directly, so a NULL value or a non-boolean Active
            // column throws InvalidCastException.
            return new PhoneType()
            {
                Active = (bool)rw["Active"],
                PhoneTypeId = (int)rw["PhoneTypeId"],
                PhoneTypeName = (string)rw["PhoneTypeName"],
            };
        }
    }
}
