/*
 * Describes one race entry with name, code, active flag and audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace TALTETRA
{
    public class Race
    {
        /// <summary>
        /// Marks RaceId as the key for frameworks that read DataAnnotations attributes.
        /// </summary>
        [Key]
        public int RaceId { get; set; }
        public string? RaceName { get; set; }
        public string? RaceCode { get; set; }
        public string? CreatedBy { get; set; }
        public string? UpdatedBy { get; set; }
        public bool Active { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
