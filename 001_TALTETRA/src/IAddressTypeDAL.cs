using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA;

/// <summary>
/// Read-only address type lookup.
/// </summary>
public interface IAddressTypeDAL
{
    /// <summary>
    /// Retrieves address types by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> Get(bool active);
}
