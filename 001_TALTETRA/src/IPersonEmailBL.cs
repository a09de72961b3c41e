/*
 * Reads one person's contact emails or all as DTOs, and saves one.
 */
namespace TALTETRA;

using Dto;

public interface IPersonEmailBL
{
    Task<List<ContactEmail>> GetContactEmails(long personId);
    Task<List<PersonEmailDto>> GetAllContactEmails();
    Task<bool> Save(PersonEmail obj);
}
