/*
 * Runs the institution-renewal stored procedures against the configured TALTETRA connection string
 * and hands back the open IDataReader. The caller owns that reader and must dispose it. The
 * overload that takes practitionerId passes that id as the procedure's argument.
 */
using System;
using System.Data;
using TALTETRA.Config;
using System.Threading.Tasks;
namespace TALTETRA
{
    public class InstitutionRenewalDAL : IInstitutionRenewalDAL
    {
        private readonly Data.Access.IDbHelper dal;
        private readonly IAppConfig config;
        public InstitutionRenewalDAL(Data.Access.IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }
        public async Task<IDataReader> GetAll()
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionRenewal_GetAll");
        }
        public async Task<IDataReader> GetAll(long practitionerId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionRenewal_GetByPractionerId", practitionerId);
        }
    }
}
