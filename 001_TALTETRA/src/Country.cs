/*
 * Plain data record for a country. It is also nested inside City, Province, Currency and phone
 * records, where the mappers fill only some of its fields.
 */
namespace TALTETRA
{
    public class Country
    {
        public int CountryId { get; set; }
        public string? CountryName { get; set; }
        public string? CountryAlias { get; set; }
        public string? CountryCode { get; set; }
        public string? TelephoneDialCode { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
