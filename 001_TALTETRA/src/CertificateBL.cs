/*
 * Wraps ICertificateDAL for certificate approvals, serial numbers and survey tracking. The list
 * methods take an IDataReader from the DAL, read every row through one of three mappers, and
 * dispose the reader once the list is returned. Each mapper matches one procedure's column set:
 * GetRow serves institution approvals, GetRowPrct a practitioner's approvals, and GetRowInstCert
 * an institution's certificates. A column missing from the reader makes the indexer throw. The
 * write methods pass their arguments straight to the DAL and return its scalar result, where 0
 * stands for a NULL result.
 */
using System.Data;
using System.Collections.Generic;
namespace TALTETRA;

public class CertificateBL : ICertificateBL
{
    private readonly ICertificateDAL dal;

    public CertificateBL(ICertificateDAL _dal)
    {
        dal = _dal;
    }

    /// <summary>
    /// Returns every row of the institution's certificate query, mapped through GetRow.
    /// </summary>
    public async Task<List<Certificate>> GetApprovals(long institutionId)
    {
        List<Certificate> dataList = new();
        using (IDataReader rdr = await dal.Get(institutionId))
        {
            while (rdr.Read())
            {
                dataList.Add(GetRow(rdr));
            }

            return dataList;
        }
    }
    /// <summary>
    /// Uses the same dal.Get(institutionId) call as GetApprovals but maps only the first row. With
    /// no rows it returns a new Certificate() rather than null.
    /// </summary>
    public async Task<Certificate> GetById(int institutionId)
    {
        using (IDataReader rdr = await dal.Get(institutionId))
        {
            return rdr.Read() ? GetRow(rdr) : new Certificate();
        }
    }

    public async Task<int?> Save(Certificate obj)
    {
        object result = await dal.Insert(obj);
        // A DB NULL scalar becomes null. Any other value is unboxed as int, so the procedure must
        // return a boxed Int32 or the cast throws.
        return result == DBNull.Value ? null : (int)result;
    }

    public async Task<int> UpdateStatus(long institutionId, string createdBy)
    {
        // Passes the DAL's count through unchanged, and that count is 0 when the procedure returns
        // NULL.
        return await dal.SetStatus(institutionId, createdBy);
    }

    public async Task<int> GenerateSerialNumber(long institutionId, string createdBy)
    {
        // Returns the int the serial-number procedure yields, or 0 when it yields NULL.
        return await dal.GenerateSerialNo(institutionId, createdBy);
    }

    public async Task<List<Certificate>> GetAllApprovals() 
    {
        List<Certificate> dataList = new();
        // The all-institutions query must return the same joined columns as the per-institution
        // one, because both are read through GetRow.
        using (IDataReader rdr = await dal.GetAll())
        {
            while (rdr.Read())
            {
                dataList.Add(GetRow(rdr));
            }

            return dataList;
        }
    }

    public async Task<List<Certificate>> GetAllApprovalsByPractitioner(long practitionerId)
    {
        List<Certificate> dataList = new();
        using (IDataReader rdr = await dal.GetAllApprovalsByPractitioner(practitionerId))
        {
            while (rdr.Read())
            {
                // GetRowPrct is used here because this query also returns certificate serial,
                // issue date and survey columns.
                dataList.Add(GetRowPrct(rdr));
            }

            return dataList;
        }
    }

    public async Task<List<Certificate>> GetAllByInstitutionId(int institutionId)
    {
        List<Certificate> dataList = new();
        using (IDataReader rdr = await dal.GetAllByInstitutionId(institutionId))
        {
            while (rdr.Read())
            {
                // GetRowInstCert reads only certificate columns, so the Certificate objects in
                // this list have no Institution or Practitioner.
                dataList.Add(GetRowInstCert(rdr));
            }

            return dataList;
        }
    }

    // Mark survey as completed
    public async Task<int> MarkCompleteSurvey(int certificateId)
    {
        // Returns the DAL's int for the survey-completed procedure, which is 0 when it yields
        // NULL.
        return await dal.MarkCompleteSurvey(certificateId);
    }

    // Reset survey status to Pending (for practitioners)
    public async Task<int> ResetSurveyStatus(int certificateId)
    {
        // Returns the DAL's int for the reset procedure, which is 0 when it yields NULL.
        return await dal.ResetSurveyStatus(certificateId);
    }

