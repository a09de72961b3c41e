/*
 * Holds one unit of an institution: its sub-type, head and name as ids and as optional nested
 * objects, plus audit names and active flag. InstitutionUnitDAL sends head details from
 * InstitutionUnitHead, not from InstitutionUnitHeadId.
 */
namespace TALTETRA
{
    public class InstitutionUnit
    {
        public long UnitId { get; set; }
        public int InstitutionId { get; set; }
        public int UnitSubTypeId { get; set; }
        public long InstitutionUnitHeadId { get; set; }
        public string? UnitName { get; set; }
        public UnitSubType? UnitSubType { get; set; }
        public InstitutionUnitHead? InstitutionUnitHead { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
    }
}
