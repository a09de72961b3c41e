/*
 * Login lookup, authentication, and password, status and username updates, plus two synchronous
 * string helpers: EncryptPassword and GenerateRandomString.
 */
namespace TALTETRA;

public interface IPersonLoginBL
{
    Task<PersonLogin> GetByUsername(PersonLogin obj);
    Task<PersonLogin> Authenticate(PersonLogin obj);
    Task<bool> UpdatePassword(ChangePassword obj);
    Task<bool> CreateNewPassword(ChangePassword obj);
    Task<bool> UpdateStatus(PersonLogin obj);
    Task<bool> UpdateUsername(long personId, string newUsername, string updatedBy);

    string EncryptPassword(string salt, string password);
    string GenerateRandomString(int saltSize);
}
