/*
 * Builds one throwaway database for a test collection. A unique temp folder is created and put
 * into SQLSERVER_STUB_DIR before the SQL Server factory is registered. An empty Postbook database
 * file and the shipped ini are then placed there, and the configuration classes are opened in
 * start order. xUnit creates one instance for the "Postbook" collection and disposes it after the
 * collection's tests, so those tests share the static configuration state it opens.
 */
using System;
using System.IO;
using Microsoft.Data.Sqlite;
using Postbook.Configuration;
using SqlServer;
using Xunit;

namespace Postbook.Tests
{
    /// <summary>
    /// The program's start on a fresh database: the SQL Server replacement (stubs/SqlServer) is registered, the shipped
    /// Defaults/postbook.ini is opened by LocalConfiguration, the shipped schema runs through Common.MSSqlServerExecuteScript,
    /// then ApplicationInfo and GlobalConfiguration are opened as WindowStart does.
    /// </summary>
    public class PostbookDatabase : IDisposable
    {
        /// <summary>
        /// A new GUID in "N" format (32 hex digits, no dashes) keeps separate runs, or a run and a
        /// leftover folder, from sharing a folder.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "PostbookTests_" + Guid.NewGuid().ToString("N"));

        public string IniFile => Path.Combine(Folder, "postbook.ini");

        /// <summary>
        /// Appends the first 10 of the GUID's 32 hex digits, so Unique("List") gives "List"
        /// followed by ten hex digits, which keeps names apart between tests that share the one
        /// database.
        /// </summary>
        public static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

        public static string Shipped(string name) => Path.Combine(Path.GetDirectoryName(typeof(PostbookDatabase).Assembly.Location), "Defaults", name);

        public PostbookDatabase()
        {
            Directory.CreateDirectory(Folder);
            // The folder goes into the environment before SqlServerFactory and SqlServerConnection
            // are first used below.
            Environment.SetEnvironmentVariable("SQLSERVER_STUB_DIR", Folder);
            SqlServerFactory.Register();
            File.WriteAllBytes(SqlServerConnection.DatabaseFile("Postbook"), new byte[0]);
            File.Copy(Shipped("postbook.ini"), IniFile);

            LocalConfiguration.Open(IniFile);
            Assert.True(LocalConfiguration.IsInitialized);
            // Each step reads what the previous one opened: the script runs after
            // LocalConfiguration, ApplicationInfo opens from LocalConfiguration's provider and
            // connection string, and GlobalConfiguration opens from ApplicationInfo's licence
            // level.
            Assert.Equal(ReturnValue.NoError, Common.MSSqlServerExecuteScript(Shipped("postbook.sql")));
            ApplicationInfo.Open(LocalConfiguration.SqlManagerProvider, LocalConfiguration.SqlManagerConnectionString);
            Assert.True(ApplicationInfo.IsInitialized);
            GlobalConfiguration.Open(ApplicationInfo.LicenseLevel);
            Assert.True(GlobalConfiguration.IsInitialized);
        }

        public void Dispose()
        {
            // Pooled SQLite connections can keep the database file open, and the recursive delete
            // of the folder would then fail.
            SqliteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("Postbook")]
    public class PostbookCollection : ICollectionFixture<PostbookDatabase>
    {
    }
}
