using System;
using System.Collections.Generic;
using System.Data;
using Postbook.Configuration;
using Postbook.Data;

namespace Postbook.Definitions
{
    /// <summary>
    /// Provides a series of method to access and modify preset-mail subject data in database.
    /// </summary>
    public static class PresetSubjectDB
    {
        #region methods

        /// <summary>
        /// Adds a new preset-mail subject to database.
        /// </summary>
        /// <param name="Item">The preset-mail subject to add.</param>
        /// <returns>Returns no error if successful, otherwise an error.</returns>
        public static ReturnValue AddNew(PresetSubjectItem Item)
        {
            //check if object has been instantiated
            if (Item == null)
            {
                // A null item is reported as UndefinedError without touching the database.
                return ReturnValue.UndefinedError;
            }

            //check for validation result errors
            ReturnValue tmp = Item.ValidationResult;

            // Any validation error is returned unchanged, so the insert runs only for items whose
            // ValidationResult is NoError.
            if (tmp != ReturnValue.NoError) { return tmp; }

            try
            {
                //prepare command parameters
                List<CommandParameter> commandParameters = new List<CommandParameter>();
                string commandText = "INSERT INTO T_PRESET_SUBJECT (SUBJECT) VALUES (@PARAM01)";

                //set command parameters
                commandParameters.Add(new CommandParameter("@PARAM01", DbType.String, Item.Subject));

                // Exactly one inserted row counts as success. Any other count becomes an
                // exception, which the catch below reports as UndefinedError.
                if (SqlManager.GetNonQueryCommandResult(commandText, commandParameters) != 1) { throw new Exception(); }

                return ReturnValue.NoError;
            }
            catch
            {
                // Every failure, including database exceptions, collapses into UndefinedError, so
                // callers cannot tell causes apart.
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Gets a preset-mail subject from database.
        /// </summary>
        /// <param name="PresetSubjectID">The ID of the preset-mail subject to get.</param>
        /// <returns>Returns the preset-mail subject if successful, otherwise null.</returns>
        public static PresetSubjectItem Open(int PresetSubjectID)
        {
            try
            {
                // ID 0 is treated as no record and yields null without a query.
                if (PresetSubjectID == 0) { throw new Exception(); }

                List<CommandParameter> commandParameters = new List<CommandParameter>();
                string commandText = "SELECT * FROM T_PRESET_SUBJECT WHERE PRESET_SUBJECTID = @PARAM01";

                commandParameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PresetSubjectID));

                // The using covers only the following if statement, so the reader is disposed both
                // after a match and before the throw for an empty result.
                using (System.Data.Common.DbDataReader reader = SqlManager.GetDataReader(commandText, commandParameters))

                if (reader.HasRows)
                {
                    // Only the first row is read; the ID is expected to match at most one record.
                    reader.Read();

                    PresetSubjectItem item = new PresetSubjectItem();

                    item.PresetSubjectID = Convert.ToInt32(reader["PRESET_SUBJECTID"]);
                    item.Subject = reader["SUBJECT"].ToString();

                    reader.Close();

                    return item;
                }

                throw new Exception();
            }
            catch
            {
                // Any failure, including no matching row, is returned as null rather than thrown.
                return null;
            }
        }

        /// <summary>
        /// Updates a preset-mail subject in database.
        /// </summary>
        /// <param name="Item">The preset-mail subject to update.</param>
        /// <returns>Returns no error if successful, otherwise an error.</returns>
        public static ReturnValue Update(PresetSubjectItem Item)
        {
            //check if object has been instantiated
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }

            //check for validation result errors
            ReturnValue tmp = Item.ValidationResult;

            // Validation errors are returned as-is, before any database call.
            if (tmp != ReturnValue.NoError) { return tmp; }

            try
            {
                //prepare command parameters
                List<CommandParameter> commandParameters = new List<CommandParameter>();
                string commandText = "UPDATE T_PRESET_SUBJECT SET SUBJECT = @PARAM01 WHERE PRESET_SUBJECTID = @PARAM02";

                //set command parameters
                commandParameters.Add(new CommandParameter("@PARAM01", DbType.String, Item.Subject));
                commandParameters.Add(new CommandParameter("@PARAM02", DbType.Int32, Item.PresetSubjectID));

                // Exactly one updated row counts as success. A PresetSubjectID with no matching
                // row yields UndefinedError.
                if (SqlManager.GetNonQueryCommandResult(commandText, commandParameters) != 1) { throw new Exception(); }

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Deletes a preset-mail subject from database.
        /// </summary>
        /// <param name="Item">The preset-mail subject to delete.</param>
        /// <returns>Returns no error if successful, otherwise an error.</returns>
        public static ReturnValue Delete(PresetSubjectItem Item)
        {
            //check if object has been instantiated
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }

            try
            {
                //prepare command parameters
                List<CommandParameter> commandParameters = new List<CommandParameter>();
                string commandText = "DELETE FROM T_PRESET_SUBJECT WHERE PRESET_SUBJECTID = @PARAM01";

                //set command parameters
                commandParameters.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.PresetSubjectID));

