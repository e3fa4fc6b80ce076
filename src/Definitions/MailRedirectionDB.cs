/*
 * Moves mail redirection records between MailRedirectionItem objects and the T_MAIL_REDIRECTION
 * table through SqlManager. AddNew and Update first take the item's own ValidationResult, then
 * bind the same 26 values in column order and treat any affected-row count other than one as
 * failure. Open turns one row into an item, mapping NULL columns to null or empty strings.
 * GetItems reads only the keys of a mail's redirections in ORDERNO order and calls Open once per
 * key. GetItemsCount and GetNewOrderNo run scalar queries for one mail. No method lets an
 * exception escape; failures come back as ReturnValue.UndefinedError, null, -1, 1 or a short list.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using Postbook.Data;

namespace Postbook.Definitions
{
    /// <summary>
    /// Contains read and write methods to access the database and handle objects of the MailRedirectionItem type.
    /// </summary>
    public static class MailRedirectionDB
    {
        /// <summary>
        /// Adds a new database record for the mail redirection referred to by the specified MailRedirectionItem type instance.
        /// </summary>
        /// <param name="Item">
        /// The mail redirection to add to the database.
        /// </param>
        public static ReturnValue AddNew(MailRedirectionItem Item)
        {
            // A null item is rejected before any validation or database work, and gets the same
            // result code as a database failure.
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }
            else
            {
                // The validation result is read once and kept. Any value other than NoError is
                // handed back unchanged, so the caller can tell a validation failure from a
                // database failure; database failures always become UndefinedError.
                ReturnValue propertyValidationResult = Item.ValidationResult;

                // Nothing is written when validation fails.
                if (propertyValidationResult != ReturnValue.NoError)
                {
                    return propertyValidationResult;
                }
                else
                {
                    try
                    {
                        List<CommandParameter> lstParams = new List<CommandParameter>();
                        // MAIL_REDIRECTIONID is not in the column list, so the key value is left
                        // to the database. @PARAM01 through @PARAM26 line up with the columns in
                        // the same order, and the parameters below are added in that order too;
                        // keep the three in step when adding or removing a column.
                        string sCommandString = "INSERT INTO T_MAIL_REDIRECTION (MAILID, ORDERNO, PERSONID1, FROM_PERSONID, FROM_DEPARTMENTID, " +
                                                                               "TO_PERSONID, TO_DEPARTMENTID, REDIRECTIONDATE, REMARKS, PBOOL01, " +
                                                                               "PBOOL02, PBOOL03, PBOOL04, PDATE01, PDATE02, " +
                                                                               "PDATE03, PDATE04, PNUM01, PNUM02, PNUM03, " +
                                                                               "PNUM04, PTEXT01, PTEXT02, PTEXT03, PTEXT04, " +
                                                                               "TIME_STAMP) " +
                                                                               "VALUES (@PARAM01, @PARAM02, @PARAM03, @PARAM04, @PARAM05, " +
                                                                                       "@PARAM06, @PARAM07, @PARAM08, @PARAM09, @PARAM10, " +
                                                                                       "@PARAM11, @PARAM12, @PARAM13, @PARAM14, @PARAM15, " +
                                                                                       "@PARAM16, @PARAM17, @PARAM18, @PARAM19, @PARAM20, " +
                                                                                       "@PARAM21, @PARAM22, @PARAM23, @PARAM24, @PARAM25, " +
                                                                                       "@PARAM26)";

                        // The integer keys are passed straight from the item with no check that
                        // the mail, persons or departments exist.
                        lstParams.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MailID));
                        lstParams.Add(new CommandParameter("@PARAM02", DbType.Int32, Item.OrderNo));
                        lstParams.Add(new CommandParameter("@PARAM03", DbType.Int32, Item.PersonID1));
                        lstParams.Add(new CommandParameter("@PARAM04", DbType.Int32, Item.FromPersonID));
                        // The department IDs can be null on the item, as Open shows, and they are
                        // passed without the HasValue test the date fields get.
                        lstParams.Add(new CommandParameter("@PARAM05", DbType.Int32, Item.FromDepartmentID));
                        lstParams.Add(new CommandParameter("@PARAM06", DbType.Int32, Item.ToPersonID));
                        lstParams.Add(new CommandParameter("@PARAM07", DbType.Int32, Item.ToDepartmentID));
                        
                        // Only the date part is stored: .Date sets the time to midnight, so a
                        // redirection entered at 14:35 is saved as midnight of that day.
                        if (Item.RedirectionDate.HasValue)
                        {
                            lstParams.Add(new CommandParameter("@PARAM08", DbType.Date, Item.RedirectionDate.Value.Date));
                        }
                        else
                        {
                            // No date yields a null parameter value, which lets the column stay
                            // empty.
                            lstParams.Add(new CommandParameter("@PARAM08", DbType.Date, null));
                        }

                        // Remarks goes in as is. Open turns a NULL REMARKS back into an empty
                        // string, so a null remark reads back as string.Empty.
                        lstParams.Add(new CommandParameter("@PARAM09", DbType.String, Item.Remarks));
                        // The four generic boolean fields are always written. Open reads them back
                        // without a NULL check.
                        lstParams.Add(new CommandParameter("@PARAM10", DbType.Boolean, Item.PropertyBoolean01));
                        lstParams.Add(new CommandParameter("@PARAM11", DbType.Boolean, Item.PropertyBoolean02));
                        lstParams.Add(new CommandParameter("@PARAM12", DbType.Boolean, Item.PropertyBoolean03));
                        lstParams.Add(new CommandParameter("@PARAM13", DbType.Boolean, Item.PropertyBoolean04));
                        
                        // The four generic date fields follow the same rule as the redirection
                        // date: the time is dropped, and a missing value becomes null.
                        if (Item.PropertyDate01.HasValue)
                        {
                            lstParams.Add(new CommandParameter("@PARAM14", DbType.Date, Item.PropertyDate01.Value.Date));
                        }
                        else
                        {
                            lstParams.Add(new CommandParameter("@PARAM14", DbType.Date, null));
                        }

                        if (Item.PropertyDate02.HasValue)
                        {
                            lstParams.Add(new CommandParameter("@PARAM15", DbType.Date, Item.PropertyDate02.Value.Date));
                        }
                        else
                        {
                            lstParams.Add(new CommandParameter("@PARAM15", DbType.Date, null));
                        }

                        if (Item.PropertyDate03.HasValue)
                        {
                            lstParams.Add(new CommandParameter("@PARAM16", DbType.Date, Item.PropertyDate03.Value.Date));
                        }
                        else
                        {
                            lstParams.Add(new CommandParameter("@PARAM16", DbType.Date, null));
                        }

                        if (Item.PropertyDate04.HasValue)
                        {
                            lstParams.Add(new CommandParameter("@PARAM17", DbType.Date, Item.PropertyDate04.Value.Date));
                        }
                        else
                        {
                            lstParams.Add(new CommandParameter("@PARAM17", DbType.Date, null));
                        }

                        // The generic number fields go in as double without a HasValue check. Open
                        // maps a NULL in these columns back to null.
                        lstParams.Add(new CommandParameter("@PARAM18", DbType.Double, Item.PropertyNumber01));
                        lstParams.Add(new CommandParameter("@PARAM19", DbType.Double, Item.PropertyNumber02));
                        lstParams.Add(new CommandParameter("@PARAM20", DbType.Double, Item.PropertyNumber03));
                        lstParams.Add(new CommandParameter("@PARAM21", DbType.Double, Item.PropertyNumber04));
                        // The generic text fields are written as they are. On reading, NULL
                        // becomes an empty string.
                        lstParams.Add(new CommandParameter("@PARAM22", DbType.String, Item.PropertyText01));
                        lstParams.Add(new CommandParameter("@PARAM23", DbType.String, Item.PropertyText02));
                        lstParams.Add(new CommandParameter("@PARAM24", DbType.String, Item.PropertyText03));
                        lstParams.Add(new CommandParameter("@PARAM25", DbType.String, Item.PropertyText04));
                        
                        // The time stamp is rebuilt from year through second, so fractional
                        // seconds are dropped and the Kind becomes Unspecified. For example,
                        // 10:15:30.750 is stored as 10:15:30.
                        if (Item.TimeStamp.HasValue)
                        {
                            lstParams.Add(new CommandParameter("@PARAM26", DbType.DateTime, new DateTime(Item.TimeStamp.Value.Year, Item.TimeStamp.Value.Month, Item.TimeStamp.Value.Day, Item.TimeStamp.Value.Hour, Item.TimeStamp.Value.Minute, Item.TimeStamp.Value.Second)));
                        }
                        else
                        {
                            lstParams.Add(new CommandParameter("@PARAM26", DbType.DateTime, null));
                        }

                        // Exactly one affected row counts as success. Zero or several rows throw
                        // into the catch below, which also receives any exception from SqlManager.
                        if (SqlManager.GetNonQueryCommandResult(sCommandString, lstParams) != 1)
                        {
                            throw new Exception();
                        }
                        else
                        {
                            return ReturnValue.NoError;
                        }
                    }
                    catch
                    {
                        // The exception is discarded, so the caller learns only that the insert
                        // failed, not why. The new key is not written back to Item.
                        return ReturnValue.UndefinedError;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the database record for the mail redirection referred to by the specified key, and returns an appropriate MailRedirectionItem type instance.
        /// </summary>
        /// <param name="MailRedirectionID">
        /// The key for the requested mail redirection.
        /// </param>
        /// <returns>
        /// A MailRedirectionItem type instance that refers to the requested mail redirection.
        /// </returns>
        public static MailRedirectionItem Open(int MailRedirectionID)
        {
            // Each failure path, whether a zero key, no matching row or a failed column
            // conversion, ends in the catch and returns null.
            try
            {
                // Zero is refused as a key without querying. Negative keys still reach the
                // database and return null only when no row matches.
                if (MailRedirectionID == 0)
                {
                    throw new Exception();
                }
                else
                {
                    List<CommandParameter> lstParams = new List<CommandParameter>();
                    // SELECT * returns every column, so the reads below pick them by name, not by
                    // position.
                    string sCommandString = "SELECT * FROM T_MAIL_REDIRECTION WHERE MAIL_REDIRECTIONID = @PARAM01";

                    lstParams.Add(new CommandParameter("@PARAM01", DbType.Int32, MailRedirectionID));

                    // This using has no braces and so governs the if statement that follows. The
                    // reader is disposed on every way out, including the return and the throws
                    // below.
                    using (DbDataReader drMailRedirection = SqlManager.GetDataReader(sCommandString, lstParams))

                    if (drMailRedirection.HasRows)
                    {
                        // Only the first row is read. A key that matched several rows would yield
                        // only the first of them.
                        drMailRedirection.Read();

                        MailRedirectionItem objMailRedirection = new MailRedirectionItem();

                        // The key is copied from the row, so the returned item can be passed to
                        // Update as it is.
                        objMailRedirection.MailRedirectionID = Convert.ToInt32(drMailRedirection["MAIL_REDIRECTIONID"]);

                        // MAILID, ORDERNO and FROM_PERSONID have no NULL check. Convert.ToInt32
                        // throws on DBNull, so a NULL in any of them makes Open return null.
                        objMailRedirection.MailID = Convert.ToInt32(drMailRedirection["MAILID"]);
                        objMailRedirection.OrderNo = Convert.ToInt32(drMailRedirection["ORDERNO"]);
                        objMailRedirection.FromPersonID = Convert.ToInt32(drMailRedirection["FROM_PERSONID"]);
                        
                        // The department columns may be NULL and map to a null department ID, the
                        // same value AddNew and Update can write.
                        if (drMailRedirection["FROM_DEPARTMENTID"] != DBNull.Value)
                        {
                            objMailRedirection.FromDepartmentID = Convert.ToInt32(drMailRedirection["FROM_DEPARTMENTID"]);
                        }
                        else
                        {
                            objMailRedirection.FromDepartmentID = null;
                        }

                        // PERSONID1 and TO_PERSONID, like FROM_PERSONID, are converted without a
                        // NULL check.
                        objMailRedirection.PersonID1 = Convert.ToInt32(drMailRedirection["PERSONID1"]);
                        objMailRedirection.ToPersonID = Convert.ToInt32(drMailRedirection["TO_PERSONID"]);
                        
                        if (drMailRedirection["TO_DEPARTMENTID"] != DBNull.Value)
                        {
                            objMailRedirection.ToDepartmentID = Convert.ToInt32(drMailRedirection["TO_DEPARTMENTID"]);
                        }
                        else
                        {
                            objMailRedirection.ToDepartmentID = null;
                        }

                        // REDIRECTIONDATE has no DBNull test. A NULL there makes
                        // Convert.ToDateTime throw, so Open returns null for such a row.
                        objMailRedirection.RedirectionDate = Convert.ToDateTime(drMailRedirection["REDIRECTIONDATE"]);

                        // A NULL remark becomes an empty string, so Remarks on a loaded item is
                        // never null.
                        if (drMailRedirection["REMARKS"] != DBNull.Value)
                        {
                            objMailRedirection.Remarks = drMailRedirection["REMARKS"].ToString();
                        }
                        else
                        {
                            objMailRedirection.Remarks = string.Empty;
                        }

                        // The boolean columns have no NULL check. A NULL makes Convert.ToBoolean
                        // throw, and Open returns null.
                        objMailRedirection.PropertyBoolean01 = Convert.ToBoolean(drMailRedirection["PBOOL01"]);
                        objMailRedirection.PropertyBoolean02 = Convert.ToBoolean(drMailRedirection["PBOOL02"]);
                        objMailRedirection.PropertyBoolean03 = Convert.ToBoolean(drMailRedirection["PBOOL03"]);
                        objMailRedirection.PropertyBoolean04 = Convert.ToBoolean(drMailRedirection["PBOOL04"]);

                        // Each generic date column maps NULL to a null property. A value comes
                        // back at whatever precision the column holds; AddNew and Update store
                        // midnight.
                        if (drMailRedirection["PDATE01"] != DBNull.Value)
                        {
                            objMailRedirection.PropertyDate01 = Convert.ToDateTime(drMailRedirection["PDATE01"]);
                        }
                        else
                        {
                            objMailRedirection.PropertyDate01 = null;
                        }

                        if (drMailRedirection["PDATE02"] != DBNull.Value)
                        {
                            objMailRedirection.PropertyDate02 = Convert.ToDateTime(drMailRedirection["PDATE02"]);
                        }
                        else
                        {
                            objMailRedirection.PropertyDate02 = null;
                        }

                        if (drMailRedirection["PDATE03"] != DBNull.Value)
                        {
                            objMailRedirection.PropertyDate03 = Convert.ToDateTime(drMailRedirection["PDATE03"]);
                        }
                        else
                        {
                            objMailRedirection.PropertyDate03 = null;
                        }

                        if (drMailRedirection["PDATE04"] != DBNull.Value)
                        {
                            objMailRedirection.PropertyDate04 = Convert.ToDateTime(drMailRedirection["PDATE04"]);
                        }
                        else
                        {
                            objMailRedirection.PropertyDate04 = null;
                        }

                        // Each generic number column maps NULL to a null property; otherwise the
                        // value is converted to double.
                        if (drMailRedirection["PNUM01"] != DBNull.Value)
                        {
                            objMailRedirection.PropertyNumber01 = Convert.ToDouble(drMailRedirection["PNUM01"]);
                        }
                        else
                        {
                            objMailRedirection.PropertyNumber01 = null;
                        }

                        if (drMailRedirection["PNUM02"] != DBNull.Value)
                        {
                            objMailRedirection.PropertyNumber02 = Convert.ToDouble(drMailRedirection["PNUM02"]);
                        }
                        else
                        {
                            objMailRedirection.PropertyNumber02 = null;
                        }

                        if (drMailRedirection["PNUM03"] != DBNull.Value)
                        {
                            objMailRedirection.PropertyNumber03 = Convert.ToDouble(drMailRedirection["PNUM03"]);
                        }
                        else
                        {
                            objMailRedirection.PropertyNumber03 = null;
                        }

                        if (drMailRedirection["PNUM04"] != DBNull.Value)
                        {
                            objMailRedirection.PropertyNumber04 = Convert.ToDouble(drMailRedirection["PNUM04"]);
                        }
                        else
                        {
                            objMailRedirection.PropertyNumber04 = null;
                        }

                        // As with REMARKS, each NULL text column becomes an empty string, not
                        // null.
                        if (drMailRedirection["PTEXT01"] != DBNull.Value)
                        {
                            objMailRedirection.PropertyText01 = drMailRedirection["PTEXT01"].ToString();
                        }
                        else
                        {
                            objMailRedirection.PropertyText01 = string.Empty;
                        }

                        if (drMailRedirection["PTEXT02"] != DBNull.Value)
                        {
                            objMailRedirection.PropertyText02 = drMailRedirection["PTEXT02"].ToString();
                        }
                        else
                        {
                            objMailRedirection.PropertyText02 = string.Empty;
                        }

                        if (drMailRedirection["PTEXT03"] != DBNull.Value)
                        {
                            objMailRedirection.PropertyText03 = drMailRedirection["PTEXT03"].ToString();
                        }
                        else
                        {
                            objMailRedirection.PropertyText03 = string.Empty;
                        }

                        if (drMailRedirection["PTEXT04"] != DBNull.Value)
                        {
                            objMailRedirection.PropertyText04 = drMailRedirection["PTEXT04"].ToString();
                        }
                        else
                        {
                            objMailRedirection.PropertyText04 = string.Empty;
                        }

                        // The time stamp comes back as stored, which is at most whole seconds when
                        // it was written through AddNew or Update.
                        if (drMailRedirection["TIME_STAMP"] != DBNull.Value)
                        {
                            objMailRedirection.TimeStamp = Convert.ToDateTime(drMailRedirection["TIME_STAMP"]);
                        }
                        else
                        {
                            objMailRedirection.TimeStamp = null;
                        }

                        // The reader is closed before the item is returned. The enclosing using
                        // still disposes it afterwards.
                        drMailRedirection.Close();

                        return objMailRedirection;
                    }
                    else
                    {
                        // No matching row is handled like a zero key: the throw is caught and the
                        // caller gets null.
                        throw new Exception();
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Modifies the database record for the mail redirection referred to by the specified MailRedirectionItem type instance.
        /// </summary>
        /// <param name="Item">
        /// The mail redirection to modify in the database.
        /// </param>
        public static ReturnValue Update(MailRedirectionItem Item)
        {
            // As in AddNew, a null item gets UndefinedError before validation runs.
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }
            else
            {
                // A failed validation result is returned unchanged, and nothing is written.
                ReturnValue propertyValidationResult = Item.ValidationResult;

                if (propertyValidationResult != ReturnValue.NoError)
                {
                    return propertyValidationResult;
                }
                else
                {
                    try
                    {
                        List<CommandParameter> lstParams = new List<CommandParameter>();
                        // The assignments match AddNew's columns and parameter numbers, with the
                        // key added as @PARAM27. The row is found by the key alone, and TIME_STAMP
                        // is overwritten with the item's value, not compared to the stored one.
                        string sCommandString = "UPDATE T_MAIL_REDIRECTION " +
                                                "SET MAILID = @PARAM01, ORDERNO = @PARAM02, " +
                                                    "PERSONID1 = @PARAM03, FROM_PERSONID = @PARAM04, FROM_DEPARTMENTID = @PARAM05, " +
                                                    "TO_PERSONID = @PARAM06, TO_DEPARTMENTID = @PARAM07, REDIRECTIONDATE = @PARAM08, " +
                                                    "REMARKS = @PARAM09, PBOOL01 = @PARAM10, PBOOL02 = @PARAM11, " +
                                                    "PBOOL03 = @PARAM12, PBOOL04 = @PARAM13, PDATE01 = @PARAM14, " +
                                                    "PDATE02 = @PARAM15, PDATE03 = @PARAM16, PDATE04 = @PARAM17, " +
                                                    "PNUM01 = @PARAM18, PNUM02 = @PARAM19, PNUM03 = @PARAM20, " +
                                                    "PNUM04 = @PARAM21, PTEXT01 = @PARAM22, PTEXT02 = @PARAM23, " +
                                                    "PTEXT03 = @PARAM24, PTEXT04 = @PARAM25, " +
                                                    "TIME_STAMP = @PARAM26 " +
                                                "WHERE MAIL_REDIRECTIONID = @PARAM27";

                        lstParams.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MailID));
                        lstParams.Add(new CommandParameter("@PARAM02", DbType.Int32, Item.OrderNo));
                        lstParams.Add(new CommandParameter("@PARAM03", DbType.Int32, Item.PersonID1));
                        lstParams.Add(new CommandParameter("@PARAM04", DbType.Int32, Item.FromPersonID));
                        lstParams.Add(new CommandParameter("@PARAM05", DbType.Int32, Item.FromDepartmentID));
                        lstParams.Add(new CommandParameter("@PARAM06", DbType.Int32, Item.ToPersonID));
                        lstParams.Add(new CommandParameter("@PARAM07", DbType.Int32, Item.ToDepartmentID));

                        // Dates are cut to midnight and missing values become null, exactly as in
                        // AddNew, so both paths store the same shape of data.
                        if (Item.RedirectionDate.HasValue)
                        {
                            lstParams.Add(new CommandParameter("@PARAM08", DbType.Date, Item.RedirectionDate.Value.Date));
                        }
                        else
                        {
                            lstParams.Add(new CommandParameter("@PARAM08", DbType.Date, null));
                        }

                        lstParams.Add(new CommandParameter("@PARAM09", DbType.String, Item.Remarks));
                        lstParams.Add(new CommandParameter("@PARAM10", DbType.Boolean, Item.PropertyBoolean01));
                        lstParams.Add(new CommandParameter("@PARAM11", DbType.Boolean, Item.PropertyBoolean02));
                        lstParams.Add(new CommandParameter("@PARAM12", DbType.Boolean, Item.PropertyBoolean03));
                        lstParams.Add(new CommandParameter("@PARAM13", DbType.Boolean, Item.PropertyBoolean04));
                        
                        if (Item.PropertyDate01.HasValue)
                        {
                            lstParams.Add(new CommandParameter("@PARAM14", DbType.Date, Item.PropertyDate01.Value.Date));
                        }
                        else
                        {
                            lstParams.Add(new CommandParameter("@PARAM14", DbType.Date, null));
                        }

                        if (Item.PropertyDate02.HasValue)
                        {
                            lstParams.Add(new CommandParameter("@PARAM15", DbType.Date, Item.PropertyDate02.Value.Date));
                        }
                        else
                        {
                            lstParams.Add(new CommandParameter("@PARAM15", DbType.Date, null));
                        }
                        
                        if (Item.PropertyDate03.HasValue)
                        {
                            lstParams.Add(new CommandParameter("@PARAM16", DbType.Date, Item.PropertyDate03.Value.Date));
                        }
                        else
                        {
                            lstParams.Add(new CommandParameter("@PARAM16", DbType.Date, null));
                        }

                        if (Item.PropertyDate04.HasValue)
                        {
                            lstParams.Add(new CommandParameter("@PARAM17", DbType.Date, Item.PropertyDate04.Value.Date));
                        }
                        else
                        {
                            lstParams.Add(new CommandParameter("@PARAM17", DbType.Date, null));
                        }

                        lstParams.Add(new CommandParameter("@PARAM18", DbType.Double, Item.PropertyNumber01));
                        lstParams.Add(new CommandParameter("@PARAM19", DbType.Double, Item.PropertyNumber02));
                        lstParams.Add(new CommandParameter("@PARAM20", DbType.Double, Item.PropertyNumber03));
                        lstParams.Add(new CommandParameter("@PARAM21", DbType.Double, Item.PropertyNumber04));
                        lstParams.Add(new CommandParameter("@PARAM22", DbType.String, Item.PropertyText01));
                        lstParams.Add(new CommandParameter("@PARAM23", DbType.String, Item.PropertyText02));
                        lstParams.Add(new CommandParameter("@PARAM24", DbType.String, Item.PropertyText03));
                        lstParams.Add(new CommandParameter("@PARAM25", DbType.String, Item.PropertyText04));
                        
                        // Fractional seconds are dropped here as well, for example 08:00:12.400
                        // becomes 08:00:12.
                        if (Item.TimeStamp.HasValue)
                        {
                            lstParams.Add(new CommandParameter("@PARAM26", DbType.DateTime, new DateTime(Item.TimeStamp.Value.Year, Item.TimeStamp.Value.Month, Item.TimeStamp.Value.Day, Item.TimeStamp.Value.Hour, Item.TimeStamp.Value.Minute, Item.TimeStamp.Value.Second)));
                        }
                        else
                        {
                            lstParams.Add(new CommandParameter("@PARAM26", DbType.DateTime, null));
                        }

                        // The item must carry the key of an existing row. AddNew does not set
                        // MailRedirectionID, so a new item needs to be loaded through Open or
                        // GetItems before it can be updated.
                        lstParams.Add(new CommandParameter("@PARAM27", DbType.Int32, Item.MailRedirectionID));

                        // A key that matches no row affects zero rows and ends as UndefinedError,
                        // the same as a database exception.
                        if (SqlManager.GetNonQueryCommandResult(sCommandString, lstParams) != 1)
                        {
                            throw new Exception();
                        }
                        else
                        {
                            return ReturnValue.NoError;
                        }
                    }
                    catch
                    {
                        return ReturnValue.UndefinedError;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves the mail redirections that belong to the mail, ordered by their order number.
        /// </summary>
        /// <param name="MailID">
        /// The key for the requested mail.
        /// </param>
        /// <returns>
        /// A List of MailRedirectionItem type instances for the mail redirections that belong to the mail.
        /// </returns>
        public static List<MailRedirectionItem> GetItems(int MailID)
        {
            // The list is made before the try, so the caller always gets a list. It is empty when
            // the query fails, and it keeps the items already added when a later step fails.
            List<MailRedirectionItem> lstMailRedirectionItems = new List<MailRedirectionItem>();

            try
            {
                List<CommandParameter> lstParams = new List<CommandParameter>();
                // Only the keys are selected here. Each full row is then loaded by Open, which
                // costs one extra query per redirection. The ORDERNO order is kept because items
                // are appended in the order they are read.
                string sCommandString = "SELECT MAIL_REDIRECTIONID " +
                                        "FROM T_MAIL_REDIRECTION " +
                                        "WHERE MAILID = @PARAM01 " +
                                        "ORDER BY ORDERNO";
                
                lstParams.Add(new CommandParameter("@PARAM01", DbType.Int32, MailID));

                // The reader is used without a using block and closed explicitly below.
                DbDataReader drMailRedirections = SqlManager.GetDataReader(sCommandString, lstParams);

                if (drMailRedirections.HasRows)
                {
                    while (drMailRedirections.Read())
                    {
                        // When Open fails for a key it returns null, and that null is still added,
                        // so entries in the returned list can be null.
                        MailRedirectionItem objMailRedirectionItem = MailRedirectionDB.Open(Convert.ToInt32(drMailRedirections["MAIL_REDIRECTIONID"]));

                        lstMailRedirectionItems.Add(objMailRedirectionItem);

                        objMailRedirectionItem = null;
                    }
                }

                // The reader is closed after the last row has been read.
                drMailRedirections.Close();
            }
            catch
            {}
            
            return lstMailRedirectionItems;
        }

        /// <summary>
        /// Retrieves the number of mail redirections that belong to the mail.
        /// </summary>
        /// <param name="MailID">
        /// The key for the requested mail.
        /// </param>
        /// <returns>
        /// The number of mail redirections that belong to the mail.
        /// </returns>
        public static int GetItemsCount(int MailID)
        {
            // -1 marks a failed query, so a real count of zero can be told apart from an error.
            int i = -1;

            try
            {
                List<CommandParameter> lstParams = new List<CommandParameter>();
                // COUNT(1) counts every redirection row of the mail. The scalar result is taken as
                // the count whatever the column is called.
                string sCommandString = "SELECT COUNT(1) AS ANZAHL " +
                                        "FROM T_MAIL_REDIRECTION " +
                                        "WHERE MAILID = @PARAM01";
                
                lstParams.Add(new CommandParameter("@PARAM01", DbType.Int32, MailID));

                // The scalar result goes through Convert.ToInt32; an exception from the query or
                // the conversion leaves i at -1.
                i = Convert.ToInt32(SqlManager.GetScalarCommandResult(sCommandString, lstParams));
            }
            catch
            {}

            return i;
        }

        /// <summary>
        /// Retrieves the new order number for a mail redirection to a mail.
        /// </summary>
        /// <param name="MailID">
        /// The key for the requested mail.
        /// </param>
        /// <returns>
        /// The new order number for a mail redirection to a mail.
        /// </returns>
        public static int GetNewOrderNo(int MailID)
        {
            // The outer try handles only the rejected zero key and returns -1. Database problems
            // are handled by the inner try.
            try
            {
                // Zero is refused as a mail key and yields -1, not a query.
                if (MailID == 0)
                {
                    throw new Exception();
                }
                else
                {
                    // The inner catch returns 1. A mail with no redirections makes MAX return
                    // NULL, and Convert.ToInt32 throws on DBNull, so the first redirection of a
                    // mail gets 1. Any database exception in this block also yields 1, not -1.
                    try
                    {
                        List<CommandParameter> lstParams = new List<CommandParameter>();
                        string sCommandString = "SELECT MAX(ORDERNO) AS MAXIMUM FROM T_MAIL_REDIRECTION WHERE MAILID = @PARAM01";

                        lstParams.Add(new CommandParameter("@PARAM01", DbType.Int32, MailID));

                        // The next number is the highest one in use plus one. For example, orders
                        // 1, 2 and 5 give MAX 5 and a new order number of 6, so gaps are not
                        // filled. A null scalar converts to 0 and also gives 1.
                        return (Convert.ToInt32(SqlManager.GetScalarCommandResult(sCommandString, lstParams)) + 1);
                    }
                    catch
                    {
                        return 1;
                    }
                }
            }
            catch
            {
                // -1 is returned only for a zero MailID.
                return -1;
            }
        }
    }
}
