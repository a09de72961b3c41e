/*
 * Carries one institution's registration record together with a single address, email and phone
 * input, so one object can bring in the institution and its first contact details together.
 */
using System;
using TALTETRA;

namespace TALTETRA.Dto
{
    public class InstitutionDto
    {
        public int InstitutionId { get; set; }
        public int InstitutionTypeId { get; set; }
        /// <summary>
        /// The sub-type, nature, class and status ids are nullable and may stay unset, unlike the
        /// type, designation and council ids, which default to 0.
        /// </summary>
        public int? InstitutionSubTypeId { get; set; }
        public int DesignationTypeId { get; set; }
        public int? InstitutionNatureId { get; set; }
        public int? InstitutionClassId { get; set; }
        public int CouncilId { get; set; }
        public int? StatusId { get; set; }
        public bool Active { get; set; }
        public string InstitutionName { get; set; }
        public string RegistrationNumber { get; set; }
        public string InstitutionCode { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Each contact part is a single nested object rather than a list, and each is null unless
        /// a caller sets it.
        /// </summary>
        public AddressInputDto Address { get; set; }
        public ContactEmailInputDto Email { get; set; }
        public ContactPhoneInputDto Phone { get; set; }

        public string Conditions { get; set; }
    }
}
