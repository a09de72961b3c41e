using System.Data;

namespace TALTETRA
{
    /// <summary>
    /// Comment type lookup, read only.
    /// </summary>
    public interface ICommentTypeDAL
    {
        /// <summary>
        /// Retrieves comment types by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(bool active);
    }
}
