/*
 * Maps Organisation objects onto stored procedures: Insert and Set turn an entity into a value
 * array and read back one scalar, while GetAll and Get return an open data reader. Each call reads
 * the connection string from the injected configuration and hands execution to the injected
 * database helper, and the class keeps no other state.
 */
using Data.Access;
using TALTETRA.Config;
using System.Data;

namespace TALTETRA
{
    public class OrganisationDAL : IOrganisationDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public OrganisationDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            this.config = _config;
        }

        public async Task<int> Insert(Organisation obj)
        {
            // The array holds bare values with no parameter names, so their order is what lines
            // each value up with the procedure; the null-forgiving marks only silence compiler
            // warnings and still let nulls through.
            object[] parameters =
            {
                obj.OrganisationId,
                obj.OrganisationName!,
                obj.OrganisationCode!,
                obj.RegistrationNumber!,
                obj.VATRegistrationNumber!,
                obj.EmailAddress!,
                obj.TelephoneNumber!,
                obj.FaxNumber!,
                obj.CreatedBy!
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Organisation_Insert", parameters);
            // A DBNull result becomes 0; any other result must be a boxed int, since the unboxing
            // cast accepts no other type.
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        public async Task<int> Set(Organisation obj)
        {
            object[] parameters =
            {
                obj.OrganisationId,
                obj.OrganisationName!,
                obj.OrganisationCode!,
                obj.RegistrationNumber!,
                obj.VATRegistrationNumber!,
                obj.EmailAddress!,
                obj.TelephoneNumber!,
                obj.FaxNumber!,
                obj.UpdatedBy!
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Organisation_Update", parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        public async Task<IDataReader> GetAll()
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Organisation_GetAll");
        }

        public async Task<IDataReader> Get(int organisationId)
        {
            object[] parameters =
            {
                organisationId
            };
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Organisation_GetById", parameters);
        }
    }
}
