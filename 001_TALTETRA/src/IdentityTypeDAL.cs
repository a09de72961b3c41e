/*
 * Reads identity types by their active flag. The flag goes to a stored procedure through the
 * injected database helper, using the connection string from configuration.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    /// <summary>
    /// The identity type procedure behind IIdentityTypeDAL.
    /// </summary>
    public class IdentityTypeDAL : IIdentityTypeDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public IdentityTypeDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        /// <summary>
        /// The reader is handed straight back to the caller.
        /// </summary>
        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_IdentityType_GetByStatus", active));
        }
    }
}
