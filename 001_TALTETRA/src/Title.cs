/*
 * Describes one title with name, description, active flag and audit fields.
 */
using System;
namespace TALTETRA
{
    public class Title
    {
        public int TitleId { get; set; }
        /// <summary>
        /// Nullable, so an unpopulated Title leaves name and description null.
        /// </summary>
        public string? TitleName { get; set; }
        public string? TitleDescription { get; set; }
        public bool Active { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
