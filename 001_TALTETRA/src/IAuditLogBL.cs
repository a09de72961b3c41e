namespace TALTETRA;

/// <summary>
/// Audit log business layer, which reads entries by table and key and writes them with serialized
/// data.
/// </summary>
public interface IAuditLogBL
{
    /// <summary>
    /// Retrieves audit logs related to a specific table and primary key value
    /// </summary>
    /// <param name="tableName">The table name to filter by</param>
    /// <param name="primaryKeyValues">The primary key values to filter by</param>
    /// <returns>Task<List<AuditLog>></returns>
    Task<List<AuditLog>> GetAuditLogByTableNameAndPrimaryKeyValues(string tableName, string primaryKeyValues);
    
    /// <summary>
    /// Creates a new audit log entry with serialized data
    /// </summary>
    /// <param name="tableName">The table name</param>
    /// <param name="primaryKey">The primary key value</param>
    /// <param name="data">The data to serialize (entity/DTO)</param>
    /// <param name="operation">The operation type (CREATE, UPDATE, DELETE, VIEW, etc.)</param>
    /// <param name="username">The username performing the operation</param>
    /// <returns>Task<int></returns>
    Task<int> CreateAuditLog(string tableName, string primaryKey, object data, string operation, string username);
}
