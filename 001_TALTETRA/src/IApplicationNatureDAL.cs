using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA
{
    /// <summary>
    /// Application nature data access, split between lookups by id and by status.
    /// </summary>
    public interface IApplicationNatureDAL
    {
        /// <summary>
        /// Retrieves an application nature by natureId
        /// </summary>
        /// <param name="natureId"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(int natureId);

        /// <summary>
        /// Retrieves application natures by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(bool active);

        /// <summary>
        /// inserts a new application nature
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> Insert(ApplicationNature obj);

        /// <summary>
        /// Updates an application nature
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> Set(ApplicationNature obj);

        /// <summary>
        /// Updates the status of an application nature
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> SetStatus(ApplicationNature obj);
    }
}
