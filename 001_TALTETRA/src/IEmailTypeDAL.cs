using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA;

/// <summary>
/// Email type lookup, read only.
/// </summary>
public interface IEmailTypeDAL
{
    /// <summary>
    /// Retrieves email types by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> Get(bool active);
}
