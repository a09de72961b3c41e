/*
 * Describes one practitioner status with its name, active flag and audit fields.
 */
using System;
namespace TALTETRA
{
    public class PractitionerStatus
    {
        public int StatusId { get; set; }
        /// <summary>
        /// Defaults to empty text so a new instance, such as one returned when no row matches, has
        /// a non-null name.
        /// </summary>
        public string StatusName { get; set; } = string.Empty;
        public string CreatedBy { get; set; } = string.Empty;
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
