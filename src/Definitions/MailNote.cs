/*
 * Stores notes linked to a mail ID and moves them to and from the T_MAIL_NOTE table. MailNoteItem
 * carries one row's values and checks required fields through ValidationResult. AddNew and Update
 * run that check, then build parameterised SQL that SqlManager executes. Open reads one row back
 * into an item, and GetItems lists a mail's notes by selecting their IDs in CREATED order and
 * reopening each one through Open. Failures come back as ReturnValue codes, null, an empty or
 * partial list, or -1 instead of exceptions; GetLatestMailNoteID is the one method that lets
 * SqlManager exceptions through.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Data;
using Postbook.Configuration;
using Postbook.Data;



namespace Postbook.Definitions
{
    /// <summary>
    /// Class for note
    /// </summary>
    public class MailNoteItem
    {
        /// <summary>
        /// Set by Open from the MAIL_NOTEID column. AddNew never sends it, because the database
        /// assigns the ID, so a newly added item keeps its old value here.
        /// </summary>
        private int mailNoteID;
        /// <summary>
        /// Zero counts as unset: ValidationResult reports RequiredFieldEmpty when this is 0.
        /// </summary>
        private int mailID;
        /// <summary>
        /// Optional person reference. It is required only when GlobalConfiguration.ReferToPerson is
        /// true, and it is written as a null parameter when empty.
        /// </summary>
        private int? personID1;
        private string note;
        /// <summary>
        /// Both timestamps are filled with DateTime.Now by the constructor, so a new item passes
        /// the Created check in ValidationResult unless a caller clears it.
        /// </summary>
        private DateTime? created;
        private DateTime? timeStamp;



        public int MailNoteID
        {
            get
            {
                return this.mailNoteID;
            }
            set
            {
                this.mailNoteID = value;
            }
        }
        public int MailID
        {
            get
            {
                return this.mailID;
            }
            set
            {
                this.mailID = value;
            }
        }
        public int? PersonID1
        {
            get
            {
                return this.personID1;
            }
            set
            {
                this.personID1 = value;
            }
        }
        public string Note
        {
            get
            {
                return this.note;
            }
            set
            {
                this.note = value;
            }
        }
        public DateTime? Created
        {
            get
            {
                return this.created;
            }
            set
            {
                this.created = value;
            }
        }
        public DateTime? TimeStamp
        {
            get
            {
                return this.timeStamp;
            }
            set
            {
                this.timeStamp = value;
            }
        }



        /// <summary>
        /// Returns the author of the record
        /// </summary>
        public PersonItem Author
        {
            get
            {
                // Runs a PersonDB query on every read; nothing is cached. The result is null when
                // no person ID is set.
                PersonItem Author = null;

                if (this.personID1.HasValue)
                {
                    Author = PersonDB.Open(this.personID1.Value);
                }

                return Author;
            }
        }
        /// <summary>
        /// Returns the author of this record as a display string
        /// </summary>
        public string AuthorDisplayString
        {
            get
            {
                // Stays empty when no person is linked. Otherwise it loads the person through
                // PersonDB.Open on every read and returns its DisplayString.
                string AuthorDisplayString = string.Empty;

                if (this.personID1.HasValue)
                {
                    AuthorDisplayString = PersonDB.Open(this.personID1.Value).DisplayString;
                }

                return AuthorDisplayString;
            }
        }
        /// <summary>
        /// Returns the result of the validation
        /// </summary>
        public ReturnValue ValidationResult
        {
            get
            {
                // Returns the first failure only as a single RequiredFieldEmpty code; it does not
                // say which field failed. For example, a note with MailID 5, text "x", Created set
                // and no person passes while ReferToPerson is false, and fails once ReferToPerson
                // is true.
                ReturnValue ReturnValue = ReturnValue.NoError;


                //Check for empty required fields
                if (this.mailID == 0 ||
                    (Postbook.Configuration.GlobalConfiguration.ReferToPerson && !this.personID1.HasValue) ||
                    string.IsNullOrEmpty(this.note) ||
                    !this.Created.HasValue)
                {
                    ReturnValue = ReturnValue.RequiredFieldEmpty;
                }


                //Return the result of the validation
                return ReturnValue;
            }
        }



        /// <summary>
        /// Sets both timestamps through two separate DateTime.Now calls, so they can differ by a
        /// few ticks. When Open loads an item, it overwrites both values from the row.
        /// </summary>
        public MailNoteItem()
        {
            //CREATED
            this.created = DateTime.Now;
            //TIMESTAMP
            this.timeStamp = DateTime.Now;
        }
    }



    /// <summary>
    /// Class for note database
    /// </summary>
    public static class MailNoteDB
    {
        /// <summary>
        /// Adds a new item to the database; note: the mail note ID is computed in database
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        public static ReturnValue AddNew(MailNoteItem Item)
        {
            // A null item, any exception, and a wrong row count all map to UndefinedError.
            // Validation failures are returned unchanged, so callers can tell missing fields apart
            // from database errors.
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }

            ReturnValue ResultOfValidation = Item.ValidationResult;

            if (ResultOfValidation != ReturnValue.NoError)
            {
                return ResultOfValidation;
            }



            try
            {
                //Build command parameters
                List<CommandParameter> Parameters = new List<CommandParameter>();
                //Build command text
                string CommandText = "INSERT INTO T_MAIL_NOTE "
                                   + "(MAILID, PERSONID1, [NOTE], CREATED, TIME_STAMP) "
                                   + "VALUES (@PARAM01, @PARAM02, @PARAM03, @PARAM04, @PARAM05)";
                // The parameters line up by position with the column list in CommandText.
                // MAIL_NOTEID is left out so the database can generate it, and GetLatestMailNoteID
                // is the way to read it back afterwards.
                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MailID));
                Parameters.Add(new CommandParameter("@PARAM02", DbType.Int32, Item.PersonID1));
                Parameters.Add(new CommandParameter("@PARAM03", DbType.String, Item.Note));
                if (Item.Created.HasValue)
                {
                    // Rebuilding the DateTime from its parts drops everything below whole seconds
                    // and resets Kind to Unspecified. For example, 14:05:09.734 is stored as
                    // 14:05:09.
                    Parameters.Add(new CommandParameter("@PARAM04", DbType.DateTime, new DateTime(Item.Created.Value.Year, Item.Created.Value.Month, Item.Created.Value.Day, Item.Created.Value.Hour, Item.Created.Value.Minute, Item.Created.Value.Second)));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM04", DbType.DateTime, null));
                }
                if (Item.TimeStamp.HasValue)
                {
                    Parameters.Add(new CommandParameter("@PARAM05", DbType.DateTime, new DateTime(Item.TimeStamp.Value.Year, Item.TimeStamp.Value.Month, Item.TimeStamp.Value.Day, Item.TimeStamp.Value.Hour, Item.TimeStamp.Value.Minute, Item.TimeStamp.Value.Second)));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM05", DbType.DateTime, null));
                }
                //Call query command
                int AffectedRows = SqlManager.GetNonQueryCommandResult(CommandText, Parameters);
                //No records affected
                if (AffectedRows != 1)
                {
                    // Thrown only to reach the catch below, which turns any result other than
                    // exactly one inserted row into UndefinedError.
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
        /// Opens the item with the specified ID and returns an item
        /// </summary>
        /// <param name="MailNoteID"></param>
        /// <returns></returns>
        public static MailNoteItem Open(int MailNoteID)
        {
            // Declared outside the try so that the finally block can close the reader whether the
            // method returns an item or returns null.
            DbDataReader DataReader = null;
            try
            {
                // An ID of 0 is never looked up. Throwing here sends it to the catch, so the
                // caller simply gets null, the same as for an ID that is not found.
                if (MailNoteID == 0)
                {
                    throw new Exception();
                }



                //Build command parameters
                List<CommandParameter> Parameters = new List<CommandParameter>();
                //Build command text
                string CommandText = "SELECT * FROM T_MAIL_NOTE WHERE MAIL_NOTEID = @PARAM01";
                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, MailNoteID));
                //Call query command
                DataReader = SqlManager.GetDataReader(CommandText, Parameters);


                //Records found
                if (DataReader.HasRows)
                {
                    //Fetch the first database entry
                    DataReader.Read();
                    // The constructor's DateTime.Now values are overwritten below, so the loaded
                    // item always reflects the stored row.
                    MailNoteItem item = new MailNoteItem();

                    item.MailNoteID = Convert.ToInt32(DataReader["MAIL_NOTEID"]);
                    item.MailID = Convert.ToInt32(DataReader["MAILID"]);
                    //PERSONID1
                    if (DataReader["PERSONID1"] != DBNull.Value)
                    {
                        item.PersonID1 = Convert.ToInt32(DataReader["PERSONID1"]);
                    }
                    else
                    {
                        item.PersonID1 = null;
                    }
                    item.Note = DataReader["NOTE"].ToString();
                    // Unlike TIME_STAMP, CREATED is converted without a DBNull check. A NULL in
                    // that column makes Convert.ToDateTime throw, and Open then returns null for
                    // the whole row.
                    item.Created = Convert.ToDateTime(DataReader["CREATED"]);
                    //TIME_STAMP
                    if (DataReader["TIME_STAMP"] != DBNull.Value)
                    {
                        item.TimeStamp = Convert.ToDateTime(DataReader["TIME_STAMP"]);
                    }
                    else
                    {
                        item.TimeStamp = null;
                    }


                    //Close DB connection
                    DataReader.Close();


                    //Return item
                    return item;
                }
                //No records found
                else
                {
                    // Reached when no row has the requested ID. The catch turns it into a null
                    // return.
                    throw new Exception();
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                if (DataReader != null)
                {
                    DataReader.Close();
                }
            }
        }
        /// <summary>
        /// Updates an existing with the values in item
        /// </summary>
        /// <param name="Item"></param>
        public static ReturnValue Update(MailNoteItem Item)
        {
            // Uses the same result mapping as AddNew: null item or database failure gives
            // UndefinedError, and a validation failure is returned as is.
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }

            ReturnValue ResultOfValidation = Item.ValidationResult;

            if (ResultOfValidation != ReturnValue.NoError)
            {
                return ResultOfValidation;
            }



            try
            {
                //Build command parameters
                List<CommandParameter> Parameters = new List<CommandParameter>();
                //Build command text
                string CommandText = "UPDATE T_MAIL_NOTE SET MAILID = @PARAM01, PERSONID1 = @PARAM02, [NOTE] = @PARAM03, CREATED = @PARAM04, TIME_STAMP = @PARAM05 "
                                   + "WHERE MAIL_NOTEID = @PARAM06";
                // Every column except MAIL_NOTEID is overwritten with the item's current values.
                // This is a full-row replace, not a partial update.
                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MailID));
                Parameters.Add(new CommandParameter("@PARAM02", DbType.Int32, Item.PersonID1));
                Parameters.Add(new CommandParameter("@PARAM03", DbType.String, Item.Note));
                if (Item.Created.HasValue)
                {
                    // Truncated to whole seconds, the same as in AddNew, so a value read back by
                    // Open and saved again is stored at second precision.
                    Parameters.Add(new CommandParameter("@PARAM04", DbType.DateTime, new DateTime(Item.Created.Value.Year, Item.Created.Value.Month, Item.Created.Value.Day, Item.Created.Value.Hour, Item.Created.Value.Minute, Item.Created.Value.Second)));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM04", DbType.DateTime, null));
                }
                if (Item.TimeStamp.HasValue)
                {
                    Parameters.Add(new CommandParameter("@PARAM05", DbType.DateTime, new DateTime(Item.TimeStamp.Value.Year, Item.TimeStamp.Value.Month, Item.TimeStamp.Value.Day, Item.TimeStamp.Value.Hour, Item.TimeStamp.Value.Minute, Item.TimeStamp.Value.Second)));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM05", DbType.DateTime, null));
                }
                // Identifies the row to change. If no row matches this ID, AffectedRows is 0 and
                // the method returns UndefinedError.
                Parameters.Add(new CommandParameter("@PARAM06", DbType.String, Item.MailNoteID));
                //Call query command
                int AffectedRows = SqlManager.GetNonQueryCommandResult(CommandText, Parameters);
                //No records affected
                if (AffectedRows != 1)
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
        /// Deletes the specified item
        /// </summary>
        /// <param name="Item"></param>
        /// <returns></returns>
        public static ReturnValue Delete(MailNoteItem Item)
        {
            // No validation is run here. Only MailNoteID is used, so an item with just that field
            // set is enough to delete a row.
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }

            try
            {
                //Build command parameters
                List<CommandParameter> Parameters = new List<CommandParameter>();
                //Build command text
                string CommandText = "DELETE FROM T_MAIL_NOTE WHERE MAIL_NOTEID = @PARAM01";
                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MailNoteID));
                //Call query command
                int AffectedRows = SqlManager.GetNonQueryCommandResult(CommandText, Parameters);
                //No records affected
                if (AffectedRows != 1)
                {
                    // Covers a row that is already gone or an ID of 0: with no matching row the
                    // count is not 1, so the result is UndefinedError.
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
        /// Returns all database items filtered by Mail ID
        /// </summary>
        /// <returns></returns>
        public static List<MailNoteItem> GetItems(int MailID)
        {
            //Set return value
            List<MailNoteItem> ReturnValue = new List<MailNoteItem>();

            // Any exception is swallowed, so the caller gets an empty list, or the notes collected
            // before the failure, and cannot tell this apart from a mail with no notes.
            try
            {
                //Build command parameters
                List<CommandParameter> Parameters = new List<CommandParameter>();
                //Build command text
                string CommandText = "SELECT MAIL_NOTEID FROM T_MAIL_NOTE WHERE MAILID = @PARAM01 ORDER BY CREATED";
                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, MailID));
                //Call query command
                DbDataReader DataReader = SqlManager.GetDataReader(CommandText, Parameters);


                //Records found
                if (DataReader.HasRows)
                {
                    // Each row supplies only an ID, and the full note is loaded with a separate
                    // Open query per row. Rows keep the ORDER BY CREATED order of the select.
                    while (DataReader.Read())
                    {
                        // Open returns null when it cannot load a row, and that null is added to
                        // the list as it is, so entries in the result can be null.
                        MailNoteItem Item = MailNoteDB.Open(Convert.ToInt32(DataReader["MAIL_NOTEID"]));
                        ReturnValue.Add(Item);
                        Item = null;
                    }
                }

                // Reached only when no exception occurs. The reader is not closed on the error
                // path.
                DataReader.Close();
            }
            catch { }

            return ReturnValue;
        }
        /// <summary>
        /// Returns the number of notes of a mail
        /// </summary>
        /// <param name="MailID"></param>
        /// <returns></returns>
        public static int GetItemsCount(int MailID)
        {
            //Set return value
            int ReturnValue = -1;

            // Stays at -1 if the query or the conversion throws, so callers can tell a failure
            // (-1) apart from a mail that has no notes (0).
            try
            {
                //Build command parameters
                List<CommandParameter> Parameters = new List<CommandParameter>();
                //Build command text
                string CommandText = "SELECT COUNT(1) AS ANZAHL FROM T_MAIL_NOTE WHERE MAILID = @PARAM01";
                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, MailID));
                //Call query command
                ReturnValue = Convert.ToInt32(SqlManager.GetScalarCommandResult(CommandText, Parameters));
            }
            catch { }

            return ReturnValue;
        }
        /// <summary>
        /// Returns the latest inserted mail note ID
        /// </summary>
        /// <returns></returns>
        public static int GetLatestMailNoteID()
        {
            // Reads the highest MAIL_NOTEID in the table, which is how a caller learns an ID after
            // AddNew. There is no try block here, so exceptions from SqlManager or Convert reach
            // the caller.
            return Convert.ToInt32(SqlManager.GetScalarCommandResult("SELECT MAX(MAIL_NOTEID) AS MAXIMUM FROM T_MAIL_NOTE"));
        }
    }
}
