/*
 * Checks that settings survive a save and a fresh read, and that the database helpers work as the
 * start window and the Settings menu use them. Local settings live in the fixture's ini file,
 * which WithLocalConfigurationRestored copies as bytes first and writes back afterwards. Global
 * and application settings live in database tables, so each test that changes them keeps the old
 * values and saves them again in finally. SaveGlobalSettings sets properties by name through
 * reflection, saves, reopens, compares and then restores them. Further tests cover connection
 * checks, OleDb parameter rewriting, the encryption helpers, Access connection strings and SQL
 * Server backup, restore and scripts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Postbook.Configuration;
using Postbook.Data;
using Xunit;

namespace Postbook.Tests
{
    /// <summary>
    /// The start path (WindowStart), the settings windows (WindowSettings) and the database jobs of the Settings menu.
    /// </summary>
    [Collection("Postbook")]
    public class ConfigurationTests
    {
        /// <summary>
        /// The collection fixture, shared by every test in the Postbook collection, supplies the
        /// ini file path and the folder used for files.
        /// </summary>
        private readonly PostbookDatabase database;

        public ConfigurationTests(PostbookDatabase database)
        {
            this.database = database;
        }

        // WindowSettings: each field's Tag names a property of GlobalConfiguration; OK sets them and calls Update(LicenseLevel)
        private static void SaveGlobalSettings(Dictionary<string, object> fields)
        {
            // Only the keys being changed are read, so finally restores exactly those; a
            // misspelled key makes GetProperty return null and the access then throws.
            Dictionary<string, object> saved = fields.Keys.ToDictionary(name => name, name => typeof(GlobalConfiguration).GetProperty(name).GetValue(null, null));
            try
            {
                foreach (KeyValuePair<string, object> field in fields) typeof(GlobalConfiguration).GetProperty(field.Key).SetValue(null, field.Value, null);
                // Update takes the licence level; a test below shows that it refuses
                // LicenseLevel.Undefined.
                Assert.True(GlobalConfiguration.Update(ApplicationInfo.LicenseLevel));

                // Open reloads from the database, so the comparison checks the stored values, not
                // those still in memory.
                GlobalConfiguration.Open(ApplicationInfo.LicenseLevel);
                Assert.True(GlobalConfiguration.IsInitialized);
                foreach (KeyValuePair<string, object> field in fields) Assert.Equal(field.Value, typeof(GlobalConfiguration).GetProperty(field.Key).GetValue(null, null));
            }
            finally
            {
                // The old values are set in memory, saved and reopened, so later tests see the
                // original stored settings even after a failed assertion.
                foreach (KeyValuePair<string, object> field in saved) typeof(GlobalConfiguration).GetProperty(field.Key).SetValue(null, field.Value, null);
                GlobalConfiguration.Update(ApplicationInfo.LicenseLevel);
                GlobalConfiguration.Open(ApplicationInfo.LicenseLevel);
            }
        }

        private void WithLocalConfigurationRestored(Action test)
        {
            // Keeping the whole file as bytes means the restore brings back its exact content, not
            // a re-saved copy.
            byte[] saved = File.ReadAllBytes(database.IniFile);
            try { test(); }
            finally
            {
                File.WriteAllBytes(database.IniFile, saved);
                // Reopening resets the static LocalConfiguration from the restored file and undoes
                // the values the test set in memory.
                LocalConfiguration.Open(database.IniFile);
            }
        }

        [Fact]
        public void LocalSettingsAreSavedAndReadBack()
        {
            WithLocalConfigurationRestored(() =>
            {
                LocalConfiguration.MailListDefaultMode = WindowMailListMode.Sent;
                LocalConfiguration.AllowMultipleInstances = true;
                LocalConfiguration.InboxAccentColorRed = 200;
                LocalConfiguration.AddressLabelDefaultFontSize = 12;
                LocalConfiguration.AddressLabelDefaultHeight = 36.5;
                LocalConfiguration.PathDocuments = Path.Combine(database.Folder, "Dokumente");
                LocalConfiguration.MailListColumnInfosInbox = new List<ColumnInfo> { new ColumnInfo("colSubject", 2, false) };
                Assert.True(LocalConfiguration.Update());

                LocalConfiguration.Open(LocalConfiguration.FileName);
                Assert.True(LocalConfiguration.IsInitialized);
                Assert.Equal(WindowMailListMode.Sent, LocalConfiguration.MailListDefaultMode);
                Assert.True(LocalConfiguration.AllowMultipleInstances);
                Assert.Equal(200, LocalConfiguration.InboxAccentColorRed);
                // Green was not set here and reads back as null; this needs the fixture file to
                // hold no value for it.
                Assert.Null(LocalConfiguration.InboxAccentColorGreen);
                Assert.Equal(12, LocalConfiguration.AddressLabelDefaultFontSize);
                Assert.Equal(36.5, LocalConfiguration.AddressLabelDefaultHeight);
                Assert.Equal(Path.Combine(database.Folder, "Dokumente"), LocalConfiguration.PathDocuments);
                Assert.Equal(new ColumnInfo("colSubject", 2, false), Assert.Single(LocalConfiguration.MailListColumnInfosInbox));
            });
        }

        [Fact]
        public void LocalSettingsForAccessNeverStoreTheDatabasePassword()
        {
            WithLocalConfigurationRestored(() =>
            {
                LocalConfiguration.DatabaseType = DatabaseType.MSAccess;
                // The string is given without a password, yet reading it back returns one
                // appended, as the last assertion shows.
                LocalConfiguration.SqlManagerConnectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=%COMMON_APP_DATA_PATH%\postbook.mdb;";
                string withPassword = LocalConfiguration.SqlManagerConnectionString;
                // WindowSettings shows the connection string as read and sets it back on OK
                LocalConfiguration.SqlManagerConnectionString = withPassword;
                // Saving must still write no password into the ini file.
                Assert.True(LocalConfiguration.Update());
                Assert.DoesNotContain("Password", File.ReadAllText(database.IniFile));

                LocalConfiguration.Open(LocalConfiguration.FileName);
                // After reopening, the Access database type yields the OleDb provider, and the
                // password is added again on read.
                Assert.Equal(Provider.OleDb, LocalConfiguration.SqlManagerProvider);
                Assert.Equal(withPassword, LocalConfiguration.SqlManagerConnectionString);
                // The appended password is built from the product name followed by its major
                // version.
                Assert.EndsWith("Jet OLEDB:Database Password=" + Common.GetProductName() + Common.GetProductVersionMajor() + ";", withPassword);
            });
        }

        [Fact]
        public void LocalConfigurationThatCantBeReadStopsTheStart()
        {
            WithLocalConfigurationRestored(() =>
            {
                // A missing file leaves IsInitialized false.
                LocalConfiguration.Open(Path.Combine(database.Folder, "fehlt.ini"));
                Assert.False(LocalConfiguration.IsInitialized);

                string broken = Path.Combine(database.Folder, "defekt.ini");
                // Swapping the stored DatabaseType for a value the reader doesn't accept also
                // leaves IsInitialized false.
                File.WriteAllText(broken, File.ReadAllText(database.IniFile).Replace("<DatabaseType>2</DatabaseType>", "<DatabaseType>7</DatabaseType>"));
                LocalConfiguration.Open(broken);
                Assert.False(LocalConfiguration.IsInitialized);
            });
        }

        [Fact]
        public void DatabaseConnectionCheck()
        {
            // Without arguments the check uses the configured connection; a server database that
            // doesn't exist fails the check.
            Assert.True(SqlManager.ConnectionValid());
            Assert.False(SqlManager.ConnectionValid(Provider.SqlClient, "Server=localhost;Database=PostbookFehlt;Integrated Security=True;"));
        }

        [Fact]
        public void FirstRunSetupIsStoredAndReadAtTheNextStart()
        {
            // First year, person mode and first-run date are kept so finally can put the database
            // back as it was.
            int firstYear = GlobalConfiguration.FirstYear;
            bool referToPerson = GlobalConfiguration.ReferToPerson;
            DateTime? firstRunDateTime = ApplicationInfo.FirstRunDateTime;
            try
            {
                // WindowStart: first run date, then the choice of the first-run setup (with or without persons)
                ApplicationInfo.FirstRunDateTime = DateTime.Now;
                Assert.True(ApplicationInfo.Update());
                GlobalConfiguration.FirstYear = DateTime.Now.Year;
                // The flag is flipped, so the reread shows a real change rather than an unchanged
                // default.
                GlobalConfiguration.ReferToPerson = !referToPerson;
                Assert.True(GlobalConfiguration.Update(ApplicationInfo.LicenseLevel));
                ApplicationInfo.FirstRunSetupRequired = false;
                Assert.True(ApplicationInfo.Update());

                // Both stores are reopened from the database, as at the next start, before the
                // stored values are compared.
                ApplicationInfo.Open(LocalConfiguration.SqlManagerProvider, LocalConfiguration.SqlManagerConnectionString);
                GlobalConfiguration.Open(ApplicationInfo.LicenseLevel);
                Assert.True(ApplicationInfo.IsInitialized && GlobalConfiguration.IsInitialized);
                Assert.False(ApplicationInfo.FirstRunSetupRequired);
                // Only the date is compared, which doesn't depend on how precisely the time is
                // stored.
                Assert.Equal(DateTime.Today, ApplicationInfo.FirstRunDateTime.Value.Date);
                Assert.Equal(DateTime.Now.Year, GlobalConfiguration.FirstYear);
                Assert.Equal(!referToPerson, GlobalConfiguration.ReferToPerson);
            }
            finally
            {
                GlobalConfiguration.FirstYear = firstYear;
                GlobalConfiguration.ReferToPerson = referToPerson;
                GlobalConfiguration.Update(ApplicationInfo.LicenseLevel);
                ApplicationInfo.FirstRunSetupRequired = true;
                ApplicationInfo.FirstRunDateTime = firstRunDateTime;
                ApplicationInfo.Update();
                // When there was no first-run date before, the row's S_VALUE is also set back to
                // NULL with SQL.
                if (firstRunDateTime == null) SqlManager.GetNonQueryCommandResult("UPDATE T_APPLICATION_INFO SET S_VALUE = NULL WHERE TITLE = 'FirstRunDateTime'");
                ApplicationInfo.Open(LocalConfiguration.SqlManagerProvider, LocalConfiguration.SqlManagerConnectionString);
            }
        }

        [Fact]
        public void ApplicationInfoIsNotReadFromAMissingDatabaseNorSavedWithoutLicenceLevel()
        {
            LicenseLevel licenseLevel = ApplicationInfo.LicenseLevel;
            try
            {
                // A connection string to a database that doesn't exist leaves ApplicationInfo
                // uninitialized.
                ApplicationInfo.Open(Provider.SqlClient, "Server=localhost;Database=PostbookFehlt;Integrated Security=True;");
                Assert.False(ApplicationInfo.IsInitialized);

                ApplicationInfo.Open(LocalConfiguration.SqlManagerProvider, LocalConfiguration.SqlManagerConnectionString);
                // With the licence level Undefined, Update refuses to save and returns false.
                ApplicationInfo.LicenseLevel = LicenseLevel.Undefined;
                Assert.False(ApplicationInfo.Update());
            }
            finally
            {
                ApplicationInfo.LicenseLevel = licenseLevel;
                // The stored application info is read again after the level is put back, so later
                // tests start from the database state.
                ApplicationInfo.Open(LocalConfiguration.SqlManagerProvider, LocalConfiguration.SqlManagerConnectionString);
            }
        }

        [Fact]
        public void GlobalSettingsAreSavedAndReadBack()
        {
            // Text, prefix, integer, Boolean and day-count settings go through one save and
            // reread.
            SaveGlobalSettings(new Dictionary<string, object> { { "CustomerName", "Testkunde GmbH" }, { "PrefixInboxID", "EX-" }, { "FirstInboxID", 100 }, { "EnforceCategory", true }, { "DaysResubmission", 14 } });
        }

        [Fact]
        public void GlobalSettingsPropertiesAreSavedAndReadBack()
        {
            // A mail property is saved with its enable flag, title, input mode (an enum value) and
            // searchable flag.
            SaveGlobalSettings(new Dictionary<string, object> { { "EnableMailPropertyText01", true }, { "TitleMailPropertyText01", "Aktenzeichen" }, { "InputModeMailPropertyText01", InputMode.DropDownList }, { "IsSearchableMailPropertyText01", true } });
        }

        [Fact]
        public void GlobalSettingsTitlesAreSavedAndReadBack()
        {
            SaveGlobalSettings(new Dictionary<string, object> { { "TitleEntryDateInbox", "Eingegangen am" }, { "TitleRedirector", "Weiterleitende Stelle" } });
        }

        [Fact]
        public void GlobalSettingsAdditionalResourcesAreSavedAndReadBack()
        {
            SaveGlobalSettings(new Dictionary<string, object> { { "EnableAdditionalResource01", true }, { "TitleAdditionalResource01", "Akte" }, { "UrlAdditionalResource01", "http://localhost/akte" } });
        }

        [Fact]
        public void GlobalSettingsWithInvalidValuesAreNotSaved()
        {
            int daysResubmission = GlobalConfiguration.DaysResubmission;
            try
            {
                // Zero days is not a valid resubmission interval: IsValid turns false and Update
                // saves nothing.
                GlobalConfiguration.DaysResubmission = 0;
                Assert.False(GlobalConfiguration.IsValid);
                Assert.False(GlobalConfiguration.Update(ApplicationInfo.LicenseLevel));
                // WindowSettings then reopens the stored settings
                GlobalConfiguration.Open(ApplicationInfo.LicenseLevel);
                // Reopening gives back the stored value, which shows the invalid one was never
                // written.
                Assert.Equal(daysResubmission, GlobalConfiguration.DaysResubmission);

                Assert.False(GlobalConfiguration.Update(LicenseLevel.Undefined));
            }
            finally
            {
                // Only memory needs restoring, because no Update in this test succeeded.
                GlobalConfiguration.DaysResubmission = daysResubmission;
            }
        }

        [Fact]
        public void OleDbCommandsGetPositionalParameters()
        {
            SqlManager manager = new SqlManager(Provider.SqlClient, LocalConfiguration.SqlManagerConnectionString);
            string sql = "UPDATE T_APPLICATION_INFO SET S_VALUE = @PARAM01 WHERE TITLE = @PARAM02";
            // ConvertCommandText rewrites the SQL through ref: under SqlClient the named @PARAM
            // markers stay as written.
            manager.ConvertCommandText(ref sql);
            Assert.Equal("UPDATE T_APPLICATION_INFO SET S_VALUE = @PARAM01 WHERE TITLE = @PARAM02", sql);

            manager.Provider = Provider.OleDb;
            manager.ConvertCommandText(ref sql);
            // Under OleDb each marker becomes a positional "?", so parameters must be supplied in
            // the order their markers appear.
            Assert.Equal("UPDATE T_APPLICATION_INFO SET S_VALUE = ? WHERE TITLE = ?", sql);
        }

        [Fact]
        public void DataTableIsReadAndFailsOnError()
        {
            // The @PARAM01 parameter is bound by name, and the DaysEvaluation row is expected to
            // hold the text "30" in the fixture database.
            DataTable table = SqlManager.GetDataTable("SELECT S_VALUE FROM T_GLOBAL_CONFIGURATION WHERE TITLE = @PARAM01",
                new List<CommandParameter> { new CommandParameter("@PARAM01", DbType.String, "DaysEvaluation") });
            Assert.Equal("30", Assert.Single(table.Rows.Cast<DataRow>())["S_VALUE"]);

            // a query that fails is an error (the exports show it), not a table without rows
            Assert.ThrowsAny<Exception>(() => SqlManager.GetDataTable("SELECT S_VALUE FROM T_FEHLT"));
        }

        [Fact]
        public void PasswordEncryptionRoundTrip()
        {
            string cipher = Common.EncryptRijndael("geheim-ä1");
            Assert.NotEqual("geheim-ä1", cipher);
            // The cipher differs from the input and decrypts back to it, including the non-ASCII
            // character.
            Assert.Equal("geheim-ä1", Common.DecryptRijndael(cipher));
            // a password stored before encryption was enabled is read as it is
            Assert.Equal("geheim", Common.DecryptRijndael("geheim"));
            // The SHA-1 result is written as uppercase hex byte pairs joined by hyphens, the form
            // BitConverter.ToString gives.
            Assert.Equal("9F-04-F4-1A-84-85-14-16-20-50-E3-D6-8C-1A-7A-BB-44-1D-C2-B5", Common.EncryptSHA1("abc"));
        }

        [Fact]
        public void StoredFlagsAreReadAsBooleans()
        {
            // Flags may arrive as the strings "1" and "0" or as bool, and both forms are read.
            Assert.True(Common.Convert01ObjectToBoolean("1"));
            Assert.False(Common.Convert01ObjectToBoolean("0"));
            Assert.True(Common.Convert01ObjectToBoolean(true));
        }

        [Fact]
        public void AccessConnectionStringGetsTheDatabasePasswordAndPath()
        {
            string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=%COMMON_APP_DATA_PATH%\postbook.mdb;";
            // The password is appended as a Jet OLEDB:Database Password entry after the existing
            // parts.
            string withPassword = Common.MSJetConnectionStringSetDatabasePassword(connectionString, "Postbuch5");
            Assert.Equal(connectionString + "Jet OLEDB:Database Password=Postbuch5;", withPassword);
            // Setting a password on a string that already has one replaces it rather than adding a
            // second, and the value is cut to 20 characters. For example,
            // "PostbuchPostbuchPostbuch6" becomes "PostbuchPostbuchPost".
            Assert.Equal(connectionString + "Jet OLEDB:Database Password=PostbuchPostbuchPost;", Common.MSJetConnectionStringSetDatabasePassword(withPassword, "PostbuchPostbuchPostbuch6"));
            // %COMMON_APP_DATA_PATH% in Data Source is replaced by GetApplicationDataPath, and the
            // password entry doesn't become part of the path.
            Assert.Equal(Common.GetApplicationDataPath() + @"\postbook.mdb", Common.GetMSJetDatabasePath(withPassword));
        }

        [Fact]
        public void DatabaseBackupAndRestore()
        {
            string customerName = GlobalConfiguration.CustomerName;
            Assert.Equal("Postbook", Common.GetMSSqlServerDatabaseName());
            // The file name is the database name, "_backup_" and a timestamp down to the second,
            // so repeated runs don't collide.
            string file = Common.GetMSSqlServerDatabaseName() + "_backup_" + DateTime.Now.ToString("yyyy_MM_dd_HHmmss") + ".bak";
            Assert.Equal(ReturnValue.NoError, Common.MSSqlServerBackupDatabase(file, "Datenbank-Sicherung Postbuch vor Datenbank-Update"));
            // A bare file name is written into the fixture folder.
            Assert.True(File.Exists(Path.Combine(database.Folder, file)));

            // The customer name is changed after the backup in exactly one row, so the restore can
            // be seen to bring the old value back.
            Assert.Equal(1, SqlManager.GetNonQueryCommandResult("UPDATE T_GLOBAL_CONFIGURATION SET S_VALUE = 'nach Sicherung' WHERE TITLE = 'CustomerName'"));
            Assert.Equal(ReturnValue.NoError, Common.MSSqlServerRestoreDatabase(null, file));
            // Settings are reopened after the restore, because the values in memory still hold the
            // name from before.
            GlobalConfiguration.Open(ApplicationInfo.LicenseLevel);
            Assert.True(GlobalConfiguration.IsInitialized);
            Assert.Equal(customerName, GlobalConfiguration.CustomerName);

            // A backup into a folder that doesn't exist returns UndefinedError instead of
            // throwing.
            Assert.Equal(ReturnValue.UndefinedError, Common.MSSqlServerBackupDatabase(Path.Combine("fehlt", file), string.Empty));
        }

        [Fact]
        public void ExecuteScript()
        {
            string customerName = GlobalConfiguration.CustomerName;
            string script = Path.Combine(database.Folder, "skript.sql");
            try
            {
                // The batches are split at GO lines and run in order: the second appends " 2" to
                // what the first wrote, which gives "Skript 2".
                File.WriteAllText(script, "UPDATE T_GLOBAL_CONFIGURATION SET S_VALUE = 'Skript' WHERE TITLE = 'CustomerName'\r\nGO\r\nUPDATE T_GLOBAL_CONFIGURATION SET S_VALUE = S_VALUE + ' 2' WHERE TITLE = 'CustomerName'\r\nGO\r\n");
                Assert.Equal(ReturnValue.NoError, Common.MSSqlServerExecuteScript(script));
                GlobalConfiguration.Open(ApplicationInfo.LicenseLevel);
                Assert.Equal("Skript 2", GlobalConfiguration.CustomerName);

                File.WriteAllText(script, "UPDATE T_FEHLT SET S_VALUE = 'x'\r\nGO\r\n");
                // A batch that names a missing table makes the call return UndefinedError.
                Assert.Equal(ReturnValue.UndefinedError, Common.MSSqlServerExecuteScript(script));
            }
            finally
            {
                // The script changed the name directly in the table, so the old value is set and
                // saved back.
                GlobalConfiguration.CustomerName = customerName;
                GlobalConfiguration.Update(ApplicationInfo.LicenseLevel);
            }
        }
    }
}
