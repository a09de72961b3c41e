/*
 * Holds one nature of institution: its id, text, active flag, and creator and updater names.
 */
namespace TALTETRA
{
    public class InstitutionNature
    {
        public int InstitutionNatureId { get; set; }
        public string? NatureOfInstitution { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
    }
}
