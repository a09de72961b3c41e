/*
 * Sends templated emails to staff through the mail service and records each sent message as a user
 * notification. The public SendEmail uses the configured staff-notification template.
 * SendStaffNotification looks up the people holding a role and sends each of them the same
 * template and data through the private overload, which also tags the request with the STAFF
 * category. The methods catch every exception and report the outcome only as a bool.
 */
using TALTETRA.Config;
using TALTETRA.Notify.Entities;
using TALTETRA.Notify.Interfaces;
using MailCommunication;

namespace TALTETRA.Notify.Logic
{
    public class StaffNotifyBL : IStaffNotifyBL
    {
        private readonly IUserInfoDAL _userInfoDAL;
        private readonly IUserNotificationDAL _userNotificationDAL;
        private readonly IAppConfig _config;
        private readonly IMailService _mail;
        public StaffNotifyBL(IUserInfoDAL userInfoDAL, IUserNotificationDAL userNotificationDAL, IAppConfig config,
            IMailService mailService)
        {
            _userInfoDAL = userInfoDAL;
            _userNotificationDAL = userNotificationDAL;
            _config = config;
            _mail = mailService;
        }

        public async Task<bool> SendEmail(Person staff, string institutionName)
        {
            try
            {
                List<MailAddress> mails = new()
                {
                    new MailAddress()
                    {
                        EmailAddress = staff.Email.EmailAddress, DisplayName = $"{staff.FirstName + " " + staff.LastName}"
                    }
                };
                var mailId = _config.MailKey.StaffNotification;
                // The institution name fills the first two data positions and the staff member's
                // first name the third.
                var data = new object[] { institutionName, institutionName, staff.FirstName };
                MailRequest mailRequestModel = new()
                {
                    MailId = mailId,
                    ToEmail = mails,
                    Data = data
                };
                var response = await _mail.SendEmail(mailRequestModel);
                // The notification stores the subject and content returned by the mail service, so
                // it is saved only after sending returns; if saving throws, the email has already
                // gone out yet the method still returns false.
                await _userNotificationDAL.Save(new UserNotification()
                {
                    PersonId = staff.PersonId,
                    Subject = response.Subject,
                    Message = response.Content
                });
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike the public overload, the caller supplies the template id and data, and the
        /// request carries MailCategory "STAFF".
        /// </summary>
        private async Task<bool> SendEmail(Person staff, int mailId, object[] data)
        {
            try
            {
                List<MailAddress> mails = new()
                {
                    new MailAddress()
                    {
                        EmailAddress = staff.Email.EmailAddress, DisplayName = $"{staff.FirstName + " " + staff.LastName}"
                    }
                };
                
                MailRequest mailRequestModel = new()
                {
                    MailId = mailId,
                    ToEmail = mails,
                    Data = data,
                    MailCategory = "STAFF"
                };
                var response = await _mail.SendEmail(mailRequestModel);
                await _userNotificationDAL.Save(new UserNotification()
                {
                    PersonId = staff.PersonId,
                    Subject = response.Subject,
                    Message = response.Content
                });
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public async Task<bool> SendStaffNotification(int roleId, int mailId, object[] data)
        {
            try
            {
                // An empty result sends nothing and the method still returns true.
                var staffs = await _userInfoDAL.GetByRoleId(roleId);
                foreach (var staff in staffs)
                {
                    // Sends one at a time; each call's bool is discarded and the call catches its
                    // own exceptions, so a failed recipient neither stops the loop nor changes the
                    // true result, and only a failed role lookup returns false.
                    await SendEmail(staff, mailId, data);
                }
            }
            catch (Exception)
            {

                return false;
            }
            return true;
        }
    }
}
