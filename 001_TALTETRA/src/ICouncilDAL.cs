using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA
{
    /// <summary>
    /// Council data access, overloaded on int id versus bool status.
    /// </summary>
    public interface ICouncilDAL
    {
        /// <summary>
        /// Retrieves a council by id
        /// </summary>
        /// <param name="councilId"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(int councilId);

        /// <summary>
        /// Retrieves councils by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(bool active);

        /// <summary>
        /// inserts a new council
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> Insert(Council obj);

        /// <summary>
        /// Updates council details
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> Set(Council obj);

        /// <summary>
        /// Updates the active status of a council
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> SetStatus(Council obj);
    }
}
