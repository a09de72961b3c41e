/*
 * Comments are stored and read back through stored procedures. CommentBL hands a Comment to
 * CommentDAL.Insert, which sends the institution, text, type and author and returns the new id
 * from a scalar result. GetComments opens the reader from CommentDAL.GetAll, maps each row with
 * GetRow into a Comment with nested CommentType and Person, and disposes the reader once the list
 * is built.
 */
using System.Data;
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA;

/// <summary>
/// Data access for comments; every call runs a stored procedure against the TALTETRA connection
/// string.
/// </summary>
public class CommentDAL : ICommentDAL {
	private readonly IDbHelper dal;
	private readonly IAppConfig config;

	public CommentDAL(IDbHelper _dal, IAppConfig _config) {
		dal = _dal;
		config = _config;
	}
	public async Task<long> Insert(Comment obj) {
		object res = await dal.ExecuteScalar(
											 config.TALTETRAConnectionString,
											 "Proc_Comment_Insert",
											 obj.InstitutionId,
											 obj.Comments,
											 obj.CommentTypeId,
											 obj.CreatedBy);
		// A DBNull scalar becomes 0, so callers see 0 when no id came back; any other value is
		// unboxed as long and must be a 64-bit integer in the result.
		return (res != DBNull.Value) ? (long)res : 0;
	}

	/// <summary>
	/// The caller owns the returned reader; GetComments disposes it with a using block.
	/// </summary>
	public async Task<IDataReader> GetAll(int institutionId, int roleId) {
		return await dal.ExecuteReader(
			config.TALTETRAConnectionString,
			"Proc_Comments_GetByInstitutionId",
			institutionId,
			roleId);
	}
}
public class Comment {
	public long CommentId { get; set; }
	public int InstitutionId { get; set; }
	public int CommentTypeId { get; set; }
	public long PersonId { get; set; }
	public String Comments { get; set; }
	public string CreatedBy { get; set; }
	public DateTime DateCreatedUtc { get; set; }
	public Institution Institution { get; set; }
	public Person Person { get; set; }
	public CommentType CommentType { get; set; }
}

public class CommentBL : ICommentBL {
	public readonly ICommentDAL dal;

	public CommentBL(ICommentDAL _dal) {
		dal = _dal;
	}
	public async Task<long> Save(Comment obj) {
		return await dal.Insert(obj);
	}

	public async Task<List<Comment>> GetComments(int institutionId, int roleId) {
		List<Comment> dataList = new List<Comment>();
		// The using block disposes the reader even if GetRow throws part way; an empty result
		// gives an empty list, not null.
		using (IDataReader reader = await dal.GetAll(institutionId, roleId)) {
			while (reader.Read()) {
				dataList.Add(GetRow(reader));
			}
			return dataList;
		}
	}

	/// <summary>
	/// Only the three name columns are null-checked and fall back to empty strings; the other
	/// columns are cast directly, so a DBNull in any of them throws InvalidCastException. Fields
	/// not read here, such as InstitutionId and CreatedBy, keep their defaults.
	/// </summary>
	static Comment GetRow(IDataRecord rw) {
		var data = new Comment {

			CommentId = (long)rw["CommentId"],
			CommentTypeId = (int)rw["CommentTypeId"],
			CommentType = new() {
				CommentTypeName = (string)rw["CommentTypeName"]
			},
			Comments = (string)rw["Comments"],
			PersonId = (long)rw["PersonId"],
			Person = new() {
				FirstName = (rw["FirstName"] != DBNull.Value) ? (string)rw["FirstName"] : string.Empty,
				MiddleName = (rw["MiddleName"] != DBNull.Value) ? (string)rw["MiddleName"] : string.Empty,
				LastName = (rw["LastName"] != DBNull.Value) ? (string)rw["LastName"] : string.Empty
			},
			DateCreatedUtc = (DateTime)rw["DateCreatedUtc"]
		};
		return data;
	}
}
