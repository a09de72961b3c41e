/*
 * Sends a templated email. It loads the template by MailId, fills the subject and body with the
 * request's Data through string.Format, and sends an HTML message over SMTP using
 * IAppConfig.MailSetting. Every failure, whether a missing template, a bad placeholder or an SMTP
 * error, comes back as a MailResponse with Success false instead of an exception.
 */
using System.Net;
using System.Net.Mail;
using TALTETRA.Config;

namespace MailCommunication
{
    public interface IMailService
    {
        Task<MailResponse> SendEmail(MailRequest request);
    }

    /// <summary>
    /// Fills the template that MailId names with the request's data and sends it over SMTP as
    /// MailConfiguration sets it.
    /// </summary>
    public class MailService : IMailService
    {
        private readonly IMailTemplateBL templates;
        private readonly IAppConfig config;

        public MailService(IMailTemplateBL _templates, IAppConfig _config)
        {
            templates = _templates;
            config = _config;
        }

        public async Task<MailResponse> SendEmail(MailRequest request)
        {
            var response = new MailResponse();
            try
            {
                var template = await templates.GetById(request.MailId);
                // GetById yields an empty MailTemplate with MailId 0 when nothing matches, so this
                // test catches unknown ids; an inactive template is refused the same way and
                // reported as not found.
                if (template.MailId <= 0 || !template.Active)
                {
                    response.Message = SystemMessages.Message.EmailNotSent;
                    response.ErrorMessage = $"Mail template {request.MailId} not found";
                    return response;
                }
                var data = request.Data ?? Array.Empty<object>();
                // Example: subject "Invoice {0} for {1}" with Data {42, "unit A"} gives "Invoice
                // 42 for unit A"; a placeholder beyond the end of Data throws FormatException,
                // which the catch handles.
                response.Subject = string.Format(template.Subject, data);
                response.Content = string.Format(template.Body, data);

                var setting = config.MailSetting;
                using var message = new MailMessage
                {
                    From = new System.Net.Mail.MailAddress(setting.FromAddress, setting.DisplayName),
                    Subject = response.Subject,
                    Body = response.Content,
                    IsBodyHtml = true
                };
                foreach (var to in request.ToEmail)
                    message.To.Add(new System.Net.Mail.MailAddress(to.EmailAddress, to.DisplayName));
                using var client = new SmtpClient(setting.Host, setting.Port) { EnableSsl = setting.EnableSsl };
                // Credentials are set only when a user name is configured; otherwise the client
                // sends without them.
                if (!string.IsNullOrEmpty(setting.UserName))
                    client.Credentials = new NetworkCredential(setting.UserName, setting.Password);
                await client.SendMailAsync(message);
                response.Success = true;
                response.Message = "The email was sent.";
            }
            catch (Exception ex)
            {
                // Subject and Content set before the failure stay in the response, so the caller
                // can still see what was meant to be sent.
                response.Message = SystemMessages.Message.EmailNotSent;
                response.ErrorMessage = ex.Message;
            }
            return response;
        }
    }
}
