/*
 * Turns practitioner data-access readers into Practitioner objects and passes writes through to
 * IPractitionerDAL. Each read method awaits a reader and walks it inside a using block so it is
 * disposed. Each row is mapped by one of three private mappers, which differ in the columns they
 * expect. Single-item lookups return an empty Practitioner instead of null when no row comes back.
 * Save encrypts the login password through IPersonLoginBL before the insert, using the salt size
 * and active login status from IAppConfig.
 */
using System;
using TALTETRA.Config;

namespace TALTETRA
{
    public class PractitionerBL : IPractitionerBL
    {
        private readonly IPractitionerDAL dal;
        private readonly IAppConfig config;

        /// <summary>
        /// Provides the random salt and password encryption; only Save uses it.
        /// </summary>
        private readonly IPersonLoginBL login;

        public PractitionerBL(IPractitionerDAL _dal, IAppConfig _config, IPersonLoginBL _login)
        {
            dal = _dal;
            login = _login;
            config = _config;
        }

        /// <summary>
        /// Only the first row is read. With no row the caller gets a new Practitioner with default
        /// values, so callers should check PractitionerId rather than testing for null.
        /// </summary>
        public async Task<Practitioner> GetPractitioner(long practitionerId)
        {
            using (IDataReader rdr = await dal.GetById(practitionerId))
            {
                return rdr.Read() ? GetRow(rdr) :new Practitioner();
            }
        }

        /// <summary>
        /// Follows the same single-row pattern as GetPractitioner but maps with GetPracRow, which
        /// also fills FullName and PracEmail.
        /// </summary>
        public async Task<Practitioner>GetPractitionerInCharge(int institutionId)
        {
            using (IDataReader rdr = await dal.Get(institutionId))
            {
                return rdr.Read() ? GetPracRow(rdr) : new Practitioner();
            }
        }

         public async Task<List<Practitioner>> GetAllByInstitutionId(int institutionId)
        {
            List<Practitioner> dataList = ([]);
            using (IDataReader rdr = await dal.GetAllByInstitutionId(institutionId))
            {
                while (rdr.Read())
                {
                    var practitioner = GetRow(rdr);
                    // InstitutionId comes from the argument, not the row, stored as a string: 42
                    // becomes "42".
                    practitioner.InstitutionId = institutionId.ToString();
                    dataList.Add(practitioner);
                }
                return dataList;
            }
        }

        public async Task<List<Practitioner>> GetAllByStatus(int status)
        {
            List<Practitioner> dataList = ([]);
            using (IDataReader rdr = await dal.GetAllByStatus(status))
            {
                while (rdr.Read())
                {
                    dataList.Add(GetPracRow(rdr));
                }
                return dataList;
            }
        }

        /// <summary>
        /// Unlike GetPractitioner, this keeps every row returned for the id, so an empty list means
        /// no match.
        /// </summary>
        public async Task<List<Practitioner>> GetPractitionerList(long practitionerId)
        {
            List<Practitioner> dataList = ([]);
            using (IDataReader rdr = await dal.GetById(practitionerId))
            {
                while (rdr.Read())
                {
                    dataList.Add(GetRow(rdr));
                }
                return dataList;
            }
        }

        /// <summary>
        /// If the reader yields no rows, the result is an empty list with both counts 0. If the
        /// first row's TotalCount is itself 0, the check below runs again on later rows.
        /// </summary>
        public async Task<(List<Practitioner> Items, int TotalCount, int FilteredCount)> GetAllPractitioners(int pageNumber, int pageSize, string searchTerm, string sortColumn, string sortOrder)
        {
            var dataList = new List<Practitioner>();
            int totalCount = 0;
            int filteredCount = 0;

            using (IDataReader rdr = await dal.GetAll(pageNumber, pageSize, searchTerm, sortColumn, sortOrder))
            {
                while (rdr.Read())
                {
                    dataList.Add(GetRow(rdr));
                    
                    // Get the total counts from the first row (they're the same for all rows)
                    if (totalCount == 0)
                    {
                        totalCount = rdr["TotalCount"] != DBNull.Value ? (int)rdr["TotalCount"] : 0;
                        filteredCount = rdr["FilteredCount"] != DBNull.Value ? (int)rdr["FilteredCount"] : 0;
                    }
                }
                return (dataList, totalCount, filteredCount);
            }
        }

