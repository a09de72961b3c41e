/*
 * Sends one test email through the mail service when Index is requested and returns the service's
 * response as text. The request carries a fixed mail id, one hard-coded recipient, and a data
 * array of two names plus a link. The link is built from the current request's scheme, host and
 * path base, with /test/ added.
 */
using TALTETRA;
using MailCommunication;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Authorization;

namespace ALVINEX.Controllers
{
    public class TestController : Controller
    {
        private readonly IMailService _mail;

        public TestController(IMailService mail)
        {
            _mail = mail;
        }

        [HttpGet]
        public async Task<string> Index()
        {
            List<MailAddress> emailAddresses = new();
            emailAddresses.Add(new MailAddress { EmailAddress = "jordan.sample@mail.example", DisplayName = "Jordan Sample" });

            string buildBaseUrl = $"{this.Request.Scheme}://{this.Request.Host}{this.Request.PathBase}";

            object[] data = new object[] { "Jordan",
                "Sample", buildBaseUrl + "/test/" };

            MailRequest request = new()
            {
                MailId = 10,
                ToEmail = emailAddresses,
                Data = data
            };

            MailResponse response = await _mail.SendEmail(request);
            return $"Email was sent: {response.ToString()}";
        }

    }
}
