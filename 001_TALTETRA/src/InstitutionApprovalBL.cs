/*
 * Lists institution approvals, either for one institution or for all, by reading rows from
 * IInstitutionApprovalDAL and mapping each one through GetRow. Both methods dispose the reader
 * when done and return an empty list when no rows come back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace TALTETRA
{
    public class InstitutionApprovalBL : IInstitutionApprovalBL
    {
        private readonly IInstitutionApprovalDAL dal;

        public InstitutionApprovalBL(IInstitutionApprovalDAL _dal)
        {
            dal = _dal;
        }

        public async Task<List<InstitutionApproval>> GetApprovals(long institutionId)
        {
            List<InstitutionApproval> dataList = new List<InstitutionApproval>();

            using (IDataReader reader = await dal.GetAll(institutionId))
            {
                while (reader.Read())
                {
                    dataList.Add(GetRow(reader));
                }

                return dataList;
            }
                    
        }

        public async Task<List<InstitutionApproval>> GetAllApprovals()
        {
            List<InstitutionApproval> dataList = new List<InstitutionApproval>();

            using (IDataReader reader = await dal.GetAll())
            {
                while (reader.Read())
                {
                    dataList.Add(GetRow(reader));
                }

                return dataList;
            }
        }

        /// <summary>
        /// Only the nested Institution is filled: its council name, id, name, registration number
        /// and date, status name and class name. The approval's own InstitutionId, StatusId,
        /// ApprovedBy and ApprovalDate stay at their defaults. InstitutionId and RegistrationNumber
        /// are cast directly, so they must not be DBNull. The other text columns become empty
        /// strings, and a DBNull RegistrationDate becomes null.
        /// </summary>
        private static InstitutionApproval GetRow(IDataRecord rw)
        {
            return new InstitutionApproval()
            { 
                Institution = new Institution()
                {
                    Council = new Council() { CouncilName = (rw["CouncilName"] != DBNull.Value) ? (string)rw["CouncilName"] : string.Empty },
                    InstitutionId = (int)rw["InstitutionId"],
                    InstitutionName = (rw["InstitutionName"] != DBNull.Value) ? (string)rw["InstitutionName"] : string.Empty,
                    RegistrationNumber = (string)rw["RegistrationNumber"],
                    RegistrationDate = (rw["RegistrationDate"] != DBNull.Value) ? (DateTime?)rw["RegistrationDate"] : null,
                    Status = new RegistrationStatus() { StatusName = (rw["StatusName"] != DBNull.Value) ? (string)rw["StatusName"] : string.Empty },
                    Class = new InstitutionClass() { InstitutionClassName = (rw["InstitutionClassName"] != DBNull.Value) ? (string)rw["InstitutionClassName"] : string.Empty }
                }
            };
        }
    }
}
