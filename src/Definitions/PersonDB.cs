/*
 * Stores, loads, searches and counts person records in the T_PERSON table through SqlManager,
 * always with CommandParameter lists and never with values pasted into the SQL text. AddNew and
 * Update build the same fifty-one column values from a PersonItem, and Open(int) turns one row
 * back into a PersonItem. The other Open overloads only look up a PERSONID and then hand it to
 * Open(int). Delete goes through Update. GetItems and GetItemsCount build the same filter so that
 * a list and its count agree. Password encryption is switched by
 * GlobalConfiguration.EnablePasswordEncryption, so writing and reading must run under the same
 * setting for the stored text to round-trip.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using Postbook.Configuration;
using Postbook.Data;

namespace Postbook.Definitions
{
    /// <summary>
    /// Database manager for person items.
    /// </summary>
    public static class PersonDB
    {
        /// <summary>
        /// The "status" list.
        /// </summary>
        public enum ListStatus : Int16
        {
            /// <summary>
            /// All items.
            /// </summary>
            AllItems = 0,
            /// <summary>
            /// Online items only.
            /// </summary>
            OnlineItems = 1,
            /// <summary>
            /// Offline items only.
            /// </summary>
            OfflineItems = 2,
            /// <summary>
            /// Archived items only.
            /// </summary>
            ArchivedItems = 3,
            /// <summary>
            /// Deleted items only.
            /// </summary>
            DeletedItems = 4,
            /// <summary>
            /// Online and offline items.
            /// </summary>
            OnlineAndOfflineItems = 5,
            
        }

        /// <summary>
        /// Adds a new item to the database.
        /// </summary>
        /// <param name="Item">PersonItem</param>
        /// <returns>Enum ReturnValue : Error code of the inline function.</returns>
        public static ReturnValue AddNew(PersonItem Item)
        {
            // A null item is rejected before any validation or database work and reported as the
            // generic UndefinedError.
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }

            // The item checks itself, and any code other than NoError goes back to the caller
            // unchanged, so the caller learns which rule failed instead of getting UndefinedError.
            var ret = Item.ValidationResult;

            if (ret != ReturnValue.NoError)
            {
                return ret;
            }

            // Every failure from here on, whether from serialization, encryption, the database or
            // the row-count check below, is caught and turned into UndefinedError. No exception
            // leaves AddNew.
            try
            {
                // The parameters are added in the same order as their placeholders appear in the
                // SQL text, from @PARAM01 to @PARAM51. Keep that order when adding or removing a
                // column, so that a provider that binds by position still matches each value to
                // the right column.
                var p = new List<CommandParameter>();
                
                // PERSONID is not in the column list, so the insert never writes the item's
                // PersonID and the object keeps whatever value it already had. GetLatestPersonID
                // reads the highest PERSONID in the table.
                var comStr = "INSERT INTO T_PERSON (LASTNAME, FIRSTNAME, PHONE, EMAIL, USERNAME, [PASSWORD], WIN_USERNAME, WIN_SID, SYSTEM_ADMINISTRATION, ADD_ITEMS, REDIRECT_ITEMS, EDIT_ITEMS, DELETE_ITEMS, ADD_DOCUMENTS, DELETE_DOCUMENTS, VIEW_DOCUMENTS, ADVANCED_VIEW, EDIT_FOREIGN_ITEMS, DELETE_FOREIGN_ITEMS, HIDDEN, DEFAULTZOOMLEVEL, MAILLIST_WIDTH, MAILLIST_HEIGHT, MAILLIST_LEFT, MAILLIST_TOP, MAILLIST_DEFAULTMODE, MAILLIST_DEFAULTUSERMODE, MAILLIST_COLUMNINFOS_INBOX, MAILLIST_COLUMNINFOS_SENT, MAILITEM_DEFAULTASSIGNMENTMODE, PRESET_ENTRYDATE, PRESETVALUE_POSTALCODE, PRESETVALUE_CITY, PBOOL01, PBOOL02, PBOOL03, PBOOL04, PDATE01, PDATE02, PDATE03, PDATE04, PNUM01, PNUM02, PNUM03, PNUM04, PTEXT01, PTEXT02, PTEXT03, PTEXT04, STATUSID, UID) VALUES (@PARAM01, @PARAM02, @PARAM03, @PARAM04, @PARAM05, @PARAM06, @PARAM07, @PARAM08, @PARAM09, @PARAM10, @PARAM11, @PARAM12, @PARAM13, @PARAM14, @PARAM15, @PARAM16, @PARAM17, @PARAM18, @PARAM19, @PARAM20, @PARAM21, @PARAM22, @PARAM23, @PARAM24, @PARAM25, @PARAM26, @PARAM27, @PARAM28, @PARAM29, @PARAM30, @PARAM31, @PARAM32, @PARAM33, @PARAM34, @PARAM35, @PARAM36, @PARAM37, @PARAM38, @PARAM39, @PARAM40, @PARAM41, @PARAM42, @PARAM43, @PARAM44, @PARAM45, @PARAM46, @PARAM47, @PARAM48, @PARAM49, @PARAM50, @PARAM51)";
                
                p.Add(new CommandParameter("@PARAM01", DbType.String, Item.LastName));
                p.Add(new CommandParameter("@PARAM02", DbType.String, Item.FirstName));
                p.Add(new CommandParameter("@PARAM03", DbType.String, Item.Phone));
                p.Add(new CommandParameter("@PARAM04", DbType.String, Item.Email));
                p.Add(new CommandParameter("@PARAM05", DbType.String, Item.UserName));

                // With encryption on, the password is stored as the output of
                // Common.EncryptRijndael. Open(int) decrypts it only when the same setting is on,
                // so changing the setting between writing and reading returns the stored text
                // unchanged.
                if (GlobalConfiguration.EnablePasswordEncryption)
                {
                    p.Add(new CommandParameter("@PARAM06", DbType.String, Common.EncryptRijndael(Item.Password)));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM06", DbType.String, Item.Password));
                }

                p.Add(new CommandParameter("@PARAM07", DbType.String, Item.WindowsUserName));
                p.Add(new CommandParameter("@PARAM08", DbType.String, Item.WindowsSID));
                p.Add(new CommandParameter("@PARAM09", DbType.Boolean, Item.SystemAdministration));
                p.Add(new CommandParameter("@PARAM10", DbType.Boolean, Item.AddItems));
                p.Add(new CommandParameter("@PARAM11", DbType.Boolean, Item.RedirectItems));
                p.Add(new CommandParameter("@PARAM12", DbType.Boolean, Item.EditItems));
                p.Add(new CommandParameter("@PARAM13", DbType.Boolean, Item.DeleteItems));
                p.Add(new CommandParameter("@PARAM14", DbType.Boolean, Item.AddDocuments));
                p.Add(new CommandParameter("@PARAM15", DbType.Boolean, Item.DeleteDocuments));
                p.Add(new CommandParameter("@PARAM16", DbType.Boolean, Item.ViewDocuments));
                p.Add(new CommandParameter("@PARAM17", DbType.Boolean, Item.AdvancedView));
                p.Add(new CommandParameter("@PARAM18", DbType.Boolean, Item.EditForeignItems));
                p.Add(new CommandParameter("@PARAM19", DbType.Boolean, Item.DeleteForeignItems));
                p.Add(new CommandParameter("@PARAM20", DbType.Boolean, Item.Hidden));
                p.Add(new CommandParameter("@PARAM21", DbType.Int16, Item.DefaultZoomLevel));
                p.Add(new CommandParameter("@PARAM22", DbType.Double, Item.MailListWidth));
                p.Add(new CommandParameter("@PARAM23", DbType.Double, Item.MailListHeight));
                p.Add(new CommandParameter("@PARAM24", DbType.Double, Item.MailListLeft));
                p.Add(new CommandParameter("@PARAM25", DbType.Double, Item.MailListTop));
                p.Add(new CommandParameter("@PARAM26", DbType.Int16, Item.MailListDefaultMode));
                p.Add(new CommandParameter("@PARAM27", DbType.Int16, Item.MailListDefaultUserMode));

                // A null column layout is written as an empty string, not as NULL. Open treats any
                // non-NULL value as serialized data, so an empty string read back goes to
                // Common.Deserialize and does not take the null branch there.
                if (Item.MailListColumnInfosInbox != null)
                {
                    p.Add(new CommandParameter("@PARAM28", DbType.String, Common.Serialize<List<ColumnInfo>>(Item.MailListColumnInfosInbox)));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM28", DbType.String, string.Empty));
                }

                if (Item.MailListColumnInfosSent != null)
                {
                    p.Add(new CommandParameter("@PARAM29", DbType.String, Common.Serialize<List<ColumnInfo>>(Item.MailListColumnInfosSent)));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM29", DbType.String, string.Empty));
                }

                // The assignment mode and the mail-list modes are plain Int16 values. Open reads
                // them without a NULL check, so a row must always carry a value in these columns.
                p.Add(new CommandParameter("@PARAM30", DbType.Int16, Item.MailItemDefaultAssignmentMode));
                p.Add(new CommandParameter("@PARAM31", DbType.Boolean, Item.PresetEntrydate));
                p.Add(new CommandParameter("@PARAM32", DbType.String, Item.PresetvaluePostalCode));
                p.Add(new CommandParameter("@PARAM33", DbType.String, Item.PresetvalueCity));
                p.Add(new CommandParameter("@PARAM34", DbType.Boolean, Item.PropertyBoolean01));
                p.Add(new CommandParameter("@PARAM35", DbType.Boolean, Item.PropertyBoolean02));
                p.Add(new CommandParameter("@PARAM36", DbType.Boolean, Item.PropertyBoolean03));
                p.Add(new CommandParameter("@PARAM37", DbType.Boolean, Item.PropertyBoolean04));

                // Only the day part is stored: a value at 14:30 is written as midnight of the same
                // day. A missing date is passed as a null parameter value of type Date.
                if (Item.PropertyDate01.HasValue)
                {
                    p.Add(new CommandParameter("@PARAM38", DbType.Date, Item.PropertyDate01.Value.Date));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM38", DbType.Date, null));
                }

                if (Item.PropertyDate02.HasValue)
                {
                    p.Add(new CommandParameter("@PARAM39", DbType.Date, Item.PropertyDate02.Value.Date));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM39", DbType.Date, null));
                }

                if (Item.PropertyDate03.HasValue)
                {
                    p.Add(new CommandParameter("@PARAM40", DbType.Date, Item.PropertyDate03.Value.Date));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM40", DbType.Date, null));
                }

                if (Item.PropertyDate04.HasValue)
                {
                    p.Add(new CommandParameter("@PARAM41", DbType.Date, Item.PropertyDate04.Value.Date));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM41", DbType.Date, null));
                }

                // The four numbers and four texts are passed as they are. Open maps a NULL number
                // back to null and a NULL text to an empty string.
                p.Add(new CommandParameter("@PARAM42", DbType.Double, Item.PropertyNumber01));
                p.Add(new CommandParameter("@PARAM43", DbType.Double, Item.PropertyNumber02));
                p.Add(new CommandParameter("@PARAM44", DbType.Double, Item.PropertyNumber03));
                p.Add(new CommandParameter("@PARAM45", DbType.Double, Item.PropertyNumber04));
                p.Add(new CommandParameter("@PARAM46", DbType.String, Item.PropertyText01));
                p.Add(new CommandParameter("@PARAM47", DbType.String, Item.PropertyText02));
                p.Add(new CommandParameter("@PARAM48", DbType.String, Item.PropertyText03));
                p.Add(new CommandParameter("@PARAM49", DbType.String, Item.PropertyText04));
                p.Add(new CommandParameter("@PARAM50", DbType.Int16, Item.StatusID));
                // UID is written from the item rather than made here, so the caller must set it
                // before adding. Open(Guid) finds the person by this value later.
                p.Add(new CommandParameter("@PARAM51", DbType.Guid, Item.UID));

                // A single inserted row is the only result counted as success.
                var execResult = SqlManager.GetNonQueryCommandResult(comStr, p);

                // Any other row count, including zero, is thrown into the catch below, so the
                // caller sees UndefinedError and not the count.
                if (execResult != 1)
                {
                    // Problems with database query.
                    throw new Exception();
                }

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Opens an existing item from the database.
        /// </summary>
        /// <param name="PersonID">int : ID of person.</param>
        /// <returns>PersonItem</returns>
        public static PersonItem Open(int PersonID)
        {
            // Loads one full PersonItem by key. This is the only place that maps a T_PERSON row to
            // an object, and the other Open overloads, GetItems and thus Delete's reload path all
            // rely on it. Every failure returns null instead of throwing.
            try
            {
                // A PersonID of 0 is rejected before querying and ends as a null result through
                // the catch. Other values, negative ones included, are sent to the database.
                if (PersonID == 0)
                {
                    throw new Exception();
                }

                var p = new List<CommandParameter>();

                var comStr = "SELECT * FROM T_PERSON WHERE PERSONID = @PARAM01";

                p.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID));
                
                // The using statement has no braces, so its body is the if/else that follows. The
                // reader is disposed when that statement is left by the return or by the throw.
                using (var dataReader = SqlManager.GetDataReader(comStr, p))

                if (dataReader.HasRows)
                {
                    // Only the first row is read. If more than one row matched, the rest would be
                    // ignored.
                    dataReader.Read();

                    var Item = new PersonItem();

                    // Columns read with ToString and no NULL check still work on NULL, because
                    // DBNull.ToString returns an empty string. A NULL LASTNAME therefore loads as
                    // "".
                    Item.PersonID = Convert.ToInt32(dataReader["PERSONID"]);
                    Item.LastName = dataReader["LASTNAME"].ToString();
                    Item.FirstName = dataReader["FIRSTNAME"].ToString();

                    // Phone and email use an explicit NULL check and set string.Empty. This ends
                    // in the same value as the plain ToString path, but it keeps the pattern used
                    // for the other optional columns.
                    if (dataReader["PHONE"] != DBNull.Value)
                    {
                        Item.Phone = dataReader["PHONE"].ToString();
                    }
                    else
                    {
                        Item.Phone = string.Empty;
                    }

                    if (dataReader["EMAIL"] != DBNull.Value)
                    {
                        Item.Email = dataReader["EMAIL"].ToString();
                    }
                    else
                    {
                        Item.Email = string.Empty;
                    }

                    Item.UserName = dataReader["USERNAME"].ToString();

                    // Mirrors AddNew and Update: the stored password is decrypted only when
                    // encryption is switched on. Otherwise the stored text is returned as it is.
                    if (GlobalConfiguration.EnablePasswordEncryption)
                    {
                        Item.Password = Common.DecryptRijndael(dataReader["PASSWORD"].ToString());
                    }
                    else
                    {
                        Item.Password = dataReader["PASSWORD"].ToString();
                    }
                                        
                    Item.WindowsUserName = dataReader["WIN_USERNAME"].ToString();
                    Item.WindowsSID = dataReader["WIN_SID"].ToString();

                    // The permission flags are converted with Convert.ToBoolean and no NULL check.
                    // A NULL in any of them makes the conversion throw, and the catch then turns
                    // the whole load into a null result.
                    Item.SystemAdministration = Convert.ToBoolean(dataReader["SYSTEM_ADMINISTRATION"]);
                    Item.AddItems = Convert.ToBoolean(dataReader["ADD_ITEMS"]);
                    Item.RedirectItems = Convert.ToBoolean(dataReader["REDIRECT_ITEMS"]);
                    Item.EditItems = Convert.ToBoolean(dataReader["EDIT_ITEMS"]);
                    Item.DeleteItems = Convert.ToBoolean(dataReader["DELETE_ITEMS"]);
                    Item.AddDocuments = Convert.ToBoolean(dataReader["ADD_DOCUMENTS"]);
                    Item.DeleteDocuments = Convert.ToBoolean(dataReader["DELETE_DOCUMENTS"]);
                    Item.ViewDocuments = Convert.ToBoolean(dataReader["VIEW_DOCUMENTS"]);
                    Item.AdvancedView = Convert.ToBoolean(dataReader["ADVANCED_VIEW"]);
                    Item.EditForeignItems = Convert.ToBoolean(dataReader["EDIT_FOREIGN_ITEMS"]);
                    Item.DeleteForeignItems = Convert.ToBoolean(dataReader["DELETE_FOREIGN_ITEMS"]);
                    Item.Hidden = Convert.ToBoolean(dataReader["HIDDEN"]);

                    // The zoom level and the four mail-list geometry values are nullable on the
                    // item. A NULL column leaves them null, and AddNew and Update write them back
                    // as they are.
                    if (dataReader["DEFAULTZOOMLEVEL"] != DBNull.Value)
                    {
                        Item.DefaultZoomLevel = Convert.ToInt16(dataReader["DEFAULTZOOMLEVEL"]);
                    }
                    else
                    {
                        Item.DefaultZoomLevel = null;
                    }

                    if (dataReader["MAILLIST_WIDTH"] != DBNull.Value)
                    {
                        Item.MailListWidth = Convert.ToDouble(dataReader["MAILLIST_WIDTH"]);
                    }
                    else
                    {
                        Item.MailListWidth = null;
                    }

                    if (dataReader["MAILLIST_HEIGHT"] != DBNull.Value)
                    {
                        Item.MailListHeight = Convert.ToDouble(dataReader["MAILLIST_HEIGHT"]);
                    }
                    else
                    {
                        Item.MailListHeight = null;
                    }

                    if (dataReader["MAILLIST_LEFT"] != DBNull.Value)
                    {
                        Item.MailListLeft = Convert.ToDouble(dataReader["MAILLIST_LEFT"]);
                    }
                    else
                    {
                        Item.MailListLeft = null;
                    }

                    if (dataReader["MAILLIST_TOP"] != DBNull.Value)
                    {
                        Item.MailListTop = Convert.ToDouble(dataReader["MAILLIST_TOP"]);
                    }
                    else
                    {
                        Item.MailListTop = null;
                    }

                    // These two modes have no NULL check, so a NULL here fails the whole load in
                    // the same way as a NULL permission flag.
                    Item.MailListDefaultMode = Convert.ToInt16(dataReader["MAILLIST_DEFAULTMODE"]);
                    Item.MailListDefaultUserMode = Convert.ToInt16(dataReader["MAILLIST_DEFAULTUSERMODE"]);

                    // A non-NULL column layout is deserialized from its stored string. Only a real
                    // NULL gives a null list, and an empty string written by AddNew or Update is
                    // still passed to Deserialize.
                    if (dataReader["MAILLIST_COLUMNINFOS_INBOX"] != DBNull.Value)
                    {
                        Item.MailListColumnInfosInbox = Common.Deserialize<List<ColumnInfo>>(dataReader["MAILLIST_COLUMNINFOS_INBOX"].ToString());
                    }
                    else
                    {
                       Item.MailListColumnInfosInbox = null;
                    }

                    if (dataReader["MAILLIST_COLUMNINFOS_SENT"] != DBNull.Value)
                    {
                        Item.MailListColumnInfosSent = Common.Deserialize<List<ColumnInfo>>(dataReader["MAILLIST_COLUMNINFOS_SENT"].ToString());
                    }
                    else
                    {
                        Item.MailListColumnInfosSent = null;
                    }

                    // The assignment mode and the preset entry-date flag are required values. A
                    // NULL in either makes the conversion throw and the method return null.
                    Item.MailItemDefaultAssignmentMode = Convert.ToInt16(dataReader["MAILITEM_DEFAULTASSIGNMENTMODE"]);
                    Item.PresetEntrydate = Convert.ToBoolean(dataReader["PRESET_ENTRYDATE"]);

                    // Preset postal code and city load as string.Empty when NULL, the same as the
                    // optional text columns further down.
                    if (dataReader["PRESETVALUE_POSTALCODE"] != DBNull.Value)
                    {
                        Item.PresetvaluePostalCode = dataReader["PRESETVALUE_POSTALCODE"].ToString();
                    }
                    else
                    {
                        Item.PresetvaluePostalCode = string.Empty;
                    }

                    if (dataReader["PRESETVALUE_CITY"] != DBNull.Value)
                    {
                        Item.PresetvalueCity = dataReader["PRESETVALUE_CITY"].ToString();
                    }
                    else
                    {
                        Item.PresetvalueCity = string.Empty;
                    }

                    // The four custom flags are required like the permission flags. A NULL makes
                    // Convert.ToBoolean throw and the load return null.
                    Item.PropertyBoolean01 = Convert.ToBoolean(dataReader["PBOOL01"]);
                    Item.PropertyBoolean02 = Convert.ToBoolean(dataReader["PBOOL02"]);
                    Item.PropertyBoolean03 = Convert.ToBoolean(dataReader["PBOOL03"]);
                    Item.PropertyBoolean04 = Convert.ToBoolean(dataReader["PBOOL04"]);

                    // Custom dates load as null when the column is NULL. AddNew and Update write
                    // only the day part, so a loaded value has no time of day unless the row was
                    // written some other way.
                    if (dataReader["PDATE01"] != DBNull.Value)
                    {
                        Item.PropertyDate01 = Convert.ToDateTime(dataReader["PDATE01"]);
                    }
                    else
                    {
                        Item.PropertyDate01 = null;
                    }

                    if (dataReader["PDATE02"] != DBNull.Value)
                    {
                        Item.PropertyDate02 = Convert.ToDateTime(dataReader["PDATE02"]);
                    }
                    else
                    {
                        Item.PropertyDate02 = null;
                    }

                    if (dataReader["PDATE03"] != DBNull.Value)
                    {
                        Item.PropertyDate03 = Convert.ToDateTime(dataReader["PDATE03"]);
                    }
                    else
                    {
                        Item.PropertyDate03 = null;
                    }

                    if (dataReader["PDATE04"] != DBNull.Value)
                    {
                        Item.PropertyDate04 = Convert.ToDateTime(dataReader["PDATE04"]);
                    }
                    else
                    {
                        Item.PropertyDate04 = null;
                    }

                    // Custom numbers keep NULL as null, so an unset number stays distinct from
                    // zero when it is saved and loaded again.
                    if (dataReader["PNUM01"] != DBNull.Value)
                    {
                        Item.PropertyNumber01 = Convert.ToDouble(dataReader["PNUM01"]);
                    }
                    else
                    {
                        Item.PropertyNumber01 = null;
                    }

                    if (dataReader["PNUM02"] != DBNull.Value)
                    {
                        Item.PropertyNumber02 = Convert.ToDouble(dataReader["PNUM02"]);
                    }
                    else
                    {
                        Item.PropertyNumber02 = null;
                    }

                    if (dataReader["PNUM03"] != DBNull.Value)
                    {
                        Item.PropertyNumber03 = Convert.ToDouble(dataReader["PNUM03"]);
                    }
                    else
                    {
                        Item.PropertyNumber03 = null;
                    }

                    if (dataReader["PNUM04"] != DBNull.Value)
                    {
                        Item.PropertyNumber04 = Convert.ToDouble(dataReader["PNUM04"]);
                    }
                    else
                    {
                        Item.PropertyNumber04 = null;
                    }

                    // Custom texts do not keep NULL: a NULL column loads as string.Empty, so after
                    // a save and reload an unset text and an empty text look the same.
                    if (dataReader["PTEXT01"] != DBNull.Value)
                    {
                        Item.PropertyText01 = dataReader["PTEXT01"].ToString();
                    }
                    else
                    {
                        Item.PropertyText01 = string.Empty;
                    }

                    if (dataReader["PTEXT02"] != DBNull.Value)
                    {
                        Item.PropertyText02 = dataReader["PTEXT02"].ToString();
                    }
                    else
                    {
                        Item.PropertyText02 = string.Empty;
                    }

                    if (dataReader["PTEXT03"] != DBNull.Value)
                    {
                        Item.PropertyText03 = dataReader["PTEXT03"].ToString();
                    }
                    else
                    {
                        Item.PropertyText03 = string.Empty;
                    }

                    if (dataReader["PTEXT04"] != DBNull.Value)
                    {
                        Item.PropertyText04 = dataReader["PTEXT04"].ToString();
                    }
                    else
                    {
                        Item.PropertyText04 = string.Empty;
                    }

                    // STATUSID is required. GetItems and GetItemsCount filter on its values 1 to 4
                    // according to ListStatus.
                    Item.StatusID = Convert.ToInt16(dataReader["STATUSID"]);
                    // A direct cast, not a conversion: the provider must return the column as a
                    // Guid. A NULL or any other type throws, and the catch then returns null.
                    Item.UID = (Guid) dataReader["UID"];

                    // The reader is closed before returning. The using statement would dispose it
                    // as well when the statement is left.
                    dataReader.Close();

                    return Item;
                }
                else
                {
                    // No matching row is handled like any other failure: it is thrown into the
                    // catch and turned into a null result.
                    throw new Exception();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Opens an existing item from the database.
        /// </summary>
        /// <param name="UserName">string : User name of person.</param>
        /// <param name="Password">string : Password of person.</param>
        /// <returns>PersonItem</returns>
        public static PersonItem Open(string UserName, string Password)
        {
            // Resolves a login to a person. It searches by user name and password for the
            // PERSONID, then loads the full item through Open(int). It returns null on empty
            // input, on no match or on any error.
            try
            {
                // Empty user names and empty passwords are rejected before any SQL is built. Both
                // end as a null result through the catch.
                if (UserName == string.Empty || Password == string.Empty)
                {
                    throw new Exception();
                }
                
                // Only the two database types checked below build a command. For any other type
                // comStr stays empty and p stays empty when they are passed to SqlManager.
                var comStr = string.Empty;
                var p = new List<CommandParameter>();

                // For Access, StrComp with compare mode 0 does a binary comparison, so the
                // password must match case for case. The user name uses a plain equality test, and
                // its case handling is left to the database.
                if (LocalConfiguration.DatabaseType == DatabaseType.MSAccess)
                {
                    comStr = "SELECT PERSONID FROM T_PERSON WHERE USERNAME = @PARAM01 AND (StrComp([PASSWORD], @PARAM02, 0) = 0 OR StrComp([PASSWORD], @PARAM03, 0) = 0) ORDER BY STATUSID";

                    p.Add(new CommandParameter("@PARAM01", DbType.String, UserName));
                    p.Add(new CommandParameter("@PARAM02", DbType.String, Password));
                    // The password is matched against both the text as typed and its encrypted
                    // form. A login works whether the row was stored with encryption on or off,
                    // without reading the configuration flag.
                    p.Add(new CommandParameter("@PARAM03", DbType.String, Common.EncryptRijndael(Password)));
                }

                if (LocalConfiguration.DatabaseType == DatabaseType.MSSqlServer)
                {
                    // For SQL Server, both sides are cast to varbinary, so the comparison is byte
                    // for byte and case-sensitive regardless of the column collation. The
                    // parameters are first cast to nvarchar(max) so that their bytes have the same
                    // encoding as the stored text.
                    comStr = "SELECT PERSONID FROM T_PERSON WHERE USERNAME = @PARAM01 AND (CAST(PASSWORD AS varbinary(max)) = CAST(CAST(@PARAM02 AS nvarchar(max)) AS varbinary(max)) OR CAST(PASSWORD AS varbinary(max)) = CAST(CAST(@PARAM03 AS nvarchar(max)) AS varbinary(max))) ORDER BY STATUSID";

                    // The same three values as in the Access branch, in the same order, so the two
                    // command texts can share one parameter layout.
                    p.Add(new CommandParameter("@PARAM01", DbType.String, UserName));
                    p.Add(new CommandParameter("@PARAM02", DbType.String, Password));
                    p.Add(new CommandParameter("@PARAM03", DbType.String, Common.EncryptRijndael(Password)));
                }
                
                // As in Open(int), the using statement covers only the if/else that follows, and
                // the reader is disposed when a return or throw leaves it.
                using (var dataReader = SqlManager.GetDataReader(comStr, p))

                if (dataReader.HasRows)
                {
                    dataReader.Read();

                    // Only the first matching row is used. Because of ORDER BY STATUSID, the row
                    // with the lowest status value wins when several persons share the user name
                    // and password. Loading goes through Open(int), so a failed load also returns
                    // null.
                    var Item = Open(Convert.ToInt32(dataReader["PERSONID"]));

                    dataReader.Close();

                    return Item;
                }
                else
                {
                    // No match is handled like any other failure and ends as null through the
                    // catch.
                    throw new Exception();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Opens an existing item from the database.
        /// </summary>
        /// <param name="UID">Guid : Person UID.</param>
        /// <returns>PersonItem</returns>
        public static PersonItem Open(Guid UID)
        {
            // Looks up a person by the UID written in AddNew and Update, then loads the full item
            // through Open(int). There is no input check, so every Guid is sent to the database,
            // and no match ends as null.
            try
            {
                var comStr = string.Empty;
                var p = new List<CommandParameter>();

                comStr = "SELECT PERSONID FROM T_PERSON WHERE UID = @PARAM01";

                // The value is bound as DbType.Guid, matching the type that AddNew and Update use
                // for the UID column.
                p.Add(new CommandParameter("@PARAM01", DbType.Guid, UID));

                using (var dataReader = SqlManager.GetDataReader(comStr, p))

                if (dataReader.HasRows)
                {
                    dataReader.Read();

                    // The first matching row decides the result. The full item comes from
                    // Open(int), so it is null if that load fails.
                    var Item = Open(Convert.ToInt32(dataReader["PERSONID"]));

                    dataReader.Close();

                    return Item;
                }
                else
                {
                    throw new Exception();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Opens an existing item from the database.
        /// </summary>
        /// <param name="WinSID">string : Windows SID.</param>
        /// <returns>PersonItem</returns>
        public static PersonItem Open(string WinSID)
        {
            // Looks up a person by the Windows SID stored in WIN_SID. A call with a single string
            // argument binds to this overload, so a call meant for a user name must go through the
            // two-argument overload.
            try
            {
                // An empty SID is rejected before querying and ends as a null result.
                if (WinSID == string.Empty)
                {
                    throw new Exception();
                }
                
                var comStr = string.Empty;
                var p = new List<CommandParameter>();

                comStr = "SELECT PERSONID FROM T_PERSON WHERE WIN_SID = @PARAM01";

                // The SID is compared as plain text with equality, so it must match the stored
                // WIN_SID exactly as the database compares strings.
                p.Add(new CommandParameter("@PARAM01", DbType.String, WinSID));

                using (var dataReader = SqlManager.GetDataReader(comStr, p))

                if (dataReader.HasRows)
                {
                    dataReader.Read();

                    // The first row found is loaded in full through Open(int). Any later rows with
                    // the same SID are ignored.
                    var Item = Open(Convert.ToInt32(dataReader["PERSONID"]));

                    dataReader.Close();

                    return Item;
                }
                else
                {
                    throw new Exception();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Updates an item to the database.
        /// </summary>
        /// <param name="Item">PersonItem</param>
        /// <returns>Enum ReturnValue : Error code of the inline function.</returns>
        public static ReturnValue Update(PersonItem Item)
        {
            // Same null and validation checks as AddNew, with the same result codes: a null item
            // gives UndefinedError, and a validation failure returns the item's own code.
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }

            var ret = Item.ValidationResult;

            if (ret != ReturnValue.NoError)
            {
                return ret;
            }

            try
            {          
                var p = new List<CommandParameter>();
                
                // Every column is overwritten, UID included, and the row is chosen only by
                // PERSONID. The item must therefore carry the key it was loaded with, and a value
                // not set on the object is saved as it stands.
                var comStr = "UPDATE T_PERSON SET LASTNAME = @PARAM01, FIRSTNAME = @PARAM02, PHONE = @PARAM03, EMAIL = @PARAM04, USERNAME = @PARAM05, [PASSWORD] = @PARAM06, WIN_USERNAME = @PARAM07, WIN_SID = @PARAM08, SYSTEM_ADMINISTRATION = @PARAM09, ADD_ITEMS = @PARAM10, REDIRECT_ITEMS = @PARAM11, EDIT_ITEMS = @PARAM12, DELETE_ITEMS = @PARAM13, ADD_DOCUMENTS = @PARAM14, DELETE_DOCUMENTS = @PARAM15, VIEW_DOCUMENTS = @PARAM16, ADVANCED_VIEW = @PARAM17, EDIT_FOREIGN_ITEMS = @PARAM18, DELETE_FOREIGN_ITEMS = @PARAM19, HIDDEN = @PARAM20, DEFAULTZOOMLEVEL = @PARAM21, MAILLIST_WIDTH = @PARAM22, MAILLIST_HEIGHT = @PARAM23, MAILLIST_LEFT = @PARAM24, MAILLIST_TOP = @PARAM25, MAILLIST_DEFAULTMODE = @PARAM26, MAILLIST_DEFAULTUSERMODE = @PARAM27, MAILLIST_COLUMNINFOS_INBOX = @PARAM28, MAILLIST_COLUMNINFOS_SENT = @PARAM29, MAILITEM_DEFAULTASSIGNMENTMODE = @PARAM30, PRESET_ENTRYDATE = @PARAM31, PRESETVALUE_POSTALCODE = @PARAM32, PRESETVALUE_CITY = @PARAM33, PBOOL01 = @PARAM34, PBOOL02 = @PARAM35, PBOOL03 = @PARAM36, PBOOL04 = @PARAM37, PDATE01 = @PARAM38, PDATE02 = @PARAM39, PDATE03 = @PARAM40, PDATE04 = @PARAM41, PNUM01 = @PARAM42, PNUM02 = @PARAM43, PNUM03 = @PARAM44, PNUM04 = @PARAM45, PTEXT01 = @PARAM46, PTEXT02 = @PARAM47, PTEXT03 = @PARAM48, PTEXT04 = @PARAM49, STATUSID = @PARAM50, UID = @PARAM51 WHERE PERSONID = @PARAM52";
                
                p.Add(new CommandParameter("@PARAM01", DbType.String, Item.LastName));
                p.Add(new CommandParameter("@PARAM02", DbType.String, Item.FirstName));
                p.Add(new CommandParameter("@PARAM03", DbType.String, Item.Phone));
                p.Add(new CommandParameter("@PARAM04", DbType.String, Item.Email));
                p.Add(new CommandParameter("@PARAM05", DbType.String, Item.UserName));

                // Encrypts on write exactly as AddNew does, so a password loaded in plain text by
                // Open(int) is encrypted again on save while the setting is on.
                if (GlobalConfiguration.EnablePasswordEncryption)
                {
                    p.Add(new CommandParameter("@PARAM06", DbType.String, Common.EncryptRijndael(Item.Password)));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM06", DbType.String, Item.Password));
                }

                p.Add(new CommandParameter("@PARAM07", DbType.String, Item.WindowsUserName));
                p.Add(new CommandParameter("@PARAM08", DbType.String, Item.WindowsSID));
                p.Add(new CommandParameter("@PARAM09", DbType.Boolean, Item.SystemAdministration));
                p.Add(new CommandParameter("@PARAM10", DbType.Boolean, Item.AddItems));
                p.Add(new CommandParameter("@PARAM11", DbType.Boolean, Item.RedirectItems));
                p.Add(new CommandParameter("@PARAM12", DbType.Boolean, Item.EditItems));
                p.Add(new CommandParameter("@PARAM13", DbType.Boolean, Item.DeleteItems));
                p.Add(new CommandParameter("@PARAM14", DbType.Boolean, Item.AddDocuments));
                p.Add(new CommandParameter("@PARAM15", DbType.Boolean, Item.DeleteDocuments));
                p.Add(new CommandParameter("@PARAM16", DbType.Boolean, Item.ViewDocuments));
                p.Add(new CommandParameter("@PARAM17", DbType.Boolean, Item.AdvancedView));
                p.Add(new CommandParameter("@PARAM18", DbType.Boolean, Item.EditForeignItems));
                p.Add(new CommandParameter("@PARAM19", DbType.Boolean, Item.DeleteForeignItems));
                p.Add(new CommandParameter("@PARAM20", DbType.Boolean, Item.Hidden));
                p.Add(new CommandParameter("@PARAM21", DbType.Int16, Item.DefaultZoomLevel));
                p.Add(new CommandParameter("@PARAM22", DbType.Double, Item.MailListWidth));
                p.Add(new CommandParameter("@PARAM23", DbType.Double, Item.MailListHeight));
                p.Add(new CommandParameter("@PARAM24", DbType.Double, Item.MailListLeft));
                p.Add(new CommandParameter("@PARAM25", DbType.Double, Item.MailListTop));
                p.Add(new CommandParameter("@PARAM26", DbType.Int16, Item.MailListDefaultMode));
                p.Add(new CommandParameter("@PARAM27", DbType.Int16, Item.MailListDefaultUserMode));

                // Same rule as AddNew: a null layout is saved as an empty string, not as NULL.
                if (Item.MailListColumnInfosInbox != null)
                {
                    p.Add(new CommandParameter("@PARAM28", DbType.String, Common.Serialize<List<ColumnInfo>>(Item.MailListColumnInfosInbox)));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM28", DbType.String, string.Empty));
                }

                if (Item.MailListColumnInfosSent != null)
                {
                    p.Add(new CommandParameter("@PARAM29", DbType.String, Common.Serialize<List<ColumnInfo>>(Item.MailListColumnInfosSent)));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM29", DbType.String, string.Empty));
                }

                p.Add(new CommandParameter("@PARAM30", DbType.Int16, Item.MailItemDefaultAssignmentMode));
                p.Add(new CommandParameter("@PARAM31", DbType.Boolean, Item.PresetEntrydate));
                p.Add(new CommandParameter("@PARAM32", DbType.String, Item.PresetvaluePostalCode));
                p.Add(new CommandParameter("@PARAM33", DbType.String, Item.PresetvalueCity));
                p.Add(new CommandParameter("@PARAM34", DbType.Boolean, Item.PropertyBoolean01));
                p.Add(new CommandParameter("@PARAM35", DbType.Boolean, Item.PropertyBoolean02));
                p.Add(new CommandParameter("@PARAM36", DbType.Boolean, Item.PropertyBoolean03));
                p.Add(new CommandParameter("@PARAM37", DbType.Boolean, Item.PropertyBoolean04));

                // Only the day part is written, as in AddNew. A null date becomes a null Date
                // parameter.
                if (Item.PropertyDate01.HasValue)
                {
                    p.Add(new CommandParameter("@PARAM38", DbType.Date, Item.PropertyDate01.Value.Date));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM38", DbType.Date, null));
                }

                if (Item.PropertyDate02.HasValue)
                {
                    p.Add(new CommandParameter("@PARAM39", DbType.Date, Item.PropertyDate02.Value.Date));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM39", DbType.Date, null));
                }

                if (Item.PropertyDate03.HasValue)
                {
                    p.Add(new CommandParameter("@PARAM40", DbType.Date, Item.PropertyDate03.Value.Date));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM40", DbType.Date, null));
                }

                if (Item.PropertyDate04.HasValue)
                {
                    p.Add(new CommandParameter("@PARAM41", DbType.Date, Item.PropertyDate04.Value.Date));
                }
                else
                {
                    p.Add(new CommandParameter("@PARAM41", DbType.Date, null));
                }

                p.Add(new CommandParameter("@PARAM42", DbType.Double, Item.PropertyNumber01));
                p.Add(new CommandParameter("@PARAM43", DbType.Double, Item.PropertyNumber02));
                p.Add(new CommandParameter("@PARAM44", DbType.Double, Item.PropertyNumber03));
                p.Add(new CommandParameter("@PARAM45", DbType.Double, Item.PropertyNumber04));
                p.Add(new CommandParameter("@PARAM46", DbType.String, Item.PropertyText01));
                p.Add(new CommandParameter("@PARAM47", DbType.String, Item.PropertyText02));
                p.Add(new CommandParameter("@PARAM48", DbType.String, Item.PropertyText03));
                p.Add(new CommandParameter("@PARAM49", DbType.String, Item.PropertyText04));
                p.Add(new CommandParameter("@PARAM50", DbType.Int16, Item.StatusID));
                // UID is rewritten from the item, so changing it here changes how Open(Guid) finds
                // this person.
                p.Add(new CommandParameter("@PARAM51", DbType.Guid, Item.UID));
                // The key is the last parameter, matching the position of @PARAM52 in the WHERE
                // clause at the end of the text.
                p.Add(new CommandParameter("@PARAM52", DbType.Int32, Item.PersonID));
                
                // Exactly one changed row counts as success. A PersonID with no row gives zero,
                // which the next check turns into UndefinedError.
                var execResult = SqlManager.GetNonQueryCommandResult(comStr, p);

                if (execResult != 1)
                {
                    // Problems with database query.
                    throw new Exception();
                }

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Marks an item as deleted in the database.
        /// </summary>
        /// <param name="Item">PersonItem</param>
        /// <returns>Enum ReturnValue : Error code of the inline function.</returns>
        public static ReturnValue Delete(PersonItem Item)
        {
            // Deleting only sets the status to Status.Deleted and saves through Update. The row
            // stays in T_PERSON, and GetItems can list it again with ListStatus.DeletedItems.
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }

            try
            {                
                // The caller's object is changed before saving. Even when Update fails, the item
                // in memory keeps the Deleted status.
                Item.StatusID = Convert.ToInt16(Status.Deleted);
                
                // Update's result is returned as it is, so a delete can also fail with the item's
                // own validation code.
                return Update(Item);
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Gets a list of person items.
        /// </summary>
        /// <param name="Query">string : Query to search for.</param>
        /// <param name="ExtendedSearch">bool : Include first name and user name in search?</param>
        /// <param name="Hidden">bool nullable : Filter by hidden flag, or null for no filter</param>
        /// <param name="ListStatus">Enum ListStatus</param>
        /// <returns>List of objects of type IBasicItem</returns>
        public static List<IBasicItem> GetItems(string Query, bool ExtendedSearch, bool? Hidden, ListStatus ListStatus)
        {
            // Builds a filtered, sorted list of persons by first selecting the matching PERSONIDs
            // and then loading each one through Open(int). On any error the list gathered so far
            // is returned, and this method never throws.
            var ItemList = new List<IBasicItem>();

            try
            {
                // "(1 = 1)" is always true, so every optional filter below can simply append " AND
                // (...)" whether or not an earlier filter was added.
                var comStr = "SELECT PERSONID FROM T_PERSON WHERE (1 = 1)";
                
                var p = new List<CommandParameter>();

                if (!string.IsNullOrEmpty(Query))
                {
                    // The text is wrapped in the configured wildcard, and each "*" is replaced by
                    // it. For a wildcard of %, "Mu*er" becomes "%Mu%er%", which finds the text
                    // anywhere in the column.
                    Query = LocalConfiguration.DBSqlWildcard + Query.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;

                    if (!ExtendedSearch)
                    {
                        comStr += " AND (LASTNAME LIKE @PARAM01)";

                        p.Add(new CommandParameter("@PARAM01", DbType.String, Query));
                    }
                    else
                    {
                        // Extended search runs the same pattern against last name, first name and
                        // user name, with one parameter for each placeholder so that binding by
                        // position also works.
                        comStr += " AND (LASTNAME LIKE @PARAM01 OR FIRSTNAME LIKE @PARAM02 OR USERNAME LIKE @PARAM03)";

                        p.Add(new CommandParameter("@PARAM01", DbType.String, Query));
                        p.Add(new CommandParameter("@PARAM02", DbType.String, Query));
                        p.Add(new CommandParameter("@PARAM03", DbType.String, Query));
                    }
                }

                // Filter by hidden flag?
                if (Hidden != null)
                {
                    // The hidden filter always uses @PARAM04, even when no query parameters were
                    // added. The order of p still follows the order of the placeholders in the
                    // text.
                    comStr += " AND (HIDDEN = @PARAM04)";

                    p.Add(new CommandParameter("@PARAM04", DbType.Boolean, (bool) Hidden));
                }

                // ListStatus.AllItems has no case, so it adds no status condition, and neither
                // does any value outside the enum. The cases 1 to 4 match STATUSID values
                // directly.
                switch (ListStatus)
                {
                    case ListStatus.OnlineItems:
                        {
                            comStr += " AND (STATUSID = 1)";
                            break;
                        }

                    case ListStatus.OfflineItems:
                        {
                            comStr += " AND (STATUSID = 2)";
                            break;
                        }

                    case ListStatus.ArchivedItems:
                        {
                            comStr += " AND (STATUSID = 3)";
                            break;
                        }

                    case ListStatus.DeletedItems:
                        {
                            comStr += " AND (STATUSID = 4)";
                            break;
                        }

                    case ListStatus.OnlineAndOfflineItems:
                        {
                            // OnlineAndOfflineItems is the only selector that combines statuses:
                            // it matches STATUSID 1 or 2.
                            comStr += " AND (STATUSID = 1 OR STATUSID = 2)";
                            break;
                        }
                }

                // Sorting.
                comStr += " ORDER BY LASTNAME, FIRSTNAME";
                
                // Only the IDs are read here. Each full item is then loaded through a separate
                // Open(int) query, so a list of n persons takes n + 1 queries.
                var dataReader = SqlManager.GetDataReader(comStr, p);

                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        // Open(int) returns null when a row fails to load, and that null is still
                        // added. Callers can therefore meet null entries in the list.
                        var item = Open(Convert.ToInt32(dataReader["PERSONID"]));

                        ItemList.Add(item);

                        item = null;
                    }
                }

                // The reader is closed on the path where no exception was thrown.
                dataReader.Close();
            }
            catch
            {
                // Return the list gathered so far in case of failure.
            }

            // Holds all persons when everything succeeded, and only those loaded before the first
            // exception otherwise.
            return ItemList;
        }

        /// <summary>
        /// Gets the number of available items.
        /// </summary>
        /// <param name="Query">string : Query to search for.</param>
        /// <param name="ExtendedSearch">bool : Include first name and user name in search?</param>
        /// <param name="Hidden">bool nullable : Filter by hidden flag, or null for no filter</param>
        /// <param name="ListStatus">Enum ListStatus</param>
        /// <returns>int</returns> 
        public static int GetItemsCount(string Query, bool ExtendedSearch, bool? Hidden, ListStatus ListStatus)
        {
            // -1 marks a failure, so a caller can tell it apart from a valid count of 0.
            var c = -1;

            try
            {
                // The filters below must stay the same as in GetItems, so that the count matches
                // the length of the list with the same arguments. No ORDER BY is added, because
                // sorting does not change a count.
                var comStr = "SELECT COUNT(1) AS ANZAHL FROM T_PERSON WHERE (1 = 1)";
                
                var p = new List<CommandParameter>();

                if (!string.IsNullOrEmpty(Query))
                {
                    // Same wildcard wrapping as in GetItems: for a wildcard of %, "Mu*er" becomes
                    // "%Mu%er%".
                    Query = LocalConfiguration.DBSqlWildcard + Query.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;

                    if (!ExtendedSearch)
                    {
                        comStr += " AND (LASTNAME LIKE @PARAM01)";

                        p.Add(new CommandParameter("@PARAM01", DbType.String, Query));
                    }
                    else
                    {
                        // Extended search checks the same three columns as GetItems, each with its
                        // own parameter holding the same pattern.
                        comStr += " AND (LASTNAME LIKE @PARAM01 OR FIRSTNAME LIKE @PARAM02 OR USERNAME LIKE @PARAM03)";

                        p.Add(new CommandParameter("@PARAM01", DbType.String, Query));
                        p.Add(new CommandParameter("@PARAM02", DbType.String, Query));
                        p.Add(new CommandParameter("@PARAM03", DbType.String, Query));
                    }
                }

                // Filter by hidden flag?
                if (Hidden != null)
                {
                    // Same hidden-flag filter as in GetItems: null applies no filter, and true or
                    // false matches only that HIDDEN value.
                    comStr += " AND (HIDDEN = @PARAM04)";

                    p.Add(new CommandParameter("@PARAM04", DbType.Boolean, (bool)Hidden));
                }

                // As in GetItems, AllItems and any value outside the enum leave the status
                // unfiltered.
                switch (ListStatus)
                {
                    case ListStatus.OnlineItems:
                        {
                            comStr += " AND (STATUSID = 1)";
                            break;
                        }

                    case ListStatus.OfflineItems:
                        {
                            comStr += " AND (STATUSID = 2)";
                            break;
                        }

                    case ListStatus.ArchivedItems:
                        {
                            comStr += " AND (STATUSID = 3)";
                            break;
                        }

                    case ListStatus.DeletedItems:
                        {
                            comStr += " AND (STATUSID = 4)";
                            break;
                        }

                    case ListStatus.OnlineAndOfflineItems:
                        {
                            comStr += " AND (STATUSID = 1 OR STATUSID = 2)";
                            break;
                        }
                }
                
                // The single scalar result is converted to int. If the query or the conversion
                // throws, c stays -1.
                c = Convert.ToInt32(SqlManager.GetScalarCommandResult(comStr, p));
            }
            catch
            {
                // Return -1 in case of failure.
            }

            return c;
        }

        /// <summary>
        /// Gets the latest PersonID.
        /// </summary>
        /// <returns>int</returns>
        public static int GetLatestPersonID()
        {
            // No try block here, so any exception from SqlManager or from the conversion reaches
            // the caller, unlike the other methods in this class.
            var comStr = "SELECT MAX(PERSONID) AS MAXIMUM FROM T_PERSON";

            // The highest PERSONID in the table is converted with Convert.ToInt32 and returned as
            // it is.
            var maxID = Convert.ToInt32(SqlManager.GetScalarCommandResult(comStr));

            return maxID;
        }
    }
}
