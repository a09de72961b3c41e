/*
 * Contract for emailing one staff member or every staff member holding a role.
 */
using TALTETRA.Notify.Entities;

namespace TALTETRA.Notify.Interfaces
{
    public interface IStaffNotifyBL
    {
        Task<bool> SendEmail(Person staff, string institutionName);
        Task<bool> SendStaffNotification(int roleId, int mailId ,object[] data);
    }
}
