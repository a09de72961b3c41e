/*
 * Holds one email linked to a person: the link's own Guid, the email's Guid, its type, primary and
 * active flags, and creation and update audit data.
 */
using System;

namespace TALTETRA.Dto
{
    public class PersonEmailDto
    {
        public Guid PersonEmailId { get; set; }
        public long PersonId { get; set; }
        public Guid EmailId { get; set; }
        public int EmailTypeId { get; set; }
        public string EmailAddress { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? UpdatedOn { get; set; }
        public string UpdatedBy { get; set; }
    }
}
