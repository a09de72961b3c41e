/*
 * Loads designation types through the injected IDesignationTypeDAL and saves them back through it.
 * Each read wraps the returned IDataReader in a using block, so the reader is disposed once GetRow
 * has copied its rows into DesignationType objects. Each write reports success when the DAL
 * returns a positive number.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class DesignationTypeBL : IDesignationTypeBL
    {
        private readonly IDesignationTypeDAL dal;
        public DesignationTypeBL(IDesignationTypeDAL _dal)
        {
            dal = _dal;
        }
        /// <summary>
        /// When no row matches, this returns a new instance with DesignationTypeId 0 rather than
        /// null. Callers must check the id to detect a miss.
        /// </summary>
        public async Task<DesignationType> GetById(int designationTypeId)
        {
            using (IDataReader rw = await dal.Get(designationTypeId))
            {
                return rw.Read() ? GetRow(rw) : new DesignationType();
            }
        }
        public async Task<List<DesignationType>> GetByStatus(bool active)
        {
            List<DesignationType> dataList = new List<DesignationType>();

            // The list is filled from every row of the reader and is returned empty, not null,
            // when the query yields nothing.
            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<bool> Save(DesignationType obj)
        {
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(DesignationType obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(DesignationType obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        private static DesignationType GetRow(IDataRecord rw)
        {
            // The unboxing casts throw InvalidCastException if a column is NULL or holds another
            // type, so both columns must hold non-null int and string values.
            DesignationType obj = new DesignationType()
            {
                DesignationTypeId = (int)rw["DesignationTypeId"],
                DesignationTypeName = (string)rw["DesignationTypeName"],
            };
            return obj;
        }
    }
}
