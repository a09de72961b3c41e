/*
 * Fee category record: id, optional name, creator and updater names, and active flag.
 */
namespace TALTETRA
{
    public class FeeCategory
    {
        public int CategoryId { get; set; }
        public string? CategoryName { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
    }
}
