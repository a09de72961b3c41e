/*
 * Runs each institution query and command as one stored procedure call through IDbHelper on the
 * configured TALTETRA connection string. Most calls pass bare values in order, while the paging
 * and delete calls build typed, named SqlParameters. Readers go back to InstitutionBL, which maps
 * and disposes them. Command methods convert the scalar to int, reading DBNull as 0. Insert is the
 * exception: it returns the raw object.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Data.Access;
using TALTETRA.Config;
using TALTETRA.Dto;
using Microsoft.Data.SqlClient;

namespace TALTETRA
{
    /// <summary>
    /// Data layer for institutions. Each call runs a stored procedure on the TALTETRA connection
    /// string and hands back either a raw reader or a scalar result.
    /// </summary>
    public class InstitutionDAL : IInstitutionDAL
    {
        /// <summary>
        /// Runs every procedure in this class; no other database access happens here.
        /// </summary>
        private readonly IDbHelper dal;
        /// <summary>
        /// Supplies the TALTETRA connection string, which is read afresh on each call.
        /// </summary>
        private readonly IAppConfig config;

        public InstitutionDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        /// <summary>
        /// The id follows the procedure name as a bare value, with no parameter name attached.
        /// </summary>
        public async Task<IDataReader> Get(int institutionId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Institution_GetById",institutionId);
        }
        public async Task<IDataReader> GetAll(bool active)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Institution_GetByStatus",active);
        }

        public async Task<IDataReader> GetAllOptimized(bool active, int pageNumber, int pageSize, string? searchTerm, string? sortColumn, string? sortOrder)
        {
            var parameters = new[]
            {
                new SqlParameter("@Active", SqlDbType.Bit) { Value = active },
                new SqlParameter("@PageNumber", SqlDbType.Int) { Value = pageNumber },
                new SqlParameter("@PageSize", SqlDbType.Int) { Value = pageSize },
                new SqlParameter("@SearchTerm", SqlDbType.NVarChar, 50) { Value = searchTerm ?? string.Empty },
                new SqlParameter("@SortColumn", SqlDbType.NVarChar, 50) { Value = sortColumn ?? string.Empty },
                new SqlParameter("@SortOrder", SqlDbType.NVarChar, 4) { Value = sortOrder ?? "asc" }
            };
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Institution_GetByStatus_V2", parameters);
        }

        public async Task<IDataReader> GetAllStatusOptimized(bool active, int pageNumber, int pageSize, string? searchTerm, string? sortColumn, string? sortOrder, string status)
        {
            var parameters = new[]
            {
                new SqlParameter("@Active", SqlDbType.Bit) { Value = active },
                new SqlParameter("@PageNumber", SqlDbType.Int) { Value = pageNumber },
                new SqlParameter("@PageSize", SqlDbType.Int) { Value = pageSize},
                new SqlParameter("@SearchTerm", SqlDbType.NVarChar, 50) { Value = searchTerm ?? string.Empty },
                new SqlParameter("@SortColumn", SqlDbType.NVarChar, 50) { Value = sortColumn ?? string.Empty },
                new SqlParameter("@status", SqlDbType.NVarChar, 50) { Value = status ?? string.Empty },
                new SqlParameter("@SortOrder", SqlDbType.NVarChar, 4) { Value = sortOrder ?? "asc" }
            };
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Institution_GetByFilteredStatus_V2", parameters);           
        }

        /// <summary>
        /// The long practitionerId keeps this overload apart from GetAll(int, bool), which runs the
        /// fee procedure with the same shape of arguments.
        /// </summary>
        public async Task<IDataReader> GetAll(long practitionerId,bool active)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Institution_GetByPractitionerId", practitionerId,active);
        }
        /// <summary>
        /// Reads obj.Address, obj.Phone and obj.Email before the call, so a DTO missing any of them
        /// throws NullReferenceException and nothing is inserted. No parameter names are given, so
        /// each value's position in this list pairs it with the procedure; reordering changes what
        /// is stored. The scalar goes back unconverted, and InstitutionBL.Save maps DBNull to null.
        /// </summary>
        public async Task<object> Insert(InstitutionDto obj)
        {
            return await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_Insert",
                                            obj.InstitutionTypeId,obj.InstitutionSubTypeId,obj.DesignationTypeId,obj.CouncilId,
                                            obj.InstitutionName, obj.RegistrationNumber, obj.RegistrationDate, obj.InstitutionNatureId,obj.InstitutionClassId,
                                            obj.StatusId, obj.Address.AddressLine1, obj.Address.AddressLine2, obj.Address.AddressLine3, obj.Address.AddressLine4,
                                            obj.Address.PostalCode, obj.Address.CityId, obj.Phone.Number, obj.Email.EmailAddress,
                                            obj.CreatedBy);

        }
        /// <summary>
        /// Sends only the core fields; address, phone, email and Conditions are not part of this
        /// update. A DBNull scalar becomes 0.
        /// </summary>
        public async Task<int> Set(InstitutionDto obj)
        {
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_Update",
                                            obj.InstitutionId,obj.InstitutionTypeId, obj.InstitutionSubTypeId,obj.DesignationTypeId,
                                            obj.CouncilId,obj.InstitutionName, obj.RegistrationNumber, obj.RegistrationDate,obj.InstitutionNatureId,
                                            obj.InstitutionClassId,obj.StatusId,
                                            obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }
        /// <summary>
        /// Only InstitutionId, Active and UpdatedBy reach the procedure.
        /// </summary>
        public async Task<int> SetStatus(InstitutionDto obj)
        {
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_UpdateStatus", obj.InstitutionId, obj.Active, obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }

        /// <summary>
        /// Runs the institution-address procedure rather than an institution one, keyed by a long
        /// id.
        /// </summary>
        public async Task<IDataReader> GetByInstitutionId(long institutionId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionAddress_GetByInstitutionId", institutionId);
        }

        /// <summary>
        /// This and the lifecycle calls that follow send just InstitutionId and UpdatedBy. They
        /// differ only in procedure name and return 0 when the procedure yields DBNull.
        /// </summary>
        public async Task<int> Register(InstitutionDto obj)
        {
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_Register", obj.InstitutionId, obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }

        public async Task<int> Renew(InstitutionDto obj)
        {
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_Renew", obj.InstitutionId, obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }

        /// <summary>
        /// Runs the practitioner renewal procedure, which is a different one from Renew's.
        /// </summary>
        public async Task<int> Renewal(InstitutionDto obj)
        {
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_Practitioner_Renew", obj.InstitutionId, obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }

        public async Task<int> Closure(InstitutionDto obj)
        {
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_Closure", obj.InstitutionId, obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }

        public async Task<int> ReOpen(InstitutionDto obj)
        {
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_ReOpen", obj.InstitutionId, obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }

        public async Task<int> Inspect(InstitutionDto obj)
        {
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_Inspect", obj.InstitutionId, obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }

        public async Task<int> Inspected(InstitutionDto obj)
        {
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_Inspected", obj.InstitutionId, obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }

        /// <summary>
        /// The int feeId selects this overload over GetAll(long, bool). InstitutionBL.GetByFeeId
        /// maps its rows with GetFeeRow.
        /// </summary>
        public async Task<IDataReader> GetAll(int feeId,bool active)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Institution_GetAllByFeeId",feeId, active);
        }

        public async Task<int> Approve(InstitutionDto obj)
        {
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_Approve", obj.InstitutionId, obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }

        /// <summary>
        /// Takes an application id rather than an institution id and runs the
        /// application-to-institution export procedure.
        /// </summary>
        public async Task<int> Import(long applicationId, string updatedby)
        {
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Application_ExportToInstitution", applicationId,updatedby);
            return result != DBNull.Value ? (int)result : 0;
        }

        /// <summary>
        /// Adds obj.Conditions to the usual id and UpdatedBy pair.
        /// </summary>
        public async Task<int> UpdateConditions(InstitutionDto obj)
        {
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_UpdateConditions", obj.InstitutionId, obj.Conditions, obj.UpdatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }

        /// <summary>
        /// Uses named, typed parameters. A null deletedBy is sent as "System", so the procedure
        /// always receives a name.
        /// </summary>
        public async Task<int> DeleteByInstitutionId(int institutionId, string deletedBy)
        {
            var parameters = new[]
            {
                new SqlParameter("@InstitutionId", SqlDbType.Int) { Value = institutionId },
                new SqlParameter("@DeletedBy", SqlDbType.NVarChar, 50) { Value = deletedBy ?? "System" }
            };
            var result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_DeleteByInstitutionId", parameters);
            return result != DBNull.Value ? (int)result : 0;
        }
    }
}
