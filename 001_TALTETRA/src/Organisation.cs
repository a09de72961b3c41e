/*
 * Plain data holder for an organisation: its integer id, name and code, registration and VAT
 * numbers, email, telephone and fax, and audit fields for who created or updated it and when, in
 * UTC.
 */
namespace TALTETRA
{
    public class Organisation
    {
        public int OrganisationId { get; set; }
        public string? OrganisationName { get; set; }
        public string? OrganisationCode { get; set; }
        public string? RegistrationNumber { get; set; }
        public string? VATRegistrationNumber { get; set; }
        public string? EmailAddress { get; set; }
        public string? TelephoneNumber { get; set; }
        public string? FaxNumber { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
