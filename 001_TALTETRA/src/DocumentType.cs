/*
 * Document type record: id, optional name, creator and updater names, and active flag.
 */
namespace TALTETRA
{
    public class DocumentType
    {
        public int DocumentTypeId { get; set; }
        public string? DocumentTypeName { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
    }
}
