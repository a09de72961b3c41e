/*
 * Lists login statuses filtered by active flag, reading LoginStatusDAL's reader row by row into
 * LoginStatus objects and disposing the reader when done. No matching rows gives an empty list
 * rather than null.
 */
using TALTETRA.DataAccessLayer;
using System.Collections.Generic;
using System.Data;


namespace TALTETRA
{
    public class LoginStatusBL : ILoginStatusBL
    {
        private readonly ILoginStatusDAL dal;

        public LoginStatusBL(ILoginStatusDAL _dal)
        {
            dal = _dal;
        }

        public async Task<List<LoginStatus>> GetByStatus(bool active)
        {
            List<LoginStatus> dataList = new List<LoginStatus>();
            using (IDataReader dRow = await dal.Get(active))
            {
                while (dRow.Read())
                {
                    dataList.Add(GetRow(dRow));
                }
                return dataList;
            }
        }

        /// <summary>
        /// Fills just four properties; Active, audit names and dates stay at their defaults.
        /// AllowLogin, StatusId and StatusName are cast directly, so a DBNull in any of them
        /// throws, while a null description becomes an empty string.
        /// </summary>
        private static LoginStatus GetRow(IDataRecord rw)
        {
            return new LoginStatus()
            {
                AllowLogin = (bool)rw["AllowLogin"],
                StatusId = (int)rw["StatusId"],
                StatusName = (string)rw["StatusName"],
                StatusDescription = rw["StatusDescription"] != DBNull.Value ? rw["StatusDescription"].ToString() : string.Empty
            };
        }
    }
}
