using System.Data;

namespace TALTETRA
{    public interface IAuditLogDAL
    {
        /// <summary>
        /// Retrieves audit logs by table name and primary key values
        /// </summary>
        /// <param name="tableName">The table name to filter by</param>
        /// <param name="primaryKeyValues">The primary key values to filter by</param>
        /// <returns>Task<IDataReader></returns>
        Task<IDataReader> GetAuditLogsByTableNameAndPrimaryKeyValues(string tableName, string primaryKeyValues);
        
        /// <summary>
        /// Creates a new audit log entry
        /// </summary>
        /// <param name="obj">Audit log entity to insert</param>
        /// <returns>Task<int></returns>
        Task<int> InsertAuditLog(AuditLog obj);
    }
}
