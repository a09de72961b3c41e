/*
 * Holds a unit head: person and profession ids plus optional loaded Person and Profession objects.
 */
namespace TALTETRA
{
    public class InstitutionUnitHead
    {
        public long PersonId { get; set; }
        public int ProfessionId { get; set; }
        public Person? Person { get; set; }
        public Profession? Profession { get; set; }
    }
}
