/*
 * Holds a practitioner's details on top of the inherited person data, keeping lookup ids beside
 * the objects that carry their names.
 */
namespace TALTETRA
{
    public class Practitioner : Person
    {
        public long PractitionerId { get; set; }

        public int ProfessionId { get; set; }

        public int? StatusId { get; set; }

        public string? PracticeNumber { get; set; }

        public string? InstitutionId { get; set; }

        public DateTime? PracticeStartDate { get; set; }

        public PractitionerStatus? Status { get; set; }

        public Profession Trade { get; set; }

        public List<string>? InstitutionList { get; set; }

        public bool PrimaryContact{ get; set; }
        /// <summary>
        /// A null PracticeNumber formats as empty, so FullName "A B" gives "A B " with a trailing
        /// space.
        /// </summary>
        public string DisplayName { get => $"{FullName} {PracticeNumber}"; }
    }
}
