using Microsoft.Data.SqlClient;
using System.Data;
using System.Data.Common;

namespace TALTETRA;

/// <summary>
/// City data access; both province and country lookups take an int and a bool.
/// </summary>
public interface ICityDAL
{
    /// <summary>
    /// Retrieves a city by id
    /// </summary>
    /// <param name="cityId"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> Get(int cityId);

    /// <summary>
    /// Retrieves cities by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> GetAll(bool active);

    /// <summary>
    /// Retrieves cities by country
    /// </summary>
    /// <param name="countryId"></param>
    /// <param name="active"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> GetAll(int countryId, bool active);

    /// <summary>
    /// Retrieves cities by province
    /// </summary>
    /// <param name="provinceId"></param>
    /// <param name="active"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> FetchAll(int provinceId, bool active);

    /// <summary>
    /// inserts a new city
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> Insert(City obj);

    /// <summary>
    /// Updates the city
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> Set(City obj);

    /// <summary>
    /// Updates the status of a city
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> SetStatus(City obj);
}
