/*
 * Declares user notification operations keyed by long ids: save, fetch, delete, count unread, and
 * a searchable, sortable paged list returned alongside total and filtered counts.
 */
namespace TALTETRA;

public interface IUserNotificationBL
{
    Task<bool> Save(UserNotification obj);
    Task<UserNotification> GetById(long notificationId);
    Task<List<UserNotification>> GetByPersonId(long personId);
    Task<(List<UserNotification> dataList, int totalCount, int filteredCount)> GetByPersonIdPaged(long personId, int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder);
    Task<long> GetUnreadCount(long personId);
    Task<bool> Delete(long notificationId);
}
