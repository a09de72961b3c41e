/*
 * Carries one phone entry tied to a person and an institution; unlike ContactPhoneInputDto,
 * PersonId here is an int and there is no active flag.
 */
using System;
using TALTETRA;

namespace TALTETRA.Dto
{
    public class InstitutionPhoneDto
    {
        public Guid PhoneId { get; set; }
        public int PersonId { get; set; }
        public int InstitutionId { get; set; }
        public int CountryId { get; set; }
        public int? PhoneTypeId { get; set; }
        public bool IsPrimary { get; set; }
        public string Number { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
    }
}
