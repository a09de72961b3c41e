/*
 * Passes audit reads and writes to IDbHelper with the connection string from IAppConfig.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Data.Access;
using TALTETRA.Config;

namespace TALTETRA
{
    public class AuditLogDAL : IAuditLogDAL
    {
        private readonly IDbHelper dal;
        private readonly IAppConfig config;

        public AuditLogDAL(IDbHelper _dal, IAppConfig _config)
        {
            dal = _dal;
            config = _config;
        }

        public async Task<IDataReader> GetAuditLogsByTableNameAndPrimaryKeyValues(string tableName, string primaryKeyValues)
        {
            return await dal.ExecuteReader(config.TALTETRAConnectionString, "Proc_Audit_GetByTableNameAndPrimaryKeyValues", tableName, primaryKeyValues);
        }

        public async Task<int> InsertAuditLog(AuditLog obj)
        {
            // The scalar is cast straight to int with no DBNull check, so the procedure must
            // return a number. Timestamp and AuditLogId are not sent.
            return (int)await dal.ExecuteScalar(config.TALTETRAConnectionString, "Proc_Audit_Insert", obj.TableName, obj.PrimaryKeyValues, obj.Data, obj.Operation, obj.Username);
        }
    }
}
