/*
 * Reads address types from the TALTETRA database through a stored procedure, using the injected
 * database helper and the connection string from the injected configuration.
 */
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA
{
    public class AddressTypeDAL : IAddressTypeDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public AddressTypeDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        /// <summary>
        /// Hands the open reader to the caller, who must read and dispose it.
        /// </summary>
        public async Task<IDataReader> Get(bool active)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_AddressType_GetByStatus",
                active);
        }
    }
}
