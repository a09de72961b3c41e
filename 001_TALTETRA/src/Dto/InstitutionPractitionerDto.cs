/*
 * Pairs one institution with a list of practitioner ids, held as strings, and the creating user.
 */
using System.Collections.Generic;

namespace TALTETRA.Dto
{
    public class InstitutionPractitionerDto
    {
        public int InstitutionId { get; set; }
        public string CreatedBy { get; set; }
        public List<string> PractitionerList { get; set; }
    }
}