    /// <summary>
    /// Fills Institution, with its council and status names, and Practitioner, with the trade's
    /// profession name, from joined columns. CertificateId, the dates and SurveyStatus are left
    /// unset. RegistrationNumber and InstitutionId must be non-null.
    /// </summary>
    private static Certificate GetRow(IDataRecord rw)
    {
        return new Certificate()
        {
            Institution = new()
            {
                InstitutionName = rw["InstitutionName"] != DBNull.Value ? (string)rw["InstitutionName"] : string.Empty,
                InstitutionName1 = rw["InstitutionName1"] != DBNull.Value ? (string)rw["InstitutionName1"] : string.Empty,
                RegistrationNumber = (string)rw["RegistrationNumber"],
                RegistrationDate = rw["RegistrationDate"] == DBNull.Value ? null : (DateTime)rw["RegistrationDate"],
                Council = new()
                {
                    CouncilName = rw["CouncilName"] != DBNull.Value ? (string)rw["CouncilName"] : string.Empty,
                },
                Status = new()
                {
                    StatusName = rw["StatusName"] != DBNull.Value ? (string)rw["StatusName"] : string.Empty,
                },
            },
            Practitioner = new()
            {
                FirstName = rw["FirstName"] != DBNull.Value ? (string)rw["FirstName"] : string.Empty,
                LastName = rw["LastName"] != DBNull.Value ? (string)rw["LastName"] : string.Empty,
                Trade = new()
                {
                    ProfessionName = rw["ProfessionName"] != DBNull.Value ? (string)rw["ProfessionName"] : string.Empty,
                }
            },
            InstitutionId = (int)rw["InstitutionId"],
            Conditions = rw["Conditions"] != DBNull.Value ? (string)rw["Conditions"] : string.Empty,
            SerialNo = rw["SerialNo"] != DBNull.Value ? (string)rw["SerialNo"] : string.Empty,
        };
    }

    /// <summary>
    /// Maps the practitioner view of the joined row, adding certificate fields. CertificateId is
    /// unboxed as long and then narrowed to int, so the column must arrive as a 64-bit value. A
    /// NULL SurveyStatus defaults to "Pending". CertCertificateYear receives the whole
    /// CertDateIssued date. InstitutionName1 is not read, so the practitioner query does not need
    /// to return it.
    /// </summary>
    private static Certificate GetRowPrct(IDataRecord rw)
    {
        return new Certificate()
        {   
            Institution = new()
            {
                InstitutionName = rw["InstitutionName"] != DBNull.Value ? (string)rw["InstitutionName"] : string.Empty,
                RegistrationNumber = (string)rw["RegistrationNumber"],
                RegistrationDate = rw["RegistrationDate"] == DBNull.Value ? null : (DateTime)rw["RegistrationDate"],
                Council = new()
                {
                    CouncilName = rw["CouncilName"] != DBNull.Value ? (string)rw["CouncilName"] : string.Empty,
                },
                Status = new()
                {
                    StatusName = rw["StatusName"] != DBNull.Value ? (string)rw["StatusName"] : string.Empty,
                },
            },
            Practitioner = new()
            {
                FirstName = rw["FirstName"] != DBNull.Value ? (string)rw["FirstName"] : string.Empty,
                LastName = rw["LastName"] != DBNull.Value ? (string)rw["LastName"] : string.Empty,
                Trade = new()
                {
                    ProfessionName = rw["ProfessionName"] != DBNull.Value ? (string)rw["ProfessionName"] : string.Empty,
                }
            },
            CertificateId = (int)(long)rw["CertificateId"],
            InstitutionId = (int)rw["InstitutionId"],
            Conditions = rw["Conditions"] != DBNull.Value ? (string)rw["Conditions"] : string.Empty,
            SerialNo = rw["SerialNo"] != DBNull.Value ? (string)rw["SerialNo"] : string.Empty,
            CertSerialNumber = rw["CertSerialNumber"] != DBNull.Value ? (string)rw["CertSerialNumber"] : string.Empty,
            CertDateIssued = rw["CertDateIssued"] == DBNull.Value ? null : (DateTime)rw["CertDateIssued"],
            SurveyStatus = rw["SurveyStatus"] != DBNull.Value ? (string)rw["SurveyStatus"] : "Pending",
            CertCertificateYear = rw["CertDateIssued"] == DBNull.Value ? null : (DateTime)rw["CertDateIssued"],
        };
    }

    /// <summary>
    /// Maps certificate columns only, with no nested Institution or Practitioner, so those
    /// properties stay null. CertificateId is unboxed directly as int here, unlike in GetRowPrct,
    /// so this query's column must be a 32-bit int.
    /// </summary>
    private static Certificate GetRowInstCert(IDataRecord rw)
    {
        return new Certificate()
        {
            CertificateId = (int)rw["CertificateId"],
            InstitutionId = (int)rw["InstitutionId"],
            Conditions = rw["Conditions"] != DBNull.Value ? (string)rw["Conditions"] : string.Empty,
            SerialNo = rw["SerialNo"] != DBNull.Value ? (string)rw["SerialNo"] : string.Empty,
            CertSerialNumber = rw["CertSerialNumber"] != DBNull.Value ? (string)rw["CertSerialNumber"] : string.Empty,
            CertDateIssued = rw["CertDateIssued"] == DBNull.Value ? null : (DateTime)rw["CertDateIssued"],
            CertCertificateYear = rw["CertDateIssued"] == DBNull.Value ? null : (DateTime)rw["CertDateIssued"],
        };
    }

}
