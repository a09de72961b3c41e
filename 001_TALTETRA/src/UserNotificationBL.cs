/*
 * Turns reader rows from the notification data layer into UserNotification objects and passes
 * saves and deletes straight through. Every read method disposes its reader with a using block and
 * maps rows through GetRow, so they all share one column-to-property mapping. Empty results yield
 * a blank notification, an empty list, zero counts or a zero unread total rather than null.
 */
using TALTETRA.Notify.Entities;
using System.Data;

namespace TALTETRA
{
    public class UserNotificationBL : IUserNotificationBL
    {
        private readonly IUserNotificationDAL dal;

        public UserNotificationBL(IUserNotificationDAL _dal)
        {
            this.dal = _dal;
        }

        /// <summary>
        /// Columns are looked up by name, with the Read column feeding IsRead; the typed getters do
        /// not accept DBNull, so every one of these columns must hold a value.
        /// </summary>
        public UserNotification GetRow(IDataRecord row)
        {
            return new UserNotification
            {
                NotificationId = row.GetInt64(row.GetOrdinal("NotificationId")),
                PersonId = row.GetInt64(row.GetOrdinal("PersonId")),
                Subject = row.GetString(row.GetOrdinal("Subject")),
                Message = row.GetString(row.GetOrdinal("Message")),
                DateCreatedUtc = row.GetDateTime(row.GetOrdinal("DateCreatedUtc")),
                IsRead = row.GetBoolean(row.GetOrdinal("Read"))
            };
        }

        public async Task<bool> Save(UserNotification obj)
        {
            return await dal.Save(obj);
        }

        public async Task<UserNotification> GetById(long notificationId)
        {
            using (IDataReader rw = await dal.GetById(notificationId))
            {
                return rw.Read() ? GetRow(rw) : new UserNotification();
            }
        }

        public async Task<List<UserNotification>> GetByPersonId(long personId)
        {
            using (IDataReader rw = await dal.GetByPersonId(personId))
            {
                var list = new List<UserNotification>();
                while (rw.Read())
                {
                    list.Add(GetRow(rw));
                }
                return list;
            }
        }

        public async Task<(List<UserNotification> dataList, int totalCount, int filteredCount)> GetByPersonIdPaged(
            long personId, int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder)
        {
            var dataList = new List<UserNotification>();
            int totalCount = 0;
            int filteredCount = 0;

            using (IDataReader rw = await dal.GetByPersonIdPaged(personId, pageNumber, pageSize, searchTerm, sortColumn, sortOrder))
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));

                    // Get counts from first row
                    if (totalCount == 0)
                    {
                        // Both counts ride along on every row; this check repeats while the total
                        // is still 0, so a page whose first row reports 0 keeps reading counts
                        // from later rows, and an empty page returns (empty list, 0, 0).
                        totalCount = rw["TotalCount"] != DBNull.Value ? (int)rw["TotalCount"] : 0;
                        filteredCount = rw["FilteredCount"] != DBNull.Value ? (int)rw["FilteredCount"] : 0;
                    }
                }
            }

            return (dataList, totalCount, filteredCount);
        }

        public async Task<long> GetUnreadCount(long personId)
        {
            using (IDataReader rw = await dal.GetUnreadCount(personId))
            {
                // The first column must be a 32-bit integer, which widens to the long return type.
                return rw.Read() ? rw.GetInt32(0) : 0;
            }
        }

        public async Task<bool> Delete(long notificationId)
        {
            return await dal.Delete(notificationId);
        }
    }
}
