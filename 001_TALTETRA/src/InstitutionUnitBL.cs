/*
 * Maps institution unit rows into InstitutionUnit objects, nesting the unit head's person and
 * profession. It forwards saves and updates to IInstitutionUnitDAL. Update and UpdateStatus turn
 * the DAL's affected count into a bool.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace TALTETRA
{
    public class InstitutionUnitBL : IInstitutionUnitBL
    {
        /// <summary>
        /// Public, unlike the DAL fields in the other classes, so code outside can reach the DAL
        /// directly.
        /// </summary>
        public readonly IInstitutionUnitDAL dal;

        public InstitutionUnitBL(IInstitutionUnitDAL _dal)
        {
            dal = _dal;
        }

        public async Task<long> Save(InstitutionUnit obj)
        {
            return await dal.Insert(obj);
        }

        /// <summary>
        /// True only when Set reports more than 0; a count of 0 or a negative value gives false.
        /// </summary>
        public async Task<bool> Update(InstitutionUnit obj)
        {
            return await dal.Set(obj) > 0;
        }

        /// <summary>
        /// A missing unit yields a blank InstitutionUnit with UnitId 0, not null.
        /// </summary>
        public async Task<InstitutionUnit> GetById(long unitId)
        {
            using (IDataReader r = await dal.Get(unitId))
            {
                return r.Read() ? GetRow(r) : new InstitutionUnit();
            }
        }

        public async Task<bool> UpdateStatus(InstitutionUnit obj)
        {
            return await dal.SetStatus(obj) > 0;
        }

        public async Task<List<InstitutionUnit>> GetInstitutionUnits(int institutionId)
        {
            var dataList = new List<InstitutionUnit>();
            using (IDataReader r = await dal.GetAll(institutionId))
            {
                while (r.Read()) dataList.Add(GetRow(r));
                return dataList;
            }
        }

        /// <summary>
        /// The ids, UnitSubTypeName and UnitName are cast with no DBNull check, so a null in any of
        /// them throws InvalidCastException. Only the person's names and the profession name fall
        /// back to empty strings. UnitId, InstitutionUnitHeadId and PersonId must arrive as bigint
        /// to match the long casts.
        /// </summary>
        static InstitutionUnit GetRow(IDataRecord rw)
        {
            return new InstitutionUnit()
            {
                UnitId = (long)rw["UnitId"],
                UnitSubTypeId = (int)rw["UnitSubTypeId"],
                InstitutionUnitHeadId = (long)rw["InstitutionUnitHeadId"],
                UnitSubType = new UnitSubType() { UnitSubTypeName = (string)rw["UnitSubTypeName"] },
                InstitutionUnitHead = new InstitutionUnitHead()
                {
                    PersonId = (long)rw["PersonId"],
                    ProfessionId = (int)rw["ProfessionId"],
                    Person = new Person()
                    {
                        FirstName = rw["FirstName"] != DBNull.Value ? (string)rw["FirstName"] : string.Empty,
                        MiddleName = rw["MiddleName"] != DBNull.Value ? (string)rw["MiddleName"] : string.Empty,
                        LastName = rw["LastName"] != DBNull.Value ? (string)rw["LastName"] : string.Empty,
                    },
                    Profession = new Profession()
                    {
                        ProfessionName = rw["ProfessionName"] != DBNull.Value ? (string)rw["ProfessionName"] : string.Empty
                    }
                },
                UnitName = (string)rw["UnitName"],
            };
        }
    }
}