        /// <summary>
        /// Passes institutionList to the data layer as one string. Rows are mapped with
        /// GetEmailRow, so only the name fields, FullName and Email are filled.
        /// </summary>
        public async Task<List<Practitioner>> GetPractitionerList(string institutionList)
        {
            List<Practitioner> dataList = ([]);
            using (IDataReader rdr = await dal.GetAll(institutionList))
            {
                while (rdr.Read())
                {
                    dataList.Add(GetEmailRow(rdr));
                }
                return dataList;
            }
        }

        /// <summary>
        /// Mutates the caller's obj.Login: Password is replaced by its encrypted form and
        /// PasswordSalt by the new salt. EncryptPassword reads the plain Password, so it must run
        /// before Password is overwritten.
        /// </summary>
        public async Task<long> Save(Practitioner obj)
        {
            string saltKey = login.GenerateRandomString(config.Security.SaltSize);
            string encryptedPassword = login.EncryptPassword(saltKey, obj.Login.Password);
        
            obj.Login.PasswordSalt = saltKey;
            obj.Login.Password = encryptedPassword;
            obj.Login.StatusId = config.Security.LoginStatus.Active;

            // Returns the id produced by the insert, or 0 when the procedure returns DBNull.
            return await dal.Insert(obj);
        }

        public async Task<bool> Update(Practitioner obj)
        {
            // Any positive count from Set means success. A count of 0, including a DBNull result,
            // becomes false.
            return await dal.Set(obj) > 0;
        }

        public async Task<int> DeleteByPractitionerId(long practitionerId, string deletedBy)
        {
            return await dal.DeleteByPractitionerId(practitionerId, deletedBy);
        }

        /// <summary>
        /// Full mapper for the by-id, by-institution and paged lists. FirstName, LastName, PersonId
        /// and PractitionerId are cast without null checks, so a NULL in any of them throws.
        /// Missing lookup names become empty strings and missing optional ids become null, except
        /// ProfessionId, which defaults to 0.
        /// </summary>
        private static Practitioner GetRow(IDataRecord rw)
        {            
            // EmailAddress and PrimaryContact are read only when the record has a PrimaryContact
            // column. Without it, PracEmail is empty and PrimaryContact is false. HasColumn is
            // called twice for each row.
            return new Practitioner
            {
               Gender = new Gender (){GenderName = rw["GenderName"] != DBNull.Value ? (string)rw["GenderName"] : string.Empty},
               GenderId = rw["GenderId"] == DBNull.Value ? null : (int)rw["GenderId"],
               PersonId = (long)rw["PersonId"],
               PractitionerId = (long)rw["PractitionerId"],
               FirstName = (string)rw["FirstName"],
               MiddleName = rw["MiddleName"] != DBNull.Value ? rw["MiddleName"].ToString() : string.Empty,
               LastName = (string)rw["LastName"],
               Title = new Title(){TitleName = rw["TitleName"] != DBNull.Value ? (string)rw["TitleName"] : string.Empty}, 
               TitleId = rw["TitleId"] == DBNull.Value ? null : (int)rw["TitleId"],
               DateOfBirth = rw["DateOfBirth"] == DBNull.Value ? null : (DateTime)rw["DateOfBirth"],
               PracticeNumber = rw["PracticeNumber"] != DBNull.Value ? (string)rw["PracticeNumber"] : string.Empty,
               PracticeStartDate = rw["PracticeStartDate"] == DBNull.Value ? null : (DateTime)rw["PracticeStartDate"],
               ProfessionId = rw["ProfessionId"] != DBNull.Value ? (int)rw["ProfessionId"] : 0,
               Race = new Race (){RaceName = rw["RaceName"] != DBNull.Value ? (string)rw["RaceName"] : string.Empty}, 
               RaceId = rw["RaceId"] == DBNull.Value ? null : (int)rw["RaceId"],
               Status = new PractitionerStatus (){StatusName = rw["StatusName"] != DBNull.Value ? (string)rw["StatusName"] : string.Empty}, 
               StatusId = rw["StatusId"] == DBNull.Value ? null : (int)rw["StatusId"],
               Trade = new Profession(){ProfessionName = rw["ProfessionName"] != DBNull.Value  ? (string)rw["ProfessionName"] : string.Empty},
               PracEmail = HasColumn(rw, "PrimaryContact") ? rw["EmailAddress"] != DBNull.Value ? (string)rw["EmailAddress"] : string.Empty : string.Empty,
               PrimaryContact = HasColumn(rw, "PrimaryContact") ? rw["PrimaryContact"] != DBNull.Value ? (bool)rw["PrimaryContact"] : false : false,
            };
        }


