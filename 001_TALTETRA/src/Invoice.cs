/*
 * Holds one invoice as InvoiceBL's row mapper fills it: ids, money totals, issue and payment
 * dates, and the related category, status, currency, payment and institution objects. Nullable
 * decimals and dates stay null when their source column is null.
 */
using System;

namespace TALTETRA
{
    public class Invoice
    {
        public long InvoiceId { get; set; }
        public int InstitutionId { get; set; }
        public int CurrencyId { get; set; }
        public int StatusId { get; set; }
        public int CategoryId { get; set; }
        public decimal? VATPercentage { get; set; }
        public decimal? DiscountPercentage { get; set; }
        public decimal? ExchangeRate { get; set; }
        /// <summary>
        /// Not read from a column. It is total including VAT minus total excluding VAT, e.g. 115 −
        /// 100 = 15, and null when VATPercentage is null.
        /// </summary>
        public decimal? VATTotal { get; set; }
        public decimal TotalExcludingVAT { get; set; }
        public decimal TotalIncludingVAT { get; set; }
        public decimal TotalIncVATWithExchangRate { get; set; }
        public string? InvoiceNumber { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool PaymentInForex { get; set; }
        public DateTime DateIssuedUtc { get; set; }
        public DateTime? DatePaidUtc { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
        public FeeCategory? Category { get; set; }
        public InvoiceStatus? Status { get; set; }
        public Currency? Currency { get; set; }
        public Payment? Payment { get; set; }
        public Institution? Institution { get; set; }

    }
}
