/*
 * Writes and reads audit entries through IAuditLogDAL. CreateAuditLog serializes any object to
 * JSON before handing it on, and the reading method disposes the reader after mapping each row
 * with GetRow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;

namespace TALTETRA
{
    public class AuditLogBL : IAuditLogBL
    {
        private readonly IAuditLogDAL dal;

        public AuditLogBL(IAuditLogDAL _dal)
        {
            dal = _dal;
        }

        /// <summary>
        /// Rows come back in reader order; no rows give an empty list.
        /// </summary>
        public async Task<List<AuditLog>> GetAuditLogByTableNameAndPrimaryKeyValues(string tableName, string primaryKeyValues)
        {
            var dataList = new List<AuditLog>();
            using (var reader = await dal.GetAuditLogsByTableNameAndPrimaryKeyValues(tableName, primaryKeyValues))
            {
                while (reader.Read())
                {
                    dataList.Add(GetRow(reader));
                }

                return dataList;
            }
        }

        /// <summary>
        /// Timestamp and AuditLogId are left unset because AuditLogDAL sends only the table, key,
        /// data, operation and user. A null data argument serializes to the text null. Returns the
        /// int the insert procedure gives.
        /// </summary>
        public async Task<int> CreateAuditLog(string tableName, string primaryKey, object data, string operation, string username)
        {
            return await dal.InsertAuditLog(new AuditLog
            {
                TableName = tableName,
                PrimaryKeyValues = primaryKey,
                Data = JsonSerializer.Serialize(data),
                Operation = operation,
                Username = username,
            });
        }

        /// <summary>
        /// Data is filled from the OldData column. A DBNull Timestamp falls back to the local
        /// DateTime.Now at read time, not to a stored value.
        /// </summary>
        public AuditLog GetRow(IDataRecord rw)
        {
            return new AuditLog()
            {
                AuditLogId = (int)rw["AuditLogId"],
                TableName = (string)rw["TableName"],
                PrimaryKeyValues = (string)rw["PrimaryKeyValues"],
                Operation = (string)rw["Operation"],
                Data = (rw["OldData"] != DBNull.Value) ? rw["OldData"].ToString() : string.Empty,
                Timestamp = (rw["Timestamp"] != DBNull.Value) ? (DateTime)rw["Timestamp"] : DateTime.Now,
                Username = (string)rw["Username"],
            };
        }
    }
}
