/*
 * Calls the change-request procedures through IDbHelper using the configured connection string.
 * Writes return a scalar converted with Convert, so any numeric type the procedure returns is
 * accepted and DBNull becomes 0. Reads return the open reader, which ChangeRequestBL consumes row
 * by row and disposes. The class keeps no state of its own.
 */
using System.Data;
using Data.Access;
using Microsoft.AspNetCore.Mvc;
using TALTETRA.Config;

namespace TALTETRA;

public class ChangeRequestDAL : IChangeRequestDAL
{
    private readonly IDbHelper dal;
    private readonly IAppConfig config;

    public ChangeRequestDAL(IDbHelper _dal, IAppConfig _config)
    {
        dal = _dal;
        config = _config;
    }

    public async Task<long> Insert(ChangeRequest obj)
    {
        // Values are passed positionally after the procedure name, in the order listed. Status and
        // SubmissionDate arrive already stamped by ChangeRequestBL.Save.
        object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_ChangeRequest_Insert", 
            obj.EntityType, 
            obj.EntityId,
            obj.ChangeType,
            obj.OriginalData,
            obj.ProposedData,
            obj.ChangeDescription,
            obj.SubmissionDate,
            obj.SubmittedBy,
            obj.Status,
            obj.CreatedBy);

        // Convert.ToInt64 accepts an int, bigint or decimal scalar. A DBNull result gives 0L,
        // which callers receive as the returned id.
        return result != DBNull.Value ? Convert.ToInt64(result) : 0L;
    }

    public async Task<int> Update(ChangeRequest obj)
    {
        object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_ChangeRequest_Update", 
            obj.ChangeRequestId,
            obj.EntityType,
            obj.EntityId,
            obj.ChangeType,
            obj.OriginalData,
            obj.ProposedData,
            obj.ChangeDescription,
            obj.Status,
            obj.ReviewDate,
            obj.ReviewedBy,
            obj.ReviewComments,
            obj.UpdatedBy);

        // ChangeRequestBL.Update and UpdateStatus report success only when this value is above 0,
        // so a DBNull result counts as failure.
        return result != DBNull.Value ? Convert.ToInt32(result) : 0;
    }

    public async Task<int> UpdateStatus(ChangeRequest obj)
    {
        // Sends only the id, status and review fields; entity, change type and payload columns are
        // not part of this call.
        object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_ChangeRequest_UpdateStatus",
            obj.ChangeRequestId,
            obj.Status,
            obj.ReviewDate,
            obj.ReviewedBy,
            obj.ReviewComments,
            obj.UpdatedBy);

        return result != DBNull.Value ? Convert.ToInt32(result) : 0;
    }

    public async Task<IDataReader> GetById(long changeRequestId)
    {
        return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_ChangeRequest_GetById", changeRequestId);
    }

    public async Task<IDataReader> GetPending()
    {
        return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_ChangeRequest_GetPending");
    }

    public async Task<IDataReader> GetByEntity(string entityType, long entityId)
    {
        return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_ChangeRequest_GetByEntity", entityType, entityId);
    }

    public async Task<IDataReader> GetByStatus(string status)
    {
        return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_ChangeRequest_GetByStatus", status);
    }

    public async Task<IDataReader> GetByStatusFiltered(string status, string search, DateTime startDate, DateTime endDate)
    {
        // Status, search text and both dates are passed through as given, with no defaults or
        // range checks at this level.
        return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_ChangeRequest_GetByStatusWithFilters", status, search, startDate, endDate);
    }
}
