/*
 * Maps institution class reads and writes onto stored procedures on the TALTETRA connection string
 * through the shared IDbHelper. Reads return the IDataReader as it comes, so the caller reads and
 * disposes it. Writes run a scalar procedure and return its result as an int, or 0 when the
 * database gives DBNull. Values go by position with no names, so their order must keep step with
 * each procedure's parameter list.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class InstitutionClassDAL : IInstitutionClassDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public InstitutionClassDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_InstitutionClass_GetByStatus", active));
        }

        public async Task<IDataReader> Get(int institutionClassId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_InstitutionClass_GetById", institutionClassId));
        }

        public async Task<int> Insert(InstitutionClass obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionClass_Insert", obj.InstitutionClassName, obj.ClassDescription, obj.CreatedBy));

            // The unboxing cast needs a boxed int, so a scalar of another numeric type would throw
            // here rather than convert.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(InstitutionClass obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionClass_Update", obj.InstitutionClassId, obj.InstitutionClassName, obj.ClassDescription, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(InstitutionClass obj)
        {
            // A status change sends only the id, the active flag and the updater; name and
            // description are left out.
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionClass_UpdateStatus", obj.InstitutionClassId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
