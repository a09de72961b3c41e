/*
 * Builds Application objects from rows supplied by IApplicationDAL and turns write results into
 * success flags. GetById and GetByStatus read their reader inside a using block, so it is disposed
 * once mapping ends. Both share GetRow for mapping columns to properties. Save, Update and
 * UpdateStatus report true only when the data layer returns a positive number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace TALTETRA
{
    public class ApplicationBL: IApplicationBL
    {
        private readonly IApplicationDAL dal;

        public ApplicationBL(IApplicationDAL _dal)
        {
            dal = _dal;
        }

        public async Task<Application> GetById(int applicationId)
        {
            using (IDataReader reader = await dal.Get(applicationId))
            {
                // Only the first row is mapped. If there is none, a new empty Application is
                // returned instead of null, so callers must check its fields to detect a miss.
                if (reader.Read())
                {
                    return GetRow(reader);
                }

                return new Application();
            }
        }

        public async Task<List<Application>> GetByStatus(bool active)
        {
            List<Application> dataList = new List<Application>();

            // This calls the bool overload of Get, not the int overload used by GetById. No
            // matching rows gives an empty list.
            using (IDataReader reader = await dal.Get(active))
            {
                while (reader.Read())
                {
                    dataList.Add(GetRow(reader));
                }

                return dataList;
            } 
        }
        public async Task<bool> Save(Application obj)
        {
            int val = await dal.Insert(obj);
            // For example, a return of 1 gives true, while 0 or a negative value gives false.
            return val > 0;
        }

        public async Task<bool> Update(Application obj)
        {
            int val = await dal.Set(obj);
            return val > 0;
        }

        public async Task<bool> UpdateStatus(Application obj)
        {
            int val = await dal.SetStatus(obj);
            return val > 0;
        }

        /// <summary>
        /// This takes an IDataRecord, so it maps whatever row the reader is currently on. The
        /// nested Council, InstitutionNature, ApplicationNature and RegistrationStatus objects get
        /// only their name column. Only the two practitioner name columns accept DBNull, which
        /// becomes an empty string. Every other column must hold a non-null value of the cast type,
        /// or the cast throws.
        /// </summary>
        private static Application GetRow(IDataRecord rw)
        {
            return new Application()
            {
                ApplicationId = (int)rw["ApplicationId"],
                CouncilId = (int)rw["CouncilId"],
                Council = new Council() { CouncilName = (string)rw["CouncilName"] },
                InstitutionName = (string)rw["InstitutionName"],
                PractitionerFirstname = (rw["PractitionerFirstname"] != DBNull.Value) ? (string)rw["PractitionerFirstname"] : string.Empty,
                PractitionerSurname = (rw["PractitionerSurname"] != DBNull.Value) ? (string)rw["PractitionerSurname"] : string.Empty,
                InstitutionNatureId = (int)rw["InstitutionNatureId"],
                InstitutionNature = new InstitutionNature() { NatureOfInstitution = (string)rw["NatureOfInstitution"] },
                ApplicationNatureId = (int)rw["ApplicationNatureId"],
                ApplicationNature = new ApplicationNature() { NatureOfApplication = (string)rw["NatureOfApplication"] },
                StatusId = (int)rw["StatusId"],
                Status = new RegistrationStatus() { StatusName = (string)rw["StatusName"] },
                Active = (bool)rw["Active"]
            };
        }
    }
}
