/*
 * Holds a bank account type: its id, display name, active flag and audit fields.
 */
using System;

namespace TALTETRA
{
    public class BankAccountType
    {
        public int AccountTypeId { get; set; }
        public bool Active { get; set; }
        public string AccountTypeName { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
