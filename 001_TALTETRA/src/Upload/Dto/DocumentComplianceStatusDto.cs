/*
 * Carries one requirement's compliance row: its stage, name, mandatory and submitted flags, and
 * priority.
 */
namespace TALTETRA.Upload.Dto;

public class DocumentComplianceStatusDto
{
    public int WorkflowStageId { get; set; }
    public string StageName { get; set; }
    public string RequirementName { get; set; }
    public bool IsMandatory { get; set; }
    public bool IsSubmitted { get; set; }
    public string CompliancePriority { get; set; }
}
