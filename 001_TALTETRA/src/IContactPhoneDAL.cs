using System.Data;
using Microsoft.Data.SqlClient;

namespace TALTETRA
{
    /// <summary>
    /// Contact phone data access.
    /// </summary>
    public interface IContactPhoneDAL
    {
        /// <summary>
        /// Retrieves contact phone by contact phone id
        /// </summary>
        /// <param name="phoneId"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(Guid phoneId);

        /// <summary>
        /// inserts a new contact phone
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<object></returns>
        Task<object> Insert(ContactPhone obj);

        /// <summary>
        /// Updates contact phone details
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> Set(ContactPhone obj);

        /// <summary>
        /// Updates the status of a contact phone
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Task<int></returns>
        Task<int> SetStatus(ContactPhone obj);
    }
}
