/*
 * Holds one renewal record: its renewal and invoice ids, audit fields, and the related Institution
 * and Invoice objects.
 */
using System;
namespace TALTETRA
{
    public class InstitutionRenewal
    {
        public long RenewalId { get; set; }
        public long InvoiceId { get; set; }
        public string CreatedBy { get; set; }                
        /// <summary>
        /// Nullable, like DateLastUpdatedUtc, so a record that was never updated can leave both
        /// empty.
        /// </summary>
        public string? UpdatedBy { get; set; }
        public DateTime RenewalDate { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }

        public Institution Institution { get; set; }
        public Invoice Invoice { get; set; }
    }
}
