/*
 * Holds a bank account owned by an organisation, with its account type, bank, name, number, branch
 * details and audit fields. The Bank, AccountType and Company objects sit beside the three ids;
 * Company is of the Organisation type.
 */
using System;

namespace TALTETRA
{
    public class BankAccount
    {
        public int BankAccountId { get; set; }
        public int OrganisationId { get; set; }
        public int AccountTypeId { get; set; }
        public int BankId { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public string BranchName { get; set; }
        public string BranchCode { get; set; }

        public bool Active { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime DateCreatedUtc { get; set; }
        public DateTime? DateLastUpdatedUtc { get; set; }

        public Bank Bank { get; set; }
        public BankAccountType AccountType { get; set; }
        public Organisation Company { get; set; }
    }
}
