/*
 * Describes one profession with its name, active flag and audit fields.
 */
using System;
namespace TALTETRA
{
    public class Profession
    {
        public int ProfessionId { get; set; }
        /// <summary>
        /// Nullable with no default, so an unpopulated instance has a null name.
        /// </summary>
        public string? ProfessionName { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
