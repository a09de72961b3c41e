/*
 * Holds one notification addressed to a person: subject, message, UTC creation time and a read
 * flag.
 */
namespace TALTETRA
{
    public class UserNotification
    {
        public long NotificationId { get; set; }
        public long PersonId { get; set; }
        public string? Subject { get; set; }
        public string? Message { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public bool IsRead { get; set; }
    }
}