                // Deletion is keyed on PresetSubjectID only, with no validation first. Zero or
                // several affected rows are reported as UndefinedError.
                if (SqlManager.GetNonQueryCommandResult(commandText, commandParameters) != 1) { throw new Exception(); }

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Gets a list of preset-mail subjects from database.
        /// </summary>
        /// <param name="Query">The query to filter the preset-mail subjects.</param>
        /// <param name="ExtendedSearch">Value indicating whether to use extended search capabilities or not.</param>
        /// <returns>Returns a list of preset-mail subjects if successful, otherwise an empty list.</returns>
        public static List<IBasicItem> GetItems(string Query, bool ExtendedSearch)
        {
            List<IBasicItem> result = new List<IBasicItem>();

            try
            {
                List<CommandParameter> commandParameters = new List<CommandParameter>();
                // (1 = 1) lets the optional filter be appended uniformly with " AND ...".
                string commandText = "SELECT PRESET_SUBJECTID FROM T_PRESET_SUBJECT WHERE (1 = 1)";

                if (!string.IsNullOrEmpty(Query))
                {
                    // Wraps the query in wildcards and maps each "*" to the database wildcard W
                    // from LocalConfiguration.DBSqlWildcard, so "ab*c" becomes W + "ab" + W + "c"
                    // + W. A null or empty query skips the filter and lists all rows.
                    Query = LocalConfiguration.DBSqlWildcard + Query.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;

                    if (!ExtendedSearch)
                    {
                        commandText += " AND (SUBJECT LIKE @PARAM01)";

                        commandParameters.Add(new CommandParameter("@PARAM01", DbType.String, Query));
                    }
                    else
                    {
                        commandText += " AND (SUBJECT LIKE @PARAM01)";

                        commandParameters.Add(new CommandParameter("@PARAM01", DbType.String, Query));
                    }
                }

                commandText += " ORDER BY SUBJECT";

                System.Data.Common.DbDataReader reader = SqlManager.GetDataReader(commandText, commandParameters);

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // Each ID is loaded through Open, costing one extra query per row. A row
                        // that Open cannot load is added as null.
                        IBasicItem item = Open(Convert.ToInt32(reader["PRESET_SUBJECTID"]));
                        result.Add(item);
                        item = null;
                    }
                }

                reader.Close();
            }
            catch
            {
            }

            // Returns whatever was collected before a failure, so after an error the list may be
            // partial or empty.
            return result;
        }

        /// <summary>
        /// Gets the amount of preset-mail subjects in database.
        /// </summary>
        /// <param name="Query">The query to filter the preset-mail subjects.</param>
        /// <param name="ExtendedSearch">Value indicating whether to use extended search capabilities or not.</param>
        /// <returns>Returns the amount of preset-mail subjects if successful, otherwise -1.</returns>
        public static int GetItemsCount(string Query, bool ExtendedSearch)
        {
            // -1 stays the result when the count query fails.
            int result = -1;

            try
            {
                List<CommandParameter> commandParameters = new List<CommandParameter>();
                string commandText = "SELECT COUNT(1) AS ANZAHL FROM T_PRESET_SUBJECT WHERE (1 = 1)";

                if (!string.IsNullOrEmpty(Query))
                {
                    // Same wildcard transform as GetItems, so counts and lists agree for the same
                    // arguments.
                    Query = LocalConfiguration.DBSqlWildcard + Query.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;

                    if (!ExtendedSearch)
                    {
                        commandText += " AND (SUBJECT LIKE @PARAM01)";

                        commandParameters.Add(new CommandParameter("@PARAM01", DbType.String, Query));
                    }
                    else
                    {
                        commandText += " AND (SUBJECT LIKE @PARAM01)";

                        commandParameters.Add(new CommandParameter("@PARAM01", DbType.String, Query));
                    }
                }

                result = Convert.ToInt32(SqlManager.GetScalarCommandResult(commandText, commandParameters));
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Gets the latest used preset-mail subject ID in database.
        /// </summary>
        /// <returns>Returns a preset-mail subject ID if successful, otherwise 0.</returns>
        public static int GetLatestPresetSubjectID()
        {
            // Not wrapped in try/catch: failures from the query or the conversion reach the
            // caller.
            return Convert.ToInt32(SqlManager.GetScalarCommandResult("SELECT MAX(PRESET_SUBJECTID) AS MAXIMUM FROM T_PRESET_SUBJECT"));
        }

        #endregion
    }
}
