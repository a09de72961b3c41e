/*
 * Describes one registration status with its name, active flag and audit fields.
 */
using System;
namespace TALTETRA
{
    public class RegistrationStatus
    {
        public int StatusId { get; set; }
        /// <summary>
        /// Empty-string defaults keep an unpopulated instance's name and creator non-null.
        /// </summary>
        public string StatusName { get; set; } = string.Empty;
        public string CreatedBy { get; set; } = string.Empty;
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
