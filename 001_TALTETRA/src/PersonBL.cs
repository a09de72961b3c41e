/*
 * Business layer for people. Reads map IPersonDAL rows into Person objects with their email and
 * login details. Save salts and hashes the plain password through IPersonLoginBL using the
 * configured salt size. It then sets the login status to the configured active value before
 * inserting.
 */
using TALTETRA.Config;
using System.Data;

namespace TALTETRA
{
    public class PersonBL : IPersonBL
    {
        private readonly IPersonDAL dal;
        private readonly IAppConfig config;
        private readonly IPersonLoginBL login;

        public PersonBL(IPersonDAL _dal, IAppConfig _config, IPersonLoginBL _login)
        {
            this.dal = _dal;
            this.login = _login;
            this.config = _config;
        }

        public async Task<List<Person>> GetUsers()
        {
            var dataList = new List<Person>();
            using (var rw = await dal.GetAll())
            {
                while (rw.Read())
                {
                    dataList.Add(GetRow(rw));
                }
                return dataList;
            }
        }

        public async Task<Person> GetById(long personId)
        {
            using (IDataReader rw = await dal.Get(personId))
            {
                // No row gives a blank Person with PersonId 0 and null Email and Login.
                return rw.Read() ? GetRow(rw) : new Person();
            }
        }

        public async Task<long?> Save(Person obj)
        {
            // obj.Login must be set and hold the plain-text password. A new salt is drawn on every
            // call.
            string saltBase64 = login.GenerateRandomString(config.Security.SaltSize);
            string hashedPassword = login.EncryptPassword(saltBase64, obj.Login.Password!);

            // The hash is computed before Password is overwritten. After this point obj holds the
            // hash, so saving the same object again would hash the hash.
            obj.Login.PasswordSalt = saltBase64;
            obj.Login.Password = hashedPassword;
            obj.Login.StatusId = config.Security.LoginStatus.Active;

            var scalar = await dal.Insert(obj);
            // A DB-null scalar gives null. Any other value is unboxed as long, so the insert
            // procedure must return a 64-bit integer or the unbox throws InvalidCastException.
            return scalar != DBNull.Value ? (long)scalar : null;
        }

        public async Task<bool> Update(Person obj)
        {
            var count = await dal.Set(obj);
            return count > 0;
        }

        public async Task<bool> UpdateAvatar(Person obj)
        {
            var count = await dal.SetAvatar(obj);
            return count > 0;
        }

        /// <summary>
        /// FirstName, LastName, RoleId, RoleName, StatusId, StatusName and UserName are cast
        /// directly and throw if DB null. Role and Status get only their names, and Phone and the
        /// lookup objects stay null.
        /// </summary>
        private static Person GetRow(IDataRecord rw)
        {
            var obj = new Person
            {
                PersonId = (long)rw["PersonId"],
                FirstName = (string)rw["FirstName"],
            };

            // Unlike the other text columns, MiddleName is read through ToString instead of a
            // cast.
            obj.MiddleName = rw["MiddleName"] != DBNull.Value ? rw["MiddleName"].ToString() : string.Empty;
            obj.LastName = (string)rw["LastName"];

            obj.Email = new ContactEmail
            {
                EmailTypeId = rw["EmailTypeId"] != DBNull.Value ? (int)rw["EmailTypeId"] : null,
                EmailAddress = rw["EmailAddress"] != DBNull.Value ? (string)rw["EmailAddress"] : string.Empty
            };

            obj.Login = new PersonLogin
            {
                RoleId = (int)rw["RoleId"],
                Role = new Role
                {
                    RoleName = (string)rw["RoleName"]
                },
                Status = new LoginStatus
                {
                    StatusName = (string)rw["StatusName"]
                },
                StatusId = (int)rw["StatusId"],
                UserName = (string)rw["UserName"],
            };

            return obj;
        }
    }
}
