/*
 * Reads one institution's contact phones or every phone, and saves one.
 */
namespace TALTETRA;


using TALTETRA.Dto;

public interface IInstitutionPhoneBL
{
    Task<List<ContactPhone>> GetContactPhones(int institutionId);
    Task<bool> Save(InstitutionPhone obj);
    Task<List<InstitutionPhoneDto>> GetAllContactPhones();
}
