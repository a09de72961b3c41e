using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA
{
    /// <summary>
    /// Designation type data access, overloaded on int id versus bool status.
    /// </summary>
    public interface IDesignationTypeDAL
    {
        /// <summary>
        /// Retrieves designation type by designationTypeId
        /// </summary>
        /// <param name="designationTypeId"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(int designationTypeId);

        /// <summary>
        /// Retrieves designation type by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(bool active);

        /// <summary>
        /// inserts a new designation type
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> Insert(DesignationType obj);

        /// <summary>
        /// Updates designation type
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> Set(DesignationType obj);

        /// <summary>
        /// Updates the status of a designation type
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> SetStatus(DesignationType obj);
    }
}
