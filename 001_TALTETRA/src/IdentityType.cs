/*
 * Holds one identity type: its id, name and active flag.
 */
namespace TALTETRA
{
    public class IdentityType
    {
        public int IdentityTypeId { get; set; }
        public string? IdentityTypeName { get; set; }
        public bool Active { get; set; }
    }
}
