/*
 * Holds one invoice line as InvoiceItemBL maps it. ItemDescription is non-nullable and cast
 * directly, while ItemCode becomes empty when its column is missing.
 */
using System;

namespace TALTETRA
{
    public class InvoiceItem
    {
        public Guid InvoiceItemId { get; set; }
        public long InvoiceId { get; set; }
        public string? ItemCode { get; set; }
        public string ItemDescription { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TotalExcludingVAT { get; set; }
        public decimal TotalIncludingVAT { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
