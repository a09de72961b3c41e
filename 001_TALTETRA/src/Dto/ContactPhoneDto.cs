/*
 * Two phone carriers: ContactPhoneDto holds just the number, country, optional type and primary
 * flag. ContactPhoneInputDto adds the owning person and institution ids, the phone's Guid, an
 * active flag and audit user names.
 */
namespace TALTETRA.Dto
{
    public class ContactPhoneDto
    {
        public int? PhoneTypeId { get; set; }
        public int CountryId { get; set; }
        public string Number { get; set; }
        public bool IsPrimary { get; set; }
    }
    public class ContactPhoneInputDto
    {
        public long PersonId { get; set; }
        public int InstitutionId { get; set; }
        /// <summary>
        /// Nullable, so a phone may be sent with no type at all.
        /// </summary>
        public int? PhoneTypeId { get; set; }
        public int CountryId { get; set; }
        public System.Guid PhoneId { get; set; }
        public string Number { get; set; }
        public bool IsPrimary { get; set; }
        public bool Active { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
    }
}
