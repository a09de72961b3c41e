/*
 * Business layer for organisations. Save and Update pass straight to IOrganisationDAL and report
 * success when the returned count is above 0. GetAll and GetById turn each reader row into an
 * Organisation through the shared GetRow mapper.
 */
using System.Data;

namespace TALTETRA
{
    public class OrganisationBL : IOrganisationBL
    {
        private readonly IOrganisationDAL dal;

        public OrganisationBL(IOrganisationDAL _dal)
        {
            this.dal = _dal;
        }

        public async Task<bool> Save(Organisation obj)
        {
            var count = await dal.Insert(obj);
            return count > 0;
        }

        public async Task<bool> Update(Organisation obj)
        {
            var count = await dal.Set(obj);
            return count > 0;
        }

        public async Task<List<Organisation>> GetAll()
        {
            var datalist = new List<Organisation>();

            // The whole list is read before the using block disposes the reader, so callers get
            // fully loaded data.
            using (IDataReader rw = await dal.GetAll())
            {
                while (rw.Read())
                {
                    datalist.Add(GetRow(rw));
                }
                return datalist;
            }
        }

        public async Task<Organisation> GetById(int organisationId)
        {
            using (IDataReader rw = await dal.Get(organisationId))
            {
                // When no row matches, a blank Organisation is returned instead of null, so
                // callers must check the id. For example, GetById(42) with no row yields an object
                // whose OrganisationId is 0.
                return rw.Read() ? GetRow(rw) : new Organisation();
            }
        }

        /// <summary>
        /// Optional text columns become string.Empty when DB null. OrganisationId, OrganisationName
        /// and VATRegistrationNumber are cast directly, so a null in any of them throws
        /// InvalidCastException. Audit fields are not read and keep their default values.
        /// </summary>
        private static Organisation GetRow(IDataRecord rw)
        {
            return new Organisation
            {
                EmailAddress = rw["EmailAddress"] != DBNull.Value ? (string)rw["EmailAddress"] : string.Empty,
                FaxNumber = rw["FaxNumber"] != DBNull.Value ? (string)rw["FaxNumber"] : string.Empty,
                OrganisationId = (int)rw["OrganisationId"],
                OrganisationCode = rw["OrganisationCode"] != DBNull.Value ? (string)rw["OrganisationCode"] : string.Empty,
                OrganisationName = (string)rw["OrganisationName"],
                RegistrationNumber = rw["RegistrationNumber"] != DBNull.Value ? (string)rw["RegistrationNumber"] : string.Empty,
                TelephoneNumber = rw["TelephoneNumber"] != DBNull.Value ? (string)rw["TelephoneNumber"] : string.Empty,
                VATRegistrationNumber = (string)rw["VATRegistrationNumber"],
            };
        }
    }
}
