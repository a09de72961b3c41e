/*
 * Data record for a currency tied to a country. DisplayText is filled by CurrencyBL.GetRow from
 * the name and code rather than read from its own column.
 */
namespace TALTETRA
{
    public class Currency
    {
        public int CurrencyId { get; set; }
        public int CountryId { get; set; }
        public string? CurrencyName { get; set; }
        public string? CurrencyCode { get; set; }
        public string? CurrencySymbol { get; set; }
        public string? CurrencyCulture { get; set; }
        public string? DisplayText { get; set; }
        public bool Active { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
        public Country? Country { get; set; }
    }
}
