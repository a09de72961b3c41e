/*
 * Data access for links between practitioners and institutions. Each call runs one stored
 * procedure on the TALTETRA connection string and returns either an open reader or the procedure's
 * scalar as an int, with DB null turned into 0. Links are added singly or from an XML payload,
 * listed per practitioner and removed by link id. A second group of methods adds, removes and
 * flags primary contacts by institution and practitioner ids.
 */
using Data.Access;
using TALTETRA.Config;
using System.Data;

namespace TALTETRA
{
    public class PractitionerInstitutionDAL : IPractitionerInstitutionDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public PractitionerInstitutionDAL(IDbHelper _dal, IAppConfig _config)
        {
            this.dal = _dal;
            this.config = _config;
        }

        public async Task<int> Insert(PractitionerInstitution obj)
        {
            // Order is practitioner, institution, creator. The array carries no names, so swapping
            // the two ids would pass them in the wrong positions.
            object[] parameters =
            {
                obj.PractitionerId,
                obj.InstitutionId,
                obj.CreatedBy!
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_PractitionerInstitution_Insert",
                                                 parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        public async Task<int> InsertBulk(PractitionerInstitution obj)
        {
            // InsertBulk sends the DataXml string where Insert sends InstitutionId, so the
            // practitioner is paired with whatever the bulk procedure reads from that XML.
            object[] parameters =
            {
                obj.PractitionerId,
                obj.DataXml!,
                obj.CreatedBy!
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_PractitionerInstitution_InsertBulk",
                                                 parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        /// <summary>
        /// Takes a long practitioner id and returns the reader open for the caller to dispose.
        /// </summary>
        public async Task<IDataReader> GetAll(long practitionerId)
        {
            object[] parameters = { practitionerId };
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_PractitionerInstitution_GetById", parameters);
        }

        /// <summary>
        /// Remove takes the id of a single link. RemoveInstitutionPractitioner instead names the
        /// pair by institution and practitioner ids.
        /// </summary>
        public async Task<int> Remove(long practitionerInstitutionId)
        {
            object[] parameters =
            {
                practitionerInstitutionId
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_PractitionerInstitution_Delete",
                                                 parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        /// <summary>
        /// Here the ids are ints and institutionId comes first. Insert takes them from a
        /// PractitionerInstitution with the practitioner first. The ! on createdBy has no effect at
        /// run time.
        /// </summary>
        public async Task<int> InsertInstitutionPractitioner(int institutionId, int practitionerId, string createdBy)
        {
            object[] parameters =
            {
                institutionId,
                practitionerId,
                createdBy!
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_InstitutionPractitioner_Insert",
                                                 parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        public async Task<int> RemoveInstitutionPractitioner(int institutionId, int practitionerId)
        {
            object[] parameters =
            {
                institutionId,
                practitionerId
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_InstitutionPractitioner_Delete",
                                                 parameters);
            return scalar != DBNull.Value ? (int)scalar : 0;
        }

        /// <summary>
        /// Sets isPrimaryContact for one institution and practitioner pair. The parameter order is
        /// institution, practitioner, flag.
        /// </summary>
        public async Task<int> UpdatePractitionerStatus(int institutionId,
                                                        int practitionerId,
                                                        bool isPrimaryContact)
        {
            object[] parameters =
            {
                institutionId,
                practitionerId,
                isPrimaryContact
            };
            var scalar = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_PractitionerInstitution_UpdateStatus",
                                                 parameters);
            // A DB-null scalar becomes 0. Any other value must be an int or the unbox throws.
            return scalar != DBNull.Value ? (int)scalar : 0;
        }
    }
}
