/*
 * Holds an application record: the council, the institution name, optional practitioner names,
 * nature and status ids, and audit fields. ApplicationBL.GetRow fills the Council,
 * InstitutionNature, ApplicationNature and Status objects, but only with their display names.
 */
using System;

namespace TALTETRA
{
    public class Application
    {
        public int ApplicationId { get; set; }
        public int CouncilId { get; set; }
        public string InstitutionName { get; set; }
        public string PractitionerFirstname { get; set; }
        public string PractitionerSurname { get; set; }
        public int InstitutionNatureId { get; set; }
        public int ApplicationNatureId { get; set; }
        public int StatusId { get; set; }
        public bool Active { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }

        public ApplicationNature ApplicationNature { get; set; }
        public InstitutionNature InstitutionNature { get; set; }
        public Council Council { get; set; }
        public RegistrationStatus Status { get; set; }
    }
}
