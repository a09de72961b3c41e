namespace TALTETRA;

/// <summary>
/// Address type lookup, read only.
/// </summary>
public interface IAddressTypeBL
{

    /// <summary>
    /// Retrieves address types by status
    /// </summary>
    /// <param name="active"></param>
    /// <returns>Task<List<AddressType>></returns>
    Task<List<AddressType>> GetByStatus(bool active);
}
