namespace TALTETRA;

/// <summary>
/// Interface for managing banks in the business layer
/// </summary>
public interface IBankBL
{
    /// <summary>
    /// Retrieves banks by status
    /// </summary>
    /// <param name="active">true = return only active banks and vice versa</param>
    /// <returns>Task<List<Bank>></returns>
    Task<List<Bank>> GetByStatus(bool active);
}
