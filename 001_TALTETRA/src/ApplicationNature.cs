/*
 * Application nature record: id, optional text, creator and updater names, and active flag.
 */
namespace TALTETRA
{
    public class ApplicationNature
    {
        public int ApplicationNatureId { get; set; }
        public string? NatureOfApplication { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
    }
}
