/*
 * Loads bank account types filtered by the active flag from IBankAccountTypeDAL and maps each
 * reader row to a BankAccountType. The reader is disposed once the list has been built.
 */
using System.Data;
using System.Collections.Generic;
namespace TALTETRA;

public class BankAccountTypeBL : IBankAccountTypeBL
{
    private readonly IBankAccountTypeDAL dal;

    public BankAccountTypeBL(IBankAccountTypeDAL _dal)
    {
        dal = _dal;
    }

    public async Task<List<BankAccountType>> GetByStatus(bool active)
    {
        List<BankAccountType> dataList = new();
        using (IDataReader rdr = await dal.GetAll(active))
        {
            while (rdr.Read())
            {
                dataList.Add(GetRow(rdr));
            }

            return dataList;
        }
    }

    /// <summary>
    /// All three columns are cast directly, so a DB NULL in any of them throws
    /// InvalidCastException.
    /// </summary>
    private static BankAccountType GetRow(IDataRecord rw)
    {
        return new BankAccountType()
        {
            AccountTypeId = (int)rw["AccountTypeId"],
            AccountTypeName = (string)rw["AccountTypeName"],
            Active = (bool)rw["Active"]
        };
    }
}
