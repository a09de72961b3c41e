/*
 * Contact phone stored procedures are wrapped in the same shape as the email ones. Get returns an
 * open reader the caller must dispose, and Insert returns the raw scalar. Set and SetStatus
 * convert their scalar to int, with DBNull as 0. ContactPhone carries the fields those calls send,
 * with a validation pattern on Number.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA;

public class ContactPhoneDAL : IContactPhoneDAL {
	private readonly IDbHelper dal;
	private readonly IAppConfig config;
	public ContactPhoneDAL(IDbHelper _dal, IAppConfig _config) {
		dal = _dal;
		config = _config;
	}

	public async Task<IDataReader> Get(Guid phoneId) {
		return await dal.ExecuteReader(
			config.TALTETRAConnectionString,
			"Proc_ContactPhone_GetById",
			phoneId);
	}
	/// <summary>
	/// The raw scalar is returned unconverted, so the caller picks its type and handles DBNull.
	/// </summary>
	public async Task<object> Insert(ContactPhone obj) {
		return await dal.ExecuteScalar(config.TALTETRAConnectionString,
									   "Proc_ContactPhone_Insert",
									   obj.PhoneTypeId,
									   obj.CountryId,
									   obj.Number,
									   obj.IsPrimary,
									   obj.CreatedBy);
	}
	public async Task<int> Set(ContactPhone obj) {
		object res = await dal.ExecuteScalar(config.TALTETRAConnectionString,
											 "Proc_ContactPhone_Update",
											 obj.PhoneId,
											 obj.PhoneTypeId,
											 obj.CountryId,
											 obj.Number,
											 obj.IsPrimary,
											 obj.UpdatedBy);
		return (res != DBNull.Value) ? (int)res : 0;
	}

	/// <summary>
	/// Only PhoneId, Active and UpdatedBy reach the procedure.
	/// </summary>
	public async Task<int> SetStatus(ContactPhone obj) {
		object res = await dal.ExecuteScalar(config.TALTETRAConnectionString,
											 "Proc_ContactPhone_UpdateStatus",
											 obj.PhoneId,
											 obj.Active,
											 obj.UpdatedBy);
		return (res != DBNull.Value) ? (int)res : 0;
	}
}

public class ContactPhone {

	public Guid PhoneId { get; set; }
	public int? PhoneTypeId { get; set; }
	public int CountryId { get; set; }

	/// <summary>
	/// The pattern allows an optional "+1 " or "+01 " prefix, a three-digit area code with optional
	/// parentheses, then three and four digits split by a space, dot or dash. "(555) 123-4567" and
	/// "+1 555.123.4567" match; "5551234567" does not, because the separators are required.
	/// </summary>
	[Required]
	[RegularExpression(@"^(\+0?1\s)?\(?\d{3}\)?[\s.-]\d{3}[\s.-]\d{4}$")]
	public string Number { get; set; }
	public bool IsPrimary { get; set; }
	public bool Active { get; set; }
	public string CreatedBy { get; set; }
	public string UpdatedBy { get; set; }
	public DateTime DateCreatedUtc { get; set; }
	public DateTime? DateLastUpdatedUtc { get; set; }
	public PhoneType PhoneType { get; set; }
	public Country Country { get; set; }
}
