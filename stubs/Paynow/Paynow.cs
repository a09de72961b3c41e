// Stand-in for the Paynow gateway SDK, written from the project's callers (InvoiceController.Pay).
// It contacts no server and answers unpaid: the redirect leads back to ReturnUrl with the payment still outstanding;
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
            var link = $"{ReturnUrl}?reference={Uri.EscapeDataString(payment.Reference ?? "")}";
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
