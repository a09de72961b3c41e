/*
 * Loads banks filtered by the active flag from IBankDAL and maps each reader row to a Bank. The
 * reader is disposed after every row has been read.
 */
using System.Data;
using System.Collections.Generic;
namespace TALTETRA;

public class BankBL : IBankBL
{
    private readonly IBankDAL dal;

    public BankBL(IBankDAL _dal)
    {
        dal = _dal;
    }

    public async Task<List<Bank>> GetByStatus(bool active)
    {
        List<Bank> dataList = new();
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
    /// Only SwiftCode may be NULL, and it becomes string.Empty. BankId and BankName must be
    /// present.
    /// </summary>
    private static Bank GetRow(IDataRecord rw)
    {
        return new Bank()
        {
            BankId = (int)rw["BankId"],
            BankName = (string)rw["BankName"],
            SwiftCode = rw["SwiftCode"] != DBNull.Value ? (string)rw["SwiftCode"] : string.Empty,
        };
    }
}
