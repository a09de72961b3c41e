/*
 * Link record that ties an organisation, by its integer id, to an address identified by a Guid. It
 * also holds an active flag, audit fields and optional objects for both sides.
 */
namespace TALTETRA
{
    public class OrganisationAddress
    {
        public int OrganisationAddressId { get; set; }
        public int OrganisationId { get; set; }
        public Guid AddressId { get; set; }
        public bool Active { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
        public Address? Address { get; set; }
        public Organisation? Company { get; set; }
    }
}
