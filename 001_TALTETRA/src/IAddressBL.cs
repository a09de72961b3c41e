using TALTETRA.Dto;
using System.Data;

namespace TALTETRA;

/// <summary>
/// Address business layer, which turns DAL readers and counts into typed results.
/// </summary>
public interface IAddressBL
{
    /// <summary>
    /// Updates the active status of an address
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> UpdateStatus(Address obj);

    /// <summary>
    /// inserts a new address
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<Guid></returns>
    Task<Guid> Save(Address obj);

    /// <summary>
    /// Updates address details
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Update(Address obj);

    /// <summary>
    /// Retrieves address details by address id
    /// </summary>
    /// <param name="addressId"></param>
    /// <returns>Task<Address></returns>
    Task<Address> GetById(Guid addressId);

    /// <summary>
    /// Retrieves address audit details by address id
    /// </summary>
    /// <param name="addressId"></param>
    /// <returns>Task<List<Address>></returns>
    Task<List<Address>> GetAuditById(Guid addressId);

    /// <summary>
    /// Converts row to Address object
    /// </summary>
    /// <param name="rw">rw</param>
    /// <returns>Address</returns>
    Address GetRow(IDataRecord rw);

    /// <summary>
    /// Retrieves a physical address based on an institution id
    /// </summary>
    /// <param name="institutionId"></param>
    /// <returns>Task<Address></returns>
    Task<Address> GetPhysicalAddress(int institutionId);
}
