/*
 * Runs the login-related stored procedures for PersonLoginBL: a lookup by username that returns an
 * open reader, and three writes (password hash with salt, status, username) that each return the
 * procedure's scalar result as an int. The caller owns and disposes the reader, and treats a write
 * result above zero as success.
 */
using Data.Access;
using TALTETRA.Config;
using System.Data;


namespace TALTETRA.DataAccessLayer
{
    public class PersonLoginDAL : IPersonLoginDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public PersonLoginDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(PersonLogin obj)
        {
            // Only UserName is sent; every other field on obj is ignored by this lookup.
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_PersonLogin_GetByUsername", obj.UserName);
        }

        public async Task<int> Set(PersonLogin obj)
        {
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_PersonLogin_UpdatePassword",
                  obj.PersonId,
                  obj.Password,
                  obj.PasswordSalt,
                  obj.UpdatedBy);
            // A DBNull scalar becomes 0, which PersonLoginBL reads as failure; any other result is
            // unboxed as int, so the procedure must return an int-typed value (a bigint or decimal
            // would throw InvalidCastException).
            return result != DBNull.Value ? (int)result : 0;
        }

        public async Task<int> SetStatus(PersonLogin obj)
        {
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Person_UpdateStatus",
                obj.PersonId,
                obj.StatusId,
                obj.UpdatedBy);
            // Same mapping as Set: DBNull gives 0, otherwise the scalar must be an int.
            return result != DBNull.Value ? (int)result : 0;
        }

        public async Task<int> UpdateUsername(long personId, string newUsername, string updatedBy)
        {
            object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_PersonLogin_UpdateUsername",
                personId,
                newUsername,
                updatedBy);
            return result != DBNull.Value ? (int)result : 0;
        }
    }
}
