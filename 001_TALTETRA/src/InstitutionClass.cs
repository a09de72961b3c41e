/*
 * Holds one institution class with name, description, active flag, and the creator and updater
 * names that InstitutionClassDAL sends with writes.
 */
namespace TALTETRA
{
    public class InstitutionClass
    {
        public int InstitutionClassId { get; set; }
        public string? InstitutionClassName { get; set; }
        public string? ClassDescription { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
    }
}
