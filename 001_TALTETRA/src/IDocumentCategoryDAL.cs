using System.Data;
using Microsoft.Data.SqlClient;

namespace TALTETRA
{
    /// <summary>
    /// Document category data access, overloaded on int id versus bool status.
    /// </summary>
    public interface IDocumentCategoryDAL
    {
        /// <summary>
        /// Retrieves document category by categoryId
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(int categoryId);

        /// <summary>
        /// Retrieves document category by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(bool active);

        /// <summary>
        /// inserts a new document category
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> Insert(DocumentCategory obj);

        /// <summary>
        /// Updates document category
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> Set(DocumentCategory obj);

        /// <summary>
        /// Updates the status of a document category
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> SetStatus(DocumentCategory obj);
    }
}
