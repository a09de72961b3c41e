/*
 * Reads, inserts and updates institution classes through the injected DAL. Reads copy rows into
 * InstitutionClass objects via GetRow and dispose the reader afterwards. Writes return true only
 * when the DAL reports a positive count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class InstitutionClassBL : IInstitutionClassBL
    {
        private readonly IInstitutionClassDAL dal;
        public InstitutionClassBL(IInstitutionClassDAL _dal)
        {
            dal = _dal;
        }
        public async Task<InstitutionClass> GetById(int institutionClassId)
        {
            using (IDataReader rw = await dal.Get(institutionClassId))
            {
                // With no matching row, a default-constructed InstitutionClass is returned, never
                // null.
                return rw.Read() ? GetRow(rw) : new InstitutionClass();
            }
        }
        public async Task<List<InstitutionClass>> GetByStatus(bool active)
        {
            List<InstitutionClass> dataList = new List<InstitutionClass>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<bool> Save(InstitutionClass obj)
        {
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(InstitutionClass obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(InstitutionClass obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        private static InstitutionClass GetRow(IDataRecord rw)
        {
            // Active goes through its string form. A boolean column gives "True" or "False", which
            // Convert.ToBoolean parses, while NULL becomes an empty string and throws
            // FormatException. A NULL ClassDescription is mapped to string.Empty, but NULL in the
            // id or name columns throws InvalidCastException.
            InstitutionClass obj = new InstitutionClass()
            {
                Active = Convert.ToBoolean(rw["Active"].ToString()),
                InstitutionClassId = (int)rw["InstitutionClassId"],
                InstitutionClassName = (string)rw["InstitutionClassName"],
                ClassDescription = rw["ClassDescription"] != DBNull.Value ? (string)rw["ClassDescription"] : string.Empty
            };
            return obj;
        }
    }
}
