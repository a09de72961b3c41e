/*
 * ContactEmailDAL results are turned into typed values. Update calls report success when the
 * returned count is above 0, Save unboxes the inserted id as a Guid, and GetById maps the first
 * row of the reader with GetRow.
 */
using System.Data;
using TALTETRA.Dto;

namespace TALTETRA;

public class ContactEmailBL : IContactEmailBL {
	private readonly IContactEmailDAL dal;
	public ContactEmailBL(IContactEmailDAL _dal) => dal = _dal;

	public async Task<bool> UpdateStatus(ContactEmail obj) => await dal.SetStatus(obj) > 0;

	public async Task<ContactEmail> GetById(Guid emailId) {
		using (IDataReader reader = await dal.Get(emailId)) {
			// Only the first row is read; when no row comes back, a blank ContactEmail with
			// Guid.Empty as its id is returned instead of null.
			return reader.Read() ? GetRow(reader) : new ContactEmail();
		}
	}

	public async Task<Guid> Save(ContactEmail obj) {
		object res = await dal.Insert(obj);
		// A DBNull id becomes Guid.Empty, so callers can test against it; a scalar of another type
		// throws on the unbox.
		return res != DBNull.Value ? (Guid)res : Guid.Empty;
	}

	public async Task<bool> Update(ContactEmail obj)
		=> await dal.Set(obj) > 0;

	public async Task<bool> InsertEmailChangeToken(PractitionerEmailChangeInput obj)
	=> await dal.PractitionerEmailChangeInsertAsync(obj) > 0;

	public async Task<bool> PractitionerConfirmEmailChange(Guid token, string updatedBy = null)
		=> await dal.PractitionerEmailChangeConfirmAsync(token, updatedBy) > 0;

	/// <summary>
	/// Every column is null-checked. For example, a row with a DBNull EmailTypeId and IsPrimary of
	/// 1 gives EmailTypeId 0 and IsPrimary true through Convert.ToBoolean.
	/// </summary>
	public ContactEmail GetRow(IDataRecord rw) {
		var data = new ContactEmail {
			EmailId = (rw["EmailId"] != DBNull.Value) ? (Guid)rw["EmailId"] : Guid.Empty,
			EmailType = new() {
				EmailTypeName = (rw["EmailTypeName"] != DBNull.Value) ? (string)rw["EmailTypeName"] : string.Empty
			},
			EmailTypeId = (rw["EmailTypeId"] != DBNull.Value) ? (int)rw["EmailTypeId"] : 0,
			EmailAddress = (rw["EmailAddress"] != DBNull.Value) ? (string)rw["EmailAddress"] : string.Empty,
			IsPrimary = (rw["IsPrimary"] != DBNull.Value) ? Convert.ToBoolean(rw["IsPrimary"]) : false
		};
		return data;
	}
}
