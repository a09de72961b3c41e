using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA;

/// <summary>
/// Application type data access; the int results are handed up to the BL, which exposes them as
/// bools.
/// </summary>
public interface IApplicationDAL
{
    /// <summary>
    /// Retrieves an application by id
    /// </summary>
    /// <param name="applicationId"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> Get(int applicationId);

    /// <summary>
    /// Retrieves all applications by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> Get(bool active);
    
    /// <summary>
    /// inserts a new application
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> Insert(Application obj);

    /// <summary>
    /// Updates application details
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> Set(Application obj);

    /// <summary>
    /// Updates the active status of an application
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> SetStatus(Application obj);
}
