/*
 * Builds lists of an institution's emails and phones. The per-institution lists read each row with
 * the shared ContactEmailBL or ContactPhoneBL GetRow, so those procedures must return the columns
 * that mapper reads. The list of all links uses a local GetRow into a DTO that also keeps the
 * institution id. Save reports true only when the link insert returns an id above zero, and every
 * reader is disposed when its using block ends.
 */
using System.Data;
using TALTETRA.Dto;

namespace TALTETRA;

public class InstitutionEmailBL : IInstitutionEmailBL {
	private readonly IInstitutionEmailDAL dal;
	private readonly IContactEmailBL email;
	public InstitutionEmailBL(IInstitutionEmailDAL _dal, IContactEmailBL _email) {
		dal = _dal;
		email = _email;
	}

	public async Task<List<ContactEmail>> GetContactEmails(int institutionId) {
		List<ContactEmail> dataList = new List<ContactEmail>();

		using (IDataReader reader = await dal.GetAll(institutionId)) {
			while (reader.Read()) {
				// email.GetRow reads only the contact email columns, so the institution id in the
				// row is not kept.
				dataList.Add(email.GetRow(reader));
			}
			return dataList;
		}
	}

	public async Task<List<ContactEmailInputDto>> GetAllContactEmails() {
		List<ContactEmailInputDto> dataList = new List<ContactEmailInputDto>();

		using (IDataReader reader = await dal.GetAll()) {
			while (reader.Read()) {
				dataList.Add(GetRow(reader));
			}
			return dataList;
		}
	}

	public async Task<bool> Save(InstitutionEmail obj) {
		return await dal.Insert(obj) > 0;
	}

	/// <summary>
	/// NULL columns fall back to Guid.Empty, 0, false or empty strings, except UpdatedBy, which
	/// becomes null.
	/// </summary>
	private ContactEmailInputDto GetRow(IDataRecord reader) {
		ContactEmailInputDto rc = new ContactEmailInputDto {
			EmailId = reader["EmailId"] != DBNull.Value ? (Guid)reader["EmailId"] : Guid.Empty,
			InstitutionId = reader["InstitutionId"] != DBNull.Value ? (int)reader["InstitutionId"] : 0,
			EmailTypeId = reader["EmailTypeId"] != DBNull.Value ? (int)reader["EmailTypeId"] : 0,
			EmailAddress = reader["EmailAddress"] != DBNull.Value ? reader["EmailAddress"].ToString() : string.Empty,
			IsPrimary = reader["IsPrimary"] != DBNull.Value ? Convert.ToBoolean(reader["IsPrimary"]) : false,
			CreatedBy = reader["CreatedBy"] != DBNull.Value ? reader["CreatedBy"].ToString() : string.Empty,
			UpdatedBy = reader["UpdatedBy"] != DBNull.Value ? reader["UpdatedBy"].ToString() : null
		};
		return rc;
	}
}

public class InstitutionPhoneBL : IInstitutionPhoneBL {
	private readonly IInstitutionPhoneDAL dal;
	private readonly IContactPhoneBL phone;
	public InstitutionPhoneBL(IInstitutionPhoneDAL _dal, IContactPhoneBL _phone) {
		dal = _dal;
		phone = _phone;
	}

	public async Task<List<ContactPhone>> GetContactPhones(int institutionId) {
		List<ContactPhone> dataList = new List<ContactPhone>();
		using (IDataReader reader = await dal.GetAll(institutionId)) {
			while (reader.Read()) {
				dataList.Add(phone.GetRow(reader));
			}
			return dataList;
		}
	}

	public async Task<bool> Save(InstitutionPhone obj) {
		return await dal.Insert(obj) > 0;
	}

	public async Task<List<InstitutionPhoneDto>> GetAllContactPhones() {
		List<InstitutionPhoneDto> dataList = new List<InstitutionPhoneDto>();
		using (IDataReader reader = await dal.GetAllPhones()) {
			while (reader.Read()) {
				dataList.Add(GetRow(reader));
			}
			return dataList;
		}
	}
	/// <summary>
	/// The id is read from ContactPhoneId. Convert.ToInt32 accepts other numeric column types, so a
	/// smallint or bigint id still converts where a direct int cast would throw. A NULL PhoneNumber
	/// becomes an empty string through DBNull's ToString, and IsPrimary is always false whatever
	/// the row holds.
	/// </summary>
	private InstitutionPhoneDto GetRow(IDataReader reader) {
		InstitutionPhoneDto rc = new InstitutionPhoneDto {
			PhoneId = reader["ContactPhoneId"] != DBNull.Value ? (Guid)reader["ContactPhoneId"] : Guid.Empty,
			InstitutionId = reader["InstitutionId"] != DBNull.Value ? Convert.ToInt32(reader["InstitutionId"]) : 0,
			Number = reader["PhoneNumber"]?.ToString() ?? string.Empty,
			PhoneTypeId = reader["PhoneTypeId"] != DBNull.Value ? Convert.ToInt32(reader["PhoneTypeId"]) : 0,
			IsPrimary = false,
		};
		return rc;
	}
}
