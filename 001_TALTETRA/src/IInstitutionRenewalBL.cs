/*
 * Declares reads of institution renewals, either all of them or those for one practitioner.
 */
namespace TALTETRA;

using TALTETRA.Dto;

public interface IInstitutionRenewalBL
{
    Task<List<InstitutionRenewal>> GetAllRenewals();
    Task<List<InstitutionRenewal>> GetRenewals(long practitionerId);
}
