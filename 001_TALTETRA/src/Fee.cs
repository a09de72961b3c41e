/*
 * Fee record: ids of its category, currency, institution class, institution sub-type and unit
 * sub-type, plus display text, audit names and active flag.
 */
namespace TALTETRA
{
    public class Fee
    {
        public int FeeId { get; set; }
        public int CategoryId { get; set; }
        public int CurrencyId { get; set; }
        public int InstitutionClassId { get; set; }
        public int InstitutionSubTypeId { get; set; }
        public int UnitSubTypeId { get; set; }
        public string? DisplayText { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
    }
}
