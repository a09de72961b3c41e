/*
 * Holds one audit entry: table name, key values as a single string, operation, JSON data, time and
 * user.
 */
using TALTETRA.Config;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.Json;

namespace TALTETRA
{
    public class AuditLog
    {
        public int AuditLogId { get; set; }
        public string TableName { get; set; }
        public string PrimaryKeyValues { get; set; }
        public string Operation { get; set; }
        public string Data { get; set; }
        public DateTime Timestamp { get; set; }
        public string Username { get; set; }

        /// <summary>
        /// Parses Data again on every read. Blank or whitespace Data gives null, and JSON such as
        /// {"a":1} gives a dictionary whose values are JsonElement rather than int or string.
        /// </summary>
        public Dictionary<string, object> DataMap {
            get
            {
                if(string.IsNullOrWhiteSpace(Data))
                {
                    return null;
                }
                return JsonSerializer.Deserialize<Dictionary<string, object>>(Data);
            }
        }
    }
}
