/*
 * Email contact shapes: one with type, address and primary flag, and an input form adding ids and
 * audit names that MappingProfile maps onto stored email records.
 */
using System.ComponentModel.DataAnnotations;

namespace TALTETRA.Dto
{
    public class ContactEmailDto
    {
        public int EmailTypeId { get; set; }

        /// <summary>
        /// EmailAddress validation passes null, so a missing address is not rejected here.
        /// </summary>
        [Display(Name = "Email")]
        [EmailAddress] public string EmailAddress { get; set; }


        public bool IsPrimary { get; set; }

    }

    public class ContactEmailInputDto
    {

        public int EmailTypeId { get; set; }

        [Display(Name = "Email")]
        [EmailAddress] public string EmailAddress { get; set; }

        public bool IsPrimary { get; set; }
        public Guid EmailId { get; set; }
        public int InstitutionId { get; set; }
        public int PersonId { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
    }
}
