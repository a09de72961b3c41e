using Microsoft.Data.SqlClient;
using System.Data;
using System.Data.SqlTypes;

namespace TALTETRA;

/// <summary>
/// Identity type lookup, read only.
/// </summary>
public interface IIdentityTypeDAL
{
    /// <summary>
    /// Retrieves identity types by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> Get(bool active);
}
