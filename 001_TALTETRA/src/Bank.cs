/*
 * Holds a bank record: name, SWIFT code, active flag and the creation and update audit fields.
 */
using System;

namespace TALTETRA
{
    public class Bank
    {
        public int BankId { get; set; }
        public string BankName { get; set; }
        public string SwiftCode { get; set; }
        public bool Active { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }
    }
}
