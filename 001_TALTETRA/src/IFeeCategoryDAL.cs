/*
 * Data-access contract for fee categories; Get is overloaded on bool for status lists and on int
 * for one id.
 */
using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA;

public interface IFeeCategoryDAL
{
    Task<IDataReader> Get(bool active);
    Task<IDataReader> Get(int categoryId);
    Task<int> Insert(FeeCategory obj);
    Task<int> Set(FeeCategory obj);
    Task<int> SetStatus(FeeCategory obj);
}
