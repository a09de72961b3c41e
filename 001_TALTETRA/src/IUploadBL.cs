/*
 * Declares document upload operations: load and store single documents, list an institution's or
 * an application's documents, and report document compliance per workflow stage, with category 0
 * as the default.
 */
using TALTETRA.Upload.Dto;

namespace TALTETRA;

public interface IUploadBL
{
    Task<Document> GetById(int documentId);
    Task<int> Save(Document obj);
    Task<int> Update(Document obj);
    Task<bool> UpdateStatus(Document obj);
    Task<List<Document>> GetInstitutionDocuments(int institutionId);
    Task<List<Document>> GetApplicationDocuments(int applicationId);
    Task<List<DocumentComplianceStatusDto>> GetDocumentComplianceStatus(int institutionId, int workflowStage, int documentCategory = 0);
}
