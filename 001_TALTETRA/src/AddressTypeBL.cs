/*
 * Loads address types for an active flag from the injected data layer. Each reader row is copied
 * into an AddressType by the private mapper, and the filled list is returned. A result set with no
 * rows gives an empty list, not null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class AddressTypeBL : IAddressTypeBL
    {
        private readonly IAddressTypeDAL dal;
        public AddressTypeBL(IAddressTypeDAL _dal)
        {
            dal = _dal;
        }
        public async Task<List<AddressType>> GetByStatus(bool active)
        {
            List<AddressType> dataList = new List<AddressType>();

            // Returning from inside the using block still disposes the reader. That is safe
            // because every row has already been copied into the list.
            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        private static AddressType GetRow(IDataRecord rw)
        {
            AddressType obj = new AddressType()
            {
                Active = (bool)rw["Active"],
                AddressTypeId = (int)rw["AddressTypeId"],
                AddressTypeName = (string)rw["AddressTypeName"],
            };
            return obj;
        }
    }
}
