/*
 * Links one practitioner to one institution over an optional start and end date. It keeps audit
 * fields and, once loaded, the institution's details for display.
 */
namespace TALTETRA
{
    public class PractitionerInstitution
    {
        public long PractitionerInstitutionId{ get; set; }

        public long PractitionerId{ get; set; }

        public int InstitutionId{ get; set; }
            
        public string? DataXml{ get; set; }

        public string CreatedBy { get; set; }

        public string? UpdatedBy { get; set; }

        public bool Active { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime DateCreatedUtc { get; set; }

        public DateTime? DateLastUpdatedUtc { get; set; }

        /// <summary>
        /// When filled by PractitionerInstitutionBL, this carries names only, not lookup ids.
        /// </summary>
        public Institution? Institution { get; set; }
    }
}
