/*
 * Runs the institution-address procedures through IDbHelper with the IAppConfig connection string.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA
{
    public class InstitutionAddressDAL : IInstitutionAddressDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public InstitutionAddressDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> GetAll(int institutionId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionAddress_GetByInstitutionId", institutionId);
        }

        public async Task<int> Insert(InstitutionAddress obj)
        {
            // The address Guid goes first and the institution id second. A DBNull scalar becomes
            // 0, which InstitutionAddressBL reads as failure.
            object val = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_InstitutionAddress_Insert", obj.AddressId, obj.InstitutionId);

            return (val != DBNull.Value) ? (int)val : 0;
        }
    }
}
