/*
 * Reads and writes registration statuses through the injected IRegistrationStatusDAL. Each read
 * turns the rows of the returned IDataReader into RegistrationStatus objects via GetRow and
 * disposes the reader when done. Each write reports whether the DAL returned a positive number.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class RegistrationStatusBL : IRegistrationStatusBL
    {
        private readonly IRegistrationStatusDAL dal;
        public RegistrationStatusBL(IRegistrationStatusDAL _dal)
        {
            dal = _dal;
        }
        public async Task<RegistrationStatus> GetById(int statusId)
        {
            using (IDataReader rw = await dal.Get(statusId))
            {
                // Only the first row is used. An empty result gives a default-constructed
                // RegistrationStatus, not null.
                return rw.Read() ? GetRow(rw) : new RegistrationStatus();
            }
        }
        public async Task<List<RegistrationStatus>> GetByStatus(bool active)
        {
            List<RegistrationStatus> dataList = new List<RegistrationStatus>();

            // This calls the same Get name as GetById but its bool overload, so the argument type
            // picks the query.
            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        public async Task<bool> Save(RegistrationStatus obj)
        {
            return await dal.Insert(obj) > 0;
        }
        public async Task<bool> Update(RegistrationStatus obj)
        {
            return await dal.Set(obj) > 0;
        }
        public async Task<bool> UpdateStatus(RegistrationStatus obj)
        {
            return await dal.SetStatus(obj) > 0;
        }
        private static RegistrationStatus GetRow(IDataRecord rw)
        {
            // StatusId and StatusName are unboxed directly, so a NULL in either throws
            // InvalidCastException.
            return new RegistrationStatus()
            {
                StatusId = (int)rw["StatusId"],
                StatusName = (string)rw["StatusName"]
            };
        }
    }
}
