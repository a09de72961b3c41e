// Stand-in for the Paynow gateway SDK, written from the project's callers (InvoiceController.Pay).
// It contacts no server and answers unpaid: the redirect leads back to ReturnUrl, naming the reference and the total asked
// for (as the gateway's page shows it), with the payment still outstanding;
// only a correctly hashed "Paid" result posted to the app's ResultUrl (as a test does) marks it paid.
namespace Webdev.Payments
{
    using Webdev.Core;

    public class Paynow
    {
        public Paynow(string integrationId, string integrationKey) { }

        public string ResultUrl { get; set; }
        public string ReturnUrl { get; set; }

        public Payment CreatePayment(string reference) => new() { Reference = reference };

        public InitResponse Send(Payment payment)
        {
            var amount = payment.Items.Sum(i => i.Amount).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            var link = $"{ReturnUrl}?reference={Uri.EscapeDataString(payment.Reference ?? "")}&amount={amount}";
            return new(link, link + "&poll=1");
        }
    }

    public class InitResponse(string redirectLink, string pollUrl)
    {
        public bool Success() => true;
        public string RedirectLink() => redirectLink;
        public string PollUrl() => pollUrl;
    }
}

namespace Webdev.Core
{
    public class Payment
    {
        internal readonly List<(string Title, decimal Amount)> Items = new();
        public string Reference { get; set; }

        public void Add(string title, decimal amount) => Items.Add((title, amount));
    }
}
