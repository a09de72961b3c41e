namespace TALTETRA
{
    /// <summary>
    /// Interface Definition for Business Logic Certificate class
    /// </summary>
    public interface ICertificateBL
    {
        /// <summary>
        /// Fetches Certificate info 
        /// </summary>
        /// <param name="institutionId"></param>
        /// <returns>Task<Certificate></returns>
        Task<Certificate> GetById(int institutionId);

        /// <summary>
        /// Fetches all certificate approvals
        /// </summary>
        /// <returns>Task<List<Certificate>></returns>
        Task<List<Certificate>> GetAllApprovals();

        /// <summary>
        /// Fetches all certificate approvals by Practitioners
        /// </summary>
        /// <returns>Task<List<Certificate>></returns>
        Task<List<Certificate>> GetAllApprovalsByPractitioner(long practitionerId); 

        /// <summary>
        /// Inserts a new certificate
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int?></returns>
        Task<int?> Save(Certificate obj);
        /// <summary>
        /// Sets the institution's certificate status and records createdBy; returns the DAL count.
        /// </summary>
        Task<int> UpdateStatus(long institutionId, string createdBy);
        /// <summary>
        /// Asks for a serial number for the institution's certificate and returns an int result.
        /// </summary>
        Task<int> GenerateSerialNumber(long institutionId, string createdBy);

        /// <summary>
        /// Fects all certificate by institution Id
        /// </summary>
        /// <param name="institutionId"></param>
        /// <returns>Task<List<Certificate>></returns>
        Task<List<Certificate>> GetAllByInstitutionId(int institutionId);

        /// <summary>
        /// Marks a certificate as complete survey
        /// </summary>
        /// <param name="certificateId"></param>
        /// <returns>Task<int></returns>
        Task<int> MarkCompleteSurvey(int certificateId);
        /// <summary>
        /// Clears the survey flag that MarkCompleteSurvey sets.
        /// </summary>
        Task<int> ResetSurveyStatus(int certificateId);
    }
}
