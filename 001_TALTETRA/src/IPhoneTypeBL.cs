/*
 * Lists phone types for the given active flag.
 */
namespace TALTETRA;

public interface IPhoneTypeBL
{
    Task<List<PhoneType>> GetByStatus(bool active);
}
