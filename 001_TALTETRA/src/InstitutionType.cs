/*
 * Holds one institution type: its id, name, active flag, and creator and updater names.
 */
namespace TALTETRA
{
    public class InstitutionType
    {
        public int InstitutionTypeId { get; set; }
        public string? InstitutionTypeName { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
    }
}
