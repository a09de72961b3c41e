using Microsoft.Data.SqlClient;
using TALTETRA.Dto;
using System.Data;

namespace TALTETRA;

/// <summary>
/// Address data access; the readers it returns are read by IAddressBL.GetRow.
/// </summary>
public interface IAddressDAL
{
    /// <summary>
    /// Retrieves address details by address id
    /// </summary>
    /// <param name="addressId"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> Get(Guid addressId);

    /// <summary>
    /// Retrieves address audit details by address id
    /// </summary>
    /// <param name="addressId"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> AuditGet(Guid addressId);

    /// <summary>
    /// Updates the active status of an address
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> SetStatus(Address obj);

    /// <summary>
    /// inserts a new address
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<object></returns>
    Task<object> Insert(Address obj);

    /// <summary>
    /// Updates address details
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> Set(Address obj);

    /// <summary>
    /// Retrieves a physical address based on an institution id
    /// </summary>
    /// <param name="institutionId"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> GetPhysicalAddress(int institutionId);
}
