using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA;

/// <summary>
/// Country data access, overloaded on int id versus bool status.
/// </summary>
public interface ICountryDAL
{
    /// <summary>
    /// Retrieves a country by id
    /// </summary>
    /// <param name="countryId"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> Get(int countryId);

    /// <summary>
    /// Retrieves countries by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> Get(bool active);

    /// <summary>
    /// inserts a new country
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> Insert(Country obj);

    /// <summary>
    /// Updates the country
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> Set(Country obj);

    /// <summary>
    /// Updates the status of a country
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> SetStatus(Country obj);
}
