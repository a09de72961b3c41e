/*
 * Wraps the Person stored procedures, turning a Person and its nested Email and Login objects into
 * value arrays and returning either the procedure's scalar or an open data reader. Lookups are
 * overloaded by key type, a long person id or a string identity number, and two separate list
 * procedures back GetAll and GetPersons. It keeps only the injected helper and configuration and
 * reads the connection string on every call.
 */
using Data.Access;
using TALTETRA.Config;
using System.Data;

namespace TALTETRA
{
    public class PersonDAL : IPersonDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public PersonDAL(IDbHelper _dal, IAppConfig _config)
        {
            this.dal = _dal;
            this.config = _config;
        }

        public async Task<IDataReader> GetAll()
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Person_GetUsers");
        }

        public async Task<IDataReader> Get(long personId)
        {
            object[] parameters = { personId };
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Person_GetById", parameters);
        }

        public async Task<IDataReader> Get(string identityNumber)
        {
            object[] parameters =
            {
                identityNumber
            };

            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Person_GetByIdentityNumber",
                                           parameters);
        }

        public async Task<object> Insert(Person obj)
        {
            // Email and Login are dereferenced while this array is built, so both must be set
            // before calling; the values go in exactly this order, mixing person, email and login
            // fields.
            object[] parameters =
            {
                obj.FirstName!,
                obj.MiddleName!,
                obj.LastName!,
                obj.DateOfBirth!,
                obj.GenderId!,
                obj.RaceId!,
                obj.TitleId!,
                obj.Email.EmailTypeId!,
                obj.Login.RoleId,
                obj.Login.StatusId,
                obj.Email.EmailAddress!,
                obj.Login.UserName!,
                obj.Login.Password!,
                obj.Login.PasswordSalt!,
                obj.CreatedBy!
            };

            // Unlike Set, the scalar is returned unconverted, so the caller handles DBNull or
            // whatever runtime type the procedure yields.
            return await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Person_Insert",
                                                 parameters);
        }

        public async Task<int> Set(Person obj)
        {
            // Only the names, role and status are sent here; email, credentials, date of birth and
            // avatar are not part of this update.
            object[] parameters =
            {
                obj.PersonId,
                obj.FirstName!,
                obj.MiddleName!,
                obj.LastName!,
                obj.Login.RoleId,
                obj.Login.StatusId,
                obj.UpdatedBy!
            };

            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Person_Update",
                                                 parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        public async Task<IDataReader> GetPersons()
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Person_Get");
        }

        public async Task<int> SetAvatar(Person obj)
        {
            object[] parameters =
            {
                obj.PersonId,
                obj.AvatarImage!,
                obj.UpdatedBy!
            };

            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Person_UpdateAvatar",
                                                 parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }
    }
}
