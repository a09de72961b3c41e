/*
 * Wraps the institution-type data layer. Reads by id or active flag map rows through one mapper.
 * Writes turn the data layer's count into a boolean, true only above zero.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class InstitutionTypeBL : IInstitutionTypeBL
    {
        private readonly IInstitutionTypeDAL dal;
        public InstitutionTypeBL(IInstitutionTypeDAL _dal)
        {
            dal = _dal;
        }
        public async Task<InstitutionType> GetById(int institutionTypeId)
        {
            using (IDataReader rw = await dal.Get(institutionTypeId))
            {
                // When no row matches, a default InstitutionType with InstitutionTypeId 0 is
                // returned instead of null.
                return rw.Read() ? GetRow(rw) : new InstitutionType();
            }
        }
        public async Task<List<InstitutionType>> GetByStatus(bool active)
        {
            List<InstitutionType> dataList = new List<InstitutionType>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<bool> Save(InstitutionType obj)
        {
            // A result of 0 or below is reported as false.
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(InstitutionType obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(InstitutionType obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        private static InstitutionType GetRow(IDataRecord rw)
        {
            // Only id and name are populated. Each cast expects a non-null value of exactly that
            // type.
            InstitutionType obj = new InstitutionType()
            {
                InstitutionTypeId = (int)rw["InstitutionTypeId"],
                InstitutionTypeName = (string)rw["InstitutionTypeName"],
            };
            return obj;
        }
    }
}
