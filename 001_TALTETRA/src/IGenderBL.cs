namespace TALTETRA;

/// <summary>
/// Gender lookup, read only.
/// </summary>
public interface IGenderBL
{
    /// <summary>
    /// Retrieves genders by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<List<Gender>></returns>
    Task<List<Gender>> GetByStatus(bool active);
}
