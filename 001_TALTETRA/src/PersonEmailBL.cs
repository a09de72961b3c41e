/*
 * Builds email lists for people. GetContactEmails maps one person's rows with the shared
 * ContactEmailBL GetRow. GetAllContactEmails reads every link into PersonEmailDto through the
 * local GetRowDto, which also keeps the link and person ids plus the audit fields. Save reports
 * true only when the link insert returns an id above zero.
 */
using System.Data;
using TALTETRA.Dto;

namespace TALTETRA;

public class PersonEmailBL : IPersonEmailBL {
	private readonly IPersonEmailDAL dal;
	private readonly IContactEmailBL email;
	public PersonEmailBL(IPersonEmailDAL _dal, IContactEmailBL _email) {
		dal = _dal;
		email = _email;
	}

	public async Task<List<ContactEmail>> GetContactEmails(long personId) {
		List<ContactEmail> dataList = new List<ContactEmail>();

		using (IDataReader reader = await dal.GetAll(personId)) {
			while (reader.Read()) {
				dataList.Add(email.GetRow(reader));
			}
			return dataList;
		}
	}

	public async Task<List<PersonEmailDto>> GetAllContactEmails() {
		List<PersonEmailDto> dataList = new List<PersonEmailDto>();

		using (IDataReader reader = await dal.GetAllContactEmails()) {
			while (reader.Read()) {
				dataList.Add(GetRowDto(reader));
			}
			return dataList;
		}
	}

	public async Task<bool> Save(PersonEmail obj) {
		return await dal.Insert(obj) > 0;
	}

	/// <summary>
	/// NULL columns fall back to Guid.Empty, 0, empty strings, false, or DateTime.MinValue for
	/// CreatedOn; non-NULL values are cast directly and must already have the matching type.
	/// </summary>
	PersonEmailDto GetRowDto(IDataRecord rw) {
		PersonEmailDto rc = new() {
			PersonEmailId = (rw["PersonEmailId"] != DBNull.Value) ? (Guid)rw["PersonEmailId"] : Guid.Empty,
			PersonId = (rw["PersonId"] != DBNull.Value) ? (long)rw["PersonId"] : 0,
			EmailId = (rw["EmailId"] != DBNull.Value) ? (Guid)rw["EmailId"] : Guid.Empty,
			EmailTypeId = (rw["EmailTypeId"] != DBNull.Value) ? (int)rw["EmailTypeId"] : 0,
			EmailAddress = (rw["EmailAddress"] != DBNull.Value) ? (string)rw["EmailAddress"] : string.Empty,
			IsPrimary = (rw["IsPrimary"] != DBNull.Value) ? Convert.ToBoolean(rw["IsPrimary"]) : false,
			IsActive = (rw["IsActive"] != DBNull.Value) ? Convert.ToBoolean(rw["IsActive"]) : false,
			CreatedOn = (rw["CreatedOn"] != DBNull.Value) ? (DateTime)rw["CreatedOn"] : DateTime.MinValue,
			CreatedBy = (rw["CreatedBy"] != DBNull.Value) ? (string)rw["CreatedBy"] : string.Empty,
		};
		// Casting to DateTime? gives the conditional a type that also fits null, so a NULL
		// UpdatedOn stays null instead of becoming a default date; UpdatedBy likewise stays null.
		rc.UpdatedOn = (rw["UpdatedOn"] == DBNull.Value) ? null : (DateTime?)rw["UpdatedOn"];
		rc.UpdatedBy = (rw["UpdatedBy"] != DBNull.Value) ? (string)rw["UpdatedBy"] : null;
		return rc;
	}
}
