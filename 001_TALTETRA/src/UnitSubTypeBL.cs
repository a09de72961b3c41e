/*
 * Reads and maintains unit sub types through the injected IUnitSubTypeDAL. GetById uses the DAL's
 * Get, while GetByStatus uses its GetAll overload that takes the active flag. Both map rows
 * through GetRow and dispose the reader before returning. Writes return true when the DAL's result
 * is above zero.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class UnitSubTypeBL : IUnitSubTypeBL
    {
        private readonly IUnitSubTypeDAL dal;
        public UnitSubTypeBL(IUnitSubTypeDAL _dal)
        {
            dal = _dal;
        }

        public async Task<UnitSubType> GetById(int unitSubTypeId)
        {
            using (IDataReader rw = await dal.Get(unitSubTypeId))
            {
                // When no row matches, a default-constructed UnitSubType is returned rather than
                // null.
                return rw.Read() ? GetRow(rw) : new UnitSubType();
            }
        }
        public async Task<List<UnitSubType>> GetByStatus(bool active)
        {
            List<UnitSubType> dataList = new List<UnitSubType>();

            using (IDataReader rw = await dal.GetAll(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<bool> Save(UnitSubType obj)
        {
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(UnitSubType obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(UnitSubType obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        private static UnitSubType GetRow(IDataRecord rw)
        {
            // Both columns are unboxed directly, so a NULL in either throws InvalidCastException.
            return new UnitSubType()
            {
                UnitSubTypeId = (int)rw["UnitSubTypeId"],
                UnitSubTypeName = (string)rw["UnitSubTypeName"],
            };
        }
    }
}
