/*
 * Builds phone lists for people. GetContactPhones maps one person's rows with the shared
 * ContactPhoneBL GetRow. GetAllContactPhones reads every link into PersonPhoneDto through the
 * local GetRowDto, which keeps the link, person and phone ids, the country code and the audit
 * fields. Save reports true only when the link insert returns an id above zero.
 */
using System.Data;
using TALTETRA.Dto;

namespace TALTETRA;

public class PersonPhoneBL : IPersonPhoneBL {
	private readonly IPersonPhoneDAL dal;
	private readonly IContactPhoneBL phone;
	public PersonPhoneBL(IPersonPhoneDAL _dal, IContactPhoneBL _phone) {
		dal = _dal;
		phone = _phone;
	}

	public async Task<List<ContactPhone>> GetContactPhones(long personId) {
		List<ContactPhone> dataList = new List<ContactPhone>();
		using (IDataReader reader = await dal.GetAll(personId)) {
			while (reader.Read()) {
				dataList.Add(phone.GetRow(reader));
			}
			return dataList;
		}
	}

	public async Task<List<PersonPhoneDto>> GetAllContactPhones() {
		List<PersonPhoneDto> dataList = new List<PersonPhoneDto>();
		using (IDataReader reader = await dal.GetAllContactPhones()) {
			while (reader.Read()) {
				dataList.Add(GetRowDto(reader));
			}
			return dataList;
		}
	}

	public async Task<bool> Save(PersonPhone obj) {
		return await dal.Insert(obj) > 0;
	}

	/// <summary>
	/// Non-NULL id, type, number and date columns are cast directly and must already have those
	/// types. CountryCode goes through Convert.ToString instead, so a numeric value such as 44
	/// becomes "44". NULLs fall back to Guid.Empty, 0, empty strings, false or DateTime.MinValue,
	/// while UpdatedOn and UpdatedBy stay null.
	/// </summary>
	private PersonPhoneDto GetRowDto(IDataRecord rw) {
		PersonPhoneDto rc = new() {
			PersonPhoneId = (rw["PersonPhoneId"] != DBNull.Value) ? (Guid)rw["PersonPhoneId"] : Guid.Empty,
			PersonId = (rw["PersonId"] != DBNull.Value) ? (long)rw["PersonId"] : 0,
			PhoneId = (rw["PhoneId"] != DBNull.Value) ? (Guid)rw["PhoneId"] : Guid.Empty,
			PhoneTypeId = (rw["PhoneTypeId"] != DBNull.Value) ? (int)rw["PhoneTypeId"] : 0,
			PhoneNumber = (rw["PhoneNumber"] != DBNull.Value) ? (string)rw["PhoneNumber"] : string.Empty,
			CountryCode = (rw["CountryCode"] != DBNull.Value) ? Convert.ToString(rw["CountryCode"]) : string.Empty,
			IsPrimary = (rw["IsPrimary"] != DBNull.Value) ? Convert.ToBoolean(rw["IsPrimary"]) : false,
			IsActive = (rw["IsActive"] != DBNull.Value) ? Convert.ToBoolean(rw["IsActive"]) : false,
			CreatedOn = (rw["CreatedOn"] != DBNull.Value) ? (DateTime)rw["CreatedOn"] : DateTime.MinValue,
			CreatedBy = (rw["CreatedBy"] != DBNull.Value) ? (string)rw["CreatedBy"] : string.Empty,
		};
		rc.UpdatedOn = (rw["UpdatedOn"] == DBNull.Value) ? null : (DateTime?)rw["UpdatedOn"];
		rc.UpdatedBy = (rw["UpdatedBy"] != DBNull.Value) ? (string)rw["UpdatedBy"] : null;
		return rc;
	}

}
