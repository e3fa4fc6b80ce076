/*
 * Holds the application's database-wide settings in static state, loading them from the rows of
 * T_APPLICATION_INFO and writing them back one row per setting. Open must run first: it fills the
 * fields, checks that every row was recognised and that IsValid holds, and only then sets
 * IsInitialized. Callers can change values through the setters and then call Update. Update will
 * not write while IsValid is false, and it reports failure by returning false rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Postbook.Data;

namespace Postbook.Configuration
{
    public static class ApplicationInfo
    {
        private static string databaseRevision;
        public static string DatabaseRevision
        {
            get
            {
                return databaseRevision;
            }
            set
            {
                databaseRevision = value;
            }
        }

        private static DateTime? firstRunDateTime;
        public static DateTime? FirstRunDateTime
        {
            get
            {
                return firstRunDateTime;
            }
            set
            {
                firstRunDateTime = value;
            }
        }

        private static bool firstRunSetupRequired;
        public static bool FirstRunSetupRequired
        {
            get
            {
                return firstRunSetupRequired;
            }
            set
            {
                firstRunSetupRequired = value;
            }
        }

        private static LicenseLevel licenseLevel;
        public static LicenseLevel LicenseLevel
        {
            get
            {
                return licenseLevel;
            }
            set
            {
                licenseLevel = value;
            }
        }

        /// <summary>
        /// Set only by Open: true after a complete, valid load and false after any failure in it.
        /// </summary>
        private static bool isInitialized;
        public static bool IsInitialized
        {
            get
            {
                return isInitialized;
            }
        }

        /// <summary>
        /// Requires a revision other than the empty string and a license level other than
        /// Undefined. Open clears the revision before reading, so a table without a
        /// DatabaseRevision row leaves this false.
        /// </summary>
        public static bool IsValid
        {
            get
            {
                if (databaseRevision == string.Empty || licenseLevel == LicenseLevel.Undefined)
                { return false; }
                return true;
            }
        }

        /// <summary>
        /// The connection string is unmasked before use. Every failure is swallowed here, including
        /// the two explicit checks below, so callers learn the outcome only through IsInitialized.
        /// </summary>
        public static void Open(Provider Provider, string ConnectionString)
        {
            SqlManager manager = new SqlManager(Provider, SqlManager.UnmaskConnectionString(ConnectionString));
            DbConnection connection = manager.GetNewConnection();

            try
            {
                // Cleared before reading so that a missing DatabaseRevision row is caught by
                // IsValid instead of keeping the value from an earlier call.
                databaseRevision = string.Empty;

                connection.Open();
                string commandText = "SELECT TITLE, S_VALUE FROM T_APPLICATION_INFO";
                // The reader is opened with CommandBehavior.CloseConnection, so closing the reader
                // also closes the connection.
                DbDataReader reader = manager.GetNewCommand(commandText, connection).ExecuteReader(CommandBehavior.CloseConnection);
                int itemCount = 0;
                int addedCount = 0;
                while (reader.Read())
                {
                    // Every row raises both counters, and an unrecognised TITLE takes addedCount
                    // back down in the default branch. For example, 5 rows with one unknown title
                    // give itemCount 5 and addedCount 4, and the check after the loop then rejects
                    // the whole load.
                    itemCount++;
                    addedCount++;
                    switch (reader["TITLE"].ToString())
                    {
                        case "DatabaseRevision":
                            databaseRevision = reader["S_VALUE"].ToString();
                            break;
                        case "FirstRunDateTime":
                            if (reader["S_VALUE"] != DBNull.Value)
                                firstRunDateTime = Convert.ToDateTime(reader["S_VALUE"]);
                            else
                                firstRunDateTime = null;
                            break;
                        case "FirstRunSetupRequired":
                            firstRunSetupRequired = Common.Convert01ObjectToBoolean(reader["S_VALUE"]);
                            break;
                        case "LicenseLevel":
                            // Enum.Parse accepts either a member name or its numeric value, and
                            // the numeric value is the form Update writes.
                            licenseLevel = (LicenseLevel)Enum.Parse(typeof(LicenseLevel), reader["S_VALUE"].ToString());
                            break;
                        default:
                            addedCount--;
                            break;
                    }
                }
                reader.Close();
                manager.CloseConnection(ref connection);

                if (itemCount != addedCount)
                    throw new Exception();
                if (!IsValid)
                    throw new Exception();

                isInitialized = true;
            }
            catch
            {
                isInitialized = false;
                if (connection != null)
                    manager.CloseConnection(ref connection);
            }
        }
        /// <summary>
        /// Returns true only when every setting row was updated; invalid state, a missing row or
        /// any exception yields false.
        /// </summary>
        public static bool Update()
        {
            try
            {
                if (!ApplicationInfo.IsValid)
                    throw new Exception();

                // Each setting is stored as text. FirstRunSetupRequired is stored as 1 or 0, which
                // Open reads back through Common.Convert01ObjectToBoolean. LicenseLevel is stored
                // as its numeric value, so a member with value 2 is stored as "2".
                Dictionary<string, string> dict = new Dictionary<string, string> {
                    { "DatabaseRevision", ApplicationInfo.DatabaseRevision },
                    { "FirstRunDateTime", ApplicationInfo.FirstRunDateTime.ToString() },
                    { "FirstRunSetupRequired", ApplicationInfo.FirstRunSetupRequired ? "1" : "0" },
                    { "LicenseLevel", Convert.ToInt16(ApplicationInfo.LicenseLevel).ToString() }
                };

                foreach (var item in dict)
                {
                    if (String.IsNullOrEmpty(item.Key))
                        throw new Exception();

                    string commandText = "UPDATE T_APPLICATION_INFO SET S_VALUE = @PARAM01 WHERE TITLE = @PARAM02";

                    List<CommandParameter> commandParameters = new List<CommandParameter>();
                    commandParameters.Add(new CommandParameter("@PARAM01", DbType.String, item.Value));
                    commandParameters.Add(new CommandParameter("@PARAM02", DbType.String, item.Key));
                    // Each key is written by its own command and must affect exactly one row. If a
                    // TITLE row is missing or duplicated, the loop stops and the method returns
                    // false.
                    if (SqlManager.GetNonQueryCommandResult(commandText, commandParameters) != 1)
                        throw new Exception();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
