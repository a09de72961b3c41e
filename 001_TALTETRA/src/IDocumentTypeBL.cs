/*
 * Business contract for document types; listing filters by both active status and a role id.
 */
namespace TALTETRA
{
    public interface IDocumentTypeBL
    {
        Task<DocumentType> GetById(int documentTypeId);
        Task<List<DocumentType>> GetByStatus(bool active, int roleId);
        Task<bool> Save(DocumentType obj);
        Task<bool> Update(DocumentType obj);
        Task<bool> UpdateStatus(DocumentType obj);
    }
}
