using System.Data;

namespace TALTETRA;

/// <summary>
/// Contact phone business layer.
/// </summary>
public interface IContactPhoneBL
{
    /// <summary>
    /// inserts a new contact phone
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<Guid></returns>
    Task<Guid> Save(ContactPhone obj);

    /// <summary>
    /// Updates contact phone details
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Update(ContactPhone obj);

    /// <summary>
    /// Retrieves contact phone details by phone id
    /// </summary>
    /// <param name="phoneId"></param>
    /// <returns>Task<ContactPhone></returns>
    Task<ContactPhone> GetById(Guid phoneId);

    /// <summary>
    /// Converts row to ContactPhone object
    /// </summary>
    /// <param name="rw">rw</param>
    /// <returns>ContactPhone</returns>
    ContactPhone GetRow(IDataRecord rw);

    /// <summary>
    /// Updates the active status of a contact phone
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> UpdateStatus(ContactPhone obj);
}
