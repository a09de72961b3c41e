/*
 * Bundles a practitioner with addresses, emails, phones and practitioner–institution links in one
 * model.
 */
namespace TALTETRA.Models
{
	public class PractitionerModel
	{
		public Practitioner Practitioner { get; set; }
		public List<Address> Address { get; set; }
		public List<ContactEmail> Email { get; set; }
		public List<ContactPhone> Phone { get; set; }

		public List<PractitionerInstitution> PracInst { get; set; }
		
	}
}
