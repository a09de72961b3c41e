/*
 * Address type record: numeric id, optional name and active flag.
 */
namespace TALTETRA
{
    public class AddressType
    {
        public int AddressTypeId { get; set; }
        public string? AddressTypeName { get; set; }
        public bool Active { get; set; }
    }
}
