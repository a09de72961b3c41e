/*
 * Reads an institution's contact emails or all of them, and saves one.
 */
namespace TALTETRA;


using TALTETRA.Dto;

public interface IInstitutionEmailBL
{
    Task<List<ContactEmail>> GetContactEmails(int institutionId);
    Task<bool> Save(InstitutionEmail obj);
    Task<List<ContactEmailInputDto>> GetAllContactEmails();
}
