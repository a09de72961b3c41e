/*
 * Wraps database calls for institution certificates. Each method sends the connection string from
 * IAppConfig, a procedure name and its arguments to IDbHelper. Row queries get back the open data
 * reader unread, and writes get back a scalar. The class keeps no state beyond the two injected
 * services, so its methods can be called in any order.
 */
using System.Data;
using Data.Access;
using TALTETRA.Config;
namespace TALTETRA;

public class CertificateDAL : ICertificateDAL
{
    private readonly IDbHelper dal;
    private readonly IAppConfig config;

    public CertificateDAL(IDbHelper _dal, IAppConfig _config)
    {
        dal = _dal;
        config = _config;
    }

    // Gets the certificates of an institution
    public async Task<IDataReader> Get(long institutionId)
    {
        return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionCertification_GetByInstitutionId", institutionId);
    }

    // Gets all certificate approvals
    public async Task<IDataReader> GetAll()
    {
        return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionCertification_GetAll");
    }

    // Gets all approvals for a practitioner
    public async Task<IDataReader> GetAllApprovalsByPractitioner(long practitionerId)
    {
        return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionCertification_GetAllByPractitionerId", practitionerId);
    }

    // Creates a new certificate
    public async Task<object> Insert(Certificate obj)
    {
        // The scalar is returned unchanged as an object, DBNull included, so the caller must
        // interpret it. InstitutionId, Conditions, SerialNo and CreatedBy are passed in that
        // order.
        return await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Certificate_Insert", obj.InstitutionId, obj.Conditions, obj.SerialNo, obj.CreatedBy);
    }

    // Mark survey as completed
    public async Task<int> MarkCompleteSurvey(int certificateId)
    {
        object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Certificate_MarkSurveyCompleted", certificateId);
        // DBNull becomes 0, and any other result is unboxed directly to int. The procedure must
        // therefore return an int-typed value, because a boxed bigint or decimal would fail this
        // cast. SetStatus and GenerateSerialNo below use the same mapping.
        return result != DBNull.Value ? (int)result : 0;
    }

    // Reset survey status to Pending (for practitioners)
    public async Task<int> ResetSurveyStatus(int certificateId)
    {
        object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Certificate_ResetSurveyPending", certificateId);
        return result != DBNull.Value ? (int)result : 0;
    }

    // Updates an institution's status once its certificate is printed
    public async Task<int> SetStatus(long institutionId, string createdBy)
    {
        object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Institution_UpdateStatusOnCertPrinted", institutionId, createdBy);
        return result != DBNull.Value ? (int)result : 0;
    }

    // Generate certificate serial number
    public async Task<int> GenerateSerialNo(long institutionId, string createdBy)
    {
        object result = await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Certificate_SerialNo_Gen", institutionId, createdBy);
        return result != DBNull.Value ? (int)result : 0;
    }

    /// <summary>
    /// This method takes an int institution id, while Get above takes a long, and it reads a
    /// different procedure.
    /// </summary>
    public async Task<IDataReader> GetAllByInstitutionId(int institutionId)
    {
        return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_InstitutionCertificate_GetAllByInstitutionId", institutionId);
    }

}
