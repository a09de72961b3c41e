/*
 * One invoice line: a fee, its category and a description.
 */
namespace TALTETRA.Dto
{
    public class InvoiceItemDto
    {
        public int FeeCategoryId { get; set; }
        public int FeeId { get; set; }
        public string ItemDescription { get; set; }
    }
}
