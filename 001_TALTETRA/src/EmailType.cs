/*
 * Email type record: numeric id, optional name and active flag.
 */
namespace TALTETRA
{
    public class EmailType
    {
        public int EmailTypeId { get; set; }
        public string? EmailTypeName { get; set; }
        public bool Active { get; set; }
    }
}
