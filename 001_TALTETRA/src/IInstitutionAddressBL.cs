namespace TALTETRA;

/// <summary>
/// Links addresses to institutions.
/// </summary>
public interface IInstitutionAddressBL
{
    /// <summary>
    /// Retrieves institution addresses by id
    /// </summary>
    /// <param name="institutionId"></param>
    /// <returns>Task<List<Address>></returns>
    Task<List<Address>> GetAddress(int institutionId);

    /// <summary>
    /// Saves institution address details
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Save(InstitutionAddress obj);
}
