/*
 * Returns open readers of institution approvals through IDbHelper, using the IAppConfig connection
 * string. One overload filters by a single institution id; the other passes no parameters and
 * lists every institution.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA
{
    public class InstitutionApprovalDAL : IInstitutionApprovalDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public InstitutionApprovalDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> GetAll(long institutionId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionApproval_GetByInstitutionId", institutionId);
        }

        public async Task<IDataReader> GetAll()
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionApproval_GetAll");
        }
    }
}
