/*
 * Data-access contract for fees: status-filtered or single reads as IDataReader, and writes that
 * return an int.
 */
using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA;

public interface IFeeDAL
{
    Task<IDataReader> Get(bool active);
    Task<IDataReader> Get(int feeId);
    Task<int> Insert(Fee obj);
    Task<int> Set(Fee obj);
    Task<int> SetStatus(Fee obj);
}
