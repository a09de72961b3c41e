/*
 * Comment type record: numeric id, optional name and active flag.
 */
namespace TALTETRA
{
    public class CommentType
    {
        public int CommentTypeId { get; set; }
        public string? CommentTypeName { get; set; }
        public bool Active { get; set; }
    }
}
