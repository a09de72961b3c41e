/*
 * Holds one phone linked to a person, keyed by both a link Guid and a phone Guid. The country is a
 * code string here, whereas the contact phone DTOs use a numeric CountryId.
 */
using System;

namespace TALTETRA.Dto
{
    public class PersonPhoneDto
    {
        public Guid PersonPhoneId { get; set; }
        public long PersonId { get; set; }
        public Guid PhoneId { get; set; }
        public int PhoneTypeId { get; set; }
        public string PhoneNumber { get; set; }
        public string CountryCode { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? UpdatedOn { get; set; }
        public string UpdatedBy { get; set; }
    }
}
