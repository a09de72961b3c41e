/*
 * Holds one invoice status: its id, name and active flag.
 */
namespace TALTETRA
{
    public class InvoiceStatus
    {
        public int StatusId { get; set; }
        public string? StatusName { get; set; }
        public bool Active { get; set; }
    }
}
