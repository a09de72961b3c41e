/*
 * Stored-procedure access for user notifications on the TALTETRA connection string. Insert and
 * delete use ExecuteScalar and reduce the scalar to a bool: a positive int means success, while
 * DBNull or 0 means false. Lookups, including the unread count, return a raw IDataReader for the
 * caller to read and dispose. The paged lookup sends named, typed SqlParameters, and the other
 * calls pass positional arrays.
 */
using System.Data;
using Data.Access;
using TALTETRA.Config;
using TALTETRA.Notify.Entities;
using Microsoft.Data.SqlClient;

namespace TALTETRA
{
    public class UserNotificationDAL : IUserNotificationDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public UserNotificationDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }


        /// <summary>
        /// Values go in the positional order subject, message, person id. A scalar that is not a
        /// boxed int throws on the cast rather than returning false.
        /// </summary>
        public async Task<bool> Save(UserNotification userNotification)
        {
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_UserNotification_Insert", new object[] { userNotification.Subject, userNotification.Message, userNotification.PersonId });
            return result == System.DBNull.Value ? false : ((int)result > 0);
        }

        public async Task<IDataReader> GetById(long notificationId) =>
            await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_UserNotification_GetById", new object[] { notificationId });

        public async Task<IDataReader> GetByPersonId(long personId) => await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_UserNotification_GetByPersonId", new object[] { personId });

        /// <summary>
        /// The defaults here differ from the invoice lookups: a null sort column becomes an empty
        /// string and a null order becomes "asc". The sizes of 50 and 4 cut longer values.
        /// </summary>
        public async Task<IDataReader> GetByPersonIdPaged(long personId, int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder)
        {
            SqlParameter[] prms = new[]
            {
                new SqlParameter("@PersonId", SqlDbType.BigInt) { Value = personId },
                new SqlParameter("@PageNumber", SqlDbType.Int) { Value = pageNumber },
                new SqlParameter("@PageSize", SqlDbType.Int) { Value = pageSize },
                new SqlParameter("@SearchTerm", SqlDbType.NVarChar, 50) { Value = searchTerm ?? string.Empty },
                new SqlParameter("@SortColumn", SqlDbType.NVarChar, 50) { Value = sortColumn ?? string.Empty },
                new SqlParameter("@SortOrder", SqlDbType.NVarChar, 4) { Value = sortOrder ?? "asc" }
            };
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_UserNotification_GetByPersonIdPaged", prms);
        }

        /// <summary>
        /// The count comes back as a reader rather than a scalar, so the caller must read the row
        /// itself.
        /// </summary>
        public async Task<IDataReader> GetUnreadCount(long personId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_UserNotification_GetUnreadCountByPersonId", new object[] { personId });
        }

        /// <summary>
        /// Returns true only when the procedure reports a positive int; DBNull or 0 gives false.
        /// </summary>
        public async Task<bool> Delete(long notificationId)
        {
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_UserNotification_DeleteById", new object[] { notificationId });
            return result == System.DBNull.Value ? false : (int)result > 0;
        }
    }
}
