/*
 * Declares notification data access in the same shape as the business interface, except that
 * reads, the unread count included, hand back an IDataReader for the caller to read.
 */
namespace TALTETRA;

public interface IUserNotificationDAL
{
    Task<bool> Save(UserNotification userNotification);
    Task<IDataReader> GetById(long notificationId);
    Task<IDataReader> GetByPersonId(long personId);
    Task<IDataReader> GetByPersonIdPaged(long personId, int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder);
    Task<IDataReader> GetUnreadCount(long personId);
    Task<bool> Delete(long notificationId);
}
