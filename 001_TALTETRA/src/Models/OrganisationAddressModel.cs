/*
 * Pairs an organisation with a list of addresses.
 */
namespace TALTETRA.Models
{
    public class OrganisationAddressModel
    {

        public List<Address> Address { get; set; }

        public Organisation Company { get; set; }
    }
}
