/*
 * Plain transfer shape of a staff notification record: id, role, institution name and send time,
 * without validation attributes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using Data.Access;

namespace TALTETRA.Notify.Dto
{
    [ExcludeFromCodeCoverage]
    public class StaffNotifyDto
    {
        public Guid Id { get; set; }
        public int RoleId { get; set; }
        public string? InstitutionName { get; set; }
        public DateTime DateSent { get; set; }
    }
}
