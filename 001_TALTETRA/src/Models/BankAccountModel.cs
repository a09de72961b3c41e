/*
 * Pairs an organisation with a list of its bank accounts.
 */
namespace TALTETRA.Models
{
    public class BankAccountModel
    {
        public Organisation Company { get; set; }
        public List<BankAccount> AccountList { get; set; }
    }
}
