/*
 * Pairs an invoice with its organisation and client address ids and the two Address objects mapped
 * for them.
 */
using System;
namespace TALTETRA
{
    public class InvoiceAddress
    {

        public long InvoiceId { get; set; }
        public Guid OrganisationAddressId { get; set; }
        public Guid ClientAddressId { get; set; }
        public Address? OrgAddress { get; set; }
        public Address? Client { get; set; }
    }
}
