using System.Data;

namespace TALTETRA
{
    /// <summary>
    /// Comment data access; comment ids are longs.
    /// </summary>
    public interface ICommentDAL
    {
        /// <summary>
        /// Saves a comment
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<long></returns>
        Task<long> Insert(Comment obj);

        /// <summary>
        /// Retrieves comments by institutionIds and/or roleIds
        /// </summary>
        /// <param name="institutionId"></param>
        /// <param name="roleId"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> GetAll(int institutionId, int roleId);
    }
}
