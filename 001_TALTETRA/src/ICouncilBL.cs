namespace TALTETRA;

/// <summary>
/// Council business layer.
/// </summary>
public interface ICouncilBL
{
    /// <summary>
    /// Retrieves a council by id
    /// </summary>
    /// <param name="councilId"></param>
    /// <returns>Task<council></returns>
    Task<Council> GetById(int councilId);

    /// <summary>
    /// Retrieves councils by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<List<Council>></returns>
    Task<List<Council>> GetByStatus(bool active);

    /// <summary>
    /// inserts a new council
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Save(Council obj);

    /// <summary>
    /// Updates on council
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Update(Council obj);

    /// <summary>
    /// Updates the active status of a council
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> UpdateStatus(Council obj);
}
