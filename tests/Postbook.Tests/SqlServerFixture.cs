using System;
using System.IO;
using Microsoft.Data.Sqlite;
using SqlServer;

namespace Postbook.Tests
{
    /// <summary>Registers the SQL Server replacement (stubs/SqlServer) and makes a fresh, empty database per test class.</summary>
    public class SqlServerFixture : IDisposable
    {
        public string DatabaseName { get; } = "PostbookTest_" + Guid.NewGuid().ToString("N");

        public string ConnectionString => "Server=localhost;Database=" + DatabaseName + ";Integrated Security=True;";

        public SqlServerFixture()
        {
            SqlServerFactory.Register();
            File.WriteAllBytes(SqlServerConnection.DatabaseFile(DatabaseName), new byte[0]);
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            File.Delete(SqlServerConnection.DatabaseFile(DatabaseName));
        }
    }
}
