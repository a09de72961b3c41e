namespace TALTETRA;

/// <summary>
/// Country business layer.
/// </summary>
public interface ICountryBL
{
    /// <summary>
    /// Retrieves a country by id
    /// </summary>
    /// <param name="countryId"></param>
    /// <returns>Task<Country></returns>
    Task<Country> GetById(int countryId);

    /// <summary>
    /// Retrieves countries by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<List<Country>></returns>
    Task<List<Country>> GetByStatus(bool active);

    /// <summary>
    /// inserts a new country
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Save(Country obj);

    /// <summary>
    /// Updates on country
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Update(Country obj);

    /// <summary>
    /// Updates the active status of a country
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> UpdateStatus(Country obj);
}
