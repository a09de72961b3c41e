/*
 * Data access for organisation-to-address links. Each method packs its arguments into an object
 * array and runs one named stored procedure on the TALTETRA connection string from configuration.
 * GetAll returns an open IDataReader, which the business layer reads and disposes. Insert and Set
 * return the procedure's scalar as an int, or 0 when that scalar is DB null.
 */
using Data.Access;
using TALTETRA.Config;
using System.Data;

namespace TALTETRA
{
    public class OrganisationAddressDAL : IOrganisationAddressDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public OrganisationAddressDAL(IDbHelper _dal, IAppConfig _config)
        {
            this.dal = _dal;
            this.config = _config;
        }

        public async Task<IDataReader> GetAll(int organisationId)
        {
            object[] parameters = { organisationId };
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_OrganisationAddress_GetByOrgId", parameters);
        }

        public async Task<int> Insert(OrganisationAddress obj)
        {
            // The array carries no parameter names, so adding, removing or moving a value shifts
            // every later position. The ! operator only silences compiler warnings, so a null
            // CreatedBy still goes in as null.
            object[] parameters =
            {
                obj.OrganisationId,
                obj.AddressId,
                obj.Active,
                obj.CreatedBy!
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_OrganisationAddress_Insert",
                                                 parameters);
            // A DB-null result becomes 0, which the business layer reports as false. Any other
            // value is unboxed as int, so a scalar of another numeric type would throw
            // InvalidCastException.
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        public async Task<int> Set(OrganisationAddress obj)
        {
            object[] parameters =
            {
                obj.OrganisationId,
                obj.AddressId,
                obj.Active,
                obj.UpdatedBy!
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_OrganisationAddress_Update",
                                                 parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }
    }
}
