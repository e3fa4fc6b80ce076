/*
 * Reads and writes address records in the T_ADDRESS table through SqlManager, always passing
 * values as named CommandParameter objects instead of splicing them into the SQL text. AddNew,
 * Update and Delete first gate on a null item, and AddNew and Update also on
 * AddressItem.ValidationResult. Each then requires the command to report exactly one affected row
 * and turns any failure into ReturnValue.UndefinedError. Open maps one row onto an AddressItem,
 * turning database NULLs into empty strings or null values. The list searches pick the matching
 * ADDRESSID values with a TOP limit whose syntax depends on LocalConfiguration.DatabaseType, then
 * reload each full record through Open. GetItems3 returns a DataTable instead, and
 * GetAddressLabelText formats an opened record into multi-line label text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Postbook.Data;
using Postbook.Configuration;

namespace Postbook.Definitions

{
    /// <summary>
    /// Stateless: every method builds its own SQL and parameter list per call, so the methods can
    /// be called in any order and share only the configuration read from LocalConfiguration.
    /// </summary>
    public static class AddressDB
    {
        
        #region NEW, OPEN, UPDATE, DELETE
        
        /// <summary>
        /// Inserts a new row from Item and returns NoError when exactly one row was written, the
        /// item's own validation result when that is not NoError, and UndefinedError for a null
        /// item or any exception. AddressID is not sent, so the database supplies it;
        /// GetLatestAddressID can read the highest ID afterwards.
        /// </summary>
        public static ReturnValue AddNew(AddressItem Item)
        {
            // Item defined?
            if (Item == null) return ReturnValue.UndefinedError;

            // Item validation
            ReturnValue vr = Item.ValidationResult;
            // Validation runs before any database work, so an invalid item never reaches the
            // INSERT and the caller receives the specific validation code, not UndefinedError.
            if (vr != ReturnValue.NoError) return vr;

            // Every exception from parameter building or execution is swallowed by the catch below
            // and reported only as UndefinedError.
            try
            {
                List<CommandParameter> cp = new List<CommandParameter>();

                // The 32 columns and 32 placeholders pair by position: the first column takes
                // @PARAM01, and so on up to PTEXT04 with @PARAM32. Adding or removing a column
                // means changing the column list, the VALUES list and the cp.Add calls together,
                // in the same order.
                string sql = "INSERT INTO T_ADDRESS (INTERNAL, " +
                                                    "SALUTATION, " +
                                                    "LASTNAME, " +
                                                    "FIRSTNAME, " +
                                                    "CONTACTPERSON, " +
                                                    "STREET, " +
                                                    "DISTRICT, " +
                                                    "POSTALCODE, " +
                                                    "CITY, " +
                                                    "COUNTRY, " +
                                                    "PHONE1, " +
                                                    "PHONE2, " +
                                                    "FAX, " +
                                                    "EMAIL, " +
                                                    "MATCHCODE, " +
                                                    "REMARKS, " +
                                                    "PBOOL01, " +
                                                    "PBOOL02, " +
                                                    "PBOOL03, " +
                                                    "PBOOL04, " +
                                                    "PDATE01, " +
                                                    "PDATE02, " +
                                                    "PDATE03, " +
                                                    "PDATE04, " +
                                                    "PNUM01, " +
                                                    "PNUM02, " +
                                                    "PNUM03, " +
                                                    "PNUM04, " +
                                                    "PTEXT01, " +
                                                    "PTEXT02, " +
                                                    "PTEXT03, " +
                                                    "PTEXT04) " +
                        "VALUES (@PARAM01, " +
                                "@PARAM02, " +
                                "@PARAM03, " +
                                "@PARAM04, " +
                                "@PARAM05, " +
                                "@PARAM06, " +
                                "@PARAM07, " +
                                "@PARAM08, " +
                                "@PARAM09, " +
                                "@PARAM10, " +
                                "@PARAM11, " +
                                "@PARAM12, " +
                                "@PARAM13, " +
                                "@PARAM14, " +
                                "@PARAM15, " +
                                "@PARAM16, " +
                                "@PARAM17, " +
                                "@PARAM18, " +
                                "@PARAM19, " +
                                "@PARAM20, " +
                                "@PARAM21, " +
                                "@PARAM22, " +
                                "@PARAM23, " +
                                "@PARAM24, " +
                                "@PARAM25, " +
                                "@PARAM26, " +
                                "@PARAM27, " +
                                "@PARAM28, " +
                                "@PARAM29, " +
                                "@PARAM30, " +
                                "@PARAM31, " +
                                "@PARAM32)";

                // The Internal enum is stored as its numeric value in a 16-bit integer column;
                // Open turns it back with a direct cast.
                cp.Add(new CommandParameter("@PARAM01", DbType.Int16, Convert.ToInt16(Item.Internal)));

                cp.Add(new CommandParameter("@PARAM02", DbType.String, Item.Salutation));

                cp.Add(new CommandParameter("@PARAM03", DbType.String, Item.LastName));

                cp.Add(new CommandParameter("@PARAM04", DbType.String, Item.FirstName));

                cp.Add(new CommandParameter("@PARAM05", DbType.String, Item.ContactPerson));

                cp.Add(new CommandParameter("@PARAM06", DbType.String, Item.Street));

                cp.Add(new CommandParameter("@PARAM07", DbType.String, Item.District));

                cp.Add(new CommandParameter("@PARAM08", DbType.String, Item.PostalCode));

                cp.Add(new CommandParameter("@PARAM09", DbType.String, Item.City));

                cp.Add(new CommandParameter("@PARAM10", DbType.String, Item.Country));

                cp.Add(new CommandParameter("@PARAM11", DbType.String, Item.Phone1));

                cp.Add(new CommandParameter("@PARAM12", DbType.String, Item.Phone2));

                cp.Add(new CommandParameter("@PARAM13", DbType.String, Item.Fax));

                cp.Add(new CommandParameter("@PARAM14", DbType.String, Item.Email));

                cp.Add(new CommandParameter("@PARAM15", DbType.String, Item.MatchCode));

                cp.Add(new CommandParameter("@PARAM16", DbType.String, Item.Remarks));

                // The four boolean slots are written as they are; Open reads them back with
                // Convert.ToBoolean and no NULL check.
                cp.Add(new CommandParameter("@PARAM17", DbType.Boolean, Item.PropertyBoolean01));
                cp.Add(new CommandParameter("@PARAM18", DbType.Boolean, Item.PropertyBoolean02));
                cp.Add(new CommandParameter("@PARAM19", DbType.Boolean, Item.PropertyBoolean03));
                cp.Add(new CommandParameter("@PARAM20", DbType.Boolean, Item.PropertyBoolean04));

                // Only the date part is kept: a value holding a time of 14:30 is stored as
                // midnight of the same day. A missing date is sent as a null parameter value, and
                // Open maps a NULL column back to a null property.
                if (Item.PropertyDate01.HasValue) cp.Add(new CommandParameter("@PARAM21", DbType.Date, Item.PropertyDate01.Value.Date));
                else cp.Add(new CommandParameter("@PARAM21", DbType.Date, null));
                if (Item.PropertyDate02.HasValue) cp.Add(new CommandParameter("@PARAM22", DbType.Date, Item.PropertyDate02.Value.Date));
                else cp.Add(new CommandParameter("@PARAM22", DbType.Date, null));
                if (Item.PropertyDate03.HasValue) cp.Add(new CommandParameter("@PARAM23", DbType.Date, Item.PropertyDate03.Value.Date));
                else cp.Add(new CommandParameter("@PARAM23", DbType.Date, null));
                if (Item.PropertyDate04.HasValue) cp.Add(new CommandParameter("@PARAM24", DbType.Date, Item.PropertyDate04.Value.Date));
                else cp.Add(new CommandParameter("@PARAM24", DbType.Date, null));

                // The numeric slots are passed directly with no HasValue branch, unlike the dates;
                // Open reads a NULL column back as a null property.
                cp.Add(new CommandParameter("@PARAM25", DbType.Double, Item.PropertyNumber01));
                cp.Add(new CommandParameter("@PARAM26", DbType.Double, Item.PropertyNumber02));
                cp.Add(new CommandParameter("@PARAM27", DbType.Double, Item.PropertyNumber03));
                cp.Add(new CommandParameter("@PARAM28", DbType.Double, Item.PropertyNumber04));

                // The four free-text slots are stored as given; the list searches match against
                // PTEXT01 and PTEXT02 only.
                cp.Add(new CommandParameter("@PARAM29", DbType.String, Item.PropertyText01));
                cp.Add(new CommandParameter("@PARAM30", DbType.String, Item.PropertyText02));
                cp.Add(new CommandParameter("@PARAM31", DbType.String, Item.PropertyText03));
                cp.Add(new CommandParameter("@PARAM32", DbType.String, Item.PropertyText04));
                
                // execute database command
                if (SqlManager.GetNonQueryCommandResult(sql, cp) != 1) throw new Exception();

                // Reached only when SqlManager reported exactly one affected row; any other count
                // throws and falls into the catch.
                return ReturnValue.NoError;
            }
            catch
            {
                // Any failure, including a row count other than one, gives the same code, so
                // callers cannot tell a database error from a rejected insert.
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Loads the address with the given ID and returns a fully populated AddressItem, or null
        /// when the ID is 0, no row matches, or any read or conversion fails. The list searches
        /// call this once per matched ID.
        /// </summary>
        public static AddressItem Open(Int32 AddressID)
        {
            // Declared outside the try so the finally block can close the reader on every path,
            // including the early throw for ID 0.
            DbDataReader dbr = null;

            try
            {
                // ID 0 is rejected before any query, so it yields null without touching the
                // database.
                if (AddressID == 0) throw new Exception();

                List<CommandParameter> cp = new List<CommandParameter>();

                string sql = "SELECT * FROM T_ADDRESS WHERE ADDRESSID = @PARAM01";

                // The ID is sent as a 32-bit integer parameter matching the ADDRESSID column.
                cp.Add(new CommandParameter("@PARAM01", DbType.Int32, AddressID));

                // The reader stays open while the row is mapped and is closed both before the
                // successful return and again in finally.
                dbr = SqlManager.GetDataReader(sql, cp);

                // With no matching row the else branch throws and the catch returns null; when
                // rows exist only the first is read.
                if (dbr.HasRows)
                {
                    dbr.Read();

                    AddressItem i = new AddressItem();

                    // Column values are read by name from the current row, so the order of columns
                    // that SELECT * returns does not matter.
                    i.AddressID = Convert.ToInt32(dbr["ADDRESSID"]);
                    // A direct unboxing cast to the enum; if the stored value's runtime type does
                    // not allow it, the exception ends in the catch and Open returns null.
                    i.Internal = (Internal)dbr["INTERNAL"];
                    // Optional text columns are normalised so a NULL becomes an empty string,
                    // never a null reference; callers such as GetAddressLabelText rely on
                    // String.IsNullOrEmpty checks either way.
                    if (dbr["SALUTATION"] != DBNull.Value) i.Salutation = dbr["SALUTATION"].ToString(); else i.Salutation = string.Empty;
                    i.LastName = dbr["LASTNAME"].ToString();
                    if (dbr["FIRSTNAME"] != DBNull.Value) i.FirstName = dbr["FIRSTNAME"].ToString(); else i.FirstName = string.Empty;
                    if (dbr["CONTACTPERSON"] != DBNull.Value) i.ContactPerson = dbr["CONTACTPERSON"].ToString(); else i.ContactPerson = string.Empty;
                    if (dbr["STREET"] != DBNull.Value) i.Street = dbr["STREET"].ToString(); else i.Street = string.Empty;
                    if (dbr["DISTRICT"] != DBNull.Value) i.District = dbr["DISTRICT"].ToString(); else i.District = string.Empty;
                    if (dbr["POSTALCODE"] != DBNull.Value) i.PostalCode = dbr["POSTALCODE"].ToString(); else i.PostalCode = string.Empty;
                    if (dbr["CITY"] != DBNull.Value) i.City = dbr["CITY"].ToString(); else i.City = string.Empty;
                    if (dbr["COUNTRY"] != DBNull.Value) i.Country = dbr["COUNTRY"].ToString(); else i.Country = string.Empty;
                    if (dbr["PHONE1"] != DBNull.Value) i.Phone1 = dbr["PHONE1"].ToString(); else i.Phone1 = string.Empty;
                    if (dbr["PHONE2"] != DBNull.Value) i.Phone2 = dbr["PHONE2"].ToString(); else i.Phone2 = string.Empty;
                    if (dbr["FAX"] != DBNull.Value) i.Fax = dbr["FAX"].ToString(); else i.Fax = string.Empty;
                    if (dbr["EMAIL"] != DBNull.Value) i.Email = dbr["EMAIL"].ToString(); else i.Email = string.Empty;
                    if (dbr["MATCHCODE"] != DBNull.Value) i.MatchCode = dbr["MATCHCODE"].ToString(); else i.MatchCode = string.Empty;
                    if (dbr["REMARKS"] != DBNull.Value) i.Remarks = dbr["REMARKS"].ToString(); else i.Remarks = string.Empty;

                    // Booleans are converted without a DBNull check, so a NULL in any PBOOL column
                    // makes Convert.ToBoolean throw and Open return null.
                    i.PropertyBoolean01 = Convert.ToBoolean(dbr["PBOOL01"]);
                    i.PropertyBoolean02 = Convert.ToBoolean(dbr["PBOOL02"]);
                    i.PropertyBoolean03 = Convert.ToBoolean(dbr["PBOOL03"]);
                    i.PropertyBoolean04 = Convert.ToBoolean(dbr["PBOOL04"]);

                    // Nullable slots keep NULL as null rather than a default date, mirroring how
                    // AddNew and Update write a missing date.
                    if (dbr["PDATE01"] != DBNull.Value) i.PropertyDate01 = Convert.ToDateTime(dbr["PDATE01"]); else i.PropertyDate01 = null;
                    if (dbr["PDATE02"] != DBNull.Value) i.PropertyDate02 = Convert.ToDateTime(dbr["PDATE02"]); else i.PropertyDate02 = null;
                    if (dbr["PDATE03"] != DBNull.Value) i.PropertyDate03 = Convert.ToDateTime(dbr["PDATE03"]); else i.PropertyDate03 = null;
                    if (dbr["PDATE04"] != DBNull.Value) i.PropertyDate04 = Convert.ToDateTime(dbr["PDATE04"]); else i.PropertyDate04 = null;

                    // Numbers follow the same rule: NULL stays null instead of becoming 0.
                    if (dbr["PNUM01"] != DBNull.Value) i.PropertyNumber01 = Convert.ToDouble(dbr["PNUM01"]); else i.PropertyNumber01 = null;
                    if (dbr["PNUM02"] != DBNull.Value) i.PropertyNumber02 = Convert.ToDouble(dbr["PNUM02"]); else i.PropertyNumber02 = null;
                    if (dbr["PNUM03"] != DBNull.Value) i.PropertyNumber03 = Convert.ToDouble(dbr["PNUM03"]); else i.PropertyNumber03 = null;
                    if (dbr["PNUM04"] != DBNull.Value) i.PropertyNumber04 = Convert.ToDouble(dbr["PNUM04"]); else i.PropertyNumber04 = null;

                    // Free-text slots get the same empty-string normalisation as the address text
                    // columns above.
                    if (dbr["PTEXT01"] != DBNull.Value) i.PropertyText01 = dbr["PTEXT01"].ToString(); else i.PropertyText01 = string.Empty;
                    if (dbr["PTEXT02"] != DBNull.Value) i.PropertyText02 = dbr["PTEXT02"].ToString(); else i.PropertyText02 = string.Empty;
                    if (dbr["PTEXT03"] != DBNull.Value) i.PropertyText03 = dbr["PTEXT03"].ToString(); else i.PropertyText03 = string.Empty;
                    if (dbr["PTEXT04"] != DBNull.Value) i.PropertyText04 = dbr["PTEXT04"].ToString(); else i.PropertyText04 = string.Empty;

                    dbr.Close();

                    return i;
                }
                else throw new Exception();
            }
            catch
            {
                // Every failure path ends here, so a null result cannot be told apart by cause.
                return null;
            }
            finally
            {
                // Runs after both the return in the try and the return in the catch, so the reader
                // is released however Open exits.
                if (dbr != null) dbr.Close();
            }
        }

        /// <summary>
        /// Overwrites every stored column of the row whose ADDRESSID equals Item.AddressID with the
        /// item's current values. Result codes follow AddNew: a null item or any failure gives
        /// UndefinedError, a failed validation gives its own code, and success gives NoError.
        /// </summary>
        public static ReturnValue Update(AddressItem Item)
        {
            // Item defined?
            if (Item == null) return ReturnValue.UndefinedError;

            // Item validation
            ReturnValue vr = Item.ValidationResult;
            // As in AddNew, validation runs before the database is touched, and its code is
            // returned unchanged.
            if (vr != ReturnValue.NoError) return vr;

            try
            {
                List<CommandParameter> cp = new List<CommandParameter>();

                // Placeholders @PARAM01 to @PARAM32 follow the same column order as in AddNew, and
                // @PARAM33 in the WHERE clause picks the row; a change to either method's column
                // list should be made in the other too.
                string sql = "UPDATE T_ADDRESS " +
                                "SET " +
                                "INTERNAL = @PARAM01, " +
                                "SALUTATION = @PARAM02, " +
                                "LASTNAME = @PARAM03, " +
                                "FIRSTNAME = @PARAM04, " +
                                "CONTACTPERSON = @PARAM05, " +
                                "STREET = @PARAM06, " +
                                "DISTRICT = @PARAM07, " +
                                "POSTALCODE = @PARAM08, " +
                                "CITY = @PARAM09, " +
                                "COUNTRY = @PARAM10, " +
                                "PHONE1 = @PARAM11, " +
                                "PHONE2 = @PARAM12, " +
                                "FAX = @PARAM13, " +
                                "EMAIL = @PARAM14, " +
                                "MATCHCODE = @PARAM15, " +
                                "REMARKS = @PARAM16, " +
                                "PBOOL01 = @PARAM17, " +
                                "PBOOL02 = @PARAM18, " +
                                "PBOOL03 = @PARAM19, " +
                                "PBOOL04 = @PARAM20, " +
                                "PDATE01 = @PARAM21, " +
                                "PDATE02 = @PARAM22, " +
                                "PDATE03 = @PARAM23, " +
                                "PDATE04 = @PARAM24, " +
                                "PNUM01 = @PARAM25, " +
                                "PNUM02 = @PARAM26, " +
                                "PNUM03 = @PARAM27, " +
                                "PNUM04 = @PARAM28, " +
                                "PTEXT01 = @PARAM29, " +
                                "PTEXT02 = @PARAM30, " +
                                "PTEXT03 = @PARAM31, " +
                                "PTEXT04 = @PARAM32 " +
                                "WHERE ADDRESSID = @PARAM33";

                // The parameter values are built the same way as in AddNew, including the
                // enum-to-Int16 conversion and the date truncation below.
                cp.Add(new CommandParameter("@PARAM01", DbType.Int16, Convert.ToInt16(Item.Internal)));

                cp.Add(new CommandParameter("@PARAM02", DbType.String, Item.Salutation));

                cp.Add(new CommandParameter("@PARAM03", DbType.String, Item.LastName));

                cp.Add(new CommandParameter("@PARAM04", DbType.String, Item.FirstName));

                cp.Add(new CommandParameter("@PARAM05", DbType.String, Item.ContactPerson));

                cp.Add(new CommandParameter("@PARAM06", DbType.String, Item.Street));

                cp.Add(new CommandParameter("@PARAM07", DbType.String, Item.District));

                cp.Add(new CommandParameter("@PARAM08", DbType.String, Item.PostalCode));

                cp.Add(new CommandParameter("@PARAM09", DbType.String, Item.City));

                cp.Add(new CommandParameter("@PARAM10", DbType.String, Item.Country));

                cp.Add(new CommandParameter("@PARAM11", DbType.String, Item.Phone1));

                cp.Add(new CommandParameter("@PARAM12", DbType.String, Item.Phone2));

                cp.Add(new CommandParameter("@PARAM13", DbType.String, Item.Fax));

                cp.Add(new CommandParameter("@PARAM14", DbType.String, Item.Email));

                cp.Add(new CommandParameter("@PARAM15", DbType.String, Item.MatchCode));

                cp.Add(new CommandParameter("@PARAM16", DbType.String, Item.Remarks));

                cp.Add(new CommandParameter("@PARAM17", DbType.Boolean, Item.PropertyBoolean01));
                cp.Add(new CommandParameter("@PARAM18", DbType.Boolean, Item.PropertyBoolean02));
                cp.Add(new CommandParameter("@PARAM19", DbType.Boolean, Item.PropertyBoolean03));
                cp.Add(new CommandParameter("@PARAM20", DbType.Boolean, Item.PropertyBoolean04));

                // A time part is dropped here as well, so an update cannot store a time that
                // AddNew would not.
                if (Item.PropertyDate01.HasValue) cp.Add(new CommandParameter("@PARAM21", DbType.Date, Item.PropertyDate01.Value.Date));
                else cp.Add(new CommandParameter("@PARAM21", DbType.Date, null));
                if (Item.PropertyDate02.HasValue) cp.Add(new CommandParameter("@PARAM22", DbType.Date, Item.PropertyDate02.Value.Date));
                else cp.Add(new CommandParameter("@PARAM22", DbType.Date, null));
                if (Item.PropertyDate03.HasValue) cp.Add(new CommandParameter("@PARAM23", DbType.Date, Item.PropertyDate03.Value.Date));
                else cp.Add(new CommandParameter("@PARAM23", DbType.Date, null));
                if (Item.PropertyDate04.HasValue) cp.Add(new CommandParameter("@PARAM24", DbType.Date, Item.PropertyDate04.Value.Date));
                else cp.Add(new CommandParameter("@PARAM24", DbType.Date, null));

                cp.Add(new CommandParameter("@PARAM25", DbType.Double, Item.PropertyNumber01));
                cp.Add(new CommandParameter("@PARAM26", DbType.Double, Item.PropertyNumber02));
                cp.Add(new CommandParameter("@PARAM27", DbType.Double, Item.PropertyNumber03));
                cp.Add(new CommandParameter("@PARAM28", DbType.Double, Item.PropertyNumber04));

                cp.Add(new CommandParameter("@PARAM29", DbType.String, Item.PropertyText01));
                cp.Add(new CommandParameter("@PARAM30", DbType.String, Item.PropertyText02));
                cp.Add(new CommandParameter("@PARAM31", DbType.String, Item.PropertyText03));
                cp.Add(new CommandParameter("@PARAM32", DbType.String, Item.PropertyText04));
                
                // The key parameter is appended last to match its position as the final
                // placeholder in the statement.
                cp.Add(new CommandParameter("@PARAM33", DbType.Int32, Item.AddressID));

                // execute database command
                if (SqlManager.GetNonQueryCommandResult(sql, cp) != 1) throw new Exception();

                // An AddressID with no matching row updates zero rows, which throws above and
                // returns UndefinedError instead of reaching this line.
                return ReturnValue.NoError;
            }
            catch
            {
                // Covers both database errors and a row count other than one.
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Removes the row whose ADDRESSID equals Item.AddressID. No validation runs, since only
        /// the key is used; an ID that matches no row affects zero rows and returns UndefinedError.
        /// </summary>
        public static ReturnValue Delete(AddressItem Item)
        {
            // Item defined?
            if (Item == null) return ReturnValue.UndefinedError;

            try
            {
                List<CommandParameter> cp = new List<CommandParameter>();

                string sql = "DELETE FROM T_ADDRESS WHERE ADDRESSID = @PARAM01";

                // Only AddressID is read from the item; every other property is ignored.
                cp.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.AddressID));

                // execute database command
                if (SqlManager.GetNonQueryCommandResult(sql, cp) != 1) throw new Exception();

                // Reached only when exactly one row was deleted.
                return ReturnValue.NoError;
            }
            catch
            {
                // Database errors and a missing row give the same code.
                return ReturnValue.UndefinedError;
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Free-text search: returns up to ItemsMax full AddressItem objects whose main name,
        /// address, contact or first two text slots contain Query, ordered by last name, first name
        /// and contact person. An empty Query returns every row up to the limit, and on failure the
        /// list holds whatever was collected before the exception.
        /// </summary>
        public static List<IBasicItem> GetItems(string Query, Boolean ExtendedSearch, int ItemsMax)
        {
            // Created before the try so the method can return it, empty or partly filled, even
            // after a failure.
            List<IBasicItem> i = new List<IBasicItem>();

            try
            {
                string sql = string.Empty;

                List<CommandParameter> cp = new List<CommandParameter>();

                // Only these two database types produce a SELECT here; for any other the string
                // stays empty and the later appended clauses do not form a valid statement, so the
                // catch is reached and the empty list returned.
                switch (LocalConfiguration.DatabaseType)
                {
                    case DatabaseType.MSAccess:
                        // Access takes TOP without parentheses. An ItemsMax of -1 has its text
                        // "-1" replaced with the text of Int32.MaxValue, so -1 reads as no
                        // practical limit; 25 stays "TOP 25". WHERE (1 = 1) lets every filter
                        // below start with " AND".
                        sql = "SELECT TOP " + ItemsMax.ToString().Replace("-1", Int32.MaxValue.ToString()) + " ADDRESSID FROM T_ADDRESS WHERE (1 = 1)";
                        break;

                    case DatabaseType.MSSqlServer:
                        // SQL Server form of the same limit, with the count in parentheses.
                        sql = "SELECT TOP (" + ItemsMax.ToString().Replace("-1", Int32.MaxValue.ToString()) + ") ADDRESSID FROM T_ADDRESS WHERE (1 = 1)";
                        break;
                }

                // An empty or null Query adds no condition, so the limit and ordering apply to the
                // whole table.
                if (!String.IsNullOrEmpty(Query))
                {
                    // Builds a contains pattern: every * in the input becomes the configured
                    // wildcard, and one wildcard is added at each end. With W for the wildcard,
                    // "ab*c" becomes W + "ab" + W + "c" + W.
                    Query = LocalConfiguration.DBSqlWildcard + Query.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;

                    if (!ExtendedSearch)
                    {
                        // Each column gets its own parameter name even though all ten carry the
                        // same pattern value, so the placeholders and cp.Add calls stay one-to-one
                        // and in order.
                        sql += " AND (LASTNAME LIKE @PARAM01 OR " +
                                     "FIRSTNAME LIKE @PARAM02 OR " +
                                     "CONTACTPERSON LIKE @PARAM03 OR " +
                                     "STREET LIKE @PARAM04 OR " +
                                     "POSTALCODE LIKE @PARAM05 OR " +
                                     "CITY LIKE @PARAM06 OR " +
                                     "EMAIL LIKE @PARAM07 OR " +
                                     "MATCHCODE LIKE @PARAM08 OR " +
                                     "PTEXT01 LIKE @PARAM09 OR " +
                                     "PTEXT02 LIKE @PARAM10)";

                        cp.Add(new CommandParameter("@PARAM01", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM02", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM03", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM04", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM05", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM06", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM07", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM08", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM09", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM10", DbType.String, Query));
                    }
                    else
                    {
                        sql += " AND (LASTNAME LIKE @PARAM01 OR " +
                                     "FIRSTNAME LIKE @PARAM02 OR " +
                                     "CONTACTPERSON LIKE @PARAM03 OR " +
                                     "STREET LIKE @PARAM04 OR " +
                                     "POSTALCODE LIKE @PARAM05 OR " +
                                     "CITY LIKE @PARAM06 OR " +
                                     "EMAIL LIKE @PARAM07 OR " +
                                     "MATCHCODE LIKE @PARAM08 OR " +
                                     "PTEXT01 LIKE @PARAM09 OR " +
                                     "PTEXT02 LIKE @PARAM10)";

                        cp.Add(new CommandParameter("@PARAM01", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM02", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM03", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM04", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM05", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM06", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM07", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM08", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM09", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM10", DbType.String, Query));
                    }
                }

                // The order is applied before any row is read, so when the TOP limit cuts the
                // result the rows kept are the first ones alphabetically.
                sql += " ORDER BY LASTNAME, FIRSTNAME, CONTACTPERSON";

                // This query returns only IDs; the full records are loaded one by one below.
                DbDataReader dbr = SqlManager.GetDataReader(sql, cp);

                if (dbr.HasRows)
                {
                    // Each ID is reloaded through Open, so a search costs one query for the ID
                    // list plus one query per matched row. A row Open cannot read is added as
                    // null.
                    while (dbr.Read())
                    {
                        IBasicItem bi = Open(Convert.ToInt32(dbr["ADDRESSID"]));
                        i.Add(bi);
                        bi = null;
                    }
                }

                // Closed only on the normal path; an exception in the loop skips this line and
                // goes straight to the catch.
                dbr.Close();
            }
            catch
            {

            }

            // Returns the list in every case: full on success, empty or partial after a failure.
            return i;
        }

        /// <summary>
        /// Field search: returns up to ItemsMax full AddressItem objects matching every filter
        /// given, combined with AND, ordered by last name, first name and contact person. A null
        /// Internal and empty query strings add no condition, so with none given it lists all rows
        /// up to the limit.
        /// </summary>
        public static List<IBasicItem> GetItems(Internal? Internal, string QueryLastName, string QueryFirstName, string QueryPostalCode, string QueryCity, string QueryMatchCode, int ItemsMax)
        {
            List<IBasicItem> i = new List<IBasicItem>();

            try
            {
                string sql = string.Empty;

                List<CommandParameter> cp = new List<CommandParameter>();

                switch (LocalConfiguration.DatabaseType)
                {
                    case DatabaseType.MSAccess:
                        sql = "SELECT TOP " + ItemsMax.ToString().Replace("-1", Int32.MaxValue.ToString()) + " ADDRESSID FROM T_ADDRESS WHERE (1 = 1)";
                        break;

                    case DatabaseType.MSSqlServer:
                        sql = "SELECT TOP (" + ItemsMax.ToString().Replace("-1", Int32.MaxValue.ToString()) + ") ADDRESSID FROM T_ADDRESS WHERE (1 = 1)";
                        break;
                }

                // When given, only rows with that Internal value are kept, compared through the
                // same Int16 conversion used for storage.
                if (Internal != null)
                {
                    sql += " AND (INTERNAL = @PARAM01)";
                    cp.Add(new CommandParameter("@PARAM01", DbType.Int16, Convert.ToInt16(Internal)));
                }

                // Field filters are starts-with patterns: only a trailing wildcard is added,
                // unlike the free-text search. With W for the wildcard, "ab*c" becomes "ab" + W +
                // "c" + W and matches last names that start with "ab" and contain a later "c".
                if (!String.IsNullOrEmpty(QueryLastName))
                {
                    QueryLastName = QueryLastName.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;
                    sql += " AND (LASTNAME LIKE @PARAM02)";
                    cp.Add(new CommandParameter("@PARAM02", DbType.String, QueryLastName));
                }

                if (!String.IsNullOrEmpty(QueryFirstName))
                {
                    QueryFirstName = QueryFirstName.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;
                    sql += " AND (FIRSTNAME LIKE @PARAM03)";
                    cp.Add(new CommandParameter("@PARAM03", DbType.String, QueryFirstName));
                }

                if (!String.IsNullOrEmpty(QueryPostalCode))
                {
                    QueryPostalCode = QueryPostalCode.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;
                    sql += " AND (POSTALCODE LIKE @PARAM04)";
                    cp.Add(new CommandParameter("@PARAM04", DbType.String, QueryPostalCode));
                }

                if (!String.IsNullOrEmpty(QueryCity))
                {
                    QueryCity = QueryCity.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;
                    sql += " AND (CITY LIKE @PARAM05)";
                    cp.Add(new CommandParameter("@PARAM05", DbType.String, QueryCity));
                }

                if (!String.IsNullOrEmpty(QueryMatchCode))
                {
                    QueryMatchCode = QueryMatchCode.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;
                    sql += " AND (MATCHCODE LIKE @PARAM06)";
                    cp.Add(new CommandParameter("@PARAM06", DbType.String, QueryMatchCode));
                }

                // Ordering and the TOP limit behave as in the free-text search, so a truncated
                // result keeps the alphabetically first rows.
                sql += " ORDER BY LASTNAME, FIRSTNAME, CONTACTPERSON";

                DbDataReader dbr = SqlManager.GetDataReader(sql, cp);

                if (dbr.HasRows)
                {
                    while (dbr.Read())
                    {
                        // As in the free-text search, each ID is expanded through Open, one extra
                        // query per row.
                        IBasicItem bi = Open(Convert.ToInt32(dbr["ADDRESSID"]));
                        i.Add(bi);
                        bi = null;
                    }
                }

                dbr.Close();
            }
            catch
            {

            }

            return i;
        }

        /// <summary>
        /// Counts the rows the free-text search would match for the same Query, ignoring any TOP
        /// limit, and returns -1 when the query fails, so 0 means a successful count of no matches.
        /// </summary>
        public static int GetItemsCount(string Query, Boolean ExtendedSearch)
        {
            // -1 marks failure and survives to the return only when the query or the conversion
            // throws.
            int i = -1;

            try
            {
                // No TOP and no ORDER BY here, so the result is the full number of matches even
                // when GetItems returns fewer.
                string sql = "SELECT COUNT(1) AS ANZAHL FROM T_ADDRESS WHERE (1 = 1)";

                List<CommandParameter> cp = new List<CommandParameter>();

                if (!String.IsNullOrEmpty(Query))
                {
                    // Same contains pattern as the free-text GetItems, so the count and the listed
                    // rows use identical matching.
                    Query = LocalConfiguration.DBSqlWildcard + Query.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;

                    if (!ExtendedSearch)
                    {
                        sql += " AND (LASTNAME LIKE @PARAM01 OR " +
                                     "FIRSTNAME LIKE @PARAM02 OR " +
                                     "CONTACTPERSON LIKE @PARAM03 OR " +
                                     "STREET LIKE @PARAM04 OR " +
                                     "POSTALCODE LIKE @PARAM05 OR " +
                                     "CITY LIKE @PARAM06 OR " +
                                     "EMAIL LIKE @PARAM07 OR " +
                                     "MATCHCODE LIKE @PARAM08 OR " +
                                     "PTEXT01 LIKE @PARAM09 OR " +
                                     "PTEXT02 LIKE @PARAM10)";

                        cp.Add(new CommandParameter("@PARAM01", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM02", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM03", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM04", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM05", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM06", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM07", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM08", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM09", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM10", DbType.String, Query));
                    }
                    else
                    {
                        sql += " AND (LASTNAME LIKE @PARAM01 OR " +
                                     "FIRSTNAME LIKE @PARAM02 OR " +
                                     "CONTACTPERSON LIKE @PARAM03 OR " +
                                     "STREET LIKE @PARAM04 OR " +
                                     "POSTALCODE LIKE @PARAM05 OR " +
                                     "CITY LIKE @PARAM06 OR " +
                                     "EMAIL LIKE @PARAM07 OR " +
                                     "MATCHCODE LIKE @PARAM08 OR " +
                                     "PTEXT01 LIKE @PARAM09 OR " +
                                     "PTEXT02 LIKE @PARAM10)";

                        cp.Add(new CommandParameter("@PARAM01", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM02", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM03", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM04", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM05", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM06", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM07", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM08", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM09", DbType.String, Query));
                        cp.Add(new CommandParameter("@PARAM10", DbType.String, Query));
                    }
                }

                // The scalar COUNT result is converted to int; any failure here leaves i at -1.
                i = Convert.ToInt32(SqlManager.GetScalarCommandResult(sql, cp));
            }
            catch
            {
            }

            return i;
        }

        /// <summary>
        /// Runs the same field filters and limit as the field-search GetItems but returns a
        /// DataTable holding only the listing columns (ID, salutation, names, contact person,
        /// street, postal code and city) from a single query, without reloading each record through
        /// Open. Returns null on any failure.
        /// </summary>
        public static DataTable GetItems3(Internal? Internal, string QueryLastName, string QueryFirstName, string QueryPostalCode, string QueryCity, string QueryMatchCode, int ItemsMax)
        {
            // Stays null when any step fails, so callers must check for null rather than for an
            // empty table.
            DataTable dt = null;

            try
            {
                string sql = string.Empty;

                List<CommandParameter> cp = new List<CommandParameter>();

                switch (LocalConfiguration.DatabaseType)
                {
                    case DatabaseType.MSAccess:
                        // Only the listing columns are selected; the limit, including the -1
                        // replacement, works as in GetItems.
                        sql = "SELECT TOP " + ItemsMax.ToString().Replace("-1", Int32.MaxValue.ToString()) + " ADDRESSID, SALUTATION, LASTNAME, FIRSTNAME, CONTACTPERSON, STREET, POSTALCODE, CITY FROM T_ADDRESS WHERE (1 = 1)";
                        break;

                    case DatabaseType.MSSqlServer:
                        sql = "SELECT TOP (" + ItemsMax.ToString().Replace("-1", Int32.MaxValue.ToString()) + ") ADDRESSID, SALUTATION, LASTNAME, FIRSTNAME, CONTACTPERSON, STREET, POSTALCODE, CITY FROM T_ADDRESS WHERE (1 = 1)";
                        break;
                }

                if (Internal != null)
                {
                    sql += " AND (INTERNAL = @PARAM01)";
                    cp.Add(new CommandParameter("@PARAM01", DbType.Int16, Convert.ToInt16(Internal)));
                }

                if (!String.IsNullOrEmpty(QueryLastName))
                {
                    QueryLastName = QueryLastName.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;
                    sql += " AND (LASTNAME LIKE @PARAM02)";
                    cp.Add(new CommandParameter("@PARAM02", DbType.String, QueryLastName));
                }

                if (!String.IsNullOrEmpty(QueryFirstName))
                {
                    QueryFirstName = QueryFirstName.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;
                    sql += " AND (FIRSTNAME LIKE @PARAM03)";
                    cp.Add(new CommandParameter("@PARAM03", DbType.String, QueryFirstName));
                }

                if (!String.IsNullOrEmpty(QueryPostalCode))
                {
                    QueryPostalCode = QueryPostalCode.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;
                    sql += " AND (POSTALCODE LIKE @PARAM04)";
                    cp.Add(new CommandParameter("@PARAM04", DbType.String, QueryPostalCode));
                }

                if (!String.IsNullOrEmpty(QueryCity))
                {
                    QueryCity = QueryCity.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;
                    sql += " AND (CITY LIKE @PARAM05)";
                    cp.Add(new CommandParameter("@PARAM05", DbType.String, QueryCity));
                }

                if (!String.IsNullOrEmpty(QueryMatchCode))
                {
                    QueryMatchCode = QueryMatchCode.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;
                    sql += " AND (MATCHCODE LIKE @PARAM06)";
                    cp.Add(new CommandParameter("@PARAM06", DbType.String, QueryMatchCode));
                }

                sql += " ORDER BY LASTNAME, FIRSTNAME, CONTACTPERSON";

                // The whole result is loaded into a table by SqlManager, so no reader is left for
                // this method to close.
                dt = SqlManager.GetDataTable(sql, cp);
            }
            catch
            {

            }

            // The table from SqlManager on success, null after any exception.
            return dt;
        }

        /// <summary>
        /// Formats the address with the given ID as label text, one part per line, and returns an
        /// empty string when the ID is 0 or Open cannot load the record.
        /// </summary>
        public static string GetAddressLabelText(Int32 AddressID)
        {
            string s = string.Empty;

            try
            {
                // ID 0 throws before any work, so the result is the empty string.
                if (AddressID == 0) throw new Exception();

                // Open already turns database NULL text into empty strings, so the checks below
                // only have to test for empty.
                AddressItem ai = Open(AddressID);

                if (ai == null) throw new Exception();

                // The salutation gets its own first line only when present.
                if (!String.IsNullOrEmpty(ai.Salutation)) s += ai.Salutation + Environment.NewLine;

                // Example with salutation S, first name F and last name L: if
                // Common.IsNaturalPerson(S) is true the line is "F L"; otherwise L and F are
                // written on two lines, last name first. Without a first name only L is written.
                if (!String.IsNullOrEmpty(ai.FirstName))
                {
                    if (Common.IsNaturalPerson(ai.Salutation)) s += ai.FirstName + " " + ai.LastName + Environment.NewLine;
                    else
                    {
                        s += ai.LastName + Environment.NewLine;
                        s += ai.FirstName + Environment.NewLine;
                    }
                }
                else s += ai.LastName + Environment.NewLine;

                // The contact person line appears only when that field is filled.
                if (!String.IsNullOrEmpty(ai.ContactPerson)) s += ai.ContactPerson + Environment.NewLine;

                // Street is always written, so an empty street still leaves an empty line.
                s += ai.Street + Environment.NewLine;

                // Postal code and city share one line separated by a space, and this line ends
                // without a newline.
                s += ai.PostalCode + " " + ai.City;

                // The country line is prefixed with a newline only when present, so the text never
                // ends in a line break.
                if (!String.IsNullOrEmpty(ai.Country)) s += Environment.NewLine + ai.Country;
            }
            catch
            {
            }

            // On failure this is the empty string, since both throws happen before anything is
            // appended.
            return s;
        }

        /// <summary>
        /// Returns the highest ADDRESSID currently in T_ADDRESS. There is no try here, so any
        /// exception from the query or the conversion reaches the caller, unlike in the other
        /// methods.
        /// </summary>
        public static Int32 GetLatestAddressID()
        {
            // MAX gives the largest ID, not necessarily the row the caller inserted last when
            // other inserts happen between the two calls.
            return Convert.ToInt32(SqlManager.GetScalarCommandResult("SELECT MAX(ADDRESSID) AS MAXIMUM FROM T_ADDRESS"));
        }
        

        #endregion
    }
}
