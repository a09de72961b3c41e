/*
 * Lists an institution's addresses and saves institution-address links. Row mapping is passed to
 * IAddressBL.GetRow, so address columns are read the same way as elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace TALTETRA
{
    public class InstitutionAddressBL : IInstitutionAddressBL
    {
        private readonly IInstitutionAddressDAL dal;
        private readonly IAddressBL address;

        public InstitutionAddressBL(IInstitutionAddressDAL _dal, IAddressBL _address)
        {
            dal = _dal;
            address = _address;
        }

        public async Task<List<Address>> GetAddress(int institutionId)
        {
            List<Address> dataList = new List<Address>();

            using (IDataReader reader = await dal.GetAll(institutionId))
            {
                while (reader.Read())
                {
                    // Each row goes through the shared address mapper. No rows gives an empty
                    // list.
                    dataList.Add(address.GetRow(reader));
                }

                return dataList;
            }
        }

        public async Task<bool> Save(InstitutionAddress obj)
        {
            // This is true only when the insert returns a positive value.
            return await dal.Insert(obj) > 0;
        }
    }
}
