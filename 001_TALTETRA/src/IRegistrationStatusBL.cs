/*
 * Registration status lookups by id or active flag; writes return bool.
 */
namespace TALTETRA;

public interface IRegistrationStatusBL
{
    Task<RegistrationStatus> GetById(int statusId);
    Task<List<RegistrationStatus>> GetByStatus(bool active);
    Task<bool> Save(RegistrationStatus obj);
    Task<bool> Update(RegistrationStatus obj);
    Task<bool> UpdateStatus(RegistrationStatus obj);
}
