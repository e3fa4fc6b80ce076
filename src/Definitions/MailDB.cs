/*
 * Reads and writes mail records in the T_MAIL table and in the Mail and MailWoUserMode views
 * through SqlManager, switching SQL dialect on LocalConfiguration.DatabaseType wherever Access and
 * SQL Server differ. Single records go through Open, AddNew and Update, which share one column set
 * mapped to MailItem properties; Archive and Delete only change status and time stamp before
 * calling Update, and AddNew takes its INBOXSENTID from GetNewInboxSentID first. GetItems,
 * GetItems3 and the first GetSumPostage share one filter chain that appends AND clauses to an
 * opening SUBTYPE condition, with each filter bound to its own fixed @PARAMnn. GetItems loads
 * every hit through Open, GetItems2 casts that list, and GetItems3 returns the raw rows as a
 * DataTable. Other methods count, sum postage, archive by age, build address labels and check a
 * person's access against the Mail view.
 */
using Postbook.Configuration;
using Postbook.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Postbook.Definitions
{
    /// <summary>
    /// Holds no state of its own: each method builds its command text and parameter list locally
    /// and hands them to SqlManager, so calls do not depend on one another. Most methods catch
    /// every exception and report failure through the return value instead (UndefinedError, null,
    /// an empty or partly filled list, 0 or -1), so callers must test those values. GetLatestMailID
    /// and GetItems2 have no catch of their own and let exceptions reach the caller.
    /// </summary>
    public static class MailDB
    {
        #region Public Types

        /// <summary>
        /// Picks which STATUSID values a list, count or sum query keeps. GetItems, GetItems3,
        /// GetItemsCount, GetLatestMailID and both GetSumPostage overloads translate it with the
        /// same switch, where AllItems matches no case and so adds no status condition.
        /// </summary>
        public enum ListStatus : short
        {
            /// <summary>
            /// Falls through every switch unchanged, so no row is left out by status, deleted rows
            /// included.
            /// </summary>
            AllItems = 0,
            OnlineItems = 1,
            OfflineItems = 2,
            ArchivedItems = 3,
            DeletedItems = 4,
            /// <summary>
            /// Becomes STATUSID = 1 OR STATUSID = 3; the clause is wrapped in parentheses so the OR
            /// stays one condition inside the surrounding AND chain.
            /// </summary>
            OnlineAndArchivedItems = 5,
        }

        /// <summary>
        /// Chooses the column GetItems and GetItems3 sort by. Each member has its own ORDER BY
        /// branch there, and every branch except InboxSentID adds INBOXSENTID as a second key, so
        /// rows with equal primary values still come back in a fixed order.
        /// </summary>
        public enum SortCriterion : short
        {
            MailID = 1,
            InboxSentID = 2,
            RecipientSender = 3,
            EntryDate = 4,
            /// <summary>
            /// Sorts on the PERSON2 column of the view, not on LASTNAME.
            /// </summary>
            LastName = 5,
            ResubmissionDate = 6,
            /// <summary>
            /// Only PDATE01 and PDATE02 can be sorted on; PDATE03 and PDATE04 have no criterion.
            /// </summary>
            PropertyDate01 = 7,
            PropertyDate02 = 8,
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Used by GetItems and GetItems3 when the caller passes no SortCriterion, so lists then
        /// come back ordered by INBOXSENTID.
        /// </summary>
        public static SortCriterion DefaultSortCriterion
        {
            get { return SortCriterion.InboxSentID; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Inserts a new row built from Item and returns NoError only when exactly one row was
        /// written. The item first receives a fresh INBOXSENTID for its Mode and only then is
        /// validated, so validation sees the number the row will get; a validation error is
        /// returned unchanged and nothing is written. The new number stays on Item even when
        /// validation or the insert fails, and Item.MailID is not set here.
        /// </summary>
        public static ReturnValue AddNew(MailItem Item)
        {
            if (Item == null) { return ReturnValue.UndefinedError; }

            // GetNewInboxSentID returns 0 when its own query fails, so a failed lookup reaches
            // validation as InboxSentID 0 rather than as an exception.
            Item.InboxSentID = GetNewInboxSentID(Item.Mode);

            var ReturnValue_ = Item.ValidationResult;

            if (ReturnValue_ != ReturnValue.NoError) { return ReturnValue_; }

            try
            {
                var Parameters_ = new List<CommandParameter>();

                // Columns and @PARAMnn placeholders are listed in the same order, and the
                // parameters below are added in that order as well; when a column is added, extend
                // the column list, the VALUES list and the parameter list together so names,
                // positions and DbTypes stay aligned.
                const string CommandText_ = "INSERT INTO T_MAIL (INBOXSENTID, SUBTYPE, INTERNAL, REL_MAILID, MEDIUMID, ENTRYDATE, SALUTATION, LASTNAME, FIRSTNAME, CONTACTPERSON, STREET, DISTRICT, POSTALCODE, CITY, COUNTRY, SUBJECT, INTERNALDATE, ATTACHMENTS, ATTACHMENTDESC, CATEGORYID, FILING, PROCESS, POSTAGE, RESUBMISSION, RESUBMISSIONDATE, REMARKS, PBOOL01, PBOOL02, PBOOL03, PBOOL04, PDATE01, PDATE02, PDATE03, PDATE04, PNUM01, PNUM02, PNUM03, PNUM04, PTEXT01, PTEXT02, PTEXT03, PTEXT04, PERSONID1, PERSONID2, REDIRECTIONDATE, CREATED, TIME_STAMP, STATUSID) VALUES (@PARAM01, @PARAM02, @PARAM03, @PARAM04, @PARAM05, @PARAM06, @PARAM07, @PARAM08, @PARAM09, @PARAM10, @PARAM11, @PARAM12, @PARAM13, @PARAM14, @PARAM15, @PARAM16, @PARAM17, @PARAM18, @PARAM19, @PARAM20, @PARAM21, @PARAM22, @PARAM23, @PARAM24, @PARAM25, @PARAM26, @PARAM27, @PARAM28, @PARAM29, @PARAM30, @PARAM31, @PARAM32, @PARAM33, @PARAM34, @PARAM35, @PARAM36, @PARAM37, @PARAM38, @PARAM39, @PARAM40, @PARAM41, @PARAM42, @PARAM43, @PARAM44, @PARAM45, @PARAM46, @PARAM47, @PARAM48)";
                // INBOXSENTID comes from the GetNewInboxSentID call above, not from whatever the
                // caller had set on the item.
                Parameters_.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.InboxSentID));
                // Mode and Internal are stored as 16-bit numbers; Convert.ToInt16 takes the enum's
                // numeric value, which Open casts back into the enums when reading SUBTYPE and
                // INTERNAL.
                Parameters_.Add(new CommandParameter("@PARAM02", DbType.Int16, Convert.ToInt16(Item.Mode)));
                Parameters_.Add(new CommandParameter("@PARAM03", DbType.Int16, Convert.ToInt16(Item.Internal)));
                // RelatedMailID and MediumID go in as they are, while each date below needs an
                // explicit branch, because .Value.Date can only be reached when the nullable holds
                // a value.
                Parameters_.Add(new CommandParameter("@PARAM04", DbType.Int32, Item.RelatedMailID));
                Parameters_.Add(new CommandParameter("@PARAM05", DbType.Int32, Item.MediumID));
                // Date columns keep only the calendar day: .Date drops the time, so an entry made
                // at 14:30 is stored as midnight of that same day.
                if (Item.EntryDate.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM06", DbType.Date, Item.EntryDate.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM06", DbType.Date, null));
                }
                // Text goes in unchanged; Open turns NULL text columns into string.Empty, never
                // null.
                Parameters_.Add(new CommandParameter("@PARAM07", DbType.String, Item.Salutation));
                Parameters_.Add(new CommandParameter("@PARAM08", DbType.String, Item.LastName));
                Parameters_.Add(new CommandParameter("@PARAM09", DbType.String, Item.FirstName));
                Parameters_.Add(new CommandParameter("@PARAM10", DbType.String, Item.ContactPerson));
                Parameters_.Add(new CommandParameter("@PARAM11", DbType.String, Item.Street));
                Parameters_.Add(new CommandParameter("@PARAM12", DbType.String, Item.District));
                Parameters_.Add(new CommandParameter("@PARAM13", DbType.String, Item.PostalCode));
                Parameters_.Add(new CommandParameter("@PARAM14", DbType.String, Item.City));
                Parameters_.Add(new CommandParameter("@PARAM15", DbType.String, Item.Country));
                Parameters_.Add(new CommandParameter("@PARAM16", DbType.String, Item.Subject));
                if (Item.InternalDate.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM17", DbType.Date, Item.InternalDate.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM17", DbType.Date, null));
                }
                // Open reads ATTACHMENTS with Convert.ToBoolean and no NULL branch, so a row with
                // NULL in this column cannot be opened.
                Parameters_.Add(new CommandParameter("@PARAM18", DbType.Boolean, Item.Attachments));
                Parameters_.Add(new CommandParameter("@PARAM19", DbType.String, Item.AttachmentDescription));
                Parameters_.Add(new CommandParameter("@PARAM20", DbType.Int32, Item.CategoryID));
                Parameters_.Add(new CommandParameter("@PARAM21", DbType.String, Item.Filing));
                Parameters_.Add(new CommandParameter("@PARAM22", DbType.String, Item.Process));
                // POSTAGE is the amount the GetSumPostage overloads add up over sent mail.
                Parameters_.Add(new CommandParameter("@PARAM23", DbType.Double, Item.Postage));
                Parameters_.Add(new CommandParameter("@PARAM24", DbType.Boolean, Item.Resubmission));
                if (Item.ResubmissionDate.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM25", DbType.Date, Item.ResubmissionDate.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM25", DbType.Date, null));
                }
                Parameters_.Add(new CommandParameter("@PARAM26", DbType.String, Item.Remarks));
                // The four PBOOL flags also have no NULL branch in Open; GetItems can filter on
                // PBOOL01 and PBOOL02 but not on the other two.
                Parameters_.Add(new CommandParameter("@PARAM27", DbType.Boolean, Item.PropertyBoolean01));
                Parameters_.Add(new CommandParameter("@PARAM28", DbType.Boolean, Item.PropertyBoolean02));
                Parameters_.Add(new CommandParameter("@PARAM29", DbType.Boolean, Item.PropertyBoolean03));
                Parameters_.Add(new CommandParameter("@PARAM30", DbType.Boolean, Item.PropertyBoolean04));
                if (Item.PropertyDate01.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM31", DbType.Date, Item.PropertyDate01.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM31", DbType.Date, null));
                }
                if (Item.PropertyDate02.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM32", DbType.Date, Item.PropertyDate02.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM32", DbType.Date, null));
                }
                if (Item.PropertyDate03.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM33", DbType.Date, Item.PropertyDate03.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM33", DbType.Date, null));
                }
                if (Item.PropertyDate04.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM34", DbType.Date, Item.PropertyDate04.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM34", DbType.Date, null));
                }
                // PNUM values are written as doubles; Open reads a NULL back as null, not as 0.
                Parameters_.Add(new CommandParameter("@PARAM35", DbType.Double, Item.PropertyNumber01));
                Parameters_.Add(new CommandParameter("@PARAM36", DbType.Double, Item.PropertyNumber02));
                Parameters_.Add(new CommandParameter("@PARAM37", DbType.Double, Item.PropertyNumber03));
                Parameters_.Add(new CommandParameter("@PARAM38", DbType.Double, Item.PropertyNumber04));
                Parameters_.Add(new CommandParameter("@PARAM39", DbType.String, Item.PropertyText01));
                Parameters_.Add(new CommandParameter("@PARAM40", DbType.String, Item.PropertyText02));
                Parameters_.Add(new CommandParameter("@PARAM41", DbType.String, Item.PropertyText03));
                Parameters_.Add(new CommandParameter("@PARAM42", DbType.String, Item.PropertyText04));
                // PERSONID1 and PERSONID2 are nullable person references; the per-person
                // auto-archiving overload filters on PERSONID2.
                Parameters_.Add(new CommandParameter("@PARAM43", DbType.Int32, Item.PersonID1));
                Parameters_.Add(new CommandParameter("@PARAM44", DbType.Int32, Item.PersonID2));
                if (Item.RedirectionDate.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM45", DbType.Date, Item.RedirectionDate.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM45", DbType.Date, null));
                }
                // CREATED and TIME_STAMP keep the time of day but are rebuilt from year through
                // second, which drops fractions: a value at 10:15:30.750 is stored as 10:15:30.
                // The rebuilt DateTime has Kind Unspecified.
                if (Item.Created.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM46", DbType.DateTime, new DateTime(Item.Created.Value.Year, Item.Created.Value.Month, Item.Created.Value.Day, Item.Created.Value.Hour, Item.Created.Value.Minute, Item.Created.Value.Second)));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM46", DbType.DateTime, null));
                }
                if (Item.TimeStamp.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM47", DbType.DateTime, new DateTime(Item.TimeStamp.Value.Year, Item.TimeStamp.Value.Month, Item.TimeStamp.Value.Day, Item.TimeStamp.Value.Hour, Item.TimeStamp.Value.Minute, Item.TimeStamp.Value.Second)));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM47", DbType.DateTime, null));
                }
                // StatusID is stored as given; the ListStatus filters read 1 to 4 as online,
                // offline, archived and deleted.
                Parameters_.Add(new CommandParameter("@PARAM48", DbType.Int16, Item.StatusID));

                // Any row count other than 1, including 0, is turned into an exception so the
                // catch reports UndefinedError; exceptions raised inside SqlManager end up in the
                // same catch.
                if (SqlManager.GetNonQueryCommandResult(CommandText_, Parameters_) != 1) { throw new Exception(); }

                return ReturnValue.NoError;
            }
            catch { return ReturnValue.UndefinedError; }
        }

        /// <summary>
        /// Loads one mail row by MAILID into a new MailItem, or returns null when the id is 0, no
        /// row matches, or any read or conversion fails. Nullable number and date columns become
        /// null and nullable text columns become string.Empty, while MAILID, INBOXSENTID,
        /// ENTRYDATE, the flag columns and STATUSID are converted without a NULL check, so a NULL
        /// in one of those makes the whole call return null.
        /// </summary>
        public static MailItem Open(int MailID)
        {
            try
            {
                // Id 0 is refused before any query is sent; like every other failure it ends in
                // the catch and yields null.
                if (MailID == 0) { throw new Exception(); }

                var Parameters_ = new List<CommandParameter>();

                // SELECT * means every value below is fetched by column name, so the column order
                // in T_MAIL does not matter, but each name read must exist or the lookup throws.
                const string CommandText_ = "SELECT * FROM T_MAIL WHERE MAILID = @PARAM01";
                Parameters_.Add(new CommandParameter("@PARAM01", DbType.Int32, MailID));

                // The using statement takes the whole if/else below as its body, so the reader is
                // disposed on every way out, the return and both throws included.
                using (var DataReader_ = SqlManager.GetDataReader(CommandText_, Parameters_))

                if (DataReader_.HasRows)
                {
                    // Only the first row is read; MAILID is expected to identify a single row.
                    DataReader_.Read();

                    var Item_ = new MailItem();
                    Item_.MailID = Convert.ToInt32(DataReader_["MAILID"]);
                    Item_.InboxSentID = Convert.ToInt32(DataReader_["INBOXSENTID"]);
                    // SUBTYPE and INTERNAL are unboxed straight into the enums, which works only
                    // when the column's runtime type equals the enum's underlying type; otherwise
                    // the cast throws and Open returns null.
                    Item_.Mode = (Mode)DataReader_["SUBTYPE"];
                    Item_.Internal = (Internal)DataReader_["INTERNAL"];
                    // Nullable number columns are compared with DBNull first, because
                    // Convert.ToInt32 on DBNull throws; a NULL becomes null on the item.
                    if (DataReader_["REL_MAILID"] != DBNull.Value)
                    {
                        Item_.RelatedMailID = Convert.ToInt32(DataReader_["REL_MAILID"]);
                    }
                    else
                    {
                        Item_.RelatedMailID = null;
                    }
                    if (DataReader_["MEDIUMID"] != DBNull.Value)
                    {
                        Item_.MediumID = Convert.ToInt32(DataReader_["MEDIUMID"]);
                    }
                    else
                    {
                        Item_.MediumID = null;
                    }
                    // ENTRYDATE, unlike the other dates, has no NULL branch: Convert.ToDateTime on
                    // DBNull throws, so a row without an entry date cannot be opened.
                    Item_.EntryDate = Convert.ToDateTime(DataReader_["ENTRYDATE"]);
                    // Optional text columns use the same DBNull check but fall back to
                    // string.Empty, so these properties of an opened item are never null.
                    if (DataReader_["SALUTATION"] != DBNull.Value)
                    {
                        Item_.Salutation = DataReader_["SALUTATION"].ToString();
                    }
                    else
                    {
                        Item_.Salutation = string.Empty;
                    }
                    // LASTNAME and SUBJECT skip the DBNull check, but DBNull.ToString() yields an
                    // empty string, so NULL still ends up as string.Empty.
                    Item_.LastName = DataReader_["LASTNAME"].ToString();
                    if (DataReader_["FIRSTNAME"] != DBNull.Value)
                    {
                        Item_.FirstName = DataReader_["FIRSTNAME"].ToString();
                    }
                    else
                    {
                        Item_.FirstName = string.Empty;
                    }
                    if (DataReader_["CONTACTPERSON"] != DBNull.Value)
                    {
                        Item_.ContactPerson = DataReader_["CONTACTPERSON"].ToString();
                    }
                    else
                    {
                        Item_.ContactPerson = string.Empty;
                    }
                    if (DataReader_["STREET"] != DBNull.Value)
                    {
                        Item_.Street = DataReader_["STREET"].ToString();
                    }
                    else
                    {
                        Item_.Street = string.Empty;
                    }
                    if (DataReader_["DISTRICT"] != DBNull.Value)
                    {
                        Item_.District = DataReader_["DISTRICT"].ToString();
                    }
                    else
                    {
                        Item_.District = string.Empty;
                    }
                    if (DataReader_["POSTALCODE"] != DBNull.Value)
                    {
                        Item_.PostalCode = DataReader_["POSTALCODE"].ToString();
                    }
                    else
                    {
                        Item_.PostalCode = string.Empty;
                    }
                    if (DataReader_["CITY"] != DBNull.Value)
                    {
                        Item_.City = DataReader_["CITY"].ToString();
                    }
                    else
                    {
                        Item_.City = string.Empty;
                    }
                    if (DataReader_["COUNTRY"] != DBNull.Value)
                    {
                        Item_.Country = DataReader_["COUNTRY"].ToString();
                    }
                    else
                    {
                        Item_.Country = string.Empty;
                    }
                    Item_.Subject = DataReader_["SUBJECT"].ToString();
                    if (DataReader_["INTERNALDATE"] != DBNull.Value)
                    {
                        Item_.InternalDate = Convert.ToDateTime(DataReader_["INTERNALDATE"]);
                    }
                    else
                    {
                        Item_.InternalDate = null;
                    }
                    // ATTACHMENTS and RESUBMISSION must hold a value, because Convert.ToBoolean
                    // throws on DBNull.
                    Item_.Attachments = Convert.ToBoolean(DataReader_["ATTACHMENTS"]);
                    if (DataReader_["ATTACHMENTDESC"] != DBNull.Value)
                    {
                        Item_.AttachmentDescription = DataReader_["ATTACHMENTDESC"].ToString();
                    }
                    else
                    {
                        Item_.AttachmentDescription = string.Empty;
                    }
                    if (DataReader_["CATEGORYID"] != DBNull.Value)
                    {
                        Item_.CategoryID = Convert.ToInt32(DataReader_["CATEGORYID"]);
                    }
                    else
                    {
                        Item_.CategoryID = null;
                    }
                    if (DataReader_["FILING"] != DBNull.Value)
                    {
                        Item_.Filing = DataReader_["FILING"].ToString();
                    }
                    else
                    {
                        Item_.Filing = string.Empty;
                    }
                    if (DataReader_["PROCESS"] != DBNull.Value)
                    {
                        Item_.Process = DataReader_["PROCESS"].ToString();
                    }
                    else
                    {
                        Item_.Process = string.Empty;
                    }
                    // POSTAGE comes back as a nullable double; null, not 0, marks a row without an
                    // amount.
                    if (DataReader_["POSTAGE"] != DBNull.Value)
                    {
                        Item_.Postage = Convert.ToDouble(DataReader_["POSTAGE"]);
                    }
                    else
                    {
                        Item_.Postage = null;
                    }
                    Item_.Resubmission = Convert.ToBoolean(DataReader_["RESUBMISSION"]);
                    if (DataReader_["RESUBMISSIONDATE"] != DBNull.Value)
                    {
                        Item_.ResubmissionDate = Convert.ToDateTime(DataReader_["RESUBMISSIONDATE"]);
                    }
                    else
                    {
                        Item_.ResubmissionDate = null;
                    }
                    if (DataReader_["REMARKS"] != DBNull.Value)
                    {
                        Item_.Remarks = DataReader_["REMARKS"].ToString();
                    }
                    else
                    {
                        Item_.Remarks = string.Empty;
                    }
                    Item_.PropertyBoolean01 = Convert.ToBoolean(DataReader_["PBOOL01"]);
                    Item_.PropertyBoolean02 = Convert.ToBoolean(DataReader_["PBOOL02"]);
                    Item_.PropertyBoolean03 = Convert.ToBoolean(DataReader_["PBOOL03"]);
                    Item_.PropertyBoolean04 = Convert.ToBoolean(DataReader_["PBOOL04"]);
                    if (DataReader_["PDATE01"] != DBNull.Value)
                    {
                        Item_.PropertyDate01 = Convert.ToDateTime(DataReader_["PDATE01"]);
                    }
                    else
                    {
                        Item_.PropertyDate01 = null;
                    }
                    if (DataReader_["PDATE02"] != DBNull.Value)
                    {
                        Item_.PropertyDate02 = Convert.ToDateTime(DataReader_["PDATE02"]);
                    }
                    else
                    {
                        Item_.PropertyDate02 = null;
                    }
                    if (DataReader_["PDATE03"] != DBNull.Value)
                    {
                        Item_.PropertyDate03 = Convert.ToDateTime(DataReader_["PDATE03"]);
                    }
                    else
                    {
                        Item_.PropertyDate03 = null;
                    }
                    if (DataReader_["PDATE04"] != DBNull.Value)
                    {
                        Item_.PropertyDate04 = Convert.ToDateTime(DataReader_["PDATE04"]);
                    }
                    else
                    {
                        Item_.PropertyDate04 = null;
                    }
                    if (DataReader_["PNUM01"] != DBNull.Value)
                    {
                        Item_.PropertyNumber01 = Convert.ToDouble(DataReader_["PNUM01"]);
                    }
                    else
                    {
                        Item_.PropertyNumber01 = null;
                    }
                    if (DataReader_["PNUM02"] != DBNull.Value)
                    {
                        Item_.PropertyNumber02 = Convert.ToDouble(DataReader_["PNUM02"]);
                    }
                    else
                    {
                        Item_.PropertyNumber02 = null;
                    }
                    if (DataReader_["PNUM03"] != DBNull.Value)
                    {
                        Item_.PropertyNumber03 = Convert.ToDouble(DataReader_["PNUM03"]);
                    }
                    else
                    {
                        Item_.PropertyNumber03 = null;
                    }
                    if (DataReader_["PNUM04"] != DBNull.Value)
                    {
                        Item_.PropertyNumber04 = Convert.ToDouble(DataReader_["PNUM04"]);
                    }
                    else
                    {
                        Item_.PropertyNumber04 = null;
                    }
                    if (DataReader_["PTEXT01"] != DBNull.Value)
                    {
                        Item_.PropertyText01 = DataReader_["PTEXT01"].ToString();
                    }
                    else
                    {
                        Item_.PropertyText01 = string.Empty;
                    }
                    if (DataReader_["PTEXT02"] != DBNull.Value)
                    {
                        Item_.PropertyText02 = DataReader_["PTEXT02"].ToString();
                    }
                    else
                    {
                        Item_.PropertyText02 = string.Empty;
                    }
                    if (DataReader_["PTEXT03"] != DBNull.Value)
                    {
                        Item_.PropertyText03 = DataReader_["PTEXT03"].ToString();
                    }
                    else
                    {
                        Item_.PropertyText03 = string.Empty;
                    }
                    if (DataReader_["PTEXT04"] != DBNull.Value)
                    {
                        Item_.PropertyText04 = DataReader_["PTEXT04"].ToString();
                    }
                    else
                    {
                        Item_.PropertyText04 = string.Empty;
                    }
                    if (DataReader_["PERSONID1"] != DBNull.Value)
                    {
                        Item_.PersonID1 = Convert.ToInt32(DataReader_["PERSONID1"]);
                    }
                    else
                    {
                        Item_.PersonID1 = null;
                    }
                    if (DataReader_["PERSONID2"] != DBNull.Value)
                    {
                        Item_.PersonID2 = Convert.ToInt32(DataReader_["PERSONID2"]);
                    }
                    else
                    {
                        Item_.PersonID2 = null;
                    }
                    if (DataReader_["REDIRECTIONDATE"] != DBNull.Value)
                    {
                        Item_.RedirectionDate = Convert.ToDateTime(DataReader_["REDIRECTIONDATE"]);
                    }
                    else
                    {
                        Item_.RedirectionDate = null;
                    }
                    // CREATED and TIME_STAMP are read with whatever time precision the column
                    // holds; AddNew and Update cut them to whole seconds when writing.
                    if (DataReader_["CREATED"] != DBNull.Value)
                    {
                        Item_.Created = Convert.ToDateTime(DataReader_["CREATED"]);
                    }
                    else
                    {
                        Item_.Created = null;
                    }
                    if (DataReader_["TIME_STAMP"] != DBNull.Value)
                    {
                        Item_.TimeStamp = Convert.ToDateTime(DataReader_["TIME_STAMP"]);
                    }
                    else
                    {
                        Item_.TimeStamp = null;
                    }
                    // STATUSID is read as a 16-bit number; a NULL here throws like the other
                    // unchecked columns.
                    Item_.StatusID = Convert.ToInt16(DataReader_["STATUSID"]);

                    // Closing here comes on top of the using block, which still disposes the
                    // reader after the return.
                    DataReader_.Close();

                    return Item_;
                }
                else { throw new Exception(); }
            }
            catch { return null; }
        }

        public static ReturnValue Update(MailItem Item)
        {
            if (Item == null) { return ReturnValue.UndefinedError; }

            var ReturnValue_ = Item.ValidationResult;

            if (ReturnValue_ != ReturnValue.NoError) { return ReturnValue_; }

            try
            {
                var Parameters_ = new List<CommandParameter>();

                // The SET list must stay in step with the INSERT in AddNew and the reads in Open;
                // otherwise a field is loaded but never saved, or saved but never loaded.
                string CommandText_ = "UPDATE T_MAIL SET INBOXSENTID = @PARAM01, SUBTYPE = @PARAM02, INTERNAL = @PARAM03, REL_MAILID = @PARAM04, MEDIUMID = @PARAM05, ENTRYDATE = @PARAM06, SALUTATION = @PARAM07, LASTNAME = @PARAM08, FIRSTNAME = @PARAM09, CONTACTPERSON = @PARAM10, STREET = @PARAM11, DISTRICT = @PARAM12, POSTALCODE = @PARAM13, CITY = @PARAM14, COUNTRY = @PARAM15, SUBJECT = @PARAM16, INTERNALDATE = @PARAM17, ATTACHMENTS = @PARAM18, ATTACHMENTDESC = @PARAM19, CATEGORYID = @PARAM20, FILING = @PARAM21, PROCESS = @PARAM22, POSTAGE = @PARAM23, RESUBMISSION = @PARAM24, RESUBMISSIONDATE = @PARAM25, REMARKS = @PARAM26, PBOOL01 = @PARAM27, PBOOL02 = @PARAM28, PBOOL03 = @PARAM29, PBOOL04 = @PARAM30, PDATE01 = @PARAM31, PDATE02 = @PARAM32, PDATE03 = @PARAM33, PDATE04 = @PARAM34, PNUM01 = @PARAM35, PNUM02 = @PARAM36, PNUM03 = @PARAM37, PNUM04 = @PARAM38, PTEXT01 = @PARAM39, PTEXT02 = @PARAM40, PTEXT03 = @PARAM41, PTEXT04 = @PARAM42, PERSONID1 = @PARAM43, PERSONID2 = @PARAM44, REDIRECTIONDATE = @PARAM45, CREATED = @PARAM46, TIME_STAMP = @PARAM47, STATUSID = @PARAM48 WHERE MAILID = @PARAM49";
                Parameters_.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.InboxSentID));
                Parameters_.Add(new CommandParameter("@PARAM02", DbType.Int16, Convert.ToInt16(Item.Mode)));
                Parameters_.Add(new CommandParameter("@PARAM03", DbType.Int16, Convert.ToInt16(Item.Internal)));
                Parameters_.Add(new CommandParameter("@PARAM04", DbType.Int32, Item.RelatedMailID));
                Parameters_.Add(new CommandParameter("@PARAM05", DbType.Int32, Item.MediumID));
                if (Item.EntryDate.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM06", DbType.Date, Item.EntryDate.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM06", DbType.Date, null));
                }
                Parameters_.Add(new CommandParameter("@PARAM07", DbType.String, Item.Salutation));
                Parameters_.Add(new CommandParameter("@PARAM08", DbType.String, Item.LastName));
                Parameters_.Add(new CommandParameter("@PARAM09", DbType.String, Item.FirstName));
                Parameters_.Add(new CommandParameter("@PARAM10", DbType.String, Item.ContactPerson));
                Parameters_.Add(new CommandParameter("@PARAM11", DbType.String, Item.Street));
                Parameters_.Add(new CommandParameter("@PARAM12", DbType.String, Item.District));
                Parameters_.Add(new CommandParameter("@PARAM13", DbType.String, Item.PostalCode));
                Parameters_.Add(new CommandParameter("@PARAM14", DbType.String, Item.City));
                Parameters_.Add(new CommandParameter("@PARAM15", DbType.String, Item.Country));
                Parameters_.Add(new CommandParameter("@PARAM16", DbType.String, Item.Subject));
                if (Item.InternalDate.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM17", DbType.Date, Item.InternalDate.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM17", DbType.Date, null));
                }
                Parameters_.Add(new CommandParameter("@PARAM18", DbType.Boolean, Item.Attachments));
                Parameters_.Add(new CommandParameter("@PARAM19", DbType.String, Item.AttachmentDescription));
                Parameters_.Add(new CommandParameter("@PARAM20", DbType.Int32, Item.CategoryID));
                Parameters_.Add(new CommandParameter("@PARAM21", DbType.String, Item.Filing));
                Parameters_.Add(new CommandParameter("@PARAM22", DbType.String, Item.Process));
                Parameters_.Add(new CommandParameter("@PARAM23", DbType.Double, Item.Postage));
                Parameters_.Add(new CommandParameter("@PARAM24", DbType.Boolean, Item.Resubmission));
                if (Item.ResubmissionDate.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM25", DbType.Date, Item.ResubmissionDate.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM25", DbType.Date, null));
                }
                Parameters_.Add(new CommandParameter("@PARAM26", DbType.String, Item.Remarks));
                Parameters_.Add(new CommandParameter("@PARAM27", DbType.Boolean, Item.PropertyBoolean01));
                Parameters_.Add(new CommandParameter("@PARAM28", DbType.Boolean, Item.PropertyBoolean02));
                Parameters_.Add(new CommandParameter("@PARAM29", DbType.Boolean, Item.PropertyBoolean03));
                Parameters_.Add(new CommandParameter("@PARAM30", DbType.Boolean, Item.PropertyBoolean04));
                if (Item.PropertyDate01.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM31", DbType.Date, Item.PropertyDate01.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM31", DbType.Date, null));
                }
                if (Item.PropertyDate02.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM32", DbType.Date, Item.PropertyDate02.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM32", DbType.Date, null));
                }
                if (Item.PropertyDate03.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM33", DbType.Date, Item.PropertyDate03.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM33", DbType.Date, null));
                }
                if (Item.PropertyDate04.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM34", DbType.Date, Item.PropertyDate04.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM34", DbType.Date, null));
                }
                Parameters_.Add(new CommandParameter("@PARAM35", DbType.Double, Item.PropertyNumber01));
                Parameters_.Add(new CommandParameter("@PARAM36", DbType.Double, Item.PropertyNumber02));
                Parameters_.Add(new CommandParameter("@PARAM37", DbType.Double, Item.PropertyNumber03));
                Parameters_.Add(new CommandParameter("@PARAM38", DbType.Double, Item.PropertyNumber04));
                Parameters_.Add(new CommandParameter("@PARAM39", DbType.String, Item.PropertyText01));
                Parameters_.Add(new CommandParameter("@PARAM40", DbType.String, Item.PropertyText02));
                Parameters_.Add(new CommandParameter("@PARAM41", DbType.String, Item.PropertyText03));
                Parameters_.Add(new CommandParameter("@PARAM42", DbType.String, Item.PropertyText04));
                Parameters_.Add(new CommandParameter("@PARAM43", DbType.Int32, Item.PersonID1));
                Parameters_.Add(new CommandParameter("@PARAM44", DbType.Int32, Item.PersonID2));
                if (Item.RedirectionDate.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM45", DbType.Date, Item.RedirectionDate.Value.Date));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM45", DbType.Date, null));
                }
                if (Item.Created.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM46", DbType.DateTime, new DateTime(Item.Created.Value.Year, Item.Created.Value.Month, Item.Created.Value.Day, Item.Created.Value.Hour, Item.Created.Value.Minute, Item.Created.Value.Second)));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM46", DbType.DateTime, null));
                }
                if (Item.TimeStamp.HasValue)
                {
                    Parameters_.Add(new CommandParameter("@PARAM47", DbType.DateTime, new DateTime(Item.TimeStamp.Value.Year, Item.TimeStamp.Value.Month, Item.TimeStamp.Value.Day, Item.TimeStamp.Value.Hour, Item.TimeStamp.Value.Minute, Item.TimeStamp.Value.Second)));
                }
                else
                {
                    Parameters_.Add(new CommandParameter("@PARAM47", DbType.DateTime, null));
                }
                Parameters_.Add(new CommandParameter("@PARAM48", DbType.Int16, Item.StatusID));
                // The key goes last, matching its place in the WHERE clause; a MailID of 0, or one
                // with no row, updates nothing, and the row-count check turns that into
                // UndefinedError.
                Parameters_.Add(new CommandParameter("@PARAM49", DbType.Int32, Item.MailID));

                if (SqlManager.GetNonQueryCommandResult(CommandText_, Parameters_) != 1) { throw new Exception(); }

                return ReturnValue.NoError;
            }
            catch { return ReturnValue.UndefinedError; }
        }

        /// <summary>
        /// Marks Item as archived by setting its status and a current time stamp, then saves the
        /// whole item through Update, so any other unsaved changes on Item are written as well.
        /// Item keeps the new status and time stamp even when Update fails.
        /// </summary>
        public static ReturnValue Archive(MailItem Item)
        {
            try
            {
                if (Item == null) { throw new Exception(); }

                // DateTime.Now is local time; Update later cuts it to whole seconds.
                Item.TimeStamp = DateTime.Now;
                Item.StatusID = Convert.ToInt16(Status.Archived);

                return Update(Item);
            }
            catch { return ReturnValue.UndefinedError; }
        }

        /// <summary>
        /// Sets the deleted status and a fresh time stamp and saves through Update, so the row
        /// stays in T_MAIL and still shows up in queries run with ListStatus.AllItems or
        /// DeletedItems.
        /// </summary>
        public static ReturnValue Delete(MailItem Item)
        {
            try
            {
                if (Item == null) { throw new Exception(); }

                Item.TimeStamp = DateTime.Now;
                Item.StatusID = Convert.ToInt16(Status.Deleted);

                return Update(Item);
            }
            catch { return ReturnValue.UndefinedError; }
        }

        /// <summary>
        /// Returns the mail items that pass every given filter, at most ItemsMax of them, in the
        /// chosen order. It first assembles one SELECT MAILID statement, reading from the Mail view
        /// when both UserMode_ and PersonID are set and from MailWoUserMode otherwise, then loads
        /// each returned id through Open. Null or empty filter arguments add no condition. Any
        /// failure ends the work and returns whatever was collected, possibly nothing.
        /// </summary>
        public static List<IBasicItem> GetItems(Mode Mode, UserMode? UserMode_, int? PersonID, Internal? Internal, int? CategoryID, short? PriorityMax, string FriendlyID, string Query, bool ExtendedSearch, int? MediumID, DateTime? EntryDateFrom, DateTime? EntryDateTo, bool ResubmissionOnly, bool? PropertyBoolean01, bool? PropertyBoolean02, string PropertyText01, string PropertyText02, ListStatus ListStatus, SortCriterion? SortCriterion, bool DescendOrder, int ItemsMax)
        {
            // Created before the try so the list can be returned even when building or running the
            // query fails.
            var Items = new List<IBasicItem>();

            try
            {
                var CommandText_ = string.Empty;
                var Parameters = new List<CommandParameter>();
                var VirtualTableName = string.Empty;

                // The Mail view is chosen in exactly the case where the PERSONID and USERMODE
                // conditions below are added, since both places test the same pair of arguments.
                if (UserMode_.HasValue && PersonID.HasValue)
                {
                    VirtualTableName = "Mail";
                }
                else { VirtualTableName = "MailWoUserMode"; }

                switch (LocalConfiguration.DatabaseType)
                {
                    // The inner SELECT TOP picks the window of rows and is only closed by the
                    // ORDER BY branch at the end, which appends ') AS A' and an outer ordering.
                    // ItemsMax -1 is replaced in the text by int.MaxValue, so -1 gives TOP
                    // 2147483647, which in practice means no limit.
                    case DatabaseType.MSAccess: { CommandText_ = "SELECT MAILID FROM (SELECT TOP " + ItemsMax.ToString().Replace("-1", "2147483647") + " MAILID, INBOXSENTID, PERSON2, ENTRYDATE, LASTNAME, RESUBMISSIONDATE, PDATE01, PDATE02 FROM " + VirtualTableName; break; }
                    // SQL Server takes the count as TOP (n), Access as TOP n; in both the number
                    // is spliced into the command text, not bound as a parameter.
                    case DatabaseType.MSSqlServer: { CommandText_ = "SELECT MAILID FROM (SELECT TOP (" + ItemsMax.ToString().Replace("-1", "2147483647") + ") MAILID, INBOXSENTID, PERSON2, ENTRYDATE, LASTNAME, RESUBMISSIONDATE, PDATE01, PDATE02 FROM " + VirtualTableName; break; }
                }

                // All the filters that follow begin with AND, so they rely on this WHERE being
                // present; SUBTYPE 1 selects inbox mail and 2 sent mail.
                if (Mode == Mode.Inbox) { CommandText_ += " WHERE (SUBTYPE = 1)"; }
                else if (Mode == Mode.Sent) { CommandText_ += " WHERE (SUBTYPE = 2)"; }
                
                // Postman, RecipientSender, CopyRecipient and Redirector restrict rows to the
                // given person with USERMODE 1 to 4 in that order; AdvancedView keeps every
                // USERMODE 2 row whoever it belongs to, and PersonID is then not bound at all.
                if (UserMode_.HasValue && PersonID.HasValue)
                {
                    if (UserMode_.Value == UserMode.Postman)
                    {
                        CommandText_ += " AND (PERSONID = @PARAM01) AND (USERMODE = 1)";
                        Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID.Value));
                    }
                    else if (UserMode_.Value == UserMode.RecipientSender)
                    {
                        CommandText_ += " AND (PERSONID = @PARAM01) AND (USERMODE = 2)";
                        Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID.Value));
                    }
                    else if (UserMode_.Value == UserMode.CopyRecipient)
                    {
                        CommandText_ += " AND (PERSONID = @PARAM01) AND (USERMODE = 3)";
                        Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID.Value));
                    }
                    else if (UserMode_.Value == UserMode.Redirector)
                    {
                        CommandText_ += " AND (PERSONID = @PARAM01) AND (USERMODE = 4)";
                        Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID.Value));
                    }
                    else if (UserMode_.Value == UserMode.AdvancedView)
                    {
                        CommandText_ += " AND (USERMODE = 2)";
                    }
                }

                // Each filter owns a fixed placeholder number, so leaving a filter out leaves a
                // gap in the numbering, for example no @PARAM01, without shifting the others;
                // parameters are still added in the order their placeholders appear in the text.
                if (Internal.HasValue)
                {
                    CommandText_ += " AND (INTERNAL = @PARAM02)";
                    Parameters.Add(new CommandParameter("@PARAM02", DbType.Int16, Convert.ToInt16(Internal.Value)));
                }

                if (CategoryID.HasValue)
                {
                    CommandText_ += " AND (CATEGORYID = @PARAM03)";
                    Parameters.Add(new CommandParameter("@PARAM03", DbType.Int32, CategoryID.Value));
                }

                if (PriorityMax.HasValue)
                {
                    CommandText_ += " AND (PRIORITY <= @PARAM04)";
                    Parameters.Add(new CommandParameter("@PARAM04", DbType.Int16, PriorityMax.Value));
                }

                // A FriendlyID is matched as the leading digits of the zero-padded INBOXSENTID,
                // not as a whole number.
                if (!string.IsNullOrEmpty(FriendlyID))
                {
                    int Int32Value_;

                    // int.TryParse accepts a sign and surrounding spaces, which the digit filter
                    // on the next line strips again: ' +42' becomes '42'.
                    if (int.TryParse(FriendlyID, out Int32Value_))
                    {
                        var Int32String_ = new string(FriendlyID.Where(char.IsDigit).ToArray());
                        // The padded width is 10 digits when extended ids are enabled and 6
                        // otherwise.
                        var FriendlyIDLength_ = GlobalConfiguration.EnableExtendedInboxSentID ? 10 : 6;

                        switch (LocalConfiguration.DatabaseType)
                        {
                            // The id is padded by prepending as many zeros as the width and
                            // keeping the rightmost characters; Access joins with & and CStr, SQL
                            // Server with + and CAST. With width 6, INBOXSENTID 42 gives '000000'
                            // + '42' = '00000042', cut to '000042'. A FriendlyID of '0000' then
                            // becomes '0000' plus the wildcard and matches it, whereas '42' does
                            // not, because the pattern is anchored at the left.
                            case DatabaseType.MSAccess: { CommandText_ += string.Format(" AND (Right(\"{0}\" & CStr(INBOXSENTID), {1}) LIKE @PARAM05)", string.Concat(Enumerable.Repeat("0", FriendlyIDLength_)), FriendlyIDLength_.ToString()); Parameters.Add(new CommandParameter("@PARAM05", DbType.String, Int32String_ + LocalConfiguration.DBSqlWildcard)); break; }
                            case DatabaseType.MSSqlServer: { CommandText_ += string.Format(" AND (RIGHT('{0}' + CAST(INBOXSENTID AS nvarchar), {1}) LIKE @PARAM05)", string.Concat(Enumerable.Repeat("0", FriendlyIDLength_)), FriendlyIDLength_.ToString()); Parameters.Add(new CommandParameter("@PARAM05", DbType.String, Int32String_ + LocalConfiguration.DBSqlWildcard)); break; }
                        }
                    }
                    else
                    {
                        // A FriendlyID that is not a number binds the fixed value -999999, so only
                        // a row holding exactly that INBOXSENTID can pass.
                        CommandText_ += " AND (INBOXSENTID = @PARAM05)";
                        Parameters.Add(new CommandParameter("@PARAM05", DbType.Int32, -999999));
                    }
                }

                if (!string.IsNullOrEmpty(Query))
                {
                    // The search text is wrapped in the configured wildcard and each * inside it
                    // is replaced by that wildcard, so it matches anywhere in a field. With W for
                    // LocalConfiguration.DBSqlWildcard, 'Mu*er' becomes W + 'Mu' + W + 'er' + W.
                    Query = LocalConfiguration.DBSqlWildcard + Query.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;

                    // Extended search adds REMARKS to the ORed columns, which moves PTEXT01 and
                    // PTEXT02 to @PARAM16 and @PARAM17; the plain branch uses @PARAM15 and
                    // @PARAM16 for them. Every placeholder receives the same pattern.
                    if (ExtendedSearch)
                    {
                        CommandText_ += " AND (LASTNAME LIKE @PARAM06 OR FIRSTNAME LIKE @PARAM07 OR STREET LIKE @PARAM08 OR POSTALCODE LIKE @PARAM09 OR CITY LIKE @PARAM10 OR SUBJECT LIKE @PARAM11 OR ATTACHMENTDESC LIKE @PARAM12 OR FILING LIKE @PARAM13 OR PROCESS LIKE @PARAM14 OR REMARKS LIKE @PARAM15 OR PTEXT01 LIKE @PARAM16 OR PTEXT02 LIKE @PARAM17)";
                        Parameters.Add(new CommandParameter("@PARAM06", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM07", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM08", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM09", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM10", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM11", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM12", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM13", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM14", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM15", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM16", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM17", DbType.String, Query));
                    }
                    else
                    {
                        CommandText_ += " AND (LASTNAME LIKE @PARAM06 OR FIRSTNAME LIKE @PARAM07 OR STREET LIKE @PARAM08 OR POSTALCODE LIKE @PARAM09 OR CITY LIKE @PARAM10 OR SUBJECT LIKE @PARAM11 OR ATTACHMENTDESC LIKE @PARAM12 OR FILING LIKE @PARAM13 OR PROCESS LIKE @PARAM14 OR PTEXT01 LIKE @PARAM15 OR PTEXT02 LIKE @PARAM16)";
                        Parameters.Add(new CommandParameter("@PARAM06", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM07", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM08", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM09", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM10", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM11", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM12", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM13", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM14", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM15", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM16", DbType.String, Query));
                    }
                }

                if (MediumID.HasValue)
                {
                    CommandText_ += " AND (MEDIUMID = @PARAM18)";
                    Parameters.Add(new CommandParameter("@PARAM18", DbType.Int32, MediumID.Value));
                }

                // On SQL Server a bound is sent as month/day/year text and converted with style
                // 101, and DATEDIFF counts whole calendar days, so the time on either side is
                // ignored: month 3, day 7 becomes '3/7/' followed by the year, and mail entered
                // late on that day still passes. Access compares ENTRYDATE directly against a Date
                // parameter.
                if (EntryDateFrom.HasValue)
                {
                    switch (LocalConfiguration.DatabaseType)
                    {
                        case DatabaseType.MSAccess: { CommandText_ += " AND (ENTRYDATE >= @PARAM19)"; Parameters.Add(new CommandParameter("@PARAM19", DbType.Date, EntryDateFrom)); break; }
                        case DatabaseType.MSSqlServer: { var DateString_ = EntryDateFrom.Value.Month.ToString() + "/" + EntryDateFrom.Value.Day.ToString() + "/" + EntryDateFrom.Value.Year.ToString(); CommandText_ += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM19, 101), ENTRYDATE) >= 0)"; Parameters.Add(new CommandParameter("@PARAM19", DbType.String, DateString_)); break; }
                    }
                }

                if (EntryDateTo.HasValue)
                {
                    switch (LocalConfiguration.DatabaseType)
                    {
                        case DatabaseType.MSAccess: { CommandText_ += " AND (ENTRYDATE <= @PARAM20)"; Parameters.Add(new CommandParameter("@PARAM20", DbType.Date, EntryDateTo)); break; }
                        // The upper bound uses <= 0, so the range includes its last day: DATEDIFF
                        // from that day to an ENTRYDATE on the same day is 0.
                        case DatabaseType.MSSqlServer: { var DateString_ = EntryDateTo.Value.Month.ToString() + "/" + EntryDateTo.Value.Day.ToString() + "/" + EntryDateTo.Value.Year.ToString(); CommandText_ += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM20, 101), ENTRYDATE) <= 0)"; Parameters.Add(new CommandParameter("@PARAM20", DbType.String, DateString_)); break; }
                    }
                }

                // false adds no condition; only true narrows the list to rows with RESUBMISSION
                // set.
                if (ResubmissionOnly)
                {
                    CommandText_ += " AND (RESUBMISSION = @PARAM21)";
                    Parameters.Add(new CommandParameter("@PARAM21", DbType.Boolean, true));
                }

                if (PropertyBoolean01.HasValue)
                {
                    CommandText_ += " AND (PBOOL01 = @PARAM22)";
                    Parameters.Add(new CommandParameter("@PARAM22", DbType.Boolean, PropertyBoolean01.Value));
                }

                if (PropertyBoolean02.HasValue)
                {
                    CommandText_ += " AND (PBOOL02 = @PARAM23)";
                    Parameters.Add(new CommandParameter("@PARAM23", DbType.Boolean, PropertyBoolean02.Value));
                }

                // PTEXT01 and PTEXT02 match by prefix: only a trailing wildcard is appended, and *
                // is not translated here as it is for Query.
                if (!string.IsNullOrEmpty(PropertyText01))
                {
                    CommandText_ += " AND (PTEXT01 LIKE @PARAM24)";
                    Parameters.Add(new CommandParameter("@PARAM24", DbType.String, PropertyText01 + LocalConfiguration.DBSqlWildcard));
                }

                if (!string.IsNullOrEmpty(PropertyText02))
                {
                    CommandText_ += " AND (PTEXT02 LIKE @PARAM25)";
                    Parameters.Add(new CommandParameter("@PARAM25", DbType.String, PropertyText02 + LocalConfiguration.DBSqlWildcard));
                }

                switch (ListStatus)
                {
                    case ListStatus.OnlineItems: { CommandText_ += " AND (STATUSID = 1)"; break; }
                    case ListStatus.OfflineItems: { CommandText_ += " AND (STATUSID = 2)"; break; }
                    case ListStatus.ArchivedItems: { CommandText_ += " AND (STATUSID = 3)"; break; }
                    case ListStatus.DeletedItems: { CommandText_ += " AND (STATUSID = 4)"; break; }
                    case ListStatus.OnlineAndArchivedItems: { CommandText_ += " AND (STATUSID = 1 OR STATUSID = 3)"; break; }
                }

                // SortCriterion here is the nullable argument, which shares its name with the enum
                // type; that is why the comparisons below spell out MailDB.SortCriterion.
                if (!SortCriterion.HasValue) { SortCriterion = DefaultSortCriterion; }

                // Inner and outer orders are opposite: the inner query takes ItemsMax rows from
                // one end and the outer query turns them around. With ItemsMax 2 and INBOXSENTIDs
                // 1, 2 and 3, the default inner DESC keeps 3 and 2 and the outer ASC shows 2, 3;
                // with DescendOrder the inner ASC keeps 1 and 2 and the outer DESC shows 2, 1.
                var Descending_ = "DESC"; var Ascending_ = "ASC";
                
                if (DescendOrder) { Descending_ = "ASC"; Ascending_ = "DESC"; }

                // Each branch also closes the subquery parenthesis opened in the SELECT, so a new
                // SortCriterion member needs its own branch here and in GetItems3 before the
                // statement is complete.
                if (SortCriterion.Value == MailDB.SortCriterion.MailID)
                { CommandText_ = CommandText_ + " ORDER BY MAILID " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.MAILID " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                else if (SortCriterion.Value == MailDB.SortCriterion.InboxSentID)
                { CommandText_ = CommandText_ + " ORDER BY INBOXSENTID " + Descending_ + ") AS A ORDER BY A.INBOXSENTID " + Ascending_; }
                else if (SortCriterion.Value == MailDB.SortCriterion.RecipientSender)
                { CommandText_ = CommandText_ + " ORDER BY PERSON2 " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.PERSON2 " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                else if (SortCriterion.Value == MailDB.SortCriterion.EntryDate)
                { CommandText_ = CommandText_ + " ORDER BY ENTRYDATE " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.ENTRYDATE " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                else if (SortCriterion.Value == MailDB.SortCriterion.LastName)
                { CommandText_ = CommandText_ + " ORDER BY LASTNAME " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.LASTNAME " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                else if (SortCriterion.Value == MailDB.SortCriterion.ResubmissionDate)
                { CommandText_ = CommandText_ + " ORDER BY RESUBMISSIONDATE " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.RESUBMISSIONDATE " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                else if (SortCriterion.Value == MailDB.SortCriterion.PropertyDate01)
                { CommandText_ = CommandText_ + " ORDER BY PDATE01 " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.PDATE01 " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                else if (SortCriterion.Value == MailDB.SortCriterion.PropertyDate02)
                { CommandText_ = CommandText_ + " ORDER BY PDATE02 " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.PDATE02 " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                
                // Only MAILID is read from this result; each id is then loaded in full through
                // Open, so a list of n rows costs n + 1 queries.
                var DataReader_ = SqlManager.GetDataReader(CommandText_, Parameters);

                if (DataReader_.HasRows)
                {
                    while (DataReader_.Read())
                    {
                        // Open returns null for a row it cannot load, and that null is added as it
                        // is, so callers may meet null entries.
                        var Item = MailDB.Open(Convert.ToInt32(DataReader_["MAILID"]));
                        Items.Add(Item);
                        Item = null;
                    }
                }

                DataReader_.Close();
            }
            catch { }

            return Items;
        }

        /// <summary>
        /// Counts T_MAIL rows with the given status, across inbox and sent mail and without any
        /// user filter; returns -1 when the query fails.
        /// </summary>
        public static int GetItemsCount(ListStatus ListStatus)
        {
            var ItemsCount_ = -1;

            try
            {
                // ANZAHL is only the column alias; the count is read as a scalar, so the alias
                // plays no part in the result.
                var CommandText_ = "SELECT COUNT(1) AS ANZAHL FROM T_MAIL";

                switch (ListStatus)
                {
                    case ListStatus.OnlineItems: { CommandText_ += " WHERE (STATUSID = 1)"; break; }
                    case ListStatus.OfflineItems: { CommandText_ += " WHERE (STATUSID = 2)"; break; }
                    case ListStatus.ArchivedItems: { CommandText_ += " WHERE (STATUSID = 3)"; break; }
                    case ListStatus.DeletedItems: { CommandText_ += " WHERE (STATUSID = 4)"; break; }
                    case ListStatus.OnlineAndArchivedItems: { CommandText_ += " WHERE (STATUSID = 1 OR STATUSID = 3)"; break; }
                }

                ItemsCount_ = Convert.ToInt32(SqlManager.GetScalarCommandResult(CommandText_));
            }
            catch { }

            return ItemsCount_;
        }

        /// <summary>
        /// Runs GetItems with the same arguments and casts each result to MailItem, keeping order
        /// and length; null entries pass the cast and stay null.
        /// </summary>
        public static List<MailItem> GetItems2(Mode Mode, UserMode? UserMode, int? PersonID, Internal? Internal, int? CategoryID, short? PriorityMax, string FriendlyID, string Query, bool ExtendedSearch, int? MediumID, DateTime? EntryDateFrom, DateTime? EntryDateTo, bool ResubmissionOnly, bool? PropertyBoolean01, bool? PropertyBoolean02, string PropertyText01, string PropertyText02, ListStatus ListStatus, SortCriterion? SortCriterion, bool DescendOrder, int ItemsMax)
        {
            var Items = new List<MailItem>();
            var GenericList_ = GetItems(Mode, UserMode, PersonID, Internal, CategoryID, PriorityMax, FriendlyID, Query, ExtendedSearch, MediumID, EntryDateFrom, EntryDateTo, ResubmissionOnly, PropertyBoolean01, PropertyBoolean02, PropertyText01, PropertyText02, ListStatus, SortCriterion, DescendOrder, ItemsMax);

            foreach (var Item in GenericList_)
            {
                Items.Add((MailItem)Item);
            }

            return Items;
        }

        /// <summary>
        /// Applies the same filters, window and ordering as GetItems but returns the rows
        /// themselves as a DataTable, without loading each item. The selected columns are eight
        /// fixed ones plus any chosen through GetItems3ColumnInfo. It returns null, not an empty
        /// table, when anything fails, including a null GetItems3ColumnInfo, whose GetType call
        /// then throws.
        /// </summary>
        public static DataTable GetItems3(Mode Mode, UserMode? UserMode_, int? PersonID, Internal? Internal, int? CategoryID, short? PriorityMax, string FriendlyID, string Query, bool ExtendedSearch, int? MediumID, DateTime? EntryDateFrom, DateTime? EntryDateTo, bool ResubmissionOnly, bool? PropertyBoolean01, bool? PropertyBoolean02, string PropertyText01, string PropertyText02, ListStatus ListStatus, SortCriterion? SortCriterion, bool DescendOrder, int ItemsMax, GetItems3ColumnInfo GetItems3ColumnInfo)
        {
            DataTable Items = null;

            try
            {
                var CommandText_ = string.Empty;
                var Parameters = new List<CommandParameter>();
                var ColumnNames_ = string.Empty;

                // Every public field of GetItems3ColumnInfo whose value converts to true adds its
                // own name as a column, so the field names must equal column names of the view.
                // With fields A set to true and B to false, ColumnNames_ becomes ', A'. A field
                // value that Convert.ToBoolean cannot handle throws, and the method returns null.
                foreach (var FieldInfo_ in GetItems3ColumnInfo.GetType().GetFields())
                {
                    if (Convert.ToBoolean(FieldInfo_.GetValue(GetItems3ColumnInfo)))
                    {
                        ColumnNames_ += ", " + FieldInfo_.Name;
                    }
                }

                var VirtualTableName = string.Empty;

                if (UserMode_.HasValue && PersonID.HasValue)
                {
                    VirtualTableName = "Mail";
                }
                else { VirtualTableName = "MailWoUserMode"; }

                switch (LocalConfiguration.DatabaseType)
                {
                    // The chosen names appear in both the inner and the outer SELECT list, since
                    // the outer query reads from alias A and can only see what the inner one
                    // selected.
                    case DatabaseType.MSAccess: { CommandText_ = "SELECT MAILID, INBOXSENTID, ENTRYDATE, LASTNAME, RESUBMISSIONDATE, PDATE01, PDATE02, PERSON2" + ColumnNames_ + " FROM (SELECT TOP " + ItemsMax.ToString().Replace("-1", "2147483647") + " MAILID, INBOXSENTID, ENTRYDATE, LASTNAME, RESUBMISSIONDATE, PDATE01, PDATE02, PERSON2" + ColumnNames_ + " FROM " + VirtualTableName; break; }
                    case DatabaseType.MSSqlServer: { CommandText_ = "SELECT MAILID, INBOXSENTID, ENTRYDATE, LASTNAME, RESUBMISSIONDATE, PDATE01, PDATE02, PERSON2" + ColumnNames_ + " FROM (SELECT TOP (" + ItemsMax.ToString().Replace("-1", "2147483647") + ") MAILID, INBOXSENTID, ENTRYDATE, LASTNAME, RESUBMISSIONDATE, PDATE01, PDATE02, PERSON2" + ColumnNames_ + " FROM " + VirtualTableName; break; }
                }

                // The filter chain from here on repeats GetItems with identical placeholder
                // numbers; a filter change made in GetItems usually has to be repeated here and in
                // GetSumPostage.
                if (Mode == Mode.Inbox) { CommandText_ += " WHERE (SUBTYPE = 1)"; }
                else if (Mode == Mode.Sent) { CommandText_ += " WHERE (SUBTYPE = 2)"; }


                if (UserMode_.HasValue && PersonID.HasValue)
                {
                    if (UserMode_.Value == UserMode.Postman)
                    {
                        CommandText_ += " AND (PERSONID = @PARAM01) AND (USERMODE = 1)";
                        Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID.Value));
                    }
                    else if (UserMode_.Value == UserMode.RecipientSender)
                    {
                        CommandText_ += " AND (PERSONID = @PARAM01) AND (USERMODE = 2)";
                        Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID.Value));
                    }
                    else if (UserMode_.Value == UserMode.CopyRecipient)
                    {
                        CommandText_ += " AND (PERSONID = @PARAM01) AND (USERMODE = 3)";
                        Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID.Value));
                    }
                    else if (UserMode_.Value == UserMode.Redirector)
                    {
                        CommandText_ += " AND (PERSONID = @PARAM01) AND (USERMODE = 4)";
                        Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID.Value));
                    }
                    else if (UserMode_.Value == UserMode.AdvancedView)
                    {
                        CommandText_ += " AND (USERMODE = 2)";
                    }
                }

                if (Internal.HasValue)
                {
                    CommandText_ += " AND (INTERNAL = @PARAM02)";
                    Parameters.Add(new CommandParameter("@PARAM02", DbType.Int16, Convert.ToInt16(Internal.Value)));
                }

                if (CategoryID.HasValue)
                {
                    CommandText_ += " AND (CATEGORYID = @PARAM03)";
                    Parameters.Add(new CommandParameter("@PARAM03", DbType.Int32, CategoryID.Value));
                }

                if (PriorityMax.HasValue)
                {
                    CommandText_ += " AND (PRIORITY <= @PARAM04)";
                    Parameters.Add(new CommandParameter("@PARAM04", DbType.Int16, PriorityMax.Value));
                }

                if (!string.IsNullOrEmpty(FriendlyID))
                {
                    int Int32Value_;

                    // As in GetItems, a numeric FriendlyID becomes a left-anchored prefix of the
                    // zero-padded INBOXSENTID, and any other text matches only -999999.
                    if (int.TryParse(FriendlyID, out Int32Value_))
                    {
                        var Int32String_ = new string(FriendlyID.Where(char.IsDigit).ToArray());
                        var FriendlyIDLength_ = GlobalConfiguration.EnableExtendedInboxSentID ? 10 : 6;

                        switch (LocalConfiguration.DatabaseType)
                        {
                            case DatabaseType.MSAccess: { CommandText_ += string.Format(" AND (Right(\"{0}\" & CStr(INBOXSENTID), {1}) LIKE @PARAM05)", string.Concat(Enumerable.Repeat("0", FriendlyIDLength_)), FriendlyIDLength_.ToString()); Parameters.Add(new CommandParameter("@PARAM05", DbType.String, Int32String_ + LocalConfiguration.DBSqlWildcard)); break; }
                            case DatabaseType.MSSqlServer: { CommandText_ += string.Format(" AND (RIGHT('{0}' + CAST(INBOXSENTID AS nvarchar), {1}) LIKE @PARAM05)", string.Concat(Enumerable.Repeat("0", FriendlyIDLength_)), FriendlyIDLength_.ToString()); Parameters.Add(new CommandParameter("@PARAM05", DbType.String, Int32String_ + LocalConfiguration.DBSqlWildcard)); break; }
                        }
                    }
                    else
                    {
                        CommandText_ += " AND (INBOXSENTID = @PARAM05)";
                        Parameters.Add(new CommandParameter("@PARAM05", DbType.Int32, -999999));
                    }
                }

                if (!string.IsNullOrEmpty(Query))
                {
                    // The search text gets the same wildcard wrapping as in GetItems; REMARKS is
                    // searched only when ExtendedSearch is true.
                    Query = LocalConfiguration.DBSqlWildcard + Query.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;

                    if (ExtendedSearch)
                    {
                        CommandText_ += " AND (LASTNAME LIKE @PARAM06 OR FIRSTNAME LIKE @PARAM07 OR STREET LIKE @PARAM08 OR POSTALCODE LIKE @PARAM09 OR CITY LIKE @PARAM10 OR SUBJECT LIKE @PARAM11 OR ATTACHMENTDESC LIKE @PARAM12 OR FILING LIKE @PARAM13 OR PROCESS LIKE @PARAM14 OR REMARKS LIKE @PARAM15 OR PTEXT01 LIKE @PARAM16 OR PTEXT02 LIKE @PARAM17)";
                        Parameters.Add(new CommandParameter("@PARAM06", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM07", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM08", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM09", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM10", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM11", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM12", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM13", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM14", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM15", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM16", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM17", DbType.String, Query));
                    }
                    else
                    {
                        CommandText_ += " AND (LASTNAME LIKE @PARAM06 OR FIRSTNAME LIKE @PARAM07 OR STREET LIKE @PARAM08 OR POSTALCODE LIKE @PARAM09 OR CITY LIKE @PARAM10 OR SUBJECT LIKE @PARAM11 OR ATTACHMENTDESC LIKE @PARAM12 OR FILING LIKE @PARAM13 OR PROCESS LIKE @PARAM14 OR PTEXT01 LIKE @PARAM15 OR PTEXT02 LIKE @PARAM16)";
                        Parameters.Add(new CommandParameter("@PARAM06", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM07", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM08", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM09", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM10", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM11", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM12", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM13", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM14", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM15", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM16", DbType.String, Query));
                    }
                }

                if (MediumID.HasValue)
                {
                    CommandText_ += " AND (MEDIUMID = @PARAM18)";
                    Parameters.Add(new CommandParameter("@PARAM18", DbType.Int32, MediumID.Value));
                }

                {
                    if (EntryDateFrom.HasValue)
                    {
                        switch (LocalConfiguration.DatabaseType)
                        {
                            case DatabaseType.MSAccess: { CommandText_ += " AND (ENTRYDATE >= @PARAM19)"; Parameters.Add(new CommandParameter("@PARAM19", DbType.Date, EntryDateFrom)); break; }
                            case DatabaseType.MSSqlServer: { var DateString_ = EntryDateFrom.Value.Month.ToString() + "/" + EntryDateFrom.Value.Day.ToString() + "/" + EntryDateFrom.Value.Year.ToString(); CommandText_ += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM19, 101), ENTRYDATE) >= 0)"; Parameters.Add(new CommandParameter("@PARAM19", DbType.String, DateString_)); break; }
                        }
                    }

                    if (EntryDateTo.HasValue)
                    {
                        switch (LocalConfiguration.DatabaseType)
                        {
                            case DatabaseType.MSAccess: { CommandText_ += " AND (ENTRYDATE <= @PARAM20)"; Parameters.Add(new CommandParameter("@PARAM20", DbType.Date, EntryDateTo)); break; }
                            case DatabaseType.MSSqlServer: { var DateString_ = EntryDateTo.Value.Month.ToString() + "/" + EntryDateTo.Value.Day.ToString() + "/" + EntryDateTo.Value.Year.ToString(); CommandText_ += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM20, 101), ENTRYDATE) <= 0)"; Parameters.Add(new CommandParameter("@PARAM20", DbType.String, DateString_)); break; }
                        }
                    }

                    if (ResubmissionOnly)
                    {
                        CommandText_ += " AND (RESUBMISSION = @PARAM21)";
                        Parameters.Add(new CommandParameter("@PARAM21", DbType.Boolean, true));
                    }

                    if (PropertyBoolean01.HasValue)
                    {
                        CommandText_ += " AND (PBOOL01 = @PARAM22)";
                        Parameters.Add(new CommandParameter("@PARAM22", DbType.Boolean, PropertyBoolean01.Value));
                    }

                    if (PropertyBoolean02.HasValue)
                    {
                        CommandText_ += " AND (PBOOL02 = @PARAM23)";
                        Parameters.Add(new CommandParameter("@PARAM23", DbType.Boolean, PropertyBoolean02.Value));
                    }

                    if (!string.IsNullOrEmpty(PropertyText01))
                    {
                        CommandText_ += " AND (PTEXT01 LIKE @PARAM24)";
                        Parameters.Add(new CommandParameter("@PARAM24", DbType.String, PropertyText01 + LocalConfiguration.DBSqlWildcard));
                    }

                    if (!string.IsNullOrEmpty(PropertyText02))
                    {
                        CommandText_ += " AND (PTEXT02 LIKE @PARAM25)";
                        Parameters.Add(new CommandParameter("@PARAM25", DbType.String, PropertyText02 + LocalConfiguration.DBSqlWildcard));
                    }

                    switch (ListStatus)
                    {
                        case ListStatus.OnlineItems: { CommandText_ += " AND (STATUSID = 1)"; break; }
                        case ListStatus.OfflineItems: { CommandText_ += " AND (STATUSID = 2)"; break; }
                        case ListStatus.ArchivedItems: { CommandText_ += " AND (STATUSID = 3)"; break; }
                        case ListStatus.DeletedItems: { CommandText_ += " AND (STATUSID = 4)"; break; }
                        case ListStatus.OnlineAndArchivedItems: { CommandText_ += " AND (STATUSID = 1 OR STATUSID = 3)"; break; }
                    }

                    if (!SortCriterion.HasValue) { SortCriterion = DefaultSortCriterion; }

                    // The swapped inner and outer orders work as in GetItems: the inner order
                    // picks which ItemsMax rows survive, the outer one sets the order the table is
                    // returned in.
                    var Descending_ = "DESC"; var Ascending_ = "ASC";

                    if (DescendOrder) { Descending_ = "ASC"; Ascending_ = "DESC"; }

                    if (SortCriterion.Value == MailDB.SortCriterion.MailID)
                    { CommandText_ = CommandText_ + " ORDER BY MAILID " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.MAILID " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                    else if (SortCriterion.Value == MailDB.SortCriterion.InboxSentID)
                    { CommandText_ = CommandText_ + " ORDER BY INBOXSENTID " + Descending_ + ") AS A ORDER BY A.INBOXSENTID " + Ascending_; }
                    else if (SortCriterion.Value == MailDB.SortCriterion.RecipientSender)
                    { CommandText_ = CommandText_ + " ORDER BY PERSON2 " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.PERSON2 " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                    else if (SortCriterion.Value == MailDB.SortCriterion.EntryDate)
                    { CommandText_ = CommandText_ + " ORDER BY ENTRYDATE " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.ENTRYDATE " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                    else if (SortCriterion.Value == MailDB.SortCriterion.LastName)
                    { CommandText_ = CommandText_ + " ORDER BY LASTNAME " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.LASTNAME " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                    else if (SortCriterion.Value == MailDB.SortCriterion.ResubmissionDate)
                    { CommandText_ = CommandText_ + " ORDER BY RESUBMISSIONDATE " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.RESUBMISSIONDATE " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                    else if (SortCriterion.Value == MailDB.SortCriterion.PropertyDate01)
                    { CommandText_ = CommandText_ + " ORDER BY PDATE01 " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.PDATE01 " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }
                    else if (SortCriterion.Value == MailDB.SortCriterion.PropertyDate02)
                    { CommandText_ = CommandText_ + " ORDER BY PDATE02 " + Descending_ + ", INBOXSENTID " + Descending_ + ") AS A ORDER BY A.PDATE02 " + Ascending_ + ", A.INBOXSENTID " + Ascending_; }

                    // The DataTable comes straight from SqlManager; its columns are those of the
                    // outer SELECT, MAILID through PERSON2 followed by the chosen extras.
                    Items = SqlManager.GetDataTable(CommandText_, Parameters);
                }
            }
            catch { }

            return Items;
        }

        /// <summary>
        /// Builds a multi-line address from a stored mail: optional salutation, name, optional
        /// contact person, street, postal code with city and optional country, separated by
        /// Environment.NewLine and with no newline at the end. It returns an empty string when the
        /// id is 0 or the item cannot be opened.
        /// </summary>
        public static string GetAddressLabelText(int MailID)
        {
            var AddressLabelText_ = string.Empty;

            try
            {
                if (MailID == 0) { throw new Exception(); }

                var Item_ = MailDB.Open(MailID);

                if (Item_ == null) { throw new Exception(); }
                
                // The salutation, when present, takes the first line on its own.
                if (!string.IsNullOrEmpty(Item_.Salutation))
                {
                    AddressLabelText_ += Item_.Salutation + Environment.NewLine;
                }

                // With a first name, a salutation that Common.IsNaturalPerson accepts yields
                // 'first last' on one line; otherwise the last name comes first and the first name
                // goes on its own line. With salutation S, first name F and last name L, a natural
                // person gives the lines S and 'F L', anyone else S, L and F. Without a first name
                // only the last name is written.
                if (!string.IsNullOrEmpty(Item_.FirstName))
                {
                    if (Common.IsNaturalPerson(Item_.Salutation))
                    {
                        AddressLabelText_ += Item_.FirstName + " " + Item_.LastName + Environment.NewLine;
                    }
                    else
                    {
                        AddressLabelText_ += Item_.LastName + Environment.NewLine;
                        AddressLabelText_ += Item_.FirstName + Environment.NewLine;
                    }
                }
                else
                {
                    AddressLabelText_ += Item_.LastName + Environment.NewLine;
                }

                if (!string.IsNullOrEmpty(Item_.ContactPerson))
                {
                    AddressLabelText_ += Item_.ContactPerson + Environment.NewLine;
                }

                // Street and the postal-code line are always written; since Open turns absent text
                // into string.Empty, an empty street leaves a blank line.
                AddressLabelText_ += Item_.Street + Environment.NewLine;
                AddressLabelText_ += Item_.PostalCode + " " + Item_.City;

                if (!string.IsNullOrEmpty(Item_.Country))
                {
                    // The country is prefixed with a newline, so the label ends without one in
                    // both cases.
                    AddressLabelText_ += Environment.NewLine + Item_.Country;
                }
            }
            catch { }

            return AddressLabelText_;
        }

        /// <summary>
        /// Sets STATUSID to 3 on every row with STATUSID below 3 whose ENTRYDATE lies before a
        /// cutoff GlobalConfiguration.MonthsAutoArchiving months back from now, across inbox and
        /// sent mail. Returns the number of rows changed, or -1 when the command fails.
        /// </summary>
        public static int GetAutoArchivingResult()
        {
            int AutoArchivingResult_;

            try
            {
                var CommandText_ = "UPDATE T_MAIL SET STATUSID = 3";
                var Parameters = new List<CommandParameter>();

                switch (LocalConfiguration.DatabaseType)
                {
                    case DatabaseType.MSAccess: { CommandText_ += " WHERE (ENTRYDATE < @PARAM01)"; Parameters.Add(new CommandParameter("@PARAM01", DbType.Date, DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving))); break; }
                    // SQL Server gets the cutoff as month/day/year text converted with style 101,
                    // and keeps rows whose entry day lies strictly before the cutoff day. With
                    // MonthsAutoArchiving 6 the cutoff is the same day six months back, and mail
                    // entered on that very day is not archived, because DATEDIFF is then 0.
                    case DatabaseType.MSSqlServer: { var DateString_ = DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving).Month.ToString() + "/" + DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving).Day.ToString() + "/" + DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving).Year.ToString(); CommandText_ += " WHERE (DATEDIFF(day, CONVERT(datetime, @PARAM01, 101), ENTRYDATE) < 0)"; Parameters.Add(new CommandParameter("@PARAM01", DbType.String, DateString_)); break; }
                }

                // STATUSID < 3 leaves rows at 3 or above untouched, so a repeated run changes
                // nothing already archived and the count reflects only newly archived rows.
                CommandText_ += " AND (STATUSID < 3)";

                AutoArchivingResult_ = SqlManager.GetNonQueryCommandResult(CommandText_, Parameters);
            }
            catch { AutoArchivingResult_ = -1; }

            return AutoArchivingResult_;
        }

        /// <summary>
        /// Works like the parameterless overload but only on one Mode and, when PersonID is given,
        /// only on rows whose PERSONID2 equals it. It runs against T_MAIL directly, not through a
        /// view.
        /// </summary>
        public static int GetAutoArchivingResult(Mode Mode, int? PersonID)
        {
            int AutoArchivingResult_;

            try
            {
                var CommandText_ = "UPDATE T_MAIL SET STATUSID = 3";

                // The age, person and status conditions are appended with AND and rely on this
                // SUBTYPE WHERE as their start.
                if (Mode == Definitions.Mode.Inbox) { CommandText_ += " WHERE (SUBTYPE = 1)"; }
                else if (Mode == Definitions.Mode.Sent) { CommandText_ += " WHERE (SUBTYPE = 2)"; }

                var Parameters = new List<CommandParameter>();

                switch (LocalConfiguration.DatabaseType)
                {
                    // Same cutoff as the parameterless overload: on SQL Server a row is archived
                    // only when its entry day comes strictly before the cutoff day.
                    case DatabaseType.MSAccess: { CommandText_ += " AND (ENTRYDATE < @PARAM01)"; Parameters.Add(new CommandParameter("@PARAM01", DbType.Date, DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving))); break; }
                    case DatabaseType.MSSqlServer: { var DateString_ = DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving).Month.ToString() + "/" + DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving).Day.ToString() + "/" + DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoArchiving).Year.ToString(); CommandText_ += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM01, 101), ENTRYDATE) < 0)"; Parameters.Add(new CommandParameter("@PARAM01", DbType.String, DateString_)); break; }
                }

                if (PersonID.HasValue)
                {
                    CommandText_ += " AND (PERSONID2 = @PARAM02)";
                    Parameters.Add(new CommandParameter("@PARAM02", DbType.Int32, PersonID.Value));
                }

                CommandText_ += " AND (STATUSID < 3)";

                AutoArchivingResult_ = SqlManager.GetNonQueryCommandResult(CommandText_, Parameters);
            }
            catch { AutoArchivingResult_ = -1; }

            return AutoArchivingResult_;
        }

        /// <summary>
        /// Returns the highest MAILID among rows with the given status, or 0 when none match, since
        /// MAX over no rows yields DBNull. There is no catch here, so a failing query throws to the
        /// caller.
        /// </summary>
        public static int GetLatestMailID(ListStatus ListStatus)
        {
            var CommandText_ = "SELECT MAX(MAILID) AS MAXIMUM FROM T_MAIL";

            switch (ListStatus)
            {
                case ListStatus.OnlineItems: { CommandText_ += " WHERE (STATUSID = 1)"; break; }
                case ListStatus.OfflineItems: { CommandText_ += " WHERE (STATUSID = 2)"; break; }
                case ListStatus.ArchivedItems: { CommandText_ += " WHERE (STATUSID = 3)"; break; }
                case ListStatus.DeletedItems: { CommandText_ += " WHERE (STATUSID = 4)"; break; }
                case ListStatus.OnlineAndArchivedItems: { CommandText_ += " WHERE (STATUSID = 1 OR STATUSID = 3)"; break; }
            }

            var ScalarCommandResult_ = SqlManager.GetScalarCommandResult(CommandText_);

            return ScalarCommandResult_ == DBNull.Value ? 0 : Convert.ToInt32(ScalarCommandResult_);
        }

        /// <summary>
        /// Returns the next INBOXSENTID to use: one more than the largest existing id at or above
        /// the configured first id, or that first id itself when none exists yet. The first id
        /// comes from FirstInboxID or FirstSentID by Mode, and is 1 for any other Mode. The result
        /// is 0 if the query fails before a value is assigned.
        /// </summary>
        public static int GetNewInboxSentID(Mode Mode)
        {
            var NewInboxSentID_ = 0;

            try
            {
                // With FirstInboxID 1000 and inbox ids 1000 to 1041 stored, the result is 1042;
                // with no id at or above 1000 it is 1000. Ids below the first id are ignored, so
                // numbers below the start do not affect the result.
                var FirstID_ = 1;

                if (Mode == Mode.Inbox) { FirstID_ = GlobalConfiguration.FirstInboxID; }
                else if (Mode == Mode.Sent) { FirstID_ = GlobalConfiguration.FirstSentID; }

                var CommandText_ = "SELECT MAX(INBOXSENTID) AS MAXIMUM FROM T_MAIL WHERE (INBOXSENTID >= @PARAM01)";

                var Parameters = new List<CommandParameter>();
                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, FirstID_));

                // When unique ids are not enforced, inbox and sent mail keep separate sequences
                // through the added SUBTYPE condition; when they are, both modes draw from one
                // shared maximum.
                if (!GlobalConfiguration.EnforceUniqueInboxSentID)
                {
                    CommandText_ += " AND (SUBTYPE = @PARAM02)";
                    Parameters.Add(new CommandParameter("@PARAM02", DbType.Int16, Convert.ToInt16(Mode)));
                }

                var ScalarCommandResult_ = SqlManager.GetScalarCommandResult(CommandText_, Parameters);

                // A null result is treated as a failed query: the throw leaves the result at 0.
                if (ScalarCommandResult_ == null) { throw new Exception(); }

                if (ScalarCommandResult_ == DBNull.Value) { NewInboxSentID_ = FirstID_; }
                else { NewInboxSentID_ = Convert.ToInt32(ScalarCommandResult_) + 1; }

                if (NewInboxSentID_ > (GlobalConfiguration.EnableExtendedInboxSentID ? 2100999999 : 999999)) { throw new Exception(); }
            }
            catch { }


            return NewInboxSentID_;
        }

        /// <summary>
        /// Returns the persons linked to a mail through T_CARBON_COPY, ordered by last and then
        /// first name and filtered by PersonDB.ListStatus, loading each through PersonDB.Open. An
        /// id of 0 or any failure yields an empty or partly filled list.
        /// </summary>
        public static List<IBasicItem> GetRelatedPersonItems(int MailID, PersonDB.ListStatus ListStatus)
        {
            var Items = new List<IBasicItem>();

            try
            {
                if (MailID == 0) { throw new Exception(); }

                var CommandText_ = "SELECT PERSONID FROM T_PERSON WHERE PERSONID IN (SELECT PERSONID FROM T_CARBON_COPY WHERE MAILID = @PARAM01)";
                var Parameters = new List<CommandParameter>();
                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, MailID));

                // PersonDB.ListStatus is a separate enum whose combined member covers online and
                // offline, STATUSID 1 or 2, unlike the online-and-archived member of
                // MailDB.ListStatus; values without a case here add no condition.
                switch (ListStatus)
                {
                    case PersonDB.ListStatus.OnlineItems: { CommandText_ += " AND (STATUSID = 1)"; break; }
                    case PersonDB.ListStatus.OfflineItems: { CommandText_ += " AND (STATUSID = 2)"; break; }
                    case PersonDB.ListStatus.ArchivedItems: { CommandText_ += " AND (STATUSID = 3)"; break; }
                    case PersonDB.ListStatus.DeletedItems: { CommandText_ += " AND (STATUSID = 4)"; break; }
                    case PersonDB.ListStatus.OnlineAndOfflineItems: { CommandText_ += " AND (STATUSID = 1 OR STATUSID = 2)"; break; }
                }

                // The order is set in SQL, and the loop below keeps it because it appends persons
                // in the order the ids are read.
                CommandText_ += " ORDER BY LASTNAME, FIRSTNAME";
                
                var DataReader_ = SqlManager.GetDataReader(CommandText_, Parameters);

                if (DataReader_.HasRows)
                {
                    while (DataReader_.Read())
                    {
                        var Item = PersonDB.Open(Convert.ToInt32(DataReader_["PERSONID"]));
                        Items.Add(Item);
                        Item = null;
                    }
                }

                DataReader_.Close();
            }
            catch { }
           
            return Items;
        }

        public static double GetSumPostage(UserMode? UserMode_, int? PersonID, Internal? Internal, int? CategoryID, short? PriorityMax, string FriendlyID, string Query, bool ExtendedSearch, int? MediumID, DateTime? EntryDateFrom, DateTime? EntryDateTo, bool ResubmissionOnly, bool? PropertyBoolean01, bool? PropertyBoolean02, string PropertyText01, string PropertyText02, ListStatus ListStatus)
        {
            var Sum_ = 0d;

            try
            {
                var CommandText_ = string.Empty;
                var Parameters = new List<CommandParameter>();
                var VirtualTableName = string.Empty;

                if (UserMode_.HasValue && PersonID.HasValue)
                {
                    VirtualTableName = "Mail";
                }
                else { VirtualTableName = "MailWoUserMode"; }

                // There is no Mode argument: the WHERE always selects sent mail (SUBTYPE 2), and
                // it also gives the later AND clauses their start.
                CommandText_ = "SELECT SUM(POSTAGE) AS SUMME FROM " + VirtualTableName + " WHERE (SUBTYPE = 2)";

                // The user-mode, FriendlyID, search, date, flag and status filters below repeat
                // GetItems with the same placeholder numbers; keep the copies in step.
                if (UserMode_.HasValue && PersonID.HasValue)
                {
                    if (UserMode_.Value == UserMode.Postman)
                    {
                        CommandText_ += " AND (PERSONID = @PARAM01) AND (USERMODE = 1)";
                        Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID.Value));
                    }
                    else if (UserMode_.Value == UserMode.RecipientSender)
                    {
                        CommandText_ += " AND (PERSONID = @PARAM01) AND (USERMODE = 2)";
                        Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID.Value));
                    }
                    else if (UserMode_.Value == UserMode.CopyRecipient)
                    {
                        CommandText_ += " AND (PERSONID = @PARAM01) AND (USERMODE = 3)";
                        Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID.Value));
                    }
                    else if (UserMode_.Value == UserMode.Redirector)
                    {
                        CommandText_ += " AND (PERSONID = @PARAM01) AND (USERMODE = 4)";
                        Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, PersonID.Value));
                    }
                    else if (UserMode_.Value == UserMode.AdvancedView)
                    {
                        CommandText_ += " AND (USERMODE = 2)";
                    }
                }

                if (Internal.HasValue)
                {
                    CommandText_ += " AND (INTERNAL = @PARAM02)";
                    Parameters.Add(new CommandParameter("@PARAM02", DbType.Int16, Convert.ToInt16(Internal.Value)));
                }

                if (CategoryID.HasValue)
                {
                    CommandText_ += " AND (CATEGORYID = @PARAM03)";
                    Parameters.Add(new CommandParameter("@PARAM03", DbType.Int32, CategoryID.Value));
                }

                if (PriorityMax.HasValue)
                {
                    CommandText_ += " AND (PRIORITY <= @PARAM04)";
                    Parameters.Add(new CommandParameter("@PARAM04", DbType.Int16, PriorityMax.Value));
                }

                if (!string.IsNullOrEmpty(FriendlyID))
                {
                    int Int32Value_;

                    if (int.TryParse(FriendlyID, out Int32Value_))
                    {
                        var Int32String_ = new string(FriendlyID.Where(char.IsDigit).ToArray());
                        var FriendlyIDLength_ = GlobalConfiguration.EnableExtendedInboxSentID ? 10 : 6;

                        switch (LocalConfiguration.DatabaseType)
                        {
                            case DatabaseType.MSAccess: { CommandText_ += string.Format(" AND (Right(\"{0}\" & CStr(INBOXSENTID), {1}) LIKE @PARAM05)", string.Concat(Enumerable.Repeat("0", FriendlyIDLength_)), FriendlyIDLength_.ToString()); Parameters.Add(new CommandParameter("@PARAM05", DbType.String, Int32String_ + LocalConfiguration.DBSqlWildcard)); break; }
                            case DatabaseType.MSSqlServer: { CommandText_ += string.Format(" AND (RIGHT('{0}' + CAST(INBOXSENTID AS nvarchar), {1}) LIKE @PARAM05)", string.Concat(Enumerable.Repeat("0", FriendlyIDLength_)), FriendlyIDLength_.ToString()); Parameters.Add(new CommandParameter("@PARAM05", DbType.String, Int32String_ + LocalConfiguration.DBSqlWildcard)); break; }
                        }
                    }
                    else
                    {
                        CommandText_ += " AND (INBOXSENTID = @PARAM05)";
                        Parameters.Add(new CommandParameter("@PARAM05", DbType.Int32, -999999));
                    }
                }

                if (!string.IsNullOrEmpty(Query))
                {
                    Query = LocalConfiguration.DBSqlWildcard + Query.Replace("*", LocalConfiguration.DBSqlWildcard) + LocalConfiguration.DBSqlWildcard;

                    if (ExtendedSearch)
                    {
                        CommandText_ += " AND (LASTNAME LIKE @PARAM06 OR FIRSTNAME LIKE @PARAM07 OR STREET LIKE @PARAM08 OR POSTALCODE LIKE @PARAM09 OR CITY LIKE @PARAM10 OR SUBJECT LIKE @PARAM11 OR ATTACHMENTDESC LIKE @PARAM12 OR FILING LIKE @PARAM13 OR PROCESS LIKE @PARAM14 OR REMARKS LIKE @PARAM15 OR PTEXT01 LIKE @PARAM16 OR PTEXT02 LIKE @PARAM17)";
                        Parameters.Add(new CommandParameter("@PARAM06", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM07", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM08", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM09", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM10", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM11", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM12", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM13", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM14", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM15", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM16", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM17", DbType.String, Query));
                    }
                    else
                    {
                        CommandText_ += " AND (LASTNAME LIKE @PARAM06 OR FIRSTNAME LIKE @PARAM07 OR STREET LIKE @PARAM08 OR POSTALCODE LIKE @PARAM09 OR CITY LIKE @PARAM10 OR SUBJECT LIKE @PARAM11 OR ATTACHMENTDESC LIKE @PARAM12 OR FILING LIKE @PARAM13 OR PROCESS LIKE @PARAM14 OR PTEXT01 LIKE @PARAM15 OR PTEXT02 LIKE @PARAM16)";
                        Parameters.Add(new CommandParameter("@PARAM06", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM07", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM08", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM09", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM10", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM11", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM12", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM13", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM14", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM15", DbType.String, Query));
                        Parameters.Add(new CommandParameter("@PARAM16", DbType.String, Query));
                    }
                }

                if (MediumID.HasValue)
                {
                    CommandText_ += " AND (MEDIUMID = @PARAM18)";
                    Parameters.Add(new CommandParameter("@PARAM18", DbType.Int32, MediumID.Value));
                }

                if (EntryDateFrom.HasValue)
                {
                    switch (LocalConfiguration.DatabaseType)
                    {
                        case DatabaseType.MSAccess: { CommandText_ += " AND (ENTRYDATE >= @PARAM19)"; Parameters.Add(new CommandParameter("@PARAM19", DbType.Date, EntryDateFrom)); break; }
                        case DatabaseType.MSSqlServer: { var DateString_ = EntryDateFrom.Value.Month.ToString() + "/" + EntryDateFrom.Value.Day.ToString() + "/" + EntryDateFrom.Value.Year.ToString(); CommandText_ += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM19, 101), ENTRYDATE) >= 0)"; Parameters.Add(new CommandParameter("@PARAM19", DbType.String, DateString_)); break; }
                    }
                }

                if (EntryDateTo.HasValue)
                {
                    switch (LocalConfiguration.DatabaseType)
                    {
                        case DatabaseType.MSAccess: { CommandText_ += " AND (ENTRYDATE <= @PARAM20)"; Parameters.Add(new CommandParameter("@PARAM20", DbType.Date, EntryDateTo)); break; }
                        case DatabaseType.MSSqlServer: { var DateString_ = EntryDateTo.Value.Month.ToString() + "/" + EntryDateTo.Value.Day.ToString() + "/" + EntryDateTo.Value.Year.ToString(); CommandText_ += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM20, 101), ENTRYDATE) <= 0)"; Parameters.Add(new CommandParameter("@PARAM20", DbType.String, DateString_)); break; }
                    }
                }

                if (ResubmissionOnly)
                {
                    CommandText_ += " AND (RESUBMISSION = @PARAM21)";
                    Parameters.Add(new CommandParameter("@PARAM21", DbType.Boolean, true));
                }

                if (PropertyBoolean01.HasValue)
                {
                    CommandText_ += " AND (PBOOL01 = @PARAM22)";
                    Parameters.Add(new CommandParameter("@PARAM22", DbType.Boolean, PropertyBoolean01.Value));
                }

                if (PropertyBoolean02.HasValue)
                {
                    CommandText_ += " AND (PBOOL02 = @PARAM23)";
                    Parameters.Add(new CommandParameter("@PARAM23", DbType.Boolean, PropertyBoolean02.Value));
                }

                if (!string.IsNullOrEmpty(PropertyText01))
                {
                    CommandText_ += " AND (PTEXT01 LIKE @PARAM24)";
                    Parameters.Add(new CommandParameter("@PARAM24", DbType.String, PropertyText01 + LocalConfiguration.DBSqlWildcard));
                }

                if (!string.IsNullOrEmpty(PropertyText02))
                {
                    CommandText_ += " AND (PTEXT02 LIKE @PARAM25)";
                    Parameters.Add(new CommandParameter("@PARAM25", DbType.String, PropertyText02 + LocalConfiguration.DBSqlWildcard));
                }

                switch (ListStatus)
                {
                    case ListStatus.OnlineItems: { CommandText_ += " AND (STATUSID = 1)"; break; }
                    case ListStatus.OfflineItems: { CommandText_ += " AND (STATUSID = 2)"; break; }
                    case ListStatus.ArchivedItems: { CommandText_ += " AND (STATUSID = 3)"; break; }
                    case ListStatus.DeletedItems: { CommandText_ += " AND (STATUSID = 4)"; break; }
                    case ListStatus.OnlineAndArchivedItems: { CommandText_ += " AND (STATUSID = 1 OR STATUSID = 3)"; break; }
                }

                Sum_ = Convert.ToDouble(SqlManager.GetScalarCommandResult(CommandText_, Parameters));
            }
            catch { }

            return Sum_;
        }

        /// <summary>
        /// Sums POSTAGE over sent mail in T_MAIL by entry date range and status alone; a null bound
        /// leaves that side of the range open. As in the other overload, 0 stands both for no
        /// matching rows and for a failed query.
        /// </summary>
        public static double GetSumPostage(DateTime? DateFrom, DateTime? DateTo, ListStatus ListStatus)
        {
            var Sum_ = 0d;

            try
            {
                var CommandText_ = string.Empty;
                var Parameters = new List<CommandParameter>();

                CommandText_ = "SELECT SUM(POSTAGE) AS SUMME FROM T_MAIL WHERE (SUBTYPE = 2)";

                // The bounds use their own @PARAM01 and @PARAM02 and, on SQL Server, compare whole
                // days inclusive at both ends: DATEDIFF is 0 for an ENTRYDATE on DateFrom or
                // DateTo itself.
                if (DateFrom.HasValue)
                {
                    switch (LocalConfiguration.DatabaseType)
                    {
                        case DatabaseType.MSAccess: { CommandText_ += " AND (ENTRYDATE >= @PARAM01)"; Parameters.Add(new CommandParameter("@PARAM01", DbType.Date, DateFrom)); break; }
                        case DatabaseType.MSSqlServer: { var DateString_ = DateFrom.Value.Month.ToString() + "/" + DateFrom.Value.Day.ToString() + "/" + DateFrom.Value.Year.ToString(); CommandText_ += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM01, 101), ENTRYDATE) >= 0)"; Parameters.Add(new CommandParameter("@PARAM01", DbType.String, DateString_)); break; }
                    }
                }

                if (DateTo.HasValue)
                {
                    switch (LocalConfiguration.DatabaseType)
                    {
                        case DatabaseType.MSAccess: { CommandText_ += " AND (ENTRYDATE <= @PARAM02)"; Parameters.Add(new CommandParameter("@PARAM02", DbType.Date, DateTo)); break; }
                        case DatabaseType.MSSqlServer: { var DateString_ = DateTo.Value.Month.ToString() + "/" + DateTo.Value.Day.ToString() + "/" + DateTo.Value.Year.ToString(); CommandText_ += " AND (DATEDIFF(day, CONVERT(datetime, @PARAM02, 101), ENTRYDATE) <= 0)"; Parameters.Add(new CommandParameter("@PARAM02", DbType.String, DateString_)); break; }
                    }
                }

                switch (ListStatus)
                {
                    case ListStatus.OnlineItems: { CommandText_ += " AND (STATUSID = 1)"; break; }
                    case ListStatus.OfflineItems: { CommandText_ += " AND (STATUSID = 2)"; break; }
                    case ListStatus.ArchivedItems: { CommandText_ += " AND (STATUSID = 3)"; break; }
                    case ListStatus.DeletedItems: { CommandText_ += " AND (STATUSID = 4)"; break; }
                    case ListStatus.OnlineAndArchivedItems: { CommandText_ += " AND (STATUSID = 1 OR STATUSID = 3)"; break; }
                }

                Sum_ = Convert.ToDouble(SqlManager.GetScalarCommandResult(CommandText_, Parameters));
            }
            catch { }

            return Sum_;
        }

        /// <summary>
        /// Returns true only when the Mail view holds exactly one row for this mail that matches
        /// the person and user mode; null arguments, a disabled mode, a failed query or any other
        /// count yield false.
        /// </summary>
        public static bool HasAccess(PersonItem PersonItem, UserMode? UserMode_, MailItem MailItem)
        {
            var HasAccess_ = false;

            try
            {
                if (PersonItem == null || !UserMode_.HasValue || MailItem == null) { throw new Exception(); }
                // Redirector is refused unless redirection history is enabled, and AdvancedView
                // unless the person has that right; both exits go through the catch and return
                // false.
                if (UserMode_.Value == UserMode.Redirector && !GlobalConfiguration.EnableMailRedirectionHistory) { throw new Exception(); }
                if (UserMode_.Value == UserMode.AdvancedView && !PersonItem.AdvancedView) { throw new Exception();}
                
                // The count must equal 1: zero rows and more than one row both deny access. Under
                // AdvancedView no person is bound, so any USERMODE 2 row for the mail counts,
                // whoever it belongs to.
                var CommandText_ = "SELECT COUNT(1) AS ANZAHL FROM Mail WHERE (MAILID = @PARAM01)";
                var Parameters = new List<CommandParameter>();
                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, MailItem.MailID));

                if (UserMode_.Value == UserMode.Postman)
                {
                    CommandText_ += " AND (PERSONID = @PARAM02) AND (USERMODE = 1)";
                    Parameters.Add(new CommandParameter("@PARAM02", DbType.Int32, PersonItem.PersonID));
                }
                else if (UserMode_.Value == UserMode.RecipientSender)
                {
                    CommandText_ += " AND (PERSONID = @PARAM02) AND (USERMODE = 2)";
                    Parameters.Add(new CommandParameter("@PARAM02", DbType.Int32, PersonItem.PersonID));
                }
                else if (UserMode_.Value == UserMode.CopyRecipient)
                {
                    CommandText_ += " AND (PERSONID = @PARAM02) AND (USERMODE = 3)";
                    Parameters.Add(new CommandParameter("@PARAM02", DbType.Int32, PersonItem.PersonID));
                }
                else if (UserMode_.Value == UserMode.Redirector)
                {
                    CommandText_ += " AND (PERSONID = @PARAM02) AND (USERMODE = 4)";
                    Parameters.Add(new CommandParameter("@PARAM02", DbType.Int32, PersonItem.PersonID));
                }
                else if (UserMode_.Value == UserMode.AdvancedView)
                {
                    CommandText_ += " AND (USERMODE = 2)";
                }

                if (Convert.ToInt32(SqlManager.GetScalarCommandResult(CommandText_, Parameters)) == 1)
                {
                    HasAccess_ = true;
                }
            }
            catch { }       
                
            return HasAccess_;
        }

        #endregion
    }
}
