/*
 * Institutions are linked to email and phone records by id. Each Insert sends the id pair and
 * returns the scalar as int, with DBNull as 0. The GetAll methods return open readers, either for
 * one institution or for every row, and the caller must dispose them.
 */
using System.Data;
using Data.Access;
using TALTETRA.Config;
using TALTETRA.Dto;

namespace TALTETRA;

public class InstitutionEmailDAL : IInstitutionEmailDAL {
	private readonly IDbHelper dal;
	private readonly IAppConfig config;
	public InstitutionEmailDAL(IDbHelper _dal, IAppConfig _config) {
		dal = _dal;
		config = _config;
	}

	public async Task<IDataReader> GetAll(int institutionId) {
		return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionEmail_GetByInstitutionId",
									   institutionId);
	}

	public async Task<IDataReader> GetAll() {
		return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionEmail_GetAll");
	}

	public async Task<int> Insert(InstitutionEmail obj) {
		object idObj = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_InstitutionEmail_Insert",
											  obj.InstitutionId, obj.EmailId);

		// Unboxing as int needs the procedure to return a 32-bit integer; DBNull gives 0.
		return idObj != DBNull.Value ? (int)idObj : 0;
	}
}

public class InstitutionPhoneDAL : IInstitutionPhoneDAL {
	private readonly IDbHelper dal;
	private readonly IAppConfig config;
	public InstitutionPhoneDAL(IDbHelper _dal, IAppConfig _config) {
		dal = _dal;
		config = _config;
	}
	public async Task<IDataReader> GetAll(int institutionId) {
		return await dal.ExecuteReader(config.TALTETRAConnectionString,
									   "Proc_InstitutionPhone_GetByInstitutionId",
									   institutionId);
	}
	public async Task<int> Insert(InstitutionPhone obj) {
		// PhoneId goes first here, while the email insert above sends InstitutionId first; keep
		// each order as the procedure expects.
		object idObj = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_InstitutionPhone_Insert",
											  obj.PhoneId, obj.InstitutionId);

		return idObj != DBNull.Value ? (int)idObj : 0;
	}

	public async Task<IDataReader> GetAllPhones() {
		return await dal.ExecuteReader(config.TALTETRAConnectionString,
									   "Proc_InstitutionPhone_GetAll");
	}
}

/// <summary>
/// InstitutionEmail and InstitutionPhone hold only the two ids that the inserts send.
/// </summary>
public class InstitutionEmail {
	public Guid EmailId { get; set; }
	public int InstitutionId { get; set; }
}

public class InstitutionPhone {
	public Guid PhoneId { get; set; }
	public int InstitutionId { get; set; }
}
