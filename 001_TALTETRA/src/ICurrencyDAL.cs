using Microsoft.Data.SqlClient;
using System.Data;

namespace TALTETRA
{
    /// <summary>
    /// Currency lookup, read only.
    /// </summary>
    public interface ICurrencyDAL
    {

        /// <summary>
        /// Retrieves currencies by status
        /// </summary>
        /// <param name="active"></param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> Get(bool active);

    }
}
