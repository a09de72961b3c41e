/*
 * Looks up, verifies and changes user logins, leaving storage to the login DAL and password
 * hashing to the injected encryption service. Authenticate reads the stored row for a username,
 * hashes the supplied password with that row's salt and compares the result to the stored hash.
 * UpdatePassword runs Authenticate with the old password first and only then writes a new salt and
 * hash. CreateNewPassword writes a new salt and hash without that check. GetRow maps a login row,
 * with its role and person details, for both the lookup and the authentication paths.
 */
using TALTETRA.Config;
using TALTETRA.DataAccessLayer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Primitives;
using Solrivel.Encryption;
using System.Data;
using System.Security.Claims;
using System.Security.Cryptography;


namespace TALTETRA
{
    public class PersonLoginBL : IPersonLoginBL
    {
        private readonly IEncryptionBL enc;
        private readonly IAppConfig config;
        private readonly IPersonLoginDAL dal;

        public PersonLoginBL(IPersonLoginDAL _dal, IEncryptionBL _enc, IAppConfig _config)
        {
            dal = _dal;
            enc = _enc;
            config = _config;
        }

        public async Task<PersonLogin> GetByUsername(PersonLogin obj)
        {
            using (IDataReader dRow = await dal.Get(obj))
            {
                // When no row matches, a fresh PersonLogin is returned instead of null, so callers
                // test PersonId rather than checking for null.
                return dRow.Read() ? GetRow(dRow) : new PersonLogin();
            }
        }

        public async Task<PersonLogin> Authenticate(PersonLogin obj)
        {
            using (IDataReader dRow = await dal.Get(obj))
            {
                if (dRow.Read())
                {
                    PersonLogin storedLogin = GetRow(dRow);
                    string storedPassword = storedLogin.Password;
                    string storedSalt = storedLogin.PasswordSalt;
                    // The stored salt has to be used here. Hashing the supplied password with it
                    // reproduces the stored hash only when the password is the same.
                    string newlyEncryptedString = EncryptPassword(storedSalt, obj.Password);

                    int comparison;

                    comparison = string.Compare(storedPassword, newlyEncryptedString, false);

                    // A wrong password gives PersonId 0, which the PersonId > 0 test in
                    // UpdatePassword treats the same as a missing user. A match returns the full
                    // stored login, including its salt and hash.
                    return comparison != 0 ? new PersonLogin { PersonId = 0 } : storedLogin;
                }
                return new PersonLogin();
            }
        }

        public async Task<bool> UpdatePassword(ChangePassword obj)
        {
            PersonLogin currentLogin = await Authenticate(new PersonLogin { Password = obj.OldPassword, UserName = obj.UserName });
            if (currentLogin.PersonId > 0)
            {
                // A fresh salt is drawn for every password change, so the old salt is not carried
                // over to the new password.
                string passwordSalt = GenerateRandomString(config.Security.SaltSize);
                string password = EncryptPassword(passwordSalt, obj.Password);
                PersonLogin newLogin = new PersonLogin
                {
                    PersonId = obj.PersonId,
                    UserName = obj.UserName,
                    Password = password,
                    PasswordSalt = passwordSalt,
                    UpdatedBy = obj.UpdatedBy
                };
                // Any positive result from Set counts as success, and zero or less returns false.
                return await dal.Set(newLogin) > 0;
            }
            return false;
        }

        public async Task<bool> CreateNewPassword(ChangePassword obj)
        {
            // No old password is verified here before the new salt and hash are written.
            string passwordSalt = GenerateRandomString(config.Security.SaltSize);
            string password = EncryptPassword(passwordSalt, obj.Password);
            PersonLogin newLogin = new PersonLogin
            {
                PersonId = obj.PersonId,
                UserName = obj.UserName,
                Password = password,
                PasswordSalt = passwordSalt,
                UpdatedBy = obj.UpdatedBy
            };
            return await dal.Set(newLogin) > 0;
        }

        public async Task<bool> UpdateStatus(PersonLogin obj)
        {
            return await dal.SetStatus(obj) > 0;
        }

        public async Task<bool> UpdateUsername(long personId, string newUsername, string updatedBy)
        {
            // Check if username already exists
            var existingUser = await GetByUsername(new PersonLogin { UserName = newUsername });
            // A match on the same person is allowed, so saving a user's current username again
            // passes through to the update. The empty result GetByUsername returns for an unused
            // name has no positive PersonId, so it also passes.
            if (existingUser.PersonId > 0 && existingUser.PersonId != personId)
            {
                return false; // Username already exists for different user
            }
            
            return await dal.UpdateUsername(personId, newUsername, updatedBy) > 0;
        }

        public string EncryptPassword(string salt, string password)
        {
            return enc.HashPassword(salt, password);
        }

        public string GenerateRandomString(int size)
        {
            string passval = "";
            // Characters are picked from this alphanumeric set using the cryptographic
            // RandomNumberGenerator.
            const string chars = "abcdefghijklmnopqrstuvwxyz0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            for (int i = 0; i <= size; i++)
            {
                int x = RandomNumberGenerator.GetInt32(0, chars.Length - 1);
                passval += chars.Substring(x, 1);
            }
            return passval;
        }

        /// <summary>
        /// ReadWrite is parsed from the column's string form, so the value must read as True or
        /// False; text such as 1 or 0 would throw FormatException. The avatar path is built as a
        /// leading slash, the configured root and the file name. MiddleName is the only column with
        /// an explicit DBNull fallback, while FirstName, LastName, EmailAddress and UserName are
        /// cast directly and must be present.
        /// </summary>
        private PersonLogin GetRow(IDataRecord rw)
        {
            return new PersonLogin()
            {
                PersonId = (long)rw["PersonId"],
                Role = new Role
                {
                    RoleId = (int)rw["RoleId"],
                    RoleName = (string)rw["RoleName"],
                    ReadWrite = Convert.ToBoolean(rw["ReadWrite"].ToString()),
                },
                RoleId = (int)rw["RoleId"],
                StatusId = (int)rw["StatusId"],
                Password = (string)rw["Password"],
                PasswordSalt = (string)rw["PasswordSalt"],
                Person = new Person
                {
                    AvatarImage = $"/{config.Avatar.AvatarVirtualRootUrl}/{rw["AvatarImage"]}",
                    FirstName = (string)rw["FirstName"],
                    MiddleName = rw["MiddleName"] != DBNull.Value ? rw["MiddleName"].ToString() : string.Empty,
                    LastName = (string)rw["LastName"],
                    Email = new ContactEmail { EmailAddress = (string)rw["EmailAddress"] }
                },
                UserName = (string)rw["UserName"]
            };
        }
    }
}
