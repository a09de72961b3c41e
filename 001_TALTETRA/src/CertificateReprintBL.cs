/*
 * Runs the reprint workflow over ICertificateReprintDAL. AuthoriseReprint calls the reprint insert
 * procedure for a certificate, GetReprintQueue lists the queued entries, and PrintCertificate
 * calls the print procedure for one entry. PrintCertificate is keyed by ReprintId, which callers
 * can take from a queue row, not by the certificate id. Both write methods return the DAL's int,
 * which is 0 when the procedure yields NULL.
 */
using System.Data;
using System.Collections.Generic;
namespace TALTETRA;

public class CertificateReprintBL : ICertificateReprintBL
{
    private readonly ICertificateReprintDAL dal;

    public CertificateReprintBL(ICertificateReprintDAL _dal)
    {
        dal = _dal;
    }

    public async Task<int> AuthoriseReprint(int certificateId, string authorisedBy)
    {
        return await dal.AuthoriseReprint(certificateId, authorisedBy);
    }

    public async Task<int> PrintCertificate(int reprintId, string printedBy)
    {
        return await dal.PrintCertificate(reprintId, printedBy);
    }

    public async Task<List<CertificateReprint>> GetReprintQueue()
    {
        List<CertificateReprint> dataList = new();
        // The whole queue is read into the list before the using block disposes the reader.
        using (IDataReader rdr = await dal.GetCertificateQueue())
        {
            while (rdr.Read())
            {
                dataList.Add(GetRow(rdr));
            }

            return dataList;
        }
    }

    /// <summary>
    /// ReprintId and InstitutionId are unboxed as int and CertificateId as long, so those columns
    /// must be non-null with exactly those types. NULL text becomes string.Empty, NULL numbers
    /// become 0, and NULL dates stay null.
    /// </summary>
    private static CertificateReprint GetRow(IDataRecord rw)
    {
        return new CertificateReprint()
        {
            ReprintId = (int)rw["ReprintId"],
            CertificateId = (long)rw["CertificateId"],
            InstitutionId = (int)rw["InstitutionId"],
            InstitutionName = rw["InstitutionName"] != DBNull.Value ? (string)rw["InstitutionName"] : string.Empty,
            SerialNumber = rw["SerialNumber"] != DBNull.Value ? (string)rw["SerialNumber"] : string.Empty,
            AuthorisedBy = rw["AuthorisedBy"] != DBNull.Value ? (string)rw["AuthorisedBy"] : string.Empty,
            CertificateNumber = rw["CertificateNumber"] != DBNull.Value ? (int)rw["CertificateNumber"] : 0,
            CertificateYear = rw["CertificateYear"] != DBNull.Value ? (int)rw["CertificateYear"] : 0,
            DateAuthorisedUtc = rw["DateAuthorisedUtc"] == DBNull.Value ? null : (DateTime)rw["DateAuthorisedUtc"],
            DatePrintedUtc = rw["DatePrintedUtc"] == DBNull.Value ? null : (DateTime)rw["DatePrintedUtc"]
        };
    }
}
