/*
 * Reads the identity types that match an active flag and turns each data row into an IdentityType.
 * GetByStatus walks the reader from the DAL once, calling GetRow for each row, and disposes the
 * reader when the list is complete.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    /// <summary>
    /// Read-only list of identity types. It depends on the IIdentityTypeDAL abstraction for its rows.
    /// </summary>
    public class IdentityTypeBL : IIdentityTypeBL
    {
        private readonly IIdentityTypeDAL dal;
        public IdentityTypeBL(IIdentityTypeDAL _dal)
        {
            dal = _dal;
        }       
        public async Task<List<IdentityType>> GetByStatus(bool active)
        {
            List<IdentityType> dataList = new List<IdentityType>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        private static IdentityType GetRow(IDataRecord rw)
        {
            // Active is read with a direct bool cast, so the column must hold a boolean value. A
            // NULL in any of the three columns throws InvalidCastException.
            IdentityType obj = new IdentityType()
            {
                Active = (bool)rw["Active"],
                IdentityTypeId = (int)rw["IdentityTypeId"],
                IdentityTypeName = (string)rw["IdentityTypeName"],
            };
            return obj;
        }
    }
}
