/*
 * Reads one person's contact phones or all as DTOs, and saves one.
 */
namespace TALTETRA;

using Dto;

public interface IPersonPhoneBL
{
    Task<List<ContactPhone>> GetContactPhones(long personId);
    Task<List<PersonPhoneDto>> GetAllContactPhones();
    Task<bool> Save(PersonPhone obj);
}
