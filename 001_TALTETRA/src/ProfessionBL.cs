/*
 * Provides lookup and upkeep of professions over the injected IProfessionDAL. Reads map each row
 * through GetRow into a Profession, and the reader is disposed on leaving the using block. Save,
 * Update and UpdateStatus call Insert, Set and SetStatus in turn and return whether the result was
 * above zero.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class ProfessionBL : IProfessionBL
    {
        private readonly IProfessionDAL dal;
        public ProfessionBL(IProfessionDAL _dal)
        {
            dal = _dal;
        }
        public async Task<Profession> GetById(int professionId)
        {
            using (IDataReader rw = await dal.Get(professionId))
            {
                // Read moves to the first row. If there is none, a new Profession is returned, so
                // callers always get an object.
                return rw.Read() ? GetRow(rw) : new Profession();
            }
        }
        public async Task<List<Profession>> GetByStatus(bool active)
        {
            List<Profession> dataList = new List<Profession>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<bool> Save(Profession obj)
        {
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(Profession obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(Profession obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        private static Profession GetRow(IDataRecord rw)
        {
            // Both columns are unboxed directly, so a NULL in either throws InvalidCastException.
            return new Profession()
            {
                ProfessionId = (int)rw["ProfessionId"],
                ProfessionName = (string)rw["ProfessionName"],
            };
        }
    }
}
