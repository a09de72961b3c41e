/*
 * Groups eight string properties, among them reference, amount, fees, poll URL, status and hash;
 * nothing here parses the numbers or checks the hash.
 */
namespace TALTETRA.PayNow
{
    public class PayNowResponse
    {
        public string reference { get; set; }
        public string amount { get; set; }
        public string customerfees { get; set; }
        public string merchantfees { get; set; }
        public string paynowreference { get; set; }
        public string pollurl { get; set; }
        public string status { get; set; }
        public string hash { get; set; }
    }
}
