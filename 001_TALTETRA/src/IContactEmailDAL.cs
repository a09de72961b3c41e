using System.Data;
using Microsoft.Data.SqlClient;

namespace TALTETRA;

/// <summary>
/// Contact email data access.
/// </summary>
public interface IContactEmailDAL
{
    /// <summary>
    /// Retrieves contact email by contact email id
    /// </summary>
    /// <param name="emailId"></param>
    /// <returns>Task<IDataReader></returns>
    Task<IDataReader> Get(Guid emailId);

    /// <summary>
    /// inserts a new contact email
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<object></returns>
    Task<object> Insert(ContactEmail obj);

    /// <summary>
    /// Updates contact email details
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> Set(ContactEmail obj);

    /// <summary>
    /// Updates the status of a contact email
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> SetStatus(ContactEmail obj);
    
    /// <summary>
    /// inserts a new email change request for a practitioner
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<int></returns>
    Task<int> PractitionerEmailChangeInsertAsync(PractitionerEmailChangeInput obj);

    /// <summary>
    /// Confirm a practitioner's new email using the one-time token (updates TALTETRA_Person.Email)
    /// </summary>
    /// <param name="token">Email change request token</param>
    /// <param name="updatedBy">User performing the change</param>
    /// <returns>Task<int></returns>
    Task<int> PractitionerEmailChangeConfirmAsync(Guid token, string? updatedBy = null);
}
