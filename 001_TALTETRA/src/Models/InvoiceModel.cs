/*
 * Gathers an invoice, its line items, billing address, owning organisation and bank accounts into
 * one model.
 */
namespace TALTETRA.Models
{
    public class InvoiceModel
    {

        public Organisation Owner { get; set; }
        public Invoice Invoice { get; set; }
        public List<BankAccount> BankAccount { get; set; }
        public List<InvoiceItem> InvoiceItem { get; set; }
        public InvoiceAddress Address { get; set; }
    }
}
