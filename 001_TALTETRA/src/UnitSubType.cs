/*
 * Describes one unit subtype with its name, active flag and audit fields.
 */
using System;
namespace TALTETRA
{
    public class UnitSubType
    {
        public int UnitSubTypeId { get; set; }
        /// <summary>
        /// Defaults to empty text, so an unpopulated instance has a non-null name.
        /// </summary>
        public string UnitSubTypeName { get; set; } = string.Empty;
        public string CreatedBy { get; set; } = string.Empty;
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
