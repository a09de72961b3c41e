/*
 * Returns typed approval lists for one institution or for all institutions.
 */
namespace TALTETRA;

using TALTETRA.Dto;

public interface IInstitutionApprovalBL
{
    Task<List<InstitutionApproval>> GetApprovals(long institutionId);
    Task<List<InstitutionApproval>> GetAllApprovals();
}
