// SqlServer: a small working replacement for Microsoft SQL Server (provider "System.Data.SqlClient"), which can't
// run here. Every command is handed on to SQLite (Microsoft.Data.Sqlite; the native library is the system's libsqlite3).
// - Database: the "Initial Catalog"/"Database" name of the SQL Server connection string is the SQLite file <name>.db in
//   the folder of the environment variable SQLSERVER_STUB_DIR (default: the temp folder). Like SQL Server, a database
//   that doesn't exist can't be opened: create the (empty) file DatabaseFile(name) first.
// - Registration: SqlServerFactory.Register() puts this factory in the row "System.Data.SqlClient" of the provider table
//   of DbProviderFactories (under Mono neither app.config nor RegisterFactory replaces that row).
// - T-SQL translated (only what Postbook's SQL uses): GO lines, [NAME], dbo., N'..', TOP n / TOP (n) -> LIMIT n,
//   '+' beside a string literal or before CAST -> ||, CAST(x AS nvarchar/varbinary) (without a length SQL Server keeps 30
//   characters or 30 bytes, that is 15 characters of text), columns nvarchar/char/text/varbinary
//   [(n|max)] (text gets COLLATE NOCASE: SQL Server's default collation ignores case), INT IDENTITY(1,1) [NOT NULL]
//   [PRIMARY KEY] -> INTEGER PRIMARY KEY AUTOINCREMENT,
//   DATEDIFF(day, a, b), CONVERT(datetime, s, 101), RIGHT(s, n), GETDATE(), NEWID(), BACKUP/RESTORE DATABASE .. DISK = @P
//   (file in the same folder), USE / ALTER DATABASE name, also as text run by EXEC (nothing to do; like SQL Server,
//   ALTER DATABASE takes no @variable as its name).
// - Values: DateTime parameters are stored as sortable ISO text (DbType.Date drops the time, as SqlClient does); the
//   reader returns each column in its declared SQL Server type (int -> Int32, bit -> Boolean, datetime -> DateTime, ...).
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    public sealed class SqlServerFactory : DbProviderFactory
    {
        public static readonly SqlServerFactory Instance = new SqlServerFactory();
        public override DbConnection CreateConnection() => new SqlServerConnection();
        public override DbCommand CreateCommand() => new SqlServerCommand();
        public override DbParameter CreateParameter() => new SqlServerParameter();

        public static void Register()
        {
            DbProviderFactories.GetFactoryClasses();
            var table = (DataTable)typeof(DbProviderFactories).GetField("_providerTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            table.Columns["AssemblyQualifiedName"].ReadOnly = false;
            foreach (DataRow row in table.Select("InvariantName = 'System.Data.SqlClient'"))
                row["AssemblyQualifiedName"] = typeof(SqlServerFactory).AssemblyQualifiedName;
        }

        /// <summary>
        /// '+' becomes || only beside a string literal or before CAST. Between two text columns it
        /// stays SQLite's numeric addition, where SQL Server joins the strings.
        /// </summary>
        static readonly Regex Tokens = new Regex(@"(?:\bN)?('(?:[^']|'')*')(\s*\+)?|\[?dbo\]?\.|\[([^\]]+)\]|\+(?=\s*(?:N?'|CAST\b))"
            + @"|\bAS\s+(n?varchar|n?char|varbinary)\b(?:\s*\(\s*(?:\d+|max)\s*\))?|\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(?:\s+NOT\s+NULL|\s+PRIMARY\s+KEY)*"
            + @"|\b(n?varchar|n?char|n?text|varbinary)\b(?:\s*\(\s*(?:\d+|max)\s*\))?|\b(DATEDIFF|CONVERT)\s*\(\s*(\w+)\s*,|\bRIGHT\s*\(|\bGETDATE\s*\(\s*\)|^\s*GO\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Multiline);

        static readonly Regex CastWithoutLength = new Regex(@"\bCAST\s*\(((?:[^()]|\((?<d>)|\)(?<-d>))*?)(?(d)(?!))\s+AS\s+(nvarchar|varbinary)\s*\)", RegexOptions.IgnoreCase);

        public static string Translate(string sql)
        {
            if (string.IsNullOrEmpty(sql)) return sql;
            if (Regex.IsMatch(sql, @"^\s*(USE\b|ALTER\s+DATABASE\s+[^@\s]|DECLARE\s+@\w+\s+nvarchar\b.*\bN'ALTER\s+DATABASE\b)", RegexOptions.IgnoreCase | RegexOptions.Singleline)) return "SELECT 0";
            for (Match m; (m = CastWithoutLength.Match(sql)).Success; )
                sql = sql.Substring(0, m.Index) + "CAST(substr(" + m.Groups[1].Value + ", 1, " + (m.Groups[2].Value.ToUpperInvariant() == "VARBINARY" ? 15 : 30)
                    + ") AS " + m.Groups[2].Value + "(max))" + sql.Substring(m.Index + m.Length);
            string s = Tokens.Replace(sql, m =>
            {
                string u = m.Value.ToUpperInvariant();
                if (m.Groups[1].Success) return m.Groups[1].Value + (m.Groups[2].Success ? " ||" : "");
                if (m.Groups[3].Success) return "\"" + m.Groups[3].Value + "\"";
                if (u == "+") return "||";
                if (u.Contains("DBO")) return "";
                if (m.Groups[4].Success) return "AS " + (u.Contains("BIN") ? "BLOB" : "TEXT");
                if (u.Contains("IDENTITY")) return "INTEGER PRIMARY KEY AUTOINCREMENT";
                if (m.Groups[5].Success) return u.Contains("BIN") ? "BLOB" : "TEXT COLLATE NOCASE";
                if (m.Groups[6].Success) return m.Groups[6].Value + "('" + m.Groups[7].Value + "',";
                if (u.StartsWith("RIGHT")) return "RIGHT_(";
                return u.StartsWith("GETDATE") ? "(datetime('now','localtime'))" : ";";
            });
            // TOP n: LIMIT n at the end of the same SELECT (before the ')' closing its level, a ';' or the end)
            for (Match m; (m = Regex.Match(s, @"\bSELECT\s+(DISTINCT\s+)?TOP\s*(?:\(\s*(\d+)\s*\)|(\d+))", RegexOptions.IgnoreCase)).Success; )
            {
                int depth = 0, end = m.Index + m.Length;
                for (; end < s.Length; end++)
                {
                    char c = s[end];
                    if (c == '\'') { int q = s.IndexOf('\'', end + 1); end = q < 0 ? s.Length : q; }
                    else if (c == '(') depth++;
                    else if ((c == ')' && --depth < 0) || (c == ';' && depth == 0)) break;
                }
                end = Math.Min(end, s.Length);
                s = s.Substring(0, m.Index) + "SELECT " + m.Groups[1].Value + s.Substring(m.Index + m.Length, end - m.Index - m.Length)
                    + " LIMIT " + m.Groups[2].Value + m.Groups[3].Value + s.Substring(end);
            }
            return s;
        }
    }

    public class SqlServerConnection : SqliteConnection
    {
        public static string DatabaseFile(string name) => Path.Combine(Environment.GetEnvironmentVariable("SQLSERVER_STUB_DIR") ?? Path.GetTempPath(), name + ".db");

        public override string ConnectionString
        {
            set
            {
                var b = new DbConnectionStringBuilder { ConnectionString = value };
                object name = b.ContainsKey("Initial Catalog") ? b["Initial Catalog"] : b.ContainsKey("Database") ? b["Database"] : "master";
                // Only the database name is kept. Server, user and password are ignored, where
                // SqlClient connects with them.
                base.ConnectionString = string.IsNullOrEmpty(value) ? value : "Mode=ReadWrite;Data Source=" + DatabaseFile(name.ToString());
            }
        }

        public override void Open()
        {
            base.Open();
            // Only day units work. Any other DATEDIFF unit throws NotSupportedException, where SQL
            // Server also counts years, months, hours and more.
            CreateFunction("DATEDIFF", (string unit, string a, string b) => a == null || b == null ? (long?)null
                : unit.StartsWith("d", StringComparison.OrdinalIgnoreCase) ? (long)(Day(b) - Day(a)).TotalDays : throw new NotSupportedException("DATEDIFF " + unit));
            // The target type is ignored and only style 101 is honoured. Any other style is parsed
            // as invariant text with its time dropped, where SQL Server applies the style and
            // keeps the time.
            CreateFunction("CONVERT", (string type, string s, long style) => s == null ? null
                : (style == 101 ? DateTime.ParseExact(s, "M/d/yyyy", CultureInfo.InvariantCulture) : Day(s)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            CreateFunction("RIGHT_", (string s, long n) => s?.Substring(Math.Max(0, s.Length - (int)n)));
            CreateFunction("NEWID", () => Guid.NewGuid().ToByteArray());
        }

        static DateTime Day(string s) => DateTime.Parse(s, CultureInfo.InvariantCulture).Date;

        protected override DbCommand CreateDbCommand() => new SqlServerCommand { Connection = this };
    }

    public class SqlServerCommand : SqliteCommand
    {
        public override string CommandText { get => base.CommandText; set => base.CommandText = SqlServerFactory.Translate(value); }

        protected override DbParameter CreateDbParameter() => new SqlServerParameter();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new SqlServerDataReader(ExecuteReader(behavior));

        public override object ExecuteScalar()
        {
            using (var r = ExecuteDbDataReader(CommandBehavior.Default))
                return r.Read() ? r.GetValue(0) : null;
        }

        public override int ExecuteNonQuery()
        {
            Match m = Regex.Match(CommandText, @"^\s*(BACKUP|RESTORE)\s+DATABASE\s+\S+\s+(?:TO|FROM)\s+DISK\s*=\s*(@\w+)", RegexOptions.IgnoreCase);
            if (!m.Success) return base.ExecuteNonQuery();
            using (var other = new SqliteConnection("Pooling=False;Data Source=" + Path.Combine(Path.GetDirectoryName(Connection.DataSource), (string)Parameters[m.Groups[2].Value].Value)))
            {
                other.Open();
                if (m.Groups[1].Value.ToUpperInvariant() == "BACKUP") Connection.BackupDatabase(other); else other.BackupDatabase(Connection);
            }
            return -1;
        }
    }

    public class SqlServerParameter : SqliteParameter
    {
        public override object Value { get => base.Value; set => base.Value = DbType == DbType.Date && value is DateTime d ? d.Date : value; }
    }

    public class SqlServerDataReader : DbDataReader
    {
        readonly SqliteDataReader r;
        public SqlServerDataReader(SqliteDataReader reader) { r = reader; }

        public override Type GetFieldType(int i)
        {
            string n = r.GetDataTypeName(i).ToUpperInvariant();
            return n.Contains("BIGINT") ? typeof(long) : n.Contains("SMALLINT") ? typeof(short) : n.Contains("TINYINT") ? typeof(byte) : n.Contains("INT") ? typeof(int)
                : n == "BIT" ? typeof(bool) : n.Contains("DATE") ? typeof(DateTime) : n.Contains("MONEY") || n.Contains("DEC") || n.Contains("NUMERIC") ? typeof(decimal)
                : n.Contains("FLOAT") || n.Contains("REAL") || n.Contains("DOUBLE") ? typeof(double) : n.Contains("UNIQUEIDENTIFIER") ? typeof(Guid)
                : n.Contains("BIN") || n.Contains("IMAGE") || n.Contains("BLOB") ? typeof(byte[]) : typeof(string);
        }

        public override object GetValue(int i)
        {
            if (r.IsDBNull(i)) return DBNull.Value;
            Type t = GetFieldType(i);
            return t == typeof(DateTime) ? r.GetDateTime(i) : t == typeof(Guid) ? r.GetGuid(i) : t == typeof(byte[]) ? r.GetFieldValue<byte[]>(i)
                : Convert.ChangeType(r.GetValue(i), t, CultureInfo.InvariantCulture);
        }

        public override DataTable GetSchemaTable()
        {
            DataTable table = r.GetSchemaTable();
            foreach (DataColumn c in table.Columns) c.ReadOnly = false;
            foreach (DataRow row in table.Rows)
            {
                row["DataType"] = GetFieldType((int)row["ColumnOrdinal"]);
                // Key and unique flags are always false, where SqlClient fills them when key
                // information is asked for.
                row["IsKey"] = row["IsUnique"] = false;
                row["AllowDBNull"] = true; // SQLite takes NOT NULL from the base column even behind a LEFT JOIN of a view
            }
            return table;
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override object this[int i] => GetValue(i);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override bool GetBoolean(int i) => Convert.ToBoolean(GetValue(i));
        public override byte GetByte(int i) => Convert.ToByte(GetValue(i));
        public override char GetChar(int i) => Convert.ToChar(GetValue(i));
        public override DateTime GetDateTime(int i) => Convert.ToDateTime(GetValue(i));
        public override decimal GetDecimal(int i) => Convert.ToDecimal(GetValue(i));
        public override double GetDouble(int i) => Convert.ToDouble(GetValue(i));
        public override float GetFloat(int i) => Convert.ToSingle(GetValue(i));
        public override Guid GetGuid(int i) => r.GetGuid(i);
        public override short GetInt16(int i) => Convert.ToInt16(GetValue(i));
        public override int GetInt32(int i) => Convert.ToInt32(GetValue(i));
        public override long GetInt64(int i) => Convert.ToInt64(GetValue(i));
        public override string GetString(int i) => Convert.ToString(GetValue(i), CultureInfo.InvariantCulture);
        public override long GetBytes(int i, long offset, byte[] buffer, int bufferOffset, int length) => r.GetBytes(i, offset, buffer, bufferOffset, length);
        public override long GetChars(int i, long offset, char[] buffer, int bufferOffset, int length) => r.GetChars(i, offset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int i) => r.GetDataTypeName(i);
        public override string GetName(int i) => r.GetName(i);
        public override int GetOrdinal(string name) => r.GetOrdinal(name);
        public override bool IsDBNull(int i) => r.IsDBNull(i);
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
        public override bool Read() => r.Read();
        public override bool NextResult() => r.NextResult();
        public override void Close() => r.Close();
        protected override void Dispose(bool disposing) { if (disposing) r.Dispose(); }
        public override int Depth => r.Depth;
        public override int FieldCount => r.FieldCount;
        public override bool HasRows => r.HasRows;
        public override bool IsClosed => r.IsClosed;
        public override int RecordsAffected => r.RecordsAffected;
    }
}
