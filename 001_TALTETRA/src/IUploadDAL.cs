/*
 * Declares the reader-returning data calls behind document uploads; here the compliance query also
 * lets workflowStage default to 0, unlike the business interface.
 */
namespace TALTETRA;

public interface IUploadDAL
{
    Task<IDataReader> Get(int documentId);
    Task<int> Insert(Document obj);
    Task<int> Set(Document obj);
    Task<int> SetStatus(Document obj);
    Task<IDataReader> GetAll(int institutionId);
    Task<IDataReader> GetApp(int applicationId);
    Task<IDataReader> GetDocumentComplianceStatus(int institutionId, int workflowStage = 0, int documentCategory = 0);
}
