/*
 * Calls the application stored procedures through IDbHelper with the connection string from
 * IAppConfig. The two Get overloads differ only by parameter type: an int looks up one id, a bool
 * filters by active status. Scalar calls turn DBNull into 0 so ApplicationBL can test for a
 * positive value.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA
{
    public class ApplicationDAL: IApplicationDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public ApplicationDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int applicationId)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Application_GetById", applicationId);
        }

        public async Task<IDataReader> Get(bool active)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Application_GetByStatus", active);
        }

        public async Task<int> Insert(Application obj)
        {
            // ApplicationId and StatusId are not sent. The values go in by position, so this order
            // has to match the procedure.
            object val = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Application_Insert", obj.CouncilId, obj.InstitutionName, obj.PractitionerFirstname, obj.PractitionerSurname, obj.InstitutionNatureId, obj.ApplicationNatureId, obj.CreatedBy);
            return (val != DBNull.Value) ? (int)val : 0;
        }

        public async Task<int> Set(Application obj)
        {
            object val = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Application_Update", obj.ApplicationId, obj.CouncilId, obj.InstitutionName, obj.PractitionerFirstname, obj.PractitionerSurname, obj.InstitutionNatureId, obj.ApplicationNatureId, obj.UpdatedBy);

            return (val != DBNull.Value) ? (int)val : 0;
        }

        public async Task<int> SetStatus(Application obj)
        {
            // Sends the Active flag, the id and the updater; StatusId is not passed.
            object val = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Application_UpdateStatus", obj.ApplicationId, obj.Active, obj.UpdatedBy);

            return (val != DBNull.Value) ? (int)val : 0;
        }
    }
}
