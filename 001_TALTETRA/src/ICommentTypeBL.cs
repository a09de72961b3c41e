namespace TALTETRA
{
    /// <summary>
    /// Interface Definition for Business Logic CommentType class
    /// </summary>
    public interface ICommentTypeBL
    {
        /// <summary>
        /// Retrieves commentTypes by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<List<CommentType>></returns>
        Task<List<CommentType>> GetByStatus(bool active);
    }
}
