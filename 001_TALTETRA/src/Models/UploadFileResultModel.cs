/*
 * Reports one upload's outcome: file name, status, error text, total size and whether it
 * succeeded.
 */
namespace TALTETRA.Models
{
    public class UploadFileResultModel
    {
        public string FileName { get; set; }
        public string StatusName { get; set; }
        public string ErrorMessage { get; set; }
        public long TotalSize { get; set; }
        public bool Uploaded { get; set; }
    }
}
