/*
 * Aggregates an institution with its addresses, phones, emails, units, comments, certificates and
 * practitioners in one object.
 */
namespace TALTETRA.Models
{
    /// <summary>
    /// Institution Edit data model
    /// </summary>
    public class InstitutionEditModel
    {
        public Institution Institution { get; set; }
        public List<Address> Address { get; set; }
        public List<ContactPhone> ContactPhone { get; set; }
        public List<ContactEmail> ContactEmail { get; set; }
        /// <summary>
        /// A single practitioner kept alongside the Practitioners list; the two are set
        /// independently.
        /// </summary>
        public Practitioner Practitioner { get; set; }
        public List<Practitioner> Practitioners { get; set; }
        public List<InstitutionUnit> InstitutionUnit { get; set; }
        public List<Comment> Comment { get; set; }

        public List<Certificate> Certificates { get; set; }
    }
}
