/*
 * Maps one data record to a ChangeRequest by casting each column directly. Only OriginalData,
 * ProposedData, ChangeDescription, ReviewedBy, ReviewComments, ReviewDate and UpdatedDate tolerate
 * DBNull. Every other column must be non-null and of the exact cast type, or the cast throws.
 */
using System.Data;
using System.Collections.Generic;

namespace TALTETRA;

public partial class ChangeRequestBL : IChangeRequestBL
{

    private static ChangeRequest GetRow(IDataRecord rw)
    {
        // A missing review or update date becomes null here, whereas GetRowData maps the same case
        // to DateTime.MinValue. Missing text columns become an empty string in both mappers.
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
