using System.Data;
using Microsoft.Data.SqlClient;

namespace TALTETRA;

/// <summary>
/// Data access layer for banks
/// </summary>
public interface IBankDAL
{
    /// <summary>
    /// Retrieves banks by status
    /// </summary>
    /// <param name="active">true = return only active banks and vice versa</param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> GetAll(bool active);
}
