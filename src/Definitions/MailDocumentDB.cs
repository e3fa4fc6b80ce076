using Postbook.Configuration;
using Postbook.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Postbook.Definitions
{
    /// <summary>
    /// Represents a document file or scan in the DMS
    /// </summary>
    public class MailDocumentItem
    {
        /// <summary>
        /// The unique ID of the DMS entry (primary key)
        /// </summary>
        private int mailDocumentID;

        /// <summary>
        /// The ID of the related mail
        /// </summary>
        private int mailID;

        /// <summary>
        /// The index/primary key of the linked person
        /// </summary>
        private Nullable<int> personID1;

        /// <summary>
        /// The title
        /// </summary>
        private string title;

        /// <summary>
        /// The path and filename of the delivered file
        /// </summary>
        private string fileName;

        /// <summary>
        /// The original file name
        /// </summary>
        private string originalFileName;

        /// <summary>
        /// The timestamp of the DMS entry
        /// </summary>
        private Nullable<DateTime> timeStamp;

        /// <summary>
        /// Gets or sets the unique ID of the DMS entry (primary key)
        /// </summary>
        public int MailDocumentID
        {
            get { return mailDocumentID; }
            set { mailDocumentID = value; }
        }

        /// <summary>
        /// Gets or sets the ID of the related mail
        /// </summary>
        public int MailID
        {
            get { return mailID; }
            set { mailID = value; }
        }

        /// <summary>
        /// Gets or sets the index/primary key of the linked person
        /// </summary>
        public Nullable<int> PersonID1
        {
            get { return personID1; }
            set { personID1 = value; }
        }

        /// <summary>
        /// Gets or sets the file title
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// Gets or sets the path and filename of the delivered file
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// Gets or sets the original filename
        /// </summary>
        public string OriginalFileName
        {
            get { return originalFileName; }
            set { originalFileName = value; }
        }

        /// <summary>
        /// Gets or sets the timestamp of the DMS entry
        /// </summary>
        public Nullable<DateTime> TimeStamp
        {
            get { return timeStamp; }
            set { timeStamp = value; }
        }

        /// <summary>
        /// Gets the file type
        /// </summary>
        public string FileType
        {
            get
            {
                string fileType = string.Empty;

                if (!string.IsNullOrEmpty(fileName))
                {
                    // The file is looked up on every access, so the result follows the current
                    // file system and not the database.
                    FileInfo documentFile = new FileInfo(Path.Combine(LocalConfiguration.PathDocuments, fileName));

                    if (documentFile.Exists)
                    {
                        // FileInfo.Extension includes the leading dot, so "scan.pdf" gives "PDF".
                        // A name without an extension gives an empty string.
                        fileType = documentFile.Extension.Replace(".", string.Empty).ToUpper();
                    }
                }

                return fileType;
            }
        }

        /// <summary>
        /// Gets the file size in bytes 
        /// </summary>
        public Nullable<long> FileSize
        {
            get
            {
                // Null means there is no file name or no file, which keeps it apart from a file of
                // 0 bytes.
                Nullable<long> fileSize = null;

                if (!string.IsNullOrEmpty(fileName))
                {
                    FileInfo documentFile = new FileInfo(Path.Combine(LocalConfiguration.PathDocuments, fileName));

                    if (documentFile.Exists)
                    {
                        fileSize = documentFile.Length;
                    }
                }

                return fileSize;
            }
        }

        /// <summary>
        /// Gets the date and time at which the last write process to the file has happened
        /// </summary>
        public DateTime LastWriteTime
        {
            get
            {
                // DateTime.MinValue stands for no file name or no file on disk.
                DateTime lastWriteTime = DateTime.MinValue;

                if (!string.IsNullOrEmpty(fileName))
                {
                    FileInfo documentFile = new FileInfo(Path.Combine(LocalConfiguration.PathDocuments, fileName));

                    if (documentFile.Exists)
                    {
                        lastWriteTime = documentFile.LastWriteTime;
                    }
                }

                return lastWriteTime;
            }
        }

        /// <summary>
        /// Gets the result of the validation process
        /// </summary>
        public ReturnValue ValidationResult
        {
            get
            {
                ReturnValue checkResult = ReturnValue.NoError;

                // MailDocumentID is not checked because the insert does not write it. PersonID1 is
                // required only while ReferToPerson is set.
                if (mailID == 0 ||
                    (GlobalConfiguration.ReferToPerson && !personID1.HasValue) ||
                    string.IsNullOrEmpty(title) ||
                    string.IsNullOrEmpty(fileName) ||
                    string.IsNullOrEmpty(originalFileName))
                {
                    checkResult = ReturnValue.RequiredFieldEmpty;
                }

                return checkResult;
            }
        }

        /// <summary>
        /// Generates a new instance of the MailDocumentItem class 
        /// </summary>
        public MailDocumentItem()
        {
            // New entries carry their creation time, so AddNew writes a timestamp unless it is
            // cleared.
            timeStamp = DateTime.Now;
        }
    }

    /// <summary>
    /// Provides features for managing the table with DMS entries in the database (SQL)
    /// </summary>
    public static class MailDocumentDB
    {
        /// <summary>
        /// Creates a new DMS entry in the database (SQL)
        /// </summary>
        /// <param name="Item">The related object</param>
        /// <returns>The error code</returns>
        public static ReturnValue AddNew(MailDocumentItem Item)
        {
            if (Item == null)
            {
                // A null item is reported as an error code instead of throwing.
                return ReturnValue.UndefinedError;
            }

            // Invalid items are rejected before any database access, and the validation code is
            // passed on as is.
            ReturnValue returnCode = Item.ValidationResult;

            if (returnCode != ReturnValue.NoError)
            {
                return returnCode;
            }

            try
            {
                List<CommandParameter> sqlParameter = new List<CommandParameter>();
                string sqlCommandText = "INSERT INTO T_MAIL_DOCUMENT (MAILID, PERSONID1, TITLE, FILENAME, ORIGINAL_FILENAME, TIME_STAMP)" +
                                        " VALUES (@PARAM01, @PARAM02, @PARAM03, @PARAM04, @PARAM05, @PARAM06)";

                sqlParameter.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MailID));
                // PersonID1 may be null when ReferToPerson is off.
                sqlParameter.Add(new CommandParameter("@PARAM02", DbType.Int32, Item.PersonID1));
                sqlParameter.Add(new CommandParameter("@PARAM03", DbType.String, Item.Title));
                sqlParameter.Add(new CommandParameter("@PARAM04", DbType.String, Item.FileName));
                sqlParameter.Add(new CommandParameter("@PARAM05", DbType.String, Item.OriginalFileName));

                if (Item.TimeStamp.HasValue)
                {
                    // Cuts the timestamp to whole seconds, so 10:15:30.789 is stored as 10:15:30.
                    // The rebuilt value has an unspecified DateTimeKind.
                    sqlParameter.Add(new CommandParameter("@PARAM06", DbType.DateTime, new DateTime(Item.TimeStamp.Value.Year, Item.TimeStamp.Value.Month, Item.TimeStamp.Value.Day, Item.TimeStamp.Value.Hour, Item.TimeStamp.Value.Minute, Item.TimeStamp.Value.Second)));
                }
                else
                {
                    // Reached only when TimeStamp was explicitly set to null.
                    sqlParameter.Add(new CommandParameter("@PARAM06", DbType.DateTime, null));
                }

                // Exactly one inserted row counts as success. Any other count, like any exception
                // in this block, is reported as UndefinedError by the catch below.
                if (SqlManager.GetNonQueryCommandResult(sqlCommandText, sqlParameter) != 1)
                {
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
        /// Gets a DMS entry from the database (SQL)
        /// </summary>
        /// <param name="MailDocumentID">The unique ID of the DMS entry</param>
        /// <returns>The related object or null</returns>
        public static MailDocumentItem Open(int MailDocumentID)
        {
            System.Data.Common.DbDataReader sqlReader = null;

            try
            {
                // An ID of 0 is treated as no entry and yields null without querying the database.
                if (MailDocumentID == 0)
                {
                    throw new Exception();
                }

                List<CommandParameter> sqlParameter = new List<CommandParameter>();
                string sqlCommandText = "SELECT * FROM T_MAIL_DOCUMENT WHERE MAIL_DOCUMENTID = @PARAM01";

                sqlParameter.Add(new CommandParameter("@PARAM01", DbType.Int32, MailDocumentID));

                sqlReader = SqlManager.GetDataReader(sqlCommandText, sqlParameter);

                if (sqlReader.HasRows)
                {
                    // Only the first row is read; the lookup is by MAIL_DOCUMENTID, the primary
                    // key.
                    sqlReader.Read();

                    // The constructor sets TimeStamp to now, but the stored value or null
                    // overwrites it below.
                    MailDocumentItem Item = new MailDocumentItem();

                    Item.MailDocumentID = Convert.ToInt32(sqlReader["MAIL_DOCUMENTID"]);
                    Item.MailID = Convert.ToInt32(sqlReader["MAILID"]);

                    if (sqlReader["PERSONID1"] != DBNull.Value)
                    {
                        Item.PersonID1 = Convert.ToInt32(sqlReader["PERSONID1"]);
                    }
                    else
                    {
                        Item.PersonID1 = null;
                    }

                    // A NULL column becomes an empty string here, because DBNull.ToString returns
                    // String.Empty.
                    Item.Title = sqlReader["TITLE"].ToString();
                    Item.FileName = sqlReader["FILENAME"].ToString();
                    Item.OriginalFileName = sqlReader["ORIGINAL_FILENAME"].ToString();

                    if (sqlReader["TIME_STAMP"] != DBNull.Value)
                    {
                        Item.TimeStamp = Convert.ToDateTime(sqlReader["TIME_STAMP"]);
                    }
                    else
                    {
                        Item.TimeStamp = null;
                    }

                    // The reader is closed on the success path here and in the catch on every
                    // failure path.
                    sqlReader.Close();

                    return Item;
                }
                else
                {
                    // No matching row is handled like any other failure, so the caller gets null.
                    throw new Exception();
                }
            }
            catch
            {
                if (sqlReader != null)
                {
                    sqlReader.Close();
                }

                return null;
            }
        }

        /// <summary>
        /// Deletes a DMS entry in the database (SQL)
        /// </summary>
        /// <param name="Item">The related object</param>
        /// <returns>The error code</returns>
        public static ReturnValue Delete(MailDocumentItem Item)
        {
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }

            try
            {
                List<CommandParameter> sqlParameter = new List<CommandParameter>();
                string sqlCommandText = "DELETE FROM T_MAIL_DOCUMENT WHERE MAIL_DOCUMENTID = @PARAM01";

                sqlParameter.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MailDocumentID));

                // The row is removed before the file, so a failed delete leaves both the entry and
                // its file in place.
                if (SqlManager.GetNonQueryCommandResult(sqlCommandText, sqlParameter) != 1)
                {
                    throw new Exception();
                }

                // The stored file name is resolved against the documents folder, as in the file
                // properties of MailDocumentItem.
                FileInfo documentFile = new FileInfo(Path.Combine(LocalConfiguration.PathDocuments, Item.FileName));

                if (documentFile.Exists)
                {
                    documentFile.Delete();
                }

                documentFile = null;

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Gets all items related to a mail
        /// </summary>
        /// <param name="MailID">The unique ID of the mail</param>
        /// <returns>A list with object or an empty list</returns>
        public static List<MailDocumentItem> GetItems(int MailID)
        {
            List<MailDocumentItem> Items = new List<MailDocumentItem>();

            try
            {
                List<CommandParameter> sqlParameter = new List<CommandParameter>();
                // Ordered by TIME_STAMP so that documents come back oldest first.
                string sqlCommandText = "SELECT MAIL_DOCUMENTID FROM T_MAIL_DOCUMENT WHERE MAILID = @PARAM01 ORDER BY TIME_STAMP";

                sqlParameter.Add(new CommandParameter("@PARAM01", DbType.Int32, MailID));

                System.Data.Common.DbDataReader sqlReader = SqlManager.GetDataReader(sqlCommandText, sqlParameter);

                if (sqlReader.HasRows)
                {
                    while (sqlReader.Read())
                    {
                        // Each ID is loaded through Open, so there is one extra query per
                        // document.
                        MailDocumentItem Item = MailDocumentDB.Open(Convert.ToInt32(sqlReader["MAIL_DOCUMENTID"]));
                        Items.Add(Item);

                        Item = null;
                    }
                }

                sqlReader.Close();
            }
            catch
            {
                /* do nothing */
            }

            // Items read before a failure are kept. A failure before the first read gives an empty
            // list.
            return Items;
        }

        /// <summary>
        /// Gets the number of all items related to a mail
        /// </summary>
        /// <param name="MailID">The unique ID of the mail</param>
        /// <returns>The number of all related items in the table</returns>
        public static int GetItemsCount(int MailID)
        {
            // -1 marks a failed query, so a caller can tell it apart from a mail with no
            // documents.
            int itemCount = -1;

            try
            {
                List<CommandParameter> sqlParameter = new List<CommandParameter>();
                string sqlCommandText = "SELECT COUNT(1) AS ANZAHL FROM T_MAIL_DOCUMENT WHERE MAILID = @PARAM01";

                sqlParameter.Add(new CommandParameter("@PARAM01", DbType.Int32, MailID));

                itemCount = Convert.ToInt32(SqlManager.GetScalarCommandResult(sqlCommandText, sqlParameter));
            }
            catch
            {
                /* do nothing */
            }

            return itemCount;
        }
    }
}
