/*
 * Gathers a certificate with its practitioner, a personal address and an institution address in
 * one model.
 */
namespace TALTETRA.Models
{
    public class CertificateModel
    {
        public Certificate Certificate { get; set; }

        public Practitioner Practitioner { get; set; }

        public Address Address { get; set; }

        public InstitutionAddress InstitutionAddress { get; set; }
        
    }
}
