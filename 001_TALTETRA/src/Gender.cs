/*
 * Gender record: numeric id, optional name and code, and active flag.
 */
namespace TALTETRA
{
    public class Gender
    {
        public int GenderId { get; set; }
        public string? GenderName { get; set; }
        public string? GenderCode { get; set; }
        public bool Active { get; set; }
    }
}
