namespace TALTETRA;

/// <summary>
/// Application nature business layer; its writes return bool over the DAL's int results.
/// </summary>
public interface IApplicationNatureBL
{
    
    /// <summary>
    /// Retrieves an application nature by id
    /// </summary>
    /// <param name="applicationNatureId"></param>
    /// <returns>Task<ApplicationNature></returns>
    Task<ApplicationNature> GetById(int applicationNatureId);

    /// <summary>
    /// Retrieves application natures by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<List<ApplicationNature>></returns>
    Task<List<ApplicationNature>> GetByStatus(bool active);

    /// <summary>
    /// inserts a new application nature
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Save(ApplicationNature obj);

    /// <summary>
    /// Updates on application nature
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Update(ApplicationNature obj);

    /// <summary>
    /// Updates the status of an application nature
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> UpdateStatus(ApplicationNature obj);
}
