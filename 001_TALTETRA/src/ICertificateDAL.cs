using System.Data;

namespace TALTETRA
{
    /// <summary>
    /// CertificateDAL Interface used for data access layer
    /// </summary>
    public interface ICertificateDAL
    {

        /// <summary>
        /// Fetches Certificate by institution id
        /// </summary>
        /// <param name="institutionId"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(long institutionId);

        /// <summary>
        /// Fetches all Certificate Approvals
        /// </summary>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> GetAll();

        /// <summary>
        /// Fetches all Certificate Approvals by Practitioner
        /// </summary>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> GetAllApprovalsByPractitioner(long practitionerId);

        /// <summary>
        /// inserts a new certificate
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<object></returns>
        Task<object> Insert(Certificate obj);
        /// <summary>
        /// Takes an institution id, not a certificate id.
        /// </summary>
        Task<int> SetStatus(long institutionId, string createdBy);
        /// <summary>
        /// Keyed by institution, so the serial applies to that institution's certificate.
        /// </summary>
        Task<int> GenerateSerialNo(long institutionId, string createdBy);

        /// <summary>
        /// Fetches all certificates by institution Id
        /// </summary>
        /// <param name="institutionId"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> GetAllByInstitutionId(int institutionId);

        /// <summary>
        /// Reset IsCompletedSurvey value
        /// </summary>
        /// <param name="certificateId"></param>
        /// <returns>Task<int></returns>
        Task<int> ResetSurveyStatus(int certificateId);

        /// <summary>
        /// Updates a certificate is marked as complete survey
        /// </summary>
        /// <param name="certificateId"></param>
        /// <returns>Task<int></returns>
        Task<int> MarkCompleteSurvey(int certificateId);
        
    }
}
