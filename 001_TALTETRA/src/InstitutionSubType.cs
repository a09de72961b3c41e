/*
 * Holds one institution sub-type: its id, name, active flag, and creator and updater names.
 */
namespace TALTETRA
{
    public class InstitutionSubType
    {
        public int InstitutionSubTypeId { get; set; }
        public string? InstitutionSubTypeName { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
    }
}