        /// <summary>
        /// Reads the same columns as GetRow and adds FullName as first and last name joined by a
        /// space, so "Ann" and "Lee" give "Ann Lee". EmailAddress is read unconditionally, so the
        /// row must contain that column; PrimaryContact stays optional.
        /// </summary>
        private static Practitioner GetPracRow(IDataRecord rw)
        {            
            return new Practitioner
            {
               Gender = new Gender (){GenderName = rw["GenderName"] != DBNull.Value ? (string)rw["GenderName"] : string.Empty},
               GenderId = rw["GenderId"] == DBNull.Value ? null : (int)rw["GenderId"],
               PersonId = (long)rw["PersonId"],
               PractitionerId = (long)rw["PractitionerId"],
               FirstName = (string)rw["FirstName"],
               MiddleName = rw["MiddleName"] != DBNull.Value ? rw["MiddleName"].ToString() : string.Empty,
               LastName = (string)rw["LastName"],
               FullName = (string)rw["FirstName"] + " " + (string)rw["LastName"],
               PracEmail = rw["EmailAddress"] != DBNull.Value ? rw["EmailAddress"].ToString() : string.Empty,
               Title = new Title(){TitleName = rw["TitleName"] != DBNull.Value ? (string)rw["TitleName"] : string.Empty}, 
               TitleId = rw["TitleId"] == DBNull.Value ? null : (int)rw["TitleId"],
               DateOfBirth = rw["DateOfBirth"] == DBNull.Value ? null : (DateTime)rw["DateOfBirth"],
               PracticeNumber = rw["PracticeNumber"] != DBNull.Value ? (string)rw["PracticeNumber"] : string.Empty,
               PracticeStartDate = rw["PracticeStartDate"] == DBNull.Value ? null : (DateTime)rw["PracticeStartDate"],
               ProfessionId = rw["ProfessionId"] != DBNull.Value ? (int)rw["ProfessionId"] : 0,
               Race = new Race (){RaceName = rw["RaceName"] != DBNull.Value ? (string)rw["RaceName"] : string.Empty}, 
               RaceId = rw["RaceId"] == DBNull.Value ? null : (int)rw["RaceId"],
               Status = new PractitionerStatus (){StatusName = rw["StatusName"] != DBNull.Value ? (string)rw["StatusName"] : string.Empty}, 
               StatusId = rw["StatusId"] == DBNull.Value ? null : (int)rw["StatusId"],
               Trade = new Profession(){ProfessionName = rw["ProfessionName"] != DBNull.Value  ? (string)rw["ProfessionName"] : string.Empty},
               PrimaryContact = HasColumn(rw, "PrimaryContact") ? rw["PrimaryContact"] != DBNull.Value ? (bool)rw["PrimaryContact"] : false : false,
            };
        }

        /// <summary>
        /// FullName joins all three name parts with spaces. A NULL middle name prints as an empty
        /// string, because DBNull converts to one, so "Ann", NULL and "Lee" give "Ann  Lee" with
        /// two spaces. EmailAddress is cast directly, so a NULL there throws.
        /// </summary>
        private static Practitioner GetEmailRow(IDataRecord rw)
        {            
            return new Practitioner
            {
               FirstName = (string)rw["FirstName"],
               MiddleName = rw["MiddleName"] != DBNull.Value ? rw["MiddleName"].ToString() : string.Empty,
               LastName = (string)rw["LastName"],
               FullName = $"{rw["FirstName"]} {rw["MiddleName"]} {rw["LastName"]}",
               Email = new ContactEmail(){EmailAddress = (string)rw["EmailAddress"]},
            };
        }

        /// <summary>
        /// Scans column names one by one with a case-insensitive ordinal comparison, so
        /// "primarycontact" matches "PrimaryContact". The cost grows with FieldCount and is paid on
        /// every row that calls it.
        /// </summary>
        private static bool HasColumn(IDataRecord record, string columnName)
        {
            for (int i = 0; i < record.FieldCount; i++)
            {
                if (record.GetName(i).Equals(columnName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
