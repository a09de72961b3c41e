/*
 * Loads and saves titles through the injected ITitleDAL, mapping reader rows to Title objects in
 * GetRow. The DAL's write results become bools that are true when positive. Using blocks dispose
 * the readers before results are returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class TitleBL : ITitleBL
    {
        private readonly ITitleDAL dal;
        public TitleBL(ITitleDAL _dal)
        {
            dal = _dal;
        }
        public async Task<Title> GetById(int titleId)
        {
            using (IDataReader rw = await dal.Get(titleId))
            {
                // A missing title comes back as a default-constructed Title rather than null.
                return rw.Read() ? GetRow(rw) : new Title();
            }
        }
        public async Task<List<Title>> GetByStatus(bool active)
        {
            List<Title> dataList = new List<Title>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<bool> Save(Title obj)
        {
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(Title obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(Title obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        private static Title GetRow(IDataRecord rw)
        {
            // TitleDescription is cast straight to string with no DBNull check, so a NULL
            // description throws InvalidCastException instead of becoming empty.
            return new Title()
            {
                TitleId = (int)rw["TitleId"],
                TitleName = (string)rw["TitleName"],
                TitleDescription = (string)rw["TitleDescription"],
            };
        }
    }
}
