/*
 * Persists institution units through stored procedures on the TALTETRA connection string. Insert
 * and Set flatten the optional unit head into separate person id, first, middle and last name and
 * profession arguments, while SetStatus sends only the unit id, flag and updater. Reads return an
 * open IDataReader that the caller disposes, and writes return the scalar result as an int, or 0
 * for DBNull.
 */
using TALTETRA.Config;
using Data.Access;

namespace TALTETRA
{
    public class InstitutionUnitDAL : IInstitutionUnitDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public InstitutionUnitDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> Get(long unitId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_InstitutionUnit_GetById", unitId));
        }

        public async Task<int> Insert(InstitutionUnit obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionUnit_Insert", obj.InstitutionId, obj.UnitSubTypeId, obj.UnitName,
                obj.InstitutionUnitHead?.PersonId, obj.InstitutionUnitHead?.Person?.FirstName,
                obj.InstitutionUnitHead?.Person?.MiddleName, obj.InstitutionUnitHead?.Person?.LastName,
                obj.InstitutionUnitHead?.ProfessionId, obj.CreatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> Set(InstitutionUnit obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionUnit_Update", obj.UnitId, obj.UnitSubTypeId, obj.UnitName,
                obj.InstitutionUnitHead?.PersonId, obj.InstitutionUnitHead?.Person?.FirstName,
                obj.InstitutionUnitHead?.Person?.MiddleName, obj.InstitutionUnitHead?.Person?.LastName,
                obj.InstitutionUnitHead?.ProfessionId, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        public async Task<int> SetStatus(InstitutionUnit obj)
        {
            var key = (await dal.ExecuteScalar(config.TALTETRAConnectionString,
                "Proc_InstitutionUnit_UpdateStatus", obj.UnitId, obj.Active, obj.UpdatedBy));

            return key != DBNull.Value ? (int)key : 0;
        }

        /// <summary>
        /// Takes the institution's int id, unlike Get, which takes the unit's long id.
        /// </summary>
        public async Task<IDataReader> GetAll(int institutionId)
        {
            return (await dal.ExecuteReader(config.TALTETRAConnectionString,
                "Proc_InstitutionUnit_GetByInstitutionId", institutionId));
        }
    }
}
