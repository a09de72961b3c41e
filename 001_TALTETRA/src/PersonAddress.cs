/*
 * People are linked to address, email and phone records by id. Each DAL reads one person's links
 * through a reader the caller must dispose. Insert sends the id pair and returns the scalar as
 * int, with DBNull as 0. PersonEmailDAL and PersonPhoneDAL can also return readers over every row,
 * with no filter.
 */
using System.Data;
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA;

public class PersonAddressDAL : IPersonAddressDAL {
	private readonly IDbHelper dal;
	private readonly IAppConfig config;
	public PersonAddressDAL(IDbHelper _dal, IAppConfig _config) {
		dal = _dal;
		config = _config;
	}

	/// <summary>
	/// personId is a long, matching PersonId on the link classes below.
	/// </summary>
	public async Task<IDataReader> GetAll(long personId) {
		return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_PersonAddress_GetByPersonId",
									   personId);
	}

	public async Task<int> Insert(PersonAddress obj) {
		// The address id goes before the person id, as in the phone insert; PersonEmailDAL.Insert
		// sends them the other way round.
		object idObj = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_PersonAddress_Insert",
											  obj.AddressId, obj.PersonId);

		return idObj != DBNull.Value ? (int)idObj : 0;
	}
}

public class PersonEmailDAL : IPersonEmailDAL {
	private readonly IDbHelper dal;
	private readonly IAppConfig config;
	public PersonEmailDAL(IDbHelper _dal, IAppConfig _config) {
		dal = _dal;
		config = _config;
	}

	public async Task<IDataReader> GetAll(long personId) {
		return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_PersonEmail_GetByPersonId",
									   personId);
	}

	/// <summary>
	/// No parameters are passed, so the reader covers every row the procedure returns.
	/// </summary>
	public async Task<IDataReader> GetAllContactEmails() {
		return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_PersonEmail_GetAll");
	}

	public async Task<int> Insert(PersonEmail obj) {
		// Person id first, then email id; the order must match the procedure's parameters.
		object idObj = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_PersonEmail_Insert",
											  obj.PersonId, obj.EmailId);

		return idObj != DBNull.Value ? (int)idObj : 0;
	}
}

public class PersonPhoneDAL : IPersonPhoneDAL {
	private readonly IDbHelper dal;
	private readonly IAppConfig config;
	public PersonPhoneDAL(IDbHelper _dal, IAppConfig _config) {
		dal = _dal;
		config = _config;
	}

	public async Task<IDataReader> GetAll(long personId) {
		return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_PersonPhone_GetByPersonId",
									   personId);
	}

	public async Task<IDataReader> GetAllContactPhones() {
		return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_PersonPhone_GetAll");
	}

	public async Task<int> Insert(PersonPhone obj) {
		object idObj = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_PersonPhone_Insert",
											  obj.PhoneId, obj.PersonId);

		return idObj != DBNull.Value ? (int)idObj : 0;
	}
}

/// <summary>
/// These three classes carry only a Guid record id and the long person id, and serve as inputs to
/// the Insert methods above.
/// </summary>
public class PersonAddress {
	public Guid AddressId { get; set; }
	public long PersonId { get; set; }
}

public class PersonEmail {
	public Guid EmailId { get; set; }
	public long PersonId { get; set; }
}

public class PersonPhone {
	public Guid PhoneId { get; set; }
	public long PersonId { get; set; }
}
