/*
 * Calls PostgreSQL functions for the data layer. Each call opens its own connection, looks up the
 * function's argument types (cached after the first lookup), converts each value to its argument
 * type and runs SELECT * FROM the function with cast placeholders. All four Execute methods go
 * through Prepare, which opens the connection and asks Build for the command; Build gets types
 * from Signature and values from ToDbValue. Only ExecuteReader leaves the connection open, handing
 * it to the returned reader.
 */
using System.Collections.Concurrent;
using System.Data.Common;
using Npgsql;

namespace Data.Access
{
    /// <summary>
    /// Runs the stored procedures of the data layer. Values fill the procedure's parameters by
    /// position; SqlParameter arrays and a single anonymous object fill them by name.
    /// </summary>
    public interface IDbHelper
    {
        Task<IDataReader> ExecuteReader(string connectionString, string spName, params object[] parameterValues);
        Task<object> ExecuteScalar(string connectionString, string spName, params object[] parameterValues);
        Task<DataSet> ExecuteDataset(string connectionString, string spName, params object[] parameterValues);
        Task<int> ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues);
    }

    /// <summary>
    /// Marks a property that is not a database column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnorePropertyFromDbAttribute : Attribute
    {
    }

    /// <summary>
    /// IDbHelper on PostgreSQL: each procedure is a function of the same name, called as
    /// SELECT * FROM name(...) with every value cast to the type the function declares.
    /// </summary>
    public class DbHelper : IDbHelper
    {
        /// <summary>
        /// Argument names and types per function, keyed by the name exactly as callers pass it and
        /// shared across instances and threads. Entries are never removed, so a changed function
        /// signature is seen only after the process restarts.
        /// </summary>
        private static readonly ConcurrentDictionary<string, (string Name, string Type)[]> signatures = new();

        static DbHelper()
        {
            // Turns on Npgsql's legacy timestamp mapping for the whole process before this class
            // opens any connection, changing how DateTime maps to PostgreSQL timestamp types
            // everywhere.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        }

        public async Task<IDataReader> ExecuteReader(string connectionString, string spName, params object[] parameterValues)
        {
            var cmd = await Prepare(connectionString, spName, parameterValues);
            try
            {
                // With CloseConnection, disposing the reader also closes the connection, so the
                // caller owns the reader and must dispose it.
                return await cmd.ExecuteReaderAsync(CommandBehavior.CloseConnection);
            }
            catch
            {
                // After a failure no reader owns the connection, so it is disposed here before
                // rethrowing.
                await cmd.Connection.DisposeAsync();
                throw;
            }
        }

        public async Task<object> ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
        {
            await using var cmd = await Prepare(connectionString, spName, parameterValues);
            await using var conn = cmd.Connection;
            // ExecuteScalarAsync gives null when no row comes back; mapping it to DBNull.Value
            // leaves callers one sentinel for both no row and a NULL first column.
            return await cmd.ExecuteScalarAsync() ?? DBNull.Value;
        }

        public async Task<DataSet> ExecuteDataset(string connectionString, string spName, params object[] parameterValues)
        {
            await using var cmd = await Prepare(connectionString, spName, parameterValues);
            await using var conn = cmd.Connection;
            var ds = new DataSet();
            new NpgsqlDataAdapter(cmd).Fill(ds);
            return ds;
        }

        public async Task<int> ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
        {
            await using var cmd = await Prepare(connectionString, spName, parameterValues);
            await using var conn = cmd.Connection;
            return await cmd.ExecuteNonQueryAsync();
        }

        /// <summary>
        /// If opening or building fails, the connection is disposed and the error rethrown, so a
        /// returned command always carries an open connection.
        /// </summary>
        private static async Task<NpgsqlCommand> Prepare(string connectionString, string spName, object[] values)
        {
            var conn = new NpgsqlConnection(connectionString);
            try
            {
                await conn.OpenAsync();
                return await Build(conn, spName, values);
            }
            catch
            {
                await conn.DisposeAsync();
                throw;
            }
        }

        private static async Task<NpgsqlCommand> Build(NpgsqlConnection conn, string spName, object[] values)
        {
            var args = await Signature(conn, spName);
            var cmd = new NpgsqlCommand { Connection = conn };
            // Named mode applies only when every value is a DbParameter, with a leading @ dropped
            // from its name, or when the sole value is an anonymous object, detected by its
            // runtime type name, whose properties give the names. Anything else, a mix included,
            // is positional.
            var named = values.Length > 0 && values.All(v => v is DbParameter)
                ? values.Cast<DbParameter>().Select(p => (Name: p.ParameterName.TrimStart('@'), p.Value))
                : values.Length == 1 && values[0] != null && values[0].GetType().Name.Contains("AnonymousType")
                    ? values[0].GetType().GetProperties().Select(p => (Name: p.Name, Value: p.GetValue(values[0])))
                    : null;
            var items = named ?? values.Select(v => (Name: (string)null, Value: v));
            var list = new List<string>();
            foreach (var (name, value) in items)
            {
                int i = list.Count;
                // Positional value i takes the i-th declared type, and extra values throw
                // IndexOutOfRangeException. A named value takes the type of the first argument
                // matching its name ignoring case, and no match throws InvalidOperationException.
                string type = name == null ? args[i].Type : args.First(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)).Type;
                cmd.Parameters.Add(new NpgsqlParameter("p" + i, ToDbValue(value, type)));
                list.Add((name == null ? "" : name + " => ") + $"@p{i}::{type}");
            }
            // Example: Proc_Fee_UpdateStatus with values 7, true and "u1", declared integer,
            // boolean and text, becomes SELECT * FROM Proc_Fee_UpdateStatus(@p0::integer,
            // @p1::boolean, @p2::text).
            cmd.CommandText = $"SELECT * FROM {spName}({string.Join(", ", list)})";
            return cmd;
        }

        private static async Task<(string Name, string Type)[]> Signature(NpgsqlConnection conn, string spName)
        {
            if (signatures.TryGetValue(spName, out var known)) return known;
            // proargtypes lists input arguments in order, and WITH ORDINALITY numbers them from 1
            // to match proargnames indexing; unnamed arguments yield an empty name. The name is
            // lowercased to match PostgreSQL's folding of unquoted identifiers.
            await using var cmd = new NpgsqlCommand(
                "SELECT coalesce(p.proargnames[a.i], ''), format_type(a.t, NULL) FROM pg_proc p " +
                "CROSS JOIN LATERAL unnest(p.proargtypes::oid[]) WITH ORDINALITY a(t, i) " +
                "WHERE p.proname = lower(@name) ORDER BY a.i", conn);
            cmd.Parameters.AddWithValue("name", spName);
            var list = new List<(string, string)>();
            await using (var rdr = await cmd.ExecuteReaderAsync())
                while (await rdr.ReadAsync()) list.Add((rdr.GetString(0), rdr.GetString(1)));
            // An unknown function caches an empty array too. If two first calls race, both query
            // and the last store wins.
            return signatures[spName] = list.ToArray();
        }

        /// <summary>
        /// Null and DBNull become DBNull.Value for any type, and unlisted types pass through
        /// unchanged. Example: the string "42" for integer becomes 42, and a DateTime for text
        /// becomes yyyy-MM-ddTHH:mm:ss text. Values that cannot convert throw FormatException or
        /// InvalidCastException.
        /// </summary>
        private static object ToDbValue(object value, string type)
        {
            if (value == null || value == DBNull.Value) return DBNull.Value;
            return type switch
            {
                "integer" => Convert.ToInt32(value),
                "bigint" => Convert.ToInt64(value),
                "smallint" => Convert.ToInt16(value),
                "numeric" => Convert.ToDecimal(value),
                "boolean" => Convert.ToBoolean(value),
                "uuid" => value is Guid ? value : Guid.Parse(value.ToString()),
                "text" or "character varying" => value is DateTime d ? d.ToString("s") : value.ToString(),
                "timestamp without time zone" or "date" => Convert.ToDateTime(value),
                _ => value
            };
        }
    }
}
