namespace TALTETRA
{
    /// <summary>
    /// Interface Definition for Business Logic Comment class
    /// </summary>
    public interface ICommentBL
    {
        /// <summary>
        /// Saves a comment
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<long></returns>
        Task<long> Save(Comment obj);

        /// <summary>
        /// Retrieves comments by institutionIds and/or roleIds
        /// </summary>
        /// <param name="institutionId"></param>
        /// <param name="roleId"></param>
        /// <returns>Task<List<Comment>></returns>
        Task<List<Comment>> GetComments(int institutionId, int roleId);
    }
}
