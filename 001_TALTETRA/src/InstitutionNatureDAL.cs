/*
 * Stores and reads natures of institution through stored procedures named after the entity, on the
 * TALTETRA connection string. The two Get overloads split on argument type, so an int reads one
 * row by id and a bool lists rows by active flag. Insert, Set and SetStatus each run a scalar
 * procedure and return the value as an int, falling back to 0 on DBNull. Returned readers stay
 * open for the caller to consume and dispose.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class InstitutionNatureDAL : IInstitutionNatureDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public InstitutionNatureDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(int natureId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_InstitutionNature_GetById", natureId));
        }

        public async Task<IDataReader> Get(bool active)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_InstitutionNature_GetByStatus", active));
        }

        public async Task<int> Insert(InstitutionNature obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionNature_Insert", obj.NatureOfInstitution, obj.CreatedBy));

            // Only DBNull maps to 0; any other result must be a boxed int for the cast to succeed.
            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(InstitutionNature obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionNature_Update", obj.InstitutionNatureId, obj.NatureOfInstitution, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(InstitutionNature obj)
        {
            // Name is not sent here, so toggling Active leaves the stored text alone as far as
            // this call goes.
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionNature_UpdateStatus", obj.InstitutionNatureId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }
    }
}
