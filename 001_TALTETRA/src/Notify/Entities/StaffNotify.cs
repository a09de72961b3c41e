/*
 * Entity for a sent staff notification record, with validation and display metadata on each
 * column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using Data.Access;

namespace TALTETRA.Notify.Entities
{
    /// <summary>
    /// Maps to the TALTETRAStaffNotify table.
    /// </summary>
    [Table("TALTETRAStaffNotify")]
    [ExcludeFromCodeCoverage]
    public class StaffNotify
    {
        [IgnorePropertyFromDb]
        [Key]
        [Required(ErrorMessage = "Id is required.")]
        [Display(Description = "", Name = "Id", Prompt = "Id", ShortName = "Id")]
        public Guid Id { get; set; }

        /// <summary>
        /// int is a value type, so Required never fails for RoleId; 0 passes validation.
        /// </summary>
        [Required(ErrorMessage = "RoleId is required.")]
        [Display(Description = "", Name = "RoleId", Prompt = "RoleId", ShortName = "RoleId")]
        public int RoleId { get; set; }

        /// <summary>
        /// Required rejects null, empty and whitespace-only names despite the nullable type, which
        /// affects only compiler warnings.
        /// </summary>
        [Required(ErrorMessage = "InstitutionName is required.")]
        [Display(Description = "", Name = "InstitutionName", Prompt = "InstitutionName", ShortName = "InstitutionName")]
        public string? InstitutionName { get; set; }

        /// <summary>
        /// As with RoleId, an unset DateSent holds DateTime.MinValue and still passes Required.
        /// </summary>
        [Required(ErrorMessage = "DateSent is required.")]
        [Display(Description = "", Name = "DateSent", Prompt = "DateSent", ShortName = "DateSent")]
        public DateTime DateSent { get; set; }
    }
}
