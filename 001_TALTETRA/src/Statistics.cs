/*
 * Holds headline dashboard totals. The outstanding invoice value is a nullable decimal so it can
 * be absent, while the counts default to 0.
 */
namespace TALTETRA
{
    public class Statistics
    {
        public int TotalInstitutions { get; set; }
        public int TotalSubUnits { get; set; }
        public int TotalOutstandingInvoices { get; set; }
        public decimal? TotalOutstandingInvoiceValue { get; set; }
        public int TotalPractitioners { get; set; }
        public int TotalOutstandingRenewals { get; set; }
        public bool IsPractionerMode { get; set; }
    }
}
