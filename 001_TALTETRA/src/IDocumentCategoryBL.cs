namespace TALTETRA
{
    /// <summary>
    /// Document category business layer.
    /// </summary>
    public interface IDocumentCategoryBL
    {

        /// <summary>
        /// Retrieves a category by id
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns>Task<DocumentCategory></returns>
        Task<DocumentCategory> GetById(int categoryId);

        /// <summary>
        /// Retrieves document categories by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<List<DocumentCategory>></returns>
        Task<List<DocumentCategory>> GetByStatus(bool active);

        /// <summary>
        /// inserts a new document category
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<bool></returns>
        Task<bool> Save(DocumentCategory obj);

        /// <summary>
        /// Updates on document category
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<bool></returns>
        Task<bool> Update(DocumentCategory obj);

        /// <summary>
        /// Updates the active status of a document category
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<bool></returns>
        Task<bool> UpdateStatus(DocumentCategory obj);
    }
}
