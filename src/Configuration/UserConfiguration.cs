/*
 * Keeps one person's profile, permissions, window layout and preset values in static fields, so
 * the whole process shares a single copy. Open fills that copy from one T_PERSON row. It reads the
 * row through SqlManager with a parameterized query and converts each column into its field.
 * IsInitialized becomes true only when every step succeeds. Any failure, such as a zero id, a
 * missing row or an unknown mode code, is caught inside Open and leaves IsInitialized false, so
 * callers must check it after calling Open. The setters change only the in-memory values, and
 * nothing in this class writes them back to the database.
 */
using System.Data;
using Postbook.Data;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace Postbook.Configuration
{
    public static class UserConfiguration
    {
        #region Private Members

        /// <summary>
        /// Id of the row Open last reached; it stays 0 until Open gets that far or a caller sets
        /// it.
        /// </summary>
        private static int personID;

        /// <summary>
        /// Open fills this from the same PERSONID column as personID, so both start equal; only the
        /// setter can make them differ afterwards.
        /// </summary>
        private static int agencyPersonID;

        private static string lastName;

        private static string firstName;

        private static string phone;

        private static string email;

        private static string userName;

        private static Boolean systemAdministration;

        private static Boolean addItems;

        private static Boolean redirectItems;

        private static Boolean editItems;

        private static Boolean deleteItems;

        private static Boolean addDocuments;

        private static Boolean deleteDocuments;

        private static Boolean viewDocuments;

        private static Boolean advancedView;

        private static Boolean editForeignItems;

        private static Boolean deleteForeignItems;

        private static Boolean hidden;

        /// <summary>
        /// Null when DEFAULTZOOMLEVEL is NULL in the row; Open converts with Convert.ToInt16, so a
        /// stored value outside -32768 to 32767 throws and fails the load.
        /// </summary>
        private static Int16? defaultZoomLevel;

        /// <summary>
        /// Each of the four mail list size and position fields is null when its column is NULL,
        /// which lets callers tell a stored value from none.
        /// </summary>
        private static Double? mailListWidth;

        private static Double? mailListHeight;

        private static Double? mailListLeft;

        private static Double? mailListTop;

        /// <summary>
        /// Only stored codes 1 (Inbox) and 2 (Sent) can be loaded; Open rejects any other code.
        /// </summary>
        private static WindowMailListMode mailListDefaultMode;

        /// <summary>
        /// Loaded from stored codes 1 to 5 by the mapping switch in Open.
        /// </summary>
        private static Definitions.UserMode mailListDefaultUserMode;

        /// <summary>
        /// Built from text by Common.Deserialize; it is null, not an empty list, when the column is
        /// NULL, so readers of the property must handle null.
        /// </summary>
        private static List<ColumnInfo> mailListColumnInfosInbox;

        private static List<ColumnInfo> mailListColumnInfosSent;

        /// <summary>
        /// Stored code 1 loads Person and code 2 loads Department; any other code fails the load.
        /// </summary>
        private static MailItemAssignmentMode mailItemDefaultAssignmentMode;

        private static Boolean presetEntryDate;

        private static string presetValuePostalCode;

        private static string presetValueCity;

        /// <summary>
        /// The PBOOL, PDATE, PNUM and PTEXT columns each fill one of these sixteen fields. The
        /// booleans must be non-NULL in the row, dates and numbers become null when NULL, and texts
        /// become empty strings.
        /// </summary>
        private static Boolean propertyBoolean01;

        private static Boolean propertyBoolean02;

        private static Boolean propertyBoolean03;

        private static Boolean propertyBoolean04;

        private static DateTime? propertyDate01;

        private static DateTime? propertyDate02;

        private static DateTime? propertyDate03;

        private static DateTime? propertyDate04;

        private static Double? propertyNumber01;

        private static Double? propertyNumber02;

        private static Double? propertyNumber03;

        private static Double? propertyNumber04;

        private static string propertyText01;

        private static string propertyText02;

        private static string propertyText03;

        private static string propertyText04;

        /// <summary>
        /// Read with a direct cast, so a NULL UID column makes Open fail.
        /// </summary>
        private static Guid uID;

        /// <summary>
        /// Written only by Open: true after a complete load, false after any failure.
        /// </summary>
        private static Boolean isInitialized;

        #endregion


        #region Public Members

        /// <summary>
        /// Like every property here, a plain read and write of its static field; setting it neither
        /// reloads nor saves anything.
        /// </summary>
        public static int PersonID
        {
            get { return personID; }
            set { personID = value; }
        }

        public static int AgencyPersonID
        {
            get { return agencyPersonID; }
            set { agencyPersonID = value; }
        }

        public static string LastName
        {
            get { return lastName; }
            set { lastName = value; }
        }

        public static string FirstName
        {
            get { return firstName; }
            set { firstName = value; }
        }

        public static string Phone
        {
            get { return phone; }
            set { phone = value; }
        }

        public static string Email
        {
            get { return email; }
            set { email = value; }
        }

        public static string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public static Boolean SystemAdministration
        {
            get { return systemAdministration; }
            set { systemAdministration = value; }
        }

        public static Boolean AddItems
        {
            get { return addItems; }
            set { addItems = value; }
        }

        public static Boolean RedirectItems
        {
            get { return redirectItems; }
            set { redirectItems = value; }
        }

        public static Boolean EditItems
        {
            get { return editItems; }
            set { editItems = value; }
        }

        public static Boolean DeleteItems
        {
            get { return deleteItems; }
            set { deleteItems = value; }
        }

        public static Boolean AddDocuments
        {
            get { return addDocuments; }
            set { addDocuments = value; }
        }

        public static Boolean DeleteDocuments
        {
            get { return deleteDocuments; }
            set { deleteDocuments = value; }
        }

        public static Boolean ViewDocuments
        {
            get { return viewDocuments; }
            set { viewDocuments = value; }
        }

        public static Boolean AdvancedView
        {
            get { return advancedView; }
            set { advancedView = value; }
        }

        public static Boolean EditForeignItems
        {
            get { return editForeignItems; }
            set { editForeignItems = value; }
        }

        public static Boolean DeleteForeignItems
        {
            get { return deleteForeignItems; }
            set { deleteForeignItems = value; }
        }

        public static Boolean Hidden
        {
            get { return hidden; }
            set { hidden = value; }
        }

        public static Int16? DefaultZoomLevel
        {
            get { return defaultZoomLevel; }
            set { defaultZoomLevel = value; }
        }

        public static Double? MailListWidth
        {
            get { return mailListWidth; }
            set { mailListWidth = value; }
        }

        public static Double? MailListHeight
        {
            get { return mailListHeight; }
            set { mailListHeight = value; }
        }

        public static Double? MailListLeft
        {
            get { return mailListLeft; }
            set { mailListLeft = value; }
        }

        public static Double? MailListTop
        {
            get { return mailListTop; }
            set { mailListTop = value; }
        }

        public static WindowMailListMode MailListDefaultMode
        {
            get { return mailListDefaultMode; }
            set { mailListDefaultMode = value; }
        }

        public static Definitions.UserMode MailListDefaultUserMode
        {
            get { return mailListDefaultUserMode; }
            set { mailListDefaultUserMode = value; }
        }

        /// <summary>
        /// Returns the stored list itself, so adding to or changing it alters the cached profile
        /// directly.
        /// </summary>
        public static List<ColumnInfo> MailListColumnInfosInbox
        {
            get { return mailListColumnInfosInbox; }
            set { mailListColumnInfosInbox = value; }
        }

        public static List<ColumnInfo> MailListColumnInfosSent
        {
            get { return mailListColumnInfosSent; }
            set { mailListColumnInfosSent = value; }
        }

        public static MailItemAssignmentMode MailItemDefaultAssignmentMode
        {
            get { return mailItemDefaultAssignmentMode; }
            set { mailItemDefaultAssignmentMode = value; }
        }

        public static Boolean PresetEntryDate
        {
            get { return presetEntryDate; }
            set { presetEntryDate = value; }
        }

        public static string PresetValuePostalCode
        {
            get { return presetValuePostalCode; }
            set { presetValuePostalCode = value; }
        }

        public static string PresetValueCity
        {
            get { return presetValueCity; }
            set { presetValueCity = value; }
        }

        public static Boolean PropertyBoolean01
        {
            get { return propertyBoolean01; }
            set { propertyBoolean01 = value; }
        }

        public static Boolean PropertyBoolean02
        {
            get { return propertyBoolean02; }
            set { propertyBoolean02 = value; }
        }

        public static Boolean PropertyBoolean03
        {
            get { return propertyBoolean03; }
            set { propertyBoolean03 = value; }
        }

        public static Boolean PropertyBoolean04
        {
            get { return propertyBoolean04; }
            set { propertyBoolean04 = value; }
        }

        public static DateTime? PropertyDate01
        {
            get { return propertyDate01; }
            set { propertyDate01 = value; }
        }

        public static DateTime? PropertyDate02
        {
            get { return propertyDate02; }
            set { propertyDate02 = value; }
        }

        public static DateTime? PropertyDate03
        {
            get { return propertyDate03; }
            set { propertyDate03 = value; }
        }

        public static DateTime? PropertyDate04
        {
            get { return propertyDate04; }
            set { propertyDate04 = value; }
        }

        public static Double? PropertyNumber01
        {
            get { return propertyNumber01; }
            set { propertyNumber01 = value; }
        }

        public static Double? PropertyNumber02
        {
            get { return propertyNumber02; }
            set { propertyNumber02 = value; }
        }

        public static Double? PropertyNumber03
        {
            get { return propertyNumber03; }
            set { propertyNumber03 = value; }
        }

        public static Double? PropertyNumber04
        {
            get { return propertyNumber04; }
            set { propertyNumber04 = value; }
        }

        public static string PropertyText01
        {
            get { return propertyText01; }
            set { propertyText01 = value; }
        }

        public static string PropertyText02
        {
            get { return propertyText02; }
            set { propertyText02 = value; }
        }

        public static string PropertyText03
        {
            get { return propertyText03; }
            set { propertyText03 = value; }
        }

        public static string PropertyText04
        {
            get { return propertyText04; }
            set { propertyText04 = value; }
        }

        public static Guid UID
        {
            get { return uID; }
            set { uID = value; }
        }

        public static string DisplayString
        {
            get
            {
                // Rebuilt on every read. Null names concatenate as empty text, so the shortest
                // result is ", ".
                string displayString = lastName + ", " + firstName;

                // only truncate the display string if it is really long
                if (displayString.Length > Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"]))
                {
                    // Keeps max - 3 characters and appends "...", so the result is exactly max
                    // long. For example, with a max of 20, a 27-character name keeps its first 17
                    // characters plus "...". The setting must parse as an integer; a missing
                    // setting converts to 0, and any value below 3 makes Substring throw once
                    // truncation is needed.
                    displayString = displayString.Substring(0, Convert.ToInt32(ConfigurationManager.AppSettings["DisplayStringLengthMax"]) - 3) + "...";
                }

                return displayString;
            }
        }

        public static Boolean IsInitialized
        {
            // Read-only, and only Open changes the flag, so it reports whether the most recent
            // Open call finished.
            get { return isInitialized; }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Replaces the cached profile with the T_PERSON row whose PERSONID equals the argument. It
        /// never throws to the caller; success shows only through IsInitialized. The parameter
        /// shadows the PersonID property inside this method.
        /// </summary>
        public static void Open(int PersonID)
        {
            // Every exception below lands in the single catch, whether it is thrown on purpose or
            // by the query, a conversion or deserialization. Fields assigned before the failing
            // step keep their new values, while the rest keep what they held before.
            try
            {
                // if PersonID is 0, throw an exception
                if (PersonID == 0)
                    throw new Exception();

                // create query string
                string queryString;
                // Each column named in this list must also be looked up by name below; a lookup of
                // a column not selected throws and fails the whole load.
                queryString = "SELECT PERSONID, ";
                queryString = queryString + "LASTNAME, ";
                queryString = queryString + "FIRSTNAME, ";
                queryString = queryString + "PHONE, ";
                queryString = queryString + "EMAIL, ";
                queryString = queryString + "USERNAME, ";
                queryString = queryString + "SYSTEM_ADMINISTRATION, ";
                queryString = queryString + "ADD_ITEMS, ";
                queryString = queryString + "REDIRECT_ITEMS, ";
                queryString = queryString + "EDIT_ITEMS, ";
                queryString = queryString + "DELETE_ITEMS, ";
                queryString = queryString + "ADD_DOCUMENTS, ";
                queryString = queryString + "DELETE_DOCUMENTS, ";
                queryString = queryString + "VIEW_DOCUMENTS, ";
                queryString = queryString + "ADVANCED_VIEW, ";
                queryString = queryString + "EDIT_FOREIGN_ITEMS, ";
                queryString = queryString + "DELETE_FOREIGN_ITEMS, ";
                queryString = queryString + "HIDDEN, ";
                queryString = queryString + "DEFAULTZOOMLEVEL, ";
                queryString = queryString + "MAILLIST_WIDTH, ";
                queryString = queryString + "MAILLIST_HEIGHT, ";
                queryString = queryString + "MAILLIST_LEFT, ";
                queryString = queryString + "MAILLIST_TOP, ";
                queryString = queryString + "MAILLIST_DEFAULTMODE, ";
                queryString = queryString + "MAILLIST_DEFAULTUSERMODE, ";
                queryString = queryString + "MAILLIST_COLUMNINFOS_INBOX, ";
                queryString = queryString + "MAILLIST_COLUMNINFOS_SENT, ";
                queryString = queryString + "MAILITEM_DEFAULTASSIGNMENTMODE, ";
                queryString = queryString + "PRESET_ENTRYDATE, ";
                queryString = queryString + "PRESETVALUE_POSTALCODE, ";
                queryString = queryString + "PRESETVALUE_CITY, ";
                queryString = queryString + "PBOOL01, ";
                queryString = queryString + "PBOOL02, ";
                queryString = queryString + "PBOOL03, ";
                queryString = queryString + "PBOOL04, ";
                queryString = queryString + "PDATE01, ";
                queryString = queryString + "PDATE02, ";
                queryString = queryString + "PDATE03, ";
                queryString = queryString + "PDATE04, ";
                queryString = queryString + "PNUM01, ";
                queryString = queryString + "PNUM02, ";
                queryString = queryString + "PNUM03, ";
                queryString = queryString + "PNUM04, ";
                queryString = queryString + "PTEXT01, ";
                queryString = queryString + "PTEXT02, ";
                queryString = queryString + "PTEXT03, ";
                queryString = queryString + "PTEXT04, ";
                queryString = queryString + "UID ";
                // The id is passed as the @PARAM01 parameter, not spliced into the SQL text.
                queryString = queryString + "FROM T_PERSON WHERE PERSONID = @PARAM01";

                // create command parameters
                List<CommandParameter> commandParameters = new List<CommandParameter>();
                commandParameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID));

                // get data reader
                using (var reader = SqlManager.GetDataReader(queryString, commandParameters))

                if (reader.HasRows)
                {
                    // Only the first row is read. The using statement above wraps this whole if,
                    // so the reader is disposed on every path, and an empty result goes to the
                    // throw in the else branch.
                    reader.Read();
                    personID = Convert.ToInt32(reader["PERSONID"]);
                    agencyPersonID = Convert.ToInt32(reader["PERSONID"]);
                    // LASTNAME, FIRSTNAME and USERNAME have no NULL check; DBNull.ToString yields
                    // an empty string, so a NULL there loads as empty rather than failing.
                    lastName = reader["LASTNAME"].ToString();
                    firstName = reader["FIRSTNAME"].ToString();
                    // PHONE and EMAIL fall back to empty strings, never null, so callers can use
                    // them without null checks.
                    if (reader["PHONE"] != DBNull.Value)
                        phone = reader["PHONE"].ToString();
                    else
                        phone = string.Empty;
                    if (reader["EMAIL"] != DBNull.Value)
                        email = reader["EMAIL"].ToString();
                    else
                        email = string.Empty;
                    userName = reader["USERNAME"].ToString();
                    // Each permission column goes through Convert.ToBoolean, which throws for
                    // DBNull, so a NULL flag fails the whole load; a numeric value maps 0 to false
                    // and any other number to true.
                    systemAdministration = Convert.ToBoolean(reader["SYSTEM_ADMINISTRATION"]);
                    addItems = Convert.ToBoolean(reader["ADD_ITEMS"]);
                    redirectItems = Convert.ToBoolean(reader["REDIRECT_ITEMS"]);
                    editItems = Convert.ToBoolean(reader["EDIT_ITEMS"]);
                    deleteItems = Convert.ToBoolean(reader["DELETE_ITEMS"]);
                    addDocuments = Convert.ToBoolean(reader["ADD_DOCUMENTS"]);
                    deleteDocuments = Convert.ToBoolean(reader["DELETE_DOCUMENTS"]);
                    viewDocuments = Convert.ToBoolean(reader["VIEW_DOCUMENTS"]);
                    advancedView = Convert.ToBoolean(reader["ADVANCED_VIEW"]);
                    editForeignItems = Convert.ToBoolean(reader["EDIT_FOREIGN_ITEMS"]);
                    deleteForeignItems = Convert.ToBoolean(reader["DELETE_FOREIGN_ITEMS"]);
                    hidden = Convert.ToBoolean(reader["HIDDEN"]);
                    // Nullable numeric columns keep NULL as null so the caller can apply its own
                    // default.
                    if (reader["DEFAULTZOOMLEVEL"] != DBNull.Value)
                        defaultZoomLevel = Convert.ToInt16(reader["DEFAULTZOOMLEVEL"]);
                    else
                        defaultZoomLevel = null;
                    if (reader["MAILLIST_WIDTH"] != DBNull.Value)
                        mailListWidth = Convert.ToDouble(reader["MAILLIST_WIDTH"]);
                    else
                        mailListWidth = null;
                    if (reader["MAILLIST_HEIGHT"] != DBNull.Value)
                        mailListHeight = Convert.ToDouble(reader["MAILLIST_HEIGHT"]);
                    else
                        mailListHeight = null;
                    if (reader["MAILLIST_LEFT"] != DBNull.Value)
                        mailListLeft = Convert.ToDouble(reader["MAILLIST_LEFT"]);
                    else
                        mailListLeft = null;
                    if (reader["MAILLIST_TOP"] != DBNull.Value)
                        mailListTop = Convert.ToDouble(reader["MAILLIST_TOP"]);
                    else
                        mailListTop = null;
                    // A NULL code also fails here, because Convert.ToInt16 throws for DBNull
                    // before the switch is reached.
                    switch (Convert.ToInt16(reader["MAILLIST_DEFAULTMODE"]))
                    {
                        case 1:
                            mailListDefaultMode = WindowMailListMode.Inbox;
                            break;
                        case 2:
                            mailListDefaultMode = WindowMailListMode.Sent;
                            break;
                        default:
                            throw new Exception();
                    }
                    // Codes 1 to 5 map in order to Postman, RecipientSender, CopyRecipient,
                    // Redirector and AdvancedView. For example, a stored 3 gives CopyRecipient,
                    // while 0 or 6 reaches default and fails the load.
                    switch (Convert.ToInt16(reader["MAILLIST_DEFAULTUSERMODE"]))
                    {
                        case 1:
                            mailListDefaultUserMode = Definitions.UserMode.Postman;
                            break;
                        case 2:
                            mailListDefaultUserMode = Definitions.UserMode.RecipientSender;
                            break;
                        case 3:
                            mailListDefaultUserMode = Definitions.UserMode.CopyRecipient;
                            break;
                        case 4:
                            mailListDefaultUserMode = Definitions.UserMode.Redirector;
                            break;
                        case 5:
                            mailListDefaultUserMode = Definitions.UserMode.AdvancedView;
                            break;
                        default:
                            throw new Exception();
                    }
                    // The column holds serialized text that becomes the column layout list; if
                    // Common.Deserialize throws, the load fails like any other error.
                    if (reader["MAILLIST_COLUMNINFOS_INBOX"] != DBNull.Value)
                        mailListColumnInfosInbox = Common.Deserialize<List<ColumnInfo>>(reader["MAILLIST_COLUMNINFOS_INBOX"].ToString());
                    else
                        mailListColumnInfosInbox = null;
                    if (reader["MAILLIST_COLUMNINFOS_SENT"] != DBNull.Value)
                        mailListColumnInfosSent = Common.Deserialize<List<ColumnInfo>>(reader["MAILLIST_COLUMNINFOS_SENT"].ToString());
                    else
                        mailListColumnInfosSent = null;
                    // Only codes 1 and 2 are accepted here, and NULL fails in Convert.ToInt16 as
                    // in the switches above.
                    switch (Convert.ToInt16(reader["MAILITEM_DEFAULTASSIGNMENTMODE"]))
                    {
                        case 1:
                            mailItemDefaultAssignmentMode = MailItemAssignmentMode.Person;
                            break;
                        case 2:
                            mailItemDefaultAssignmentMode = MailItemAssignmentMode.Department;
                            break;
                        default:
                            throw new Exception();
                    }
                    // Like the permission flags, PRESET_ENTRYDATE must be non-NULL or the load
                    // fails.
                    presetEntryDate = Convert.ToBoolean(reader["PRESET_ENTRYDATE"]);
                    // The preset postal code and city fall back to empty strings when NULL,
                    // matching phone and email.
                    if (reader["PRESETVALUE_POSTALCODE"] != DBNull.Value)
                        presetValuePostalCode = reader["PRESETVALUE_POSTALCODE"].ToString();
                    else
                        presetValuePostalCode = string.Empty;
                    if (reader["PRESETVALUE_CITY"] != DBNull.Value)
                        presetValueCity = reader["PRESETVALUE_CITY"].ToString();
                    else
                        presetValueCity = string.Empty;
                    // The four generic boolean columns must be non-NULL as well.
                    propertyBoolean01 = Convert.ToBoolean(reader["PBOOL01"]);
                    propertyBoolean02 = Convert.ToBoolean(reader["PBOOL02"]);
                    propertyBoolean03 = Convert.ToBoolean(reader["PBOOL03"]);
                    propertyBoolean04 = Convert.ToBoolean(reader["PBOOL04"]);
                    // Generic date and number columns keep NULL as null, unlike the generic texts
                    // below.
                    if (reader["PDATE01"] != DBNull.Value)
                        propertyDate01 = Convert.ToDateTime(reader["PDATE01"]);
                    else
                        propertyDate01 = null;
                    if (reader["PDATE02"] != DBNull.Value)
                        propertyDate02 = Convert.ToDateTime(reader["PDATE02"]);
                    else
                        propertyDate02 = null;
                    if (reader["PDATE03"] != DBNull.Value)
                        propertyDate03 = Convert.ToDateTime(reader["PDATE03"]);
                    else
                        propertyDate03 = null;
                    if (reader["PDATE04"] != DBNull.Value)
                        propertyDate04 = Convert.ToDateTime(reader["PDATE04"]);
                    else
                        propertyDate04 = null;
                    if (reader["PNUM01"] != DBNull.Value)
                        propertyNumber01 = Convert.ToDouble(reader["PNUM01"]);
                    else
                        propertyNumber01 = null;
                    if (reader["PNUM02"] != DBNull.Value)
                        propertyNumber02 = Convert.ToDouble(reader["PNUM02"]);
                    else
                        propertyNumber02 = null;
                    if (reader["PNUM03"] != DBNull.Value)
                        propertyNumber03 = Convert.ToDouble(reader["PNUM03"]);
                    else
                        propertyNumber03 = null;
                    if (reader["PNUM04"] != DBNull.Value)
                        propertyNumber04 = Convert.ToDouble(reader["PNUM04"]);
                    else
                        propertyNumber04 = null;
                    // Generic text columns turn NULL into an empty string, like the other optional
                    // text fields.
                    if (reader["PTEXT01"] != DBNull.Value)
                        propertyText01 = reader["PTEXT01"].ToString();
                    else
                        propertyText01 = string.Empty;
                    if (reader["PTEXT02"] != DBNull.Value)
                        propertyText02 = reader["PTEXT02"].ToString();
                    else
                        propertyText02 = string.Empty;
                    if (reader["PTEXT03"] != DBNull.Value)
                        propertyText03 = reader["PTEXT03"].ToString();
                    else
                        propertyText03 = string.Empty;
                    if (reader["PTEXT04"] != DBNull.Value)
                        propertyText04 = reader["PTEXT04"].ToString();
                    else
                        propertyText04 = string.Empty;
                    // A direct unboxing cast: the column must come back as a Guid, and NULL throws
                    // InvalidCastException.
                    uID = (Guid)reader["UID"];
                    // Closes the reader explicitly; the surrounding using still disposes it when
                    // the if ends.
                    reader.Close();
                }
                else
                {
                    // A missing row is treated as a failure and handled by the same catch as any
                    // error.
                    throw new Exception();
                }

                // Reached only when every field above was assigned without an exception.
                isInitialized = true;
            }
            catch
            {
                // The exception is neither logged nor rethrown, so this flag is the only trace of
                // the failure.
                isInitialized = false;
            }
        }

        #endregion
    }
}
