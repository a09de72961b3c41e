/*
 * Pairs one practitioner, by person and practitioner id, with a list of institution ids held as
 * strings and an XML payload.
 */
using System.Collections.Generic;

namespace TALTETRA.Dto
{
    public class PractitionerInstitutionDto
    {
        public int PersonId { get; set; }
        public int PractitionerId { get; set; }
        public string DataXml { get; set; }
        public string CreatedBy { get; set; }
        public List<string> InstitutionList { get; set; }
    }
}
