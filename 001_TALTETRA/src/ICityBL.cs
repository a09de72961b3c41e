namespace TALTETRA;

/// <summary>
/// City business layer, with lookups by id, status, country and province.
/// </summary>
public interface ICityBL
{
    /// <summary>
    /// Retrieves a city by id
    /// </summary>
    /// <param name="cityId"></param>
    /// <returns>Task<City></returns>
    Task<City> GetById(int cityId);

    /// <summary>
    /// Retrieves cities by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<List<City>></returns>
    Task<List<City>> GetByStatus(bool active);

    /// <summary>
    /// Retrieves cities by country
    /// </summary>
    /// <param name="countryId"></param>
    /// <param name="active"></param>
    /// <returns>Task<List<City>></returns>
    Task<List<City>> GetByCountry(int countryId, bool active);

    /// <summary>
    /// Retrieves cities by province
    /// </summary>
    /// <param name="provinceId"></param>
    /// <param name="active"></param>
    /// <returns>Task<List<City>></returns>
    Task<List<City>> GetByProvince(int provinceId, bool active);

    /// <summary>
    /// inserts a new city
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Save(City obj);

    /// <summary>
    /// Updates a city
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Update(City obj);

    /// <summary>
    /// Updates the active status of a city
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> UpdateStatus(City obj);
}
