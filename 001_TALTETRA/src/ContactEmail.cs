/*
 * Contact email stored procedures are wrapped here, together with the objects they take. Get
 * returns an open reader, and Insert returns the scalar unconverted so the caller decides its
 * type. The update, status and email-change calls turn their scalar into an int, with DBNull as 0.
 * A practitioner email change takes two calls: the insert records person, old and new address with
 * a token, and a later call passes that token to the confirm procedure.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using Data.Access;
using TALTETRA.Config;
using TALTETRA.Dto;

namespace TALTETRA;

public class ContactEmailDAL : IContactEmailDAL {
	private readonly IDbHelper dal;
	private readonly IAppConfig config;

	public ContactEmailDAL(IDbHelper _dal, IAppConfig _config) {
		dal = _dal;
		config = _config;
	}

	public async Task<IDataReader> Get(Guid emailId) {
		return await dal.ExecuteReader(
			config.TALTETRAConnectionString,
			"Proc_ContactEmail_GetById",
			emailId);
	}

	/// <summary>
	/// The raw scalar is returned as is; ContactEmailBL.Save unboxes it as a Guid.
	/// </summary>
	public async Task<object> Insert(ContactEmail obj) {
		return await dal.ExecuteScalar(config.TALTETRAConnectionString,
									   "Proc_ContactEmail_Insert",
									   obj.EmailTypeId,
									   obj.EmailAddress,
									   obj.IsPrimary,
									   obj.CreatedBy);
	}

	public async Task<int> Set(ContactEmail obj) {
		object res = await dal.ExecuteScalar(config.TALTETRAConnectionString,
											 "Proc_ContactEmail_Update",
											 obj.EmailId,
											 obj.EmailTypeId,
											 obj.EmailAddress,
											 obj.IsPrimary,
											 obj.UpdatedBy);
		// A DBNull result maps to 0, which ContactEmailBL.Update reads as failure because it tests
		// for a value above 0.
		return (res != DBNull.Value) ? (int)res : 0;
	}

	/// <summary>
	/// Only EmailId, Active and UpdatedBy are sent; the other fields of obj are ignored.
	/// </summary>
	public async Task<int> SetStatus(ContactEmail obj) {
		object res = await dal.ExecuteScalar(config.TALTETRAConnectionString,
											 "Proc_Email_UpdateStatus",
											 obj.EmailId,
											 obj.Active,
											 obj.UpdatedBy);
		return (res != DBNull.Value) ? (int)res : 0;
	}

	public async Task<int> PractitionerEmailChangeInsertAsync(PractitionerEmailChangeInput obj) {

		object res = await dal.ExecuteScalar(config.TALTETRAConnectionString,
											 "Proc_PractitionerEmailChange_Insert",
											 obj.PersonId,
											 obj.OldEmail,
											 obj.NewEmail,
											 obj.Token,
											 obj.IsPrimary,
											 obj.EmailTypeId,
											 obj.CreatedBy);
		return (res != DBNull.Value) ? (int)res : 0;
	}

	/// <summary>
	/// updatedBy is optional and is forwarded after the token.
	/// </summary>
	public async Task<int> PractitionerEmailChangeConfirmAsync(Guid token, string updatedBy = null) {
		object res = await dal.ExecuteScalar(config.TALTETRAConnectionString,
											 "Proc_PractitionerEmailChange_Confirm",
											 token,
											 updatedBy);
		return (res != DBNull.Value) ? (int)res : 0;
	}
}


public class ContactEmail {

	public Guid EmailId { get; set; }
	public int? EmailTypeId { get; set; }

	/// <summary>
	/// Required is only enforced where data-annotation validation runs, and DataType is a display
	/// hint that does not check the address format by itself.
	/// </summary>
	[Required]
	[DataType(DataType.EmailAddress)]
	public string EmailAddress { get; set; }
	public string CreatedBy { get; set; }
	public string UpdatedBy { get; set; }
	public bool IsPrimary { get; set; }
	public bool Active { get; set; }
	public DateTime DateCreatedUtc { get; set; }
	public DateTime? DateLastUpdatedUtc { get; set; }
	public EmailType EmailType { get; set; }

}

public class PractitionerEmailChangeInput {
	public long PersonId { get; set; }
	public string OldEmail { get; set; } = string.Empty;
	public string NewEmail { get; set; } = string.Empty;
	/// <summary>
	/// Each new instance gets a fresh random Guid, so one input object carries one token from
	/// insert to confirm unless Token is overwritten.
	/// </summary>
	public Guid Token { get; set; } = Guid.NewGuid();
	public bool IsPrimary { get; set; }
	public int EmailTypeId { get; set; }
	public string CreatedBy { get; set; }
}
