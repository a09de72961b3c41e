/*
 * Holds one phone type: its id, name and active flag.
 */
namespace TALTETRA
{
    public class PhoneType
    {
        public int PhoneTypeId { get; set; }
        public string? PhoneTypeName { get; set; }
        public bool Active { get; set; }
    }
}
