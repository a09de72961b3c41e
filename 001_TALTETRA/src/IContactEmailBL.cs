using TALTETRA.Dto;
using System.Data;

namespace TALTETRA;

/// <summary>
/// Contact email business layer, which also handles practitioner email change tokens.
/// </summary>
public interface IContactEmailBL
{
    /// <summary>
    /// inserts a new contact email
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<Guid></returns>
    Task<Guid> Save(ContactEmail obj);

    /// <summary>
    /// Updates contact email details
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> Update(ContactEmail obj);

    /// <summary>
    /// Retrieves contact email details by email id
    /// </summary>
    /// <param name="emailId"></param>
    /// <returns>Task<ContactEmail></returns>
    Task<ContactEmail> GetById(Guid emailId);

    /// <summary>
    /// Converts row to ContactEmail object
    /// </summary>
    /// <param name="rw">rw</param>
    /// <returns>ContactEmail</returns>
    ContactEmail GetRow(IDataRecord rw);

    /// <summary>
    /// Updates the active status of a contact email
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> UpdateStatus(ContactEmail obj);
    
    /// <summary>
    /// inserts a new email change request for a practitioner
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>Task<bool></returns>
    Task<bool> InsertEmailChangeToken(PractitionerEmailChangeInput obj);

    /// <summary>
    /// Confirm a practitioner's new email using the one-time token (updates TALTETRA_Person.Email)
    /// </summary>
    /// <param name="token">Email change request token</param>
    /// <param name="updatedBy">User performing the change</param>
    /// <returns>Task<bool></returns>
    Task<bool> PractitionerConfirmEmailChange(Guid token, string? updatedBy = null);
}
