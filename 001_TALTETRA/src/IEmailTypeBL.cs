namespace TALTETRA;

/// <summary>
/// Email type lookup, read only.
/// </summary>
public interface IEmailTypeBL
{
    /// <summary>
    /// Retrieves emailTypes by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<List<EmailType>></returns>
    Task<List<EmailType>> GetByStatus(bool active);
}
