using Microsoft.Data.SqlClient;
using System.Data;
using System.Data.SqlTypes;

namespace TALTETRA;

/// <summary>
/// Gender lookup, read only.
/// </summary>
public interface IGenderDAL
{
    /// <summary>
    /// Retrieves genders by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> Get(bool active);
}
