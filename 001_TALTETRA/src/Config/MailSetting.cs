/*
 * Mail server settings as plain values: host, port, SSL flag, login credentials, and sender
 * address and display name.
 */
namespace TALTETRA.Config
{
    public class MailSetting
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public bool EnableSsl { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FromAddress { get; set; }
        public string DisplayName { get; set; }
    }
}
