/*
 * Holds an approval entry for an institution: status, creator, updater, approver and approval
 * date, with optional Institution and Status objects.
 */
using System;

namespace TALTETRA
{
    public class InstitutionApproval
    {
        public int InstitutionId { get; set; }
        public int? StatusId { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public string ApprovedBy { get; set; }
        public DateTime ApprovalDate { get; set; }

        public Institution Institution { get; set; }
        public RegistrationStatus Status { get; set; }
    }
}
