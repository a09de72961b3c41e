/*
 * Lists genders for an active flag. Every row of the data-layer reader is read into a Gender by
 * the private mapper, which also carries the gender code.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class GenderBL : IGenderBL
    {
        private readonly IGenderDAL dal;
        public GenderBL(IGenderDAL _dal)
        {
            dal = _dal;
        }        
        public async Task<List<Gender>> GetByStatus(bool active)
        {
            List<Gender> dataList = new List<Gender>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        private static Gender GetRow(IDataRecord rw)
        {
            // The direct casts require all four columns to be non-null with matching types. For
            // example, a DBNull GenderCode throws InvalidCastException.
            Gender obj = new Gender()
            {
                Active = (bool)rw["Active"],
                GenderId = (int)rw["GenderId"],
                GenderName = (string)rw["GenderName"],
                GenderCode = (string)rw["GenderCode"],
            };
            return obj;
        }
    }
}
