using System.Data;
using System.Collections.Generic;

namespace TALTETRA;

/// <summary>
/// Business layer for change requests. Update calls report success only when the procedure returns
/// a positive count.
/// </summary>
public class ChangeRequestBL : IChangeRequestBL
{
    private readonly IChangeRequestDAL dal;

    public ChangeRequestBL(IChangeRequestDAL _dal)
    {
        dal = _dal;
    }

    public async Task<long> Save(ChangeRequest obj)
    {
        return await dal.Insert(obj);
    }

    public async Task<bool> Update(ChangeRequest obj)
    {
        // A zero or NULL result from the procedure, which the data layer maps to 0, reads as
        // false, meaning no row changed.
        return await dal.Update(obj) > 0;
    }

    public async Task<bool> UpdateStatus(ChangeRequest obj)
    {
        return await dal.UpdateStatus(obj) > 0;
    }

    public async Task<ChangeRequest> GetById(long changeRequestId)
    {
        using (IDataReader rdr = await dal.GetById(changeRequestId))
        {
            // A missing id yields a blank ChangeRequest with ChangeRequestId 0 rather than null,
            // so callers must check the id.
            return rdr.Read() ? GetRow(rdr) : new ChangeRequest();
        }
    }

    public async Task<List<ChangeRequest>> GetPending()
    {
        List<ChangeRequest> dataList = new();
        using (IDataReader rdr = await dal.GetPending())
        {
            while (rdr.Read())
            {
                dataList.Add(GetRow(rdr));
            }

            return dataList;
        }
    }

    public async Task<List<ChangeRequest>> GetByEntity(string entityType, long entityId)
    {
        List<ChangeRequest> dataList = new();
        using (IDataReader rdr = await dal.GetByEntity(entityType, entityId))
        {
            while (rdr.Read())
            {
                dataList.Add(GetRow(rdr));
            }

            return dataList;
        }
    }

    public async Task<List<ChangeRequest>> GetByStatus(string status)
    {
        List<ChangeRequest> dataList = new();
        using (IDataReader rdr = await dal.GetByStatus(status))
        {
            while (rdr.Read())
            {
                dataList.Add(GetRow(rdr));
            }

            return dataList;
        }
    }

    /// <summary>
    /// The arguments are passed in order to the filtering procedure; startTime and endDate bound
    /// the submission range as that procedure defines it.
    /// </summary>
    public async Task<List<ChangeRequest>> GetByStatusFiltered(string status, string search, DateTime startTime, DateTime endDate)
    {
        List<ChangeRequest> dataList = new();
        using (IDataReader rdr = await dal.GetByStatusFiltered(status, search, startTime, endDate))
        {
            while (rdr.Read())
            {
                dataList.Add(GetRow(rdr));
            }

            return dataList;
        }
    }

    /// <summary>
    /// Shared by every query here, so each change request procedure must return all of these
    /// columns. The fields cast without a DBNull check must never be null, or the cast throws.
    /// </summary>
    private static ChangeRequest GetRow(IDataRecord rw)
    {
        return new ChangeRequest()
        {
            ChangeRequestId = (long)rw["ChangeRequestId"],
            EntityType = (string)rw["EntityType"],
            EntityId = (long)rw["EntityId"],
            ChangeType = (string)rw["ChangeType"],
            OriginalData = rw["OriginalData"] != DBNull.Value ? (string)rw["OriginalData"] : string.Empty,
            ProposedData = rw["ProposedData"] != DBNull.Value ? (string)rw["ProposedData"] : string.Empty,
            ChangeDescription = rw["ChangeDescription"] != DBNull.Value ? (string)rw["ChangeDescription"] : string.Empty,
            SubmissionDate = (DateTime)rw["SubmissionDate"],
            SubmittedBy = (string)rw["SubmittedBy"],
            Status = (string)rw["Status"],
            ReviewDate = rw["ReviewDate"] == DBNull.Value ? null : (DateTime)rw["ReviewDate"],
            ReviewedBy = rw["ReviewedBy"] != DBNull.Value ? (string)rw["ReviewedBy"] : string.Empty,
            ReviewComments = rw["ReviewComments"] != DBNull.Value ? (string)rw["ReviewComments"] : string.Empty,
            Active = (bool)rw["Active"],
            CreatedBy = (string)rw["CreatedBy"],
            CreatedDate = (DateTime)rw["CreatedDate"],
            UpdatedBy = (string)rw["UpdatedBy"],
            UpdatedDate = rw["UpdatedDate"] == DBNull.Value ? null : (DateTime)rw["UpdatedDate"]
        };
    }
}
