/*
 * Serves institution subtypes from the injected data layer. Single and list reads share one row
 * mapper. Save, Update and UpdateStatus forward to Insert, Set or SetStatus and report true when
 * the returned count is positive.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class InstitutionSubTypeBL : IInstitutionSubTypeBL
    {
        private readonly IInstitutionSubTypeDAL dal;
        public InstitutionSubTypeBL(IInstitutionSubTypeDAL _dal)
        {
            dal = _dal;
        }

        public async Task<InstitutionSubType> GetById(int institutionSubTypeId)
        {
            using (IDataReader rw = await dal.Get(institutionSubTypeId))
            {
                // An id with no row returns a blank InstitutionSubType whose id is 0, so callers
                // never receive null.
                return rw.Read() ? GetRow(rw) : new InstitutionSubType();
            }
        }
        public async Task<List<InstitutionSubType>> GetByStatus(bool active)
        {
            List<InstitutionSubType> dataList = new List<InstitutionSubType>();

            // All rows are copied before the using block ends, so disposing the reader cannot cut
            // the list short.
            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<bool> Save(InstitutionSubType obj)
        {
            // Zero or a negative count gives false.
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(InstitutionSubType obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(InstitutionSubType obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        private static InstitutionSubType GetRow(IDataRecord rw)
        {
            // Only id and name are read. A DBNull in either column makes the cast throw.
            InstitutionSubType obj = new InstitutionSubType()
            {
                InstitutionSubTypeId = (int)rw["InstitutionSubTypeId"],
                InstitutionSubTypeName = (string)rw["InstitutionSubTypeName"],
            };
            return obj;
        }
    }
}
