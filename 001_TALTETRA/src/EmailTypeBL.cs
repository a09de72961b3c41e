/*
 * Returns email types for an active flag by reading each data-layer row into an EmailType. The
 * reader is disposed once the list is complete.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Data;
namespace TALTETRA
{
    public class EmailTypeBL : IEmailTypeBL
    {
        private readonly IEmailTypeDAL dal;
        public EmailTypeBL(IEmailTypeDAL _dal)
        {
            dal = _dal;
        }       
        public async Task<List<EmailType>> GetByStatus(bool active)
        {
            List<EmailType> dataList = new List<EmailType>();

            using (IDataReader rw = await dal.Get(active))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }
        private static EmailType GetRow(IDataRecord rw)
        {
            // Active, id and name are read with direct casts, so each column must be non-null and
            // of exactly bool, int and string.
            EmailType obj = new EmailType()
            {
                Active = (bool)rw["Active"],
                EmailTypeId = (int)rw["EmailTypeId"],
                EmailTypeName = (string)rw["EmailTypeName"],
            };
            return obj;
        }
    }
}
