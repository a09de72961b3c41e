/*
 * Turns query results from the injected data layer into Institution objects, and passes every
 * write operation straight through to that layer. Read methods await a data reader, walk it row by
 * row, map each record with GetRow (or GetFeeRow for fee lookups), and dispose the reader through
 * using before returning. The paged reads also take total and filtered counts from the same rows
 * they map. Write methods return the data layer's integer unchanged, except Save, which turns a
 * DBNull id into null. The only state is the dal reference set in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using TALTETRA.Dto;

namespace TALTETRA
{
    public class InstitutionBL : IInstitutionBL
    {
        /// <summary>
        /// Set once in the constructor and shared by every method; each method opens its own call
        /// and reader, so none depends on another having run first.
        /// </summary>
        private readonly IInstitutionDAL dal;

        public InstitutionBL(IInstitutionDAL _dal)
        {
            dal = _dal;
        }

        public async Task<Institution> GetById(int institutionId)
        {
            using (IDataReader r = await dal.Get(institutionId))
            {
                // Only the first row is mapped. If the query finds no rows, callers get a new
                // default Institution rather than null, so a missing id has to be detected from
                // the object's contents.
                return r.Read() ? GetRow(r) : new Institution();
            }
        }
        public async Task<List<Institution>> GetByPractitioner(long practitionerId,bool active)
        {
            var dataList = new List<Institution>();
            // The GetAll overload that runs is chosen by argument types: long and bool here, int
            // and bool in GetByFeeId, bool alone in GetByStatus.
            using (IDataReader r = await dal.GetAll(practitionerId,active))
            {
                while (r.Read()) dataList.Add(GetRow(r));
                return dataList;
            }
        }

        public async Task<(List<Institution> Items, int TotalCount, int FilteredCount)> GetByStatusOptimized(bool active, int pageNumber, int pageSize, string? searchTerm, string? sortColumn, string? sortOrder)
        {
            var dataList = new List<Institution>();
            var totalCount = 0;
            var filteredCount = 0;
            using (IDataReader r = await dal.GetAllOptimized(active, pageNumber, pageSize, searchTerm, sortColumn, sortOrder))
                {
                while (r.Read())
                {
                    dataList.Add(GetRow(r));
                    // Counts are read from the first row that gives a nonzero TotalCount, with
                    // totalCount == 0 as the guard. If that column is 0 or DBNull, later rows are
                    // checked again. For example, ten rows each carrying TotalCount 250 and
                    // FilteredCount 40 give (10 items, 250, 40). An empty page leaves both counts
                    // at 0.
                    if (totalCount == 0)
                    {
                        // The direct (int) cast succeeds only if the column holds an int; any
                        // other numeric type throws instead of converting.
                        totalCount = r["TotalCount"] != DBNull.Value ? (int)r["TotalCount"] : 0;
                        filteredCount = r["FilteredCount"] != DBNull.Value ? (int)r["FilteredCount"] : 0;
                    }
                }
                return (dataList, totalCount, filteredCount);
            }
        }

        /// <summary>
        /// Same paging and count logic as GetByStatusOptimized; status is only passed on to the
        /// query.
        /// </summary>
        public async Task<(List<Institution> Items, int TotalCount, int FilteredCount)> GetByFilteredStatusOptimized(bool active, int pageNumber, int pageSize, string? searchTerm, string? sortColumn, string? sortOrder, string status)
        {
            var dataList = new List<Institution>();
            var totalCount = 0;
            var filteredCount = 0;
            using (IDataReader r = await dal.GetAllStatusOptimized(active, pageNumber, pageSize, searchTerm, sortColumn, sortOrder, status))
            {
                while (r.Read())
                {
                    dataList.Add(GetRow(r));
                    if (totalCount == 0)
                    {
                        totalCount = r["TotalCount"] != DBNull.Value ? (int)r["TotalCount"] : 0;
                        filteredCount = r["FilteredCount"] != DBNull.Value ? (int)r["FilteredCount"] : 0;
                    }
                }
                return (dataList, totalCount, filteredCount);
            }
        }

        public async Task<List<Institution>> GetByStatus(bool active)
        {
            var dataList = new List<Institution>();
            using (IDataReader r = await dal.GetAll(active))
            {
                while (r.Read()) dataList.Add(GetRow(r));
                return dataList;
            }
        }
        public async Task<int?> Save(InstitutionDto obj)
        {
            var result = await dal.Insert(obj);
            // DBNull means no id came back and becomes null. Any other value is unboxed as int, so
            // the cast succeeds only when the boxed value is an int.
            return result != DBNull.Value ? (int?)result : null;
        }
        public async Task<int> Import(long applicationID,string updatedBy)
        {
            return await dal.Import(applicationID, updatedBy);
        }

        /// <summary>
        /// Update, UpdateStatus and the workflow methods below forward the dto unchanged and return
        /// the data layer's integer as is. No validation or interpretation of the result happens at
        /// this level.
        /// </summary>
        public async Task<int> Update(InstitutionDto obj)
        {
            return await dal.Set(obj);
        }
        public async Task<int> UpdateStatus(InstitutionDto obj)
        {
            return await dal.SetStatus(obj);
        }

        public async Task<int> Register(InstitutionDto obj)
        {
            return await dal.Register(obj);
        }

        public async Task<int> Renew(InstitutionDto obj)
        {
            return await dal.Renew(obj);
        }

        public async Task<int> Renewal(InstitutionDto obj)
        {
            return await dal.Renewal(obj);
        }

        public async Task<int> Closure(InstitutionDto obj)
        {
            return await dal.Closure(obj);
        }

        public async Task<int> ReOpen(InstitutionDto obj)
        {
            return await dal.ReOpen(obj);
        }

        public async Task<int> Inspect(InstitutionDto obj)
        {
            return await dal.Inspect(obj);
        }

        public async Task<int> Inspected(InstitutionDto obj)
        {
            return await dal.Inspected(obj);
        }
        public async Task<int> Approve(InstitutionDto obj)
        {
            return await dal.Approve(obj);
        }
        public async Task<int> UpdateConditions(InstitutionDto obj)
        {
            return await dal.UpdateConditions(obj);
        }
        public async Task<int> DeleteByInstitutionId(int institutionId, string deletedBy)
        {
            return await dal.DeleteByInstitutionId(institutionId, deletedBy);
        }

        public async Task<List<Institution>> GetByFeeId(int feeId,bool active)
        {
            var dataList = new List<Institution>();
            // feeId is an int, which is what separates this GetAll call from the practitioner
            // lookup. Rows are mapped with GetFeeRow, so the results carry only id, name and
            // registration number.
            using (IDataReader r = await dal.GetAll(feeId, active))
            {
                while (r.Read()) dataList.Add(GetFeeRow(r));
                return dataList;
            }
        }

        /// <summary>
        /// Expects InstitutionId and RegistrationNumber to be non-null, because both are cast
        /// directly. The combined label formats DBNull as an empty string, so a null name yields
        /// "ABC123 | " and a full row yields "ABC123 | City Clinic".
        /// </summary>
        static Institution GetFeeRow(IDataRecord rw)
        {
            return new Institution()
            {
                InstitutionId = (int)rw["InstitutionId"],
                InstitutionName = rw["InstitutionName"] != DBNull.Value ? (string)rw["InstitutionName"] : string.Empty,
                RegistrationNumber = (string)rw["RegistrationNumber"],
                RegistrationNumberAndName = String.Format("{0} | {1}", rw["RegistrationNumber"], rw["InstitutionName"]),
            };
        }

        /// <summary>
        /// Needs every named column present in the reader. Active and InstitutionId must be
        /// non-null because they are cast directly. Nullable ids map DBNull to null, and text
        /// columns map it to an empty string. Each related object, such as InstitutionType, Council
        /// or Status, is created fresh and filled with its display name only, never its id.
        /// </summary>
        static Institution GetRow(IDataRecord rw)
        {
            var res = new Institution()
            {
                Active = (bool)rw["Active"],
                InstitutionTypeId = rw["InstitutionTypeId"] == DBNull.Value ? default(int?) :(int)rw["InstitutionTypeId"],
                InstitutionSubTypeId = rw["InstitutionSubTypeId"] == DBNull.Value ? default(int?) :(int)rw["InstitutionSubTypeId"],
                DesignationTypeId = rw["DesignationTypeId"] == DBNull.Value ? default(int?) :(int)rw["DesignationTypeId"],
                CouncilId = rw["CouncilId"] == DBNull.Value ? default(int?) :(int)rw["CouncilId"],
                InstitutionId = (int)rw["InstitutionId"],
                InstitutionNatureId = rw["InstitutionNatureId"] == DBNull.Value ? default(int?) :(int)rw["InstitutionNatureId"],
                InstitutionClassId = rw["InstitutionClassId"] == DBNull.Value ? default(int?) :(int)rw["InstitutionClassId"],
                InstitutionType = new InstitutionType() { InstitutionTypeName = rw["InstitutionTypeName"] != DBNull.Value ? (string)rw["InstitutionTypeName"] : string.Empty },
                InstitutionCode = rw["InstitutionCode"] != DBNull.Value ?(string)rw["InstitutionCode"]:string.Empty,
                InstitutionSubType = new InstitutionSubType() { InstitutionSubTypeName = rw["InstitutionSubTypeName"] != DBNull.Value ? (string)rw["InstitutionSubTypeName"] : string.Empty },
                DesignationType = new DesignationType() { DesignationTypeName = rw["DesignationTypeName"] != DBNull.Value ? (string)rw["DesignationTypeName"] : string.Empty },
                Council = new Council() { CouncilName = rw["CouncilName"] != DBNull.Value ? (string)rw["CouncilName"] : string.Empty },
                StatusId = rw["StatusId"] == DBNull.Value ? default(int?) :(int)rw["StatusId"],
                InstitutionName = rw["InstitutionName"] != DBNull.Value ? (string)rw["InstitutionName"] : string.Empty,
                RegistrationNumber = rw["RegistrationNumber"] != DBNull.Value ? (string)rw["RegistrationNumber"] : string.Empty,
                RegistrationDate = rw["RegistrationDate"]== DBNull.Value? default(DateTime?) : (DateTime)rw["RegistrationDate"],
                Status = new RegistrationStatus() { StatusName = rw["StatusName"] != DBNull.Value ? (string)rw["StatusName"] : string.Empty },
                InstitutionNature = new InstitutionNature() { NatureOfInstitution = rw["NatureOfInstitution"] != DBNull.Value ? (string)rw["NatureOfInstitution"] : string.Empty },
                RegistrationNumberAndName = String.Format("{0} | {1}", rw["RegistrationNumber"], rw["InstitutionName"]),
                Conditions = rw["Conditions"] != DBNull.Value ? (string)rw["Conditions"] : string.Empty
            };

            return res;
        }
    }
}
