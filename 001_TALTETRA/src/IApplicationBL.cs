namespace TALTETRA;

/// <summary>
/// Application type business layer, whose writes report success as a bool.
/// </summary>
public interface IApplicationBL
{
    /// <summary>
    /// Retrieves application type by id
    /// </summary>
    /// <param name="applicationId"></param>
    /// <returns>Application</returns>
    Task<Application> GetById(int applicationId);

    /// <summary>
    /// Retrieves application type by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<List<Application>></returns>
    Task<List<Application>> GetByStatus(bool active);

    /// <summary>
    /// inserts a new application type
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Save(Application obj);

    /// <summary>
    /// Updates on application type
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Update(Application obj);

    /// <summary>
    /// Updates the active status of an application type
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> UpdateStatus(Application obj);
}
