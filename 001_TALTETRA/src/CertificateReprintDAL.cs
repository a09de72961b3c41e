/*
 * Reads the certificate reprint queue and records reprint authorisation and printing through
 * IDbHelper with the configured connection string. Authorising is keyed by a certificate id, and
 * printing is keyed by a reprint id. Write results map DBNull to 0 and are otherwise unboxed
 * directly to int.
 */
using System.Data;
using Data.Access;
using Microsoft.AspNetCore.Mvc;
using TALTETRA.Config;

namespace TALTETRA;

public class CertificateReprintDAL : ICertificateReprintDAL
{
    private readonly IDbHelper dal;
    private readonly IAppConfig config;

    public CertificateReprintDAL(IDbHelper _dal, IAppConfig _config)
    {
        dal = _dal;
        config = _config;
    }

    // Get all certificate reprint queue  items
    public async Task<IDataReader> GetCertificateQueue()
    {
        return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_CertificateReprint_Queue");
    }

    // Authorise certificate reprint
    public async Task<int> AuthoriseReprint(int certificateId, string authorisedBy)
    {
        object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_CertificateReprint_Insert", certificateId, authorisedBy);
        return result != DBNull.Value ? (int)result : 0;
    }

    // Print certificate
    public async Task<int> PrintCertificate(int reprintId, string printedBy)
    {
        object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_CertificateReprint_Print", reprintId, printedBy);
        return result != DBNull.Value ? (int)result : 0;
    }
}
