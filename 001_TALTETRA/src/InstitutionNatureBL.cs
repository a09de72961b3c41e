/*
 * Wraps the institution-nature data layer. Id and active-flag reads turn reader rows into
 * InstitutionNature objects through one mapper. Save, Update and UpdateStatus report success as a
 * boolean derived from the data layer's returned count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class InstitutionNatureBL : IInstitutionNatureBL
    {
        private readonly IInstitutionNatureDAL dal;
        public InstitutionNatureBL(IInstitutionNatureDAL _dal)
        {
            dal = _dal;
        }
        public async Task<InstitutionNature> GetById(int institutionNatureId)
        {
            using (IDataReader rw = await dal.Get(institutionNatureId))
            {
                // With no row, a new InstitutionNature with InstitutionNatureId 0 comes back
                // instead of null. Only the first row is used if more arrive.
                return rw.Read() ? GetRow(rw) : new InstitutionNature();
            }
        }
        public async Task<List<InstitutionNature>> GetByStatus(bool active)
        {
            List<InstitutionNature> dataList = new List<InstitutionNature>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<bool> Save(InstitutionNature obj)
        {
            // True only when the count exceeds zero, so 0 or a negative count reads as failure.
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(InstitutionNature obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(InstitutionNature obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        private static InstitutionNature GetRow(IDataRecord rw)
        {
            // Just the id and nature text are mapped. Either cast throws InvalidCastException on
            // DBNull.
            InstitutionNature obj = new InstitutionNature()
            {
                InstitutionNatureId = (int)rw["InstitutionNatureId"],
                NatureOfInstitution = (string)rw["NatureOfInstitution"],
            };
            return obj;
        }
    }
}
