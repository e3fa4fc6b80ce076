/*
 * Stores, loads and deletes preset-mail records in the T_PRESET_MAIL table by turning
 * PresetMailItem objects into parameterised SQL that SqlManager runs, and turning result rows back
 * into items. Each method builds its own command text and its own list of positional @PARAMnn
 * parameters, so calls share no state and need no set order. Failures are caught inside each
 * method and reported as a ReturnValue code, a null item or -1 rather than thrown. The column
 * mapping appears once for writing and twice, identically, for reading, so any change to a column
 * must be made in all three places. The age-based delete reads the configured database type to
 * choose the SQL dialect for its date test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Postbook.Data;

namespace Postbook.Definitions
{
    /// <summary>
    /// Provides a series of method to access and modify preset-mail data in database.
    /// </summary>
    public static class PresetMailDB
    {
        #region methods

        /// <summary>
        /// Adds a new preset-mail to database.
        /// </summary>
        /// <param name="Item">The preset-mail to add.</param>
        /// <returns>Returns no error if successful, otherwise an error.</returns>
        public static ReturnValue AddNew(PresetMailItem Item)
        {
            //check if object has been instantiated
            if (Item == null)
            {
                // A null item returns UndefinedError before validation runs, because reading
                // ValidationResult on null would throw outside the try block.
                return ReturnValue.UndefinedError;
            }

            //check for validation result errors
            ReturnValue tmp = Item.ValidationResult;

            // Any validation code other than NoError is passed back unchanged, so callers can tell
            // a validation failure apart from a database failure, which comes back as
            // UndefinedError.
            if (tmp != ReturnValue.NoError) { return tmp; }

            // From here on, the command building and its execution sit inside the try, so a
            // failure at any step becomes UndefinedError instead of an exception.
            try
            {
                //prepare command parameters
                List<CommandParameter> commandParameters = new List<CommandParameter>();
                // Columns and placeholders are matched by position: the first column takes
                // @PARAM01 and the 31st, TIME_STAMP, takes @PARAM31. PRESET_MAILID is not in the
                // list, so this insert never supplies it; Open reads it back from the row. Adding
                // a column needs a placeholder here and a parameter below, both at the same
                // position.
                string commandText = "INSERT INTO T_PRESET_MAIL (UID, SUBTYPE, INTERNAL, SALUTATION, LASTNAME, FIRSTNAME, CONTACTPERSON, " +
                    "STREET, DISTRICT, POSTALCODE, CITY, COUNTRY, SUBJECT, INTERNALDATE, PBOOL01, PBOOL02, PBOOL03, PBOOL04, PDATE01, PDATE02, " +
                    "PDATE03, PDATE04, PNUM01, PNUM02, PNUM03, PNUM04, PTEXT01, PTEXT02, PTEXT03, PTEXT04, TIME_STAMP) VALUES (@PARAM01, @PARAM02, " +
                    "@PARAM03, @PARAM04, @PARAM05, @PARAM06, @PARAM07, @PARAM08, @PARAM09, @PARAM10, @PARAM11, @PARAM12, @PARAM13, @PARAM14, @PARAM15, " +
                    "@PARAM16, @PARAM17, @PARAM18, @PARAM19, @PARAM20, @PARAM21, @PARAM22, @PARAM23, @PARAM24, @PARAM25, @PARAM26, @PARAM27, @PARAM28, " +
                    "@PARAM29, @PARAM30, @PARAM31)";

                //set command parameters
                commandParameters.Add(new CommandParameter("@PARAM01", DbType.Guid, Item.UID));
                // Mode is written to SUBTYPE as a 16-bit integer through Convert.ToInt16; Open
                // casts the stored value straight back to Mode, so the two conversions must stay
                // consistent.
                commandParameters.Add(new CommandParameter("@PARAM02", DbType.Int16, Convert.ToInt16(Item.Mode)));
                // Internal is written the same way as Mode and read back by the same kind of
                // direct cast.
                commandParameters.Add(new CommandParameter("@PARAM03", DbType.Int16, Convert.ToInt16(Item.Internal)));
                commandParameters.Add(new CommandParameter("@PARAM04", DbType.String, Item.Salutation));
                commandParameters.Add(new CommandParameter("@PARAM05", DbType.String, Item.LastName));
                commandParameters.Add(new CommandParameter("@PARAM06", DbType.String, Item.FirstName));
                commandParameters.Add(new CommandParameter("@PARAM07", DbType.String, Item.ContactPerson));
                commandParameters.Add(new CommandParameter("@PARAM08", DbType.String, Item.Street));
                commandParameters.Add(new CommandParameter("@PARAM09", DbType.String, Item.District));
                commandParameters.Add(new CommandParameter("@PARAM10", DbType.String, Item.PostalCode));
                commandParameters.Add(new CommandParameter("@PARAM11", DbType.String, Item.City));
                commandParameters.Add(new CommandParameter("@PARAM12", DbType.String, Item.Country));
                commandParameters.Add(new CommandParameter("@PARAM13", DbType.String, Item.Subject));
                // Nullable dates get an explicit null parameter value when they are empty.
                // Otherwise only the date part is kept, so a value at 15:42 is stored as midnight
                // of the same day.
                if (Item.InternalDate != null)
                {
                    commandParameters.Add(new CommandParameter("@PARAM14", DbType.Date, Item.InternalDate.Value.Date));
                }
                else
                {
                    commandParameters.Add(new CommandParameter("@PARAM14", DbType.Date, null));
                }
                // The four boolean slots are written without a null branch. Open reads them with
                // Convert.ToBoolean and no DBNull check, so a row holding null here cannot be
                // opened.
                commandParameters.Add(new CommandParameter("@PARAM15", DbType.Boolean, Item.PropertyBoolean01));
                commandParameters.Add(new CommandParameter("@PARAM16", DbType.Boolean, Item.PropertyBoolean02));
                commandParameters.Add(new CommandParameter("@PARAM17", DbType.Boolean, Item.PropertyBoolean03));
                commandParameters.Add(new CommandParameter("@PARAM18", DbType.Boolean, Item.PropertyBoolean04));
                // The same null-or-date-only pattern used for INTERNALDATE repeats for PDATE01 to
                // PDATE04, which take @PARAM19 to @PARAM22.
                if (Item.PropertyDate01 != null)
                {
                    commandParameters.Add(new CommandParameter("@PARAM19", DbType.Date, Item.PropertyDate01.Value.Date));
                }
                else
                {
                    commandParameters.Add(new CommandParameter("@PARAM19", DbType.Date, null));
                }
                if (Item.PropertyDate02 != null)
                {
                    commandParameters.Add(new CommandParameter("@PARAM20", DbType.Date, Item.PropertyDate02.Value.Date));
                }
                else
                {
                    commandParameters.Add(new CommandParameter("@PARAM20", DbType.Date, null));
                }
                if (Item.PropertyDate03 != null)
                {
                    commandParameters.Add(new CommandParameter("@PARAM21", DbType.Date, Item.PropertyDate03.Value.Date));
                }
                else
                {
                    commandParameters.Add(new CommandParameter("@PARAM21", DbType.Date, null));
                }
                if (Item.PropertyDate04 != null)
                {
                    commandParameters.Add(new CommandParameter("@PARAM22", DbType.Date, Item.PropertyDate04.Value.Date));
                }
                else
                {
                    commandParameters.Add(new CommandParameter("@PARAM22", DbType.Date, null));
                }
                // Numbers go in as doubles without a null branch; Open turns a DBNull in any PNUM
                // column back into a null number.
                commandParameters.Add(new CommandParameter("@PARAM23", DbType.Double, Item.PropertyNumber01));
                commandParameters.Add(new CommandParameter("@PARAM24", DbType.Double, Item.PropertyNumber02));
                commandParameters.Add(new CommandParameter("@PARAM25", DbType.Double, Item.PropertyNumber03));
                commandParameters.Add(new CommandParameter("@PARAM26", DbType.Double, Item.PropertyNumber04));
                // Free-text slots are passed as they are; Open turns a DBNull in these columns
                // into string.Empty rather than null.
                commandParameters.Add(new CommandParameter("@PARAM27", DbType.String, Item.PropertyText01));
                commandParameters.Add(new CommandParameter("@PARAM28", DbType.String, Item.PropertyText02));
                commandParameters.Add(new CommandParameter("@PARAM29", DbType.String, Item.PropertyText03));
                commandParameters.Add(new CommandParameter("@PARAM30", DbType.String, Item.PropertyText04));
                // The timestamp is rebuilt from its parts, which drops fractions of a second and
                // leaves the DateTimeKind as Unspecified: 14:05:09.731 becomes 14:05:09. A row
                // stored with a null TIME_STAMP matches neither date test in
                // GetAutoDeletingResult, because SQL comparisons with null are not true.
                if (Item.TimeStamp != null)
                {
                    commandParameters.Add(new CommandParameter("@PARAM31", DbType.DateTime,
                        new DateTime(Item.TimeStamp.Value.Year, Item.TimeStamp.Value.Month, Item.TimeStamp.Value.Day, Item.TimeStamp.Value.Hour,
                        Item.TimeStamp.Value.Minute, Item.TimeStamp.Value.Second)));
                }
                else
                {
                    commandParameters.Add(new CommandParameter("@PARAM31", DbType.DateTime, null));
                }

                // Success means exactly one affected row. Any other count is turned into an
                // exception so that it lands in the catch below and returns UndefinedError.
                if (SqlManager.GetNonQueryCommandResult(commandText, commandParameters) != 1) { throw new Exception(); }

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Gets a preset-mail from database.
        /// </summary>
        /// <param name="PresetMailID">The ID of the preset-mail to get.</param>
        /// <returns>Returns the preset-mail if successful, otherwise null.</returns>
        public static PresetMailItem Open(int PresetMailID)
        {
            // The reader is declared outside the try so that the catch block can close it if
            // mapping fails partway through.
            System.Data.Common.DbDataReader reader = null;

            try
            {
                // An ID of 0 is rejected at once and, like every other failure in this method,
                // ends as a null return.
                if (PresetMailID == 0) { throw new Exception(); }

                List<CommandParameter> commandParameters = new List<CommandParameter>();
                // The columns of SELECT * are read by name below, so their order in the table does
                // not matter. Each named column must exist, or the lookup throws and the method
                // returns null.
                string commandText = "SELECT * FROM T_PRESET_MAIL WHERE PRESET_MAILID = @PARAM01";

                commandParameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PresetMailID));

                reader = SqlManager.GetDataReader(commandText, commandParameters);

                // With no matching row, control falls through to the throw after this block, so an
                // unknown ID also returns null. Only the first row is read.
                if (reader.HasRows)
                {
                    reader.Read();

                    PresetMailItem item = new PresetMailItem();

                    // PRESET_MAILID is converted, while UID, SUBTYPE and INTERNAL are unboxed by
                    // direct cast. Their stored types must match Guid and the underlying types of
                    // Mode and Internal exactly, or the cast throws and null is returned.
                    item.PresetMailID = Convert.ToInt32(reader["PRESET_MAILID"]);
                    item.UID = (Guid)reader["UID"];
                    item.Mode = (Mode)reader["SUBTYPE"];
                    item.Internal = (Internal)reader["INTERNAL"];
                    // Optional text columns map DBNull to string.Empty. Required ones such as
                    // LASTNAME, STREET and SUBJECT call ToString directly, which also gives an
                    // empty string for DBNull.
                    if (reader["SALUTATION"] != DBNull.Value)
                    {
                        item.Salutation = reader["SALUTATION"].ToString();
                    }
                    else
                    {
                        item.Salutation = string.Empty;
                    }
                    item.LastName = reader["LASTNAME"].ToString();
                    if (reader["FIRSTNAME"] != DBNull.Value)
                    {
                        item.FirstName = reader["FIRSTNAME"].ToString();
                    }
                    else
                    {
                        item.FirstName = string.Empty;
                    }
                    if (reader["CONTACTPERSON"] != DBNull.Value)
                    {
                        item.ContactPerson = reader["CONTACTPERSON"].ToString();
                    }
                    else
                    {
                        item.ContactPerson = string.Empty;
                    }
                    item.Street = reader["STREET"].ToString();
                    if (reader["DISTRICT"] != DBNull.Value)
                    {
                        item.District = reader["DISTRICT"].ToString();
                    }
                    else
                    {
                        item.District = string.Empty;
                    }
                    item.PostalCode = reader["POSTALCODE"].ToString();
                    item.City = reader["CITY"].ToString();
                    if (reader["COUNTRY"] != DBNull.Value)
                    {
                        item.Country = reader["COUNTRY"].ToString();
                    }
                    else
                    {
                        item.Country = string.Empty;
                    }
                    item.Subject = reader["SUBJECT"].ToString();
                    // Dates are read back as stored. Rows written by AddNew hold only the date
                    // part, so their time of day is midnight.
                    if (reader["INTERNALDATE"] != DBNull.Value)
                    {
                        item.InternalDate = Convert.ToDateTime(reader["INTERNALDATE"]);
                    }
                    else
                    {
                        item.InternalDate = null;
                    }
                    // There is no DBNull check here: Convert.ToBoolean throws on DBNull, which
                    // sends the whole call to the catch and returns null.
                    item.PropertyBoolean01 = Convert.ToBoolean(reader["PBOOL01"]);
                    item.PropertyBoolean02 = Convert.ToBoolean(reader["PBOOL02"]);
                    item.PropertyBoolean03 = Convert.ToBoolean(reader["PBOOL03"]);
                    item.PropertyBoolean04 = Convert.ToBoolean(reader["PBOOL04"]);
                    if (reader["PDATE01"] != DBNull.Value)
                    {
                        item.PropertyDate01 = Convert.ToDateTime(reader["PDATE01"]);
                    }
                    else
                    {
                        item.PropertyDate01 = null;
                    }
                    if (reader["PDATE02"] != DBNull.Value)
                    {
                        item.PropertyDate02 = Convert.ToDateTime(reader["PDATE02"]);
                    }
                    else
                    {
                        item.PropertyDate02 = null;
                    }
                    if (reader["PDATE03"] != DBNull.Value)
                    {
                        item.PropertyDate03 = Convert.ToDateTime(reader["PDATE03"]);
                    }
                    else
                    {
                        item.PropertyDate03 = null;
                    }
                    if (reader["PDATE04"] != DBNull.Value)
                    {
                        item.PropertyDate04 = Convert.ToDateTime(reader["PDATE04"]);
                    }
                    else
                    {
                        item.PropertyDate04 = null;
                    }
                    if (reader["PNUM01"] != DBNull.Value)
                    {
                        item.PropertyNumber01 = Convert.ToDouble(reader["PNUM01"]);
                    }
                    else
                    {
                        item.PropertyNumber01 = null;
                    }
                    if (reader["PNUM02"] != DBNull.Value)
                    {
                        item.PropertyNumber02 = Convert.ToDouble(reader["PNUM02"]);
                    }
                    else
                    {
                        item.PropertyNumber02 = null;
                    }
                    if (reader["PNUM03"] != DBNull.Value)
                    {
                        item.PropertyNumber03 = Convert.ToDouble(reader["PNUM03"]);
                    }
                    else
                    {
                        item.PropertyNumber03 = null;
                    }
                    if (reader["PNUM04"] != DBNull.Value)
                    {
                        item.PropertyNumber04 = Convert.ToDouble(reader["PNUM04"]);
                    }
                    else
                    {
                        item.PropertyNumber04 = null;
                    }
                    // Unlike the dates and numbers, empty text slots become string.Empty, not
                    // null.
                    if (reader["PTEXT01"] != DBNull.Value)
                    {
                        item.PropertyText01 = reader["PTEXT01"].ToString();
                    }
                    else
                    {
                        item.PropertyText01 = string.Empty;
                    }
                    if (reader["PTEXT02"] != DBNull.Value)
                    {
                        item.PropertyText02 = reader["PTEXT02"].ToString();
                    }
                    else
                    {
                        item.PropertyText02 = string.Empty;
                    }
                    if (reader["PTEXT03"] != DBNull.Value)
                    {
                        item.PropertyText03 = reader["PTEXT03"].ToString();
                    }
                    else
                    {
                        item.PropertyText03 = string.Empty;
                    }
                    if (reader["PTEXT04"] != DBNull.Value)
                    {
                        item.PropertyText04 = reader["PTEXT04"].ToString();
                    }
                    else
                    {
                        item.PropertyText04 = string.Empty;
                    }
                    // TIME_STAMP comes back with whole-second precision for rows written by
                    // AddNew, because the insert drops fractions of a second.
                    if (reader["TIME_STAMP"] != DBNull.Value)
                    {
                        item.TimeStamp = Convert.ToDateTime(reader["TIME_STAMP"]);
                    }
                    else
                    {
                        item.TimeStamp = null;
                    }

                    // On success the reader is closed before the item is returned; the catch
                    // closes it on the failure paths.
                    reader.Close();

                    return item;
                }

                // This point is reached only when HasRows is false, and the throw turns that case
                // into a null return.
                throw new Exception();
            }
            catch
            {
                if (reader != null) { reader.Close(); }
                return null;
            }
        }

        /// <summary>
        /// Gets a preset-mail from database.
        /// </summary>
        /// <param name="UID">The UID of the preset-mail to get.</param>
        /// <returns>Returns the preset-mail if successful, otherwise null.</returns>
        public static PresetMailItem Open(Guid UID)
        {
            // This overload maps the row to an item exactly as the ID overload does and differs
            // only in its WHERE clause. A change to one mapping needs the same change in the
            // other.
            System.Data.Common.DbDataReader reader = null;

            try
            {
                List<CommandParameter> commandParameters = new List<CommandParameter>();
                // Matching is on the UID that AddNew wrote. If more than one row carried the same
                // UID, only the first row the reader returns would be mapped.
                string commandText = "SELECT * FROM T_PRESET_MAIL WHERE UID = @PARAM01";

                commandParameters.Add(new CommandParameter("@PARAM01", DbType.Guid, UID));

                reader = SqlManager.GetDataReader(commandText, commandParameters);

                if (reader.HasRows)
                {
                    reader.Read();

                    PresetMailItem item = new PresetMailItem();

                    item.PresetMailID = Convert.ToInt32(reader["PRESET_MAILID"]);
                    item.UID = (Guid)reader["UID"];
                    item.Mode = (Mode)reader["SUBTYPE"];
                    item.Internal = (Internal)reader["INTERNAL"];
                    if (reader["SALUTATION"] != DBNull.Value)
                    {
                        item.Salutation = reader["SALUTATION"].ToString();
                    }
                    else
                    {
                        item.Salutation = string.Empty;
                    }
                    item.LastName = reader["LASTNAME"].ToString();
                    if (reader["FIRSTNAME"] != DBNull.Value)
                    {
                        item.FirstName = reader["FIRSTNAME"].ToString();
                    }
                    else
                    {
                        item.FirstName = string.Empty;
                    }
                    if (reader["CONTACTPERSON"] != DBNull.Value)
                    {
                        item.ContactPerson = reader["CONTACTPERSON"].ToString();
                    }
                    else
                    {
                        item.ContactPerson = string.Empty;
                    }
                    item.Street = reader["STREET"].ToString();
                    if (reader["DISTRICT"] != DBNull.Value)
                    {
                        item.District = reader["DISTRICT"].ToString();
                    }
                    else
                    {
                        item.District = string.Empty;
                    }
                    item.PostalCode = reader["POSTALCODE"].ToString();
                    item.City = reader["CITY"].ToString();
                    if (reader["COUNTRY"] != DBNull.Value)
                    {
                        item.Country = reader["COUNTRY"].ToString();
                    }
                    else
                    {
                        item.Country = string.Empty;
                    }
                    item.Subject = reader["SUBJECT"].ToString();
                    if (reader["INTERNALDATE"] != DBNull.Value)
                    {
                        item.InternalDate = Convert.ToDateTime(reader["INTERNALDATE"]);
                    }
                    else
                    {
                        item.InternalDate = null;
                    }
                    item.PropertyBoolean01 = Convert.ToBoolean(reader["PBOOL01"]);
                    item.PropertyBoolean02 = Convert.ToBoolean(reader["PBOOL02"]);
                    item.PropertyBoolean03 = Convert.ToBoolean(reader["PBOOL03"]);
                    item.PropertyBoolean04 = Convert.ToBoolean(reader["PBOOL04"]);
                    if (reader["PDATE01"] != DBNull.Value)
                    {
                        item.PropertyDate01 = Convert.ToDateTime(reader["PDATE01"]);
                    }
                    else
                    {
                        item.PropertyDate01 = null;
                    }
                    if (reader["PDATE02"] != DBNull.Value)
                    {
                        item.PropertyDate02 = Convert.ToDateTime(reader["PDATE02"]);
                    }
                    else
                    {
                        item.PropertyDate02 = null;
                    }
                    if (reader["PDATE03"] != DBNull.Value)
                    {
                        item.PropertyDate03 = Convert.ToDateTime(reader["PDATE03"]);
                    }
                    else
                    {
                        item.PropertyDate03 = null;
                    }
                    if (reader["PDATE04"] != DBNull.Value)
                    {
                        item.PropertyDate04 = Convert.ToDateTime(reader["PDATE04"]);
                    }
                    else
                    {
                        item.PropertyDate04 = null;
                    }
                    if (reader["PNUM01"] != DBNull.Value)
                    {
                        item.PropertyNumber01 = Convert.ToDouble(reader["PNUM01"]);
                    }
                    else
                    {
                        item.PropertyNumber01 = null;
                    }
                    if (reader["PNUM02"] != DBNull.Value)
                    {
                        item.PropertyNumber02 = Convert.ToDouble(reader["PNUM02"]);
                    }
                    else
                    {
                        item.PropertyNumber02 = null;
                    }
                    if (reader["PNUM03"] != DBNull.Value)
                    {
                        item.PropertyNumber03 = Convert.ToDouble(reader["PNUM03"]);
                    }
                    else
                    {
                        item.PropertyNumber03 = null;
                    }
                    if (reader["PNUM04"] != DBNull.Value)
                    {
                        item.PropertyNumber04 = Convert.ToDouble(reader["PNUM04"]);
                    }
                    else
                    {
                        item.PropertyNumber04 = null;
                    }
                    if (reader["PTEXT01"] != DBNull.Value)
                    {
                        item.PropertyText01 = reader["PTEXT01"].ToString();
                    }
                    else
                    {
                        item.PropertyText01 = string.Empty;
                    }
                    if (reader["PTEXT02"] != DBNull.Value)
                    {
                        item.PropertyText02 = reader["PTEXT02"].ToString();
                    }
                    else
                    {
                        item.PropertyText02 = string.Empty;
                    }
                    if (reader["PTEXT03"] != DBNull.Value)
                    {
                        item.PropertyText03 = reader["PTEXT03"].ToString();
                    }
                    else
                    {
                        item.PropertyText03 = string.Empty;
                    }
                    if (reader["PTEXT04"] != DBNull.Value)
                    {
                        item.PropertyText04 = reader["PTEXT04"].ToString();
                    }
                    else
                    {
                        item.PropertyText04 = string.Empty;
                    }
                    if (reader["TIME_STAMP"] != DBNull.Value)
                    {
                        item.TimeStamp = Convert.ToDateTime(reader["TIME_STAMP"]);
                    }
                    else
                    {
                        item.TimeStamp = null;
                    }

                    reader.Close();

                    return item;
                }

                // No row for the given UID ends here and returns null, the same result as a failed
                // conversion.
                throw new Exception();
            }
            catch
            {
                if (reader != null) { reader.Close(); }
                return null;
            }
        }

        /// <summary>
        /// Deletes a preset-mail from database.
        /// </summary>
        /// <param name="Item">The preset-mail to delete.</param>
        /// <returns>Returns no error if successful, otherwise an error.</returns>
        public static ReturnValue Delete(PresetMailItem Item)
        {
            // The null check sits inside the try, so a null item reaches the catch and returns
            // UndefinedError, the same code as a failed delete.
            try
            {
                if (Item == null) { throw new Exception(); }

                List<CommandParameter> commandParameters = new List<CommandParameter>();
                string commandText = "DELETE FROM T_PRESET_MAIL WHERE PRESET_MAILID = @PARAM01";

                // Only PresetMailID is used to match the row. An ID that matches no row gives a
                // count of 0 and therefore UndefinedError.
                commandParameters.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.PresetMailID));

                if (SqlManager.GetNonQueryCommandResult(commandText, commandParameters) != 1) { throw new Exception(); }

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Deletes preset-mails which are older than the seperately defined amount of months.
        /// </summary>
        /// <returns>Returns the amount of affected records.</returns>
        public static int GetAutoDeletingResult()
        {
            int result;

            try
            {
                string commandText;
                List<CommandParameter> commandParameters = new List<CommandParameter>();

                // The base statement has no filter of its own; the switch below adds the age
                // condition in the SQL dialect of the configured database type.
                commandText = "DELETE FROM T_PRESET_MAIL";

                switch (Configuration.LocalConfiguration.DatabaseType)//check database type
                {
                    case Configuration.DatabaseType.MSAccess:// MS Access
                        // For Access, TIME_STAMP is compared directly with a cutoff of now minus
                        // the configured number of months, and rows older than that cutoff are
                        // removed.
                        commandText += " WHERE (TIME_STAMP < @PARAM01)";
                        commandParameters.Add(new CommandParameter("@PARAM01", DbType.Date, DateTime.Now.AddMonths(-Configuration.GlobalConfiguration.MonthsAutoDeletingPresetMail)));
                        break;
                    case Configuration.DatabaseType.MSSqlServer:
                        // SQL Server receives the cutoff as a month/day/year string without zero
                        // padding; for example, month 7, day 4 of year Y gives 7/4/Y. The cutoff
                        // expression is evaluated again for each of the three parts.
                        string commandParameterValue01 = DateTime.Now.AddMonths(-Configuration.GlobalConfiguration.MonthsAutoDeletingPresetMail).Month.ToString() + "/" +
                            DateTime.Now.AddMonths(-Configuration.GlobalConfiguration.MonthsAutoDeletingPresetMail).Day.ToString() + "/" +
                            DateTime.Now.AddMonths(-Configuration.GlobalConfiguration.MonthsAutoDeletingPresetMail).Year.ToString();
                        // CONVERT style 101 reads the string as mm/dd/yyyy. DATEDIFF(day, cutoff,
                        // TIME_STAMP) counts day boundaries from the cutoff to the timestamp, so a
                        // negative result means the timestamp falls on an earlier day. Rows
                        // stamped on the cutoff day itself give 0 and are kept.
                        commandText += " WHERE (DATEDIFF(day, CONVERT(datetime, @PARAM01, 101), TIME_STAMP) < 0)";
                        commandParameters.Add(new CommandParameter("@PARAM01", DbType.String, commandParameterValue01));
                        break;
                }

                // The count SqlManager returns is passed straight through as the number of deleted
                // rows.
                result = SqlManager.GetNonQueryCommandResult(commandText, commandParameters);
            }
            catch
            {
                // -1 signals failure, which keeps it apart from 0, the result when no row was old
                // enough to delete.
                result = -1;
            }

            return result;
        }

        #endregion
    }
}
