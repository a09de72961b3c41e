using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA
{
    /// <summary>
    /// Data access layer for bank account types
    /// </summary>
    public interface IBankAccountTypeDAL
    {

        /// <summary>
        /// Retrieves bank account types by status
        /// </summary>
        /// <param name="active">true = return only active bank account types and vice versa</param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> GetAll(bool active);

    }
}
