/*
 * Maps each practitioner operation to one stored procedure on the configured TALTETRA connection,
 * through IDbHelper. Lookups return the reader unread, and the caller must consume and dispose it.
 * Most calls pass values by position. The paged list and the delete build named SqlParameters with
 * explicit types. Insert and update turn the scalar result into an id or count, with DBNull mapped
 * to 0.
 */
using Data.Access;
using TALTETRA.Config;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;

namespace TALTETRA
{
    public class PractitionerDAL : IPractitionerDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;
        /// <summary>
        /// Only DeleteByPractitionerId uses this logger.
        /// </summary>
        private readonly ILogger<PractitionerDAL> _logger;

        public PractitionerDAL(IDbHelper _dal, IAppConfig _config, ILogger<PractitionerDAL> logger)
        {
             dal = _dal;
             config = _config;
             _logger = logger;
        }

        public async Task<IDataReader> GetById(long practitionerId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Practitioner_GetById",
                practitionerId);
        }

        public async Task<IDataReader> Get(int institutionId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Practitioner_GetByInstitutionId",
                institutionId);
        }

        public async Task<IDataReader> GetAllByInstitutionId(int institutionId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Practitioner_GetAllByInstitutionId",
                institutionId);
        }

        public async Task<IDataReader> GetAllByStatus(int status)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Practitioner_GetAllByStatus",
                status);
        }

        public async Task<IDataReader> GetAll(int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder)
        {
            // Nulls are replaced before sending: the search term and sort column become empty
            // strings, and the sort order becomes "asc". The sort-order parameter is four
            // characters wide, enough for "asc" or "desc".
            var parameters = new SqlParameter[]
            {
                new SqlParameter("@PageNumber", SqlDbType.Int) { Value = pageNumber },
                new SqlParameter("@PageSize", SqlDbType.Int) { Value = pageSize },
                new SqlParameter("@SearchTerm", SqlDbType.NVarChar, 50) { Value = searchTerm ?? string.Empty },
                new SqlParameter("@SortColumn", SqlDbType.NVarChar, 50) { Value = sortColumn ?? string.Empty },
                new SqlParameter("@SortOrder", SqlDbType.NVarChar, 4) { Value = sortOrder ?? "asc" }
            };

            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Practitioner_GetAll_V2", parameters);
        }

        /// <summary>
        /// Sends person, login, email, phone and institution values in one call, in the order
        /// listed. obj.Login, obj.Email and obj.Phone must be non-null, or the call throws before
        /// reaching the database. PasswordSalt and the encrypted Password are expected to be set
        /// already, as PractitionerBL.Save does.
        /// </summary>
        public async Task<long> Insert(Practitioner obj)
        {
            object insertedId = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Practitioner_Insert",
            obj.GenderId, obj.RaceId, obj.TitleId, obj.FirstName, obj.MiddleName, obj.LastName, obj.DateOfBirth,
            obj.ProfessionId, obj.PracticeNumber, obj.PracticeStartDate,
            obj.StatusId, obj.Login.UserName, obj.Login.PasswordSalt, obj.Login.Password,
            obj.Login.StatusId, obj.Login.RoleId, obj.Email.EmailTypeId, obj.Email.EmailAddress,
            obj.Phone.CountryId, obj.Phone.PhoneTypeId, obj.Phone.Number, obj.InstitutionId, obj.CreatedBy);
            
            // The scalar is unboxed as long, so the procedure must return a bigint. A boxed int
            // would throw InvalidCastException.
            return insertedId != DBNull.Value ? (long)insertedId : 0;
        }

        public async Task<int> Set(Practitioner obj)
        {
            // Passes only person and practice fields. Any login, email or phone values on obj are
            // not sent by this call.
            object updatedId = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Practitioner_Update",
            obj.PractitionerId, obj.PersonId, obj.GenderId, obj.RaceId, obj.TitleId,
            obj.FirstName, obj.MiddleName, obj.LastName, obj.DateOfBirth,
            obj.ProfessionId, obj.PracticeNumber, obj.PracticeStartDate,
            obj.StatusId, obj.UpdatedBy);
            
            return updatedId != DBNull.Value? (int)updatedId : 0;
        }

        public async Task<IDataReader> GetAll(string institutionList)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Practitioner_GetAllByInstitutionIdList",institutionList);
        }

        public async Task<int> DeleteByPractitionerId(long practitionerId, string deletedBy)
        {
            // A null deletedBy is sent as "System", but the log lines below record the original
            // argument.
            var parameters = new[]
            {
                new SqlParameter("@PractitionerId", SqlDbType.BigInt) { Value = practitionerId },
                new SqlParameter("@DeletedBy", SqlDbType.NVarChar, 50) { Value = deletedBy ?? "System" }
            };

            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Practitioner_DeleteByPractitionerId", parameters);
            // Logs the raw scalar before conversion, writing "null" when ExecuteScalar returned
            // null.
            _logger.LogInformation("Raw result from DeleteByPractitionerId for ID {PractitionerId}: {RawResult}", 
                practitionerId, result ?? "null");
                
            // Both null and DBNull become 0. Any other value is unboxed, so it must be a boxed
            // int.
            int affectedRows = result != null && result != DBNull.Value ? (int)result : 0;
            _logger.LogInformation("Deleted practitioner with ID {PractitionerId} by {DeletedBy}. Result: {Result}", 
                practitionerId, deletedBy, affectedRows);
                
            return affectedRows;
        }
    }
}
