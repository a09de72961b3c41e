/*
 * Maps application-nature rows from the data layer into ApplicationNature objects and passes
 * writes back to it. Reads get an IDataReader from the injected DAL, convert each row through
 * GetRow and dispose the reader before returning. Writes turn the DAL's integer result into a
 * bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class ApplicationNatureBL : IApplicationNatureBL
    {
        private readonly IApplicationNatureDAL dal;
        public ApplicationNatureBL(IApplicationNatureDAL _dal)
        {
            dal = _dal;
        }
        public async Task<ApplicationNature> GetById(int applicationNatureId)
        {
            // Only the first row is read. When the reader has none, a default-constructed
            // ApplicationNature comes back instead of null, so a null check cannot detect a miss.
            using (IDataReader rw = await dal.Get(applicationNatureId))
            {
                return rw.Read() ? GetRow(rw) : new ApplicationNature();
            }
        }
        public async Task<List<ApplicationNature>> GetByStatus(bool active)
        {
            List<ApplicationNature> dataList = new List<ApplicationNature>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<bool> Save(ApplicationNature obj)
        {
            // Any positive count from the DAL yields true; zero or a negative value yields false.
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(ApplicationNature obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(ApplicationNature obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        private static ApplicationNature GetRow(IDataRecord rw)
        {
            ApplicationNature obj = new ApplicationNature()
            {
                ApplicationNatureId = (int)rw["ApplicationNatureId"],
                NatureOfApplication = (string)rw["NatureOfApplication"],
            };
            return obj;
        }
    }
}
