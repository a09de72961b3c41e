/*
 * Defines the shapes used for document compliance reporting: per-requirement status rows for an
 * institution and workflow stage, per-stage summary counts, and lists of missing and required
 * documents. These are data holders only, with no logic.
 */
namespace TALTETRA.Upload.Entities;

/// <summary>
/// One row per institution, stage and requirement, carrying submission flags, status text, priority
/// and the time it was taken. UploadBL fills the smaller DocumentComplianceStatusDto from the same
/// kind of row.
/// </summary>
public class DocumentComplianceStatus
{
    public int InstitutionId { get; set; }
    public string InstitutionName { get; set; }
    public string RegistrationNumber { get; set; }
    public int InstitutionTypeId { get; set; }
    public string InstitutionTypeName { get; set; }
    public int StatusId { get; set; }
    public int WorkflowStageId { get; set; }
    public string StageName { get; set; }
    public int StageOrder { get; set; }
    public int DocumentRequirementId { get; set; }
    public string RequirementName { get; set; }
    public bool IsMandatory { get; set; }
    /// <summary>
    /// Nullable, so a requirement may have no category.
    /// </summary>
    public int? CategoryId { get; set; }
    public string CategoryName { get; set; }
    public bool IsSubmitted { get; set; }
    public bool IsMissing { get; set; }
    public string ComplianceStatus { get; set; }
    public string CompliancePriority { get; set; }
    public DateTime StatusAsOf { get; set; }
}

/// <summary>
/// Per-stage counts for an institution. CompliancePercentage is held as a decimal, and nothing in
/// this class computes or checks it against the counts.
/// </summary>
public class DocumentSummary
{
    public int InstitutionId { get; set; }
    public string DocumentStage { get; set; }
    public int TotalDocuments { get; set; }
    public int ProvidedCount { get; set; }
    public int MissingCount { get; set; }
    public int MandatoryRequired { get; set; }
    public int MandatoryProvided { get; set; }
    public decimal CompliancePercentage { get; set; }
    public string ComplianceStatus { get; set; }
}

public class MissingDocument
{
    public int DocumentId { get; set; }
    public string DocumentName { get; set; }
    public string DocumentStage { get; set; }
    public string DocumentCategory { get; set; }
    public bool DocumentMandatory { get; set; }
    /// <summary>
    /// Defaults to "Medium" when no other priority is assigned.
    /// </summary>
    public string Priority { get; set; } = "Medium";
}

public class RequiredDocument
{
    public int InstitutionId { get; set; }
    public int DocumentId { get; set; }
    public string DocumentName { get; set; }
    public string DocumentDescription { get; set; }
    public string InstitutionType { get; set; }
    public string DocumentCategory { get; set; }
    public string DocumentStage { get; set; }
    public bool DocumentMandatory { get; set; }
    public string DocumentTimeframe { get; set; }
    public string DocumentStatus { get; set; }
    /// <summary>
    /// Null when the document has not been provided.
    /// </summary>
    public DateTime? ProvidedDate { get; set; }
    public string Priority { get; set; } = "Medium";
}
