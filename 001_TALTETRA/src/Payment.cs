/*
 * Payment record tied to an invoice. It holds the amount, exchange rate, merchant and customer
 * fees, notes, transaction and PayNow references, a check URL, the paid date and audit fields.
 */
namespace TALTETRA
{
    public class Payment
    {
        public Guid PaymentId { get; set; }
        /// <summary>
        /// PaymentBL and PaymentDAL look payments up and delete them by this invoice id, not by
        /// PaymentId.
        /// </summary>
        public long InvoiceId { get; set; }
        public int? PaymentTypeId { get; set; }
        public decimal? AmountPaid { get; set; }
        public decimal? ExchangeRateValue { get; set; }
        public decimal? MerchantFee { get; set; }
        public decimal? CustomerFee { get; set; }
        public string? AdditionalNotes { get; set; }
        public string? PayNowReference { get; set; }
        public string? TransactionReferenceNo { get; set; }
        public string? TransactionCheckUrl { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DatePaidUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
        public PaymentType? PType { get; set; } // not returned from DB

    }
}
