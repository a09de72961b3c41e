/*
 * Turns bank-account reads and writes into domain calls over an injected IBankAccountDAL. Writes
 * return true only when the DAL reports a number above zero. Reads take an IDataReader from the
 * DAL, map each row through GetRow into BankAccount objects, and dispose the reader when the using
 * block ends, including on the early return. GetRow also fills nested AccountType, Bank and
 * Company objects from joined name and contact columns, so every query that feeds it must return
 * all of those columns.
 */
using System.Data;
using System.Collections.Generic;
namespace TALTETRA;

public class BankAccountBL : IBankAccountBL
{
    private readonly IBankAccountDAL dal;

    public BankAccountBL(IBankAccountDAL _dal)
    {
        dal = _dal;
    }

    public async Task<bool> Save(BankAccount obj)
    {
        // Any Insert result of 0 or below becomes false, and 1 or more becomes true; Update and
        // UpdateStatus apply the same rule.
        return await dal.Insert(obj) > 0;
    }

    public async Task<bool> Update(BankAccount obj)
    {
        return await dal.Set(obj) > 0;
    }

    public async Task<bool> UpdateStatus(BankAccount obj)
    {
        return await dal.SetStatus(obj) > 0;
    }

    public async Task<List<BankAccount>> GetByStatus(bool active)
    {
        List<BankAccount> dataList = new();
        // The list is built in full before the return, so the reader is disposed only after its
        // last row has been read.
        using (IDataReader rdr = await dal.GetAll(active))
        {
            while (rdr.Read())
            {
                dataList.Add(GetRow(rdr));
            }

            return dataList;
        }
    }

    public async Task<BankAccount> GetById(int bankAccountId)
    {
        using (IDataReader rdr = await dal.Get(bankAccountId))
        {
            // Only the first row is mapped. When nothing matches, the method returns a new
            // BankAccount() rather than null.
            return rdr.Read() ? GetRow(rdr) : new BankAccount();
        }
    }

    public async Task<List<BankAccount>> GetAccounts(int organisationId, bool active)
    {
        List<BankAccount> dataList = new();
        using (IDataReader rdr = await dal.GetAll(organisationId, active))
        {
            while (rdr.Read())
            {
                dataList.Add(GetRow(rdr));
            }

            return dataList;
        }
    }

    /// <summary>
    /// Columns read with a plain cast must be non-null in the result set, or the cast throws
    /// InvalidCastException. Columns guarded by DBNull.Value checks become string.Empty. The nested
    /// objects get only the fields set here.
    /// </summary>
    private static BankAccount GetRow(IDataRecord rw)
    {
        return new BankAccount()
        {
            AccountName = (string)rw["AccountName"],
            AccountNumber = (string)rw["AccountNumber"],
            AccountType = new()
            {
                AccountTypeName = (string)rw["AccountTypeName"]
            },
            AccountTypeId = (int)rw["AccountTypeId"],
            Bank = new()
            {
                BankName = (string)rw["BankName"]
            },
            BankAccountId = (int)rw["BankAccountId"],
            BankId = (int)rw["BankId"],
            BranchCode = rw["BranchCode"] != DBNull.Value ? (string)rw["BranchCode"] : string.Empty,
            BranchName = (string)rw["BranchName"],
            Company = new()
            { 
                EmailAddress = rw["EmailAddress"] != DBNull.Value ? (string)rw["EmailAddress"] : string.Empty,
                FaxNumber = rw["FaxNumber"] != DBNull.Value ? (string)rw["FaxNumber"] : string.Empty,
                OrganisationCode = rw["OrganisationCode"] != DBNull.Value ? (string)rw["OrganisationCode"] : string.Empty,
                OrganisationName = (string)rw["OrganisationName"],
                RegistrationNumber = rw["RegistrationNumber"] != DBNull.Value ? (string)rw["RegistrationNumber"] : string.Empty,
                TelephoneNumber = rw["TelephoneNumber"] != DBNull.Value ? (string)rw["TelephoneNumber"] : string.Empty,
                VATRegistrationNumber = (string)rw["VATRegistrationNumber"],
            },
            OrganisationId = (int)rw["OrganisationId"],
            Active = (bool)rw["Active"]
        };
    }
}
