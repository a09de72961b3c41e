/*
 * Designation type record: id, optional name, creator and updater names, and active flag.
 */
namespace TALTETRA
{
    public class DesignationType
    {
        public int DesignationTypeId { get; set; }
        public string? DesignationTypeName { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
    }
}
