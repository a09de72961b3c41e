/*
 * Carries one proposed change to an entity, keeping the entity's before and after state as JSON
 * strings in OriginalData and ProposedData. The generic helpers serialise and deserialise those
 * strings with System.Text.Json, so a caller should set and read each one with the same type T.
 * Status, review and audit fields travel alongside for the workflow.
 */
using Data.Access;
using Microsoft.AspNetCore.Mvc;
using TALTETRA.Config;
using System.Text.Json;

namespace TALTETRA;

public class ChangeRequest
{
    public long ChangeRequestId { get; set; }
    public string EntityType { get; set; }
    public long EntityId { get; set; }
    public string ChangeType { get; set; }
    public string OriginalData { get; set; } // JSON serialized data
    public string ProposedData { get; set; } // JSON serialized data
    public string ChangeDescription { get; set; }
    public DateTime SubmissionDate { get; set; }
    public string SubmittedBy { get; set; }
    public string Status { get; set; }
    public DateTime? ReviewDate { get; set; }
    public string ReviewedBy { get; set; }
    public string ReviewComments { get; set; }
    public bool Active { get; set; }
    public string CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    public string UpdatedBy { get; set; }
    public DateTime? UpdatedDate { get; set; }

    // Helper methods for JSON serialization/deserialization
    public T GetOriginalData<T>()
    {
        // An empty string, which ChangeRequestBL.GetRow stores for a NULL column, returns
        // default(T) before Deserialize is called, since Deserialize throws on empty input.
        if (string.IsNullOrEmpty(OriginalData)) return default(T);
        return JsonSerializer.Deserialize<T>(OriginalData);
    }

    public T GetProposedData<T>()
    {
        // Follows the same rule as GetOriginalData: empty or null text yields default(T).
        if (string.IsNullOrEmpty(ProposedData)) return default(T);
        return JsonSerializer.Deserialize<T>(ProposedData);
    }

    public void SetOriginalData<T>(T data)
    {
        // Replaces whatever OriginalData held before.
        OriginalData = JsonSerializer.Serialize(data);
    }

    public void SetProposedData<T>(T data)
    {
        ProposedData = JsonSerializer.Serialize(data);
    }
}
