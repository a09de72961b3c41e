/*
 * Business layer over IPractitionerInstitutionDAL for links between practitioners and
 * institutions. Writes pass straight through. Save, SaveBulk and Delete report success when the
 * returned count is above zero. GetInstitutions maps each reader row into a
 * PractitionerInstitution, with a nested Institution built from the same row.
 * SaveInstitutionPractitioners parses a list of string ids and inserts one link per entry.
 */
using TALTETRA.Dto;

namespace TALTETRA
{
    public class PractitionerInstitutionBL : IPractitionerInstitutionBL
    {
        private readonly IPractitionerInstitutionDAL dal;

        public PractitionerInstitutionBL(IPractitionerInstitutionDAL _dal)
        {
            dal = _dal;
        }

        public async Task<bool> Save(PractitionerInstitution obj)
        {
            return await dal.Insert(obj) > 0;
        }

        public async Task<bool> SaveBulk(PractitionerInstitution obj)
        {
            return await dal.InsertBulk(obj) > 0;
        }

        /// <summary>
        /// All rows are mapped before the using block ends and disposes the reader. No rows gives
        /// an empty list.
        /// </summary>
        public async Task<List<PractitionerInstitution>> GetInstitutions(long practitionerId)
        {
            List<PractitionerInstitution> dataList = ([]);
            using (IDataReader rdr = await dal.GetAll(practitionerId))
            {
                while (rdr.Read())
                {
                    dataList.Add(GetRow(rdr));
                }
                return dataList;
            }
        }

        public async Task<bool> Delete(long practitionerInstitutionId)
        {
            return await dal.Remove(practitionerInstitutionId) > 0;
        }

        /// <summary>
        /// Inserts entries one at a time in list order, each awaited before the next. Null and
        /// empty strings are skipped, so ["5", "", "7"] inserts practitioners 5 and 7. int.Parse
        /// throws FormatException for text such as "5a". The method returns 1 whatever the inserts
        /// report.
        /// </summary>
        public async Task<int> SaveInstitutionPractitioners(InstitutionPractitionerDto obj)
        {
            foreach(string item in obj.PractitionerList)
            {
                if(item is not null && item.Length > 0)
                {
                    await dal.InsertInstitutionPractitioner(obj.InstitutionId, int.Parse(item), obj.CreatedBy);
                }
            }
            return 1;
        }

        /// <summary>
        /// This method and UpdatePractitionerStatus return the data layer's int unchanged, instead
        /// of turning it into a bool like Save and Delete.
        /// </summary>
        public async Task<int> RemoveInstitutionPractitioner(int institutionId, int practitionerId)
        {
            return await dal.RemoveInstitutionPractitioner(institutionId, practitionerId);
        }

        public async Task<int> UpdatePractitionerStatus(int institutionId, int practitionerId, bool isPrimaryContact)
        {
            return await dal.UpdatePractitionerStatus(institutionId, practitionerId, isPrimaryContact);
        }

        /// <summary>
        /// Fills only display names for the nested lookup objects. Missing names become empty
        /// strings and missing dates become null. RegistrationNumber, InstitutionId, PractitionerId
        /// and PractitionerInstitutionId are cast directly, so a NULL in any of them throws.
        /// </summary>
        private static PractitionerInstitution GetRow(IDataRecord rw)
        {
            return new PractitionerInstitution
            {
                EndDate = rw["EndDate"] == DBNull.Value ? null : (DateTime)rw["EndDate"],
                Institution = new Institution(){
                    InstitutionType = new InstitutionType(){
                        InstitutionTypeName = rw["InstitutionTypeName"] != DBNull.Value ? (string)rw["InstitutionTypeName"] : string.Empty
                    },
                    InstitutionSubType = new InstitutionSubType(){
                        InstitutionSubTypeName = rw["InstitutionSubTypeName"] != DBNull.Value ? (string)rw["InstitutionSubTypeName"] : string.Empty
                    },
                    DesignationType = new DesignationType(){
                        DesignationTypeName = rw["DesignationTypeName"] != DBNull.Value ? (string)rw["DesignationTypeName"] : string.Empty
                    }, 
                    Council = new Council(){
                        CouncilName = rw["CouncilName"] != DBNull.Value ? (string)rw["CouncilName"] : string.Empty
                    },
                    InstitutionName = rw["InstitutionName"] != DBNull.Value ? (string)rw["InstitutionName"] : string.Empty,
                    RegistrationNumber = (string)rw["RegistrationNumber"],
                    RegistrationDate = rw["RegistrationDate"] == DBNull.Value ? null : (DateTime)rw["RegistrationDate"],
                    Status = new RegistrationStatus(){
                        StatusName = rw["StatusName"] != DBNull.Value ? (string)rw["StatusName"] : string.Empty
                    }, 
                    InstitutionNature = new InstitutionNature(){
                        NatureOfInstitution = rw["NatureOfInstitution"] != DBNull.Value ? (string)rw["NatureOfInstitution"] : string.Empty
                    } 
                },
                InstitutionId = (int)rw["InstitutionId"],
                PractitionerId = (long)rw["PractitionerId"],
                PractitionerInstitutionId = (long)rw["PractitionerInstitutionId"],
                StartDate = rw["StartDate"] == DBNull.Value ? null : (DateTime)rw["StartDate"]
            };
        }
    }
}
