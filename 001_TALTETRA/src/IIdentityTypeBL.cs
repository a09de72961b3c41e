namespace TALTETRA;

/// <summary>
/// Identity type lookup, read only.
/// </summary>
public interface IIdentityTypeBL
{
    /// <summary>
    /// Retrieves identity types by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<List<IdentityType>></returns>
    Task<List<IdentityType>> GetByStatus(bool active);
}
