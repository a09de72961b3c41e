/*
 * Lookup record for a kind of payment: name, code and description, an active flag, and audit
 * fields.
 */
namespace TALTETRA
{
    public class PaymentType
    {
        public int PaymentTypeId { get; set; }
        public string? PaymentTypeName { get; set; }
        public string? PaymentTypeCode { get; set; }
        public string? PaymentTypeDescription { get; set; }
        public bool Active { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
