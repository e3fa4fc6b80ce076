/*
 * Writes snapshots of mail records into the T_MAIL_EDITING_LOG table. AddNew inserts a
 * MailEditingLogItem the caller has already filled. AddNewFromMailItem first builds such an item
 * from a MailItem, stamping it with the acting person and the current local time, and then runs
 * the same insert. Both methods check the item's ValidationResult before touching the database and
 * bind the fifty columns to @PARAM01 through @PARAM50 in one fixed order. Both report the outcome
 * as a ReturnValue instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Postbook.Data;

namespace Postbook.Definitions
{
    /// <summary>
    /// Keeps no state between calls; each call builds its own command text and parameter list, so
    /// calls can run in any order.
    /// </summary>
    public static class MailEditingLogDB
    {
        /// <summary>
        /// Creates a new MailEditingLog item in the database
        /// </summary>
        /// <param name="Item">New MailEditingLog item</param>
        public static ReturnValue AddNew(MailEditingLogItem Item)
        {
            // A null item returns UndefinedError before validation or any database work, the same
            // code that is later returned for a failed insert.
            if (Item == null)
            {
                return ReturnValue.UndefinedError;
            }

            // ValidationResult is read once into a local; any value other than NoError is passed
            // back unchanged, so the caller sees the item's own error code and no insert is
            // attempted.
            ReturnValue ItemValidationResult = Item.ValidationResult;
            if (ItemValidationResult != ReturnValue.NoError)
            {
                return ItemValidationResult;
            }

            // From here on, any exception, whether from building parameters, converting values or
            // running the command, lands in the catch below and becomes UndefinedError.
            try
            {
                List<CommandParameter> Parameters = new List<CommandParameter>();
                // Columns and placeholders pair by position: the nth column takes @PARAMnn. Adding
                // or removing a column means changing this column list, the VALUES list and the
                // matching Parameters.Add, and then making the same three changes in
                // AddNewFromMailItem.
                String Command = "INSERT INTO T_MAIL_EDITING_LOG (MAILID, INBOXSENTID, SUBTYPE, INTERNAL, REL_MAILID, MEDIUMID, ENTRYDATE, SALUTATION, LASTNAME, FIRSTNAME, CONTACTPERSON, STREET, DISTRICT, POSTALCODE, CITY, COUNTRY, SUBJECT, INTERNALDATE, ATTACHMENTS, ATTACHMENTDESC, CATEGORYID, FILING, PROCESS, POSTAGE, RESUBMISSION, RESUBMISSIONDATE, REMARKS, PBOOL01, PBOOL02, PBOOL03, PBOOL04, PDATE01, PDATE02, PDATE03, PDATE04, PNUM01, PNUM02, PNUM03, PNUM04, PTEXT01, PTEXT02, PTEXT03, PTEXT04, PERSONID1, PERSONID2, REDIRECTIONDATE, CREATED, STATUSID, PERSONID3, TIME_STAMP) VALUES (@PARAM01, @PARAM02, @PARAM03, @PARAM04, @PARAM05, @PARAM06, @PARAM07, @PARAM08, @PARAM09, @PARAM10, @PARAM11, @PARAM12, @PARAM13, @PARAM14, @PARAM15, @PARAM16, @PARAM17, @PARAM18, @PARAM19, @PARAM20, @PARAM21, @PARAM22, @PARAM23, @PARAM24, @PARAM25, @PARAM26, @PARAM27, @PARAM28, @PARAM29, @PARAM30, @PARAM31, @PARAM32, @PARAM33, @PARAM34, @PARAM35, @PARAM36, @PARAM37, @PARAM38, @PARAM39, @PARAM40, @PARAM41, @PARAM42, @PARAM43, @PARAM44, @PARAM45, @PARAM46, @PARAM47, @PARAM48, @PARAM49, @PARAM50)";

                Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MailID));
                Parameters.Add(new CommandParameter("@PARAM02", DbType.Int32, Item.InboxSentID));
                // SUBTYPE is filled from Mode. Both Mode and Internal go through Convert.ToInt16
                // to match their declared DbType.Int16; a value outside the Int16 range throws
                // OverflowException, which the catch turns into UndefinedError.
                Parameters.Add(new CommandParameter("@PARAM03", DbType.Int16, Convert.ToInt16(Item.Mode)));
                Parameters.Add(new CommandParameter("@PARAM04", DbType.Int16, Convert.ToInt16(Item.Internal)));
                Parameters.Add(new CommandParameter("@PARAM05", DbType.Int32, Item.RelatedMailID));
                Parameters.Add(new CommandParameter("@PARAM06", DbType.Int32, Item.MediumID));
                // Date columns receive only the date part: an EntryDate at 16:40 is sent as
                // midnight of the same day. When the value is absent, null is passed as the
                // parameter value instead.
                if (Item.EntryDate.HasValue)
                {
                    Parameters.Add(new CommandParameter("@PARAM07", DbType.Date, Item.EntryDate.Value.Date));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM07", DbType.Date, null));
                }
                Parameters.Add(new CommandParameter("@PARAM08", DbType.String, Item.Salutation));
                Parameters.Add(new CommandParameter("@PARAM09", DbType.String, Item.LastName));
                Parameters.Add(new CommandParameter("@PARAM10", DbType.String, Item.FirstName));
                Parameters.Add(new CommandParameter("@PARAM11", DbType.String, Item.ContactPerson));
                Parameters.Add(new CommandParameter("@PARAM12", DbType.String, Item.Street));
                Parameters.Add(new CommandParameter("@PARAM13", DbType.String, Item.District));
                Parameters.Add(new CommandParameter("@PARAM14", DbType.String, Item.PostalCode));
                Parameters.Add(new CommandParameter("@PARAM15", DbType.String, Item.City));
                Parameters.Add(new CommandParameter("@PARAM16", DbType.String, Item.Country));
                Parameters.Add(new CommandParameter("@PARAM17", DbType.String, Item.Subject));
                // Uses the same date-or-null pattern as EntryDate. The pattern repeats for
                // ResubmissionDate, the four PropertyDate values and RedirectionDate.
                if (Item.InternalDate.HasValue)
                {
                    Parameters.Add(new CommandParameter("@PARAM18", DbType.Date, Item.InternalDate.Value.Date));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM18", DbType.Date, null));
                }
                // Attachments and Resubmission are bound as Boolean values, apart from the dates
                // that go with them.
                Parameters.Add(new CommandParameter("@PARAM19", DbType.Boolean, Item.Attachments));
                Parameters.Add(new CommandParameter("@PARAM20", DbType.String, Item.AttachmentDescription));
                Parameters.Add(new CommandParameter("@PARAM21", DbType.Int32, Item.CategoryID));
                Parameters.Add(new CommandParameter("@PARAM22", DbType.String, Item.Filing));
                Parameters.Add(new CommandParameter("@PARAM23", DbType.String, Item.Process));
                Parameters.Add(new CommandParameter("@PARAM24", DbType.Double, Item.Postage));
                Parameters.Add(new CommandParameter("@PARAM25", DbType.Boolean, Item.Resubmission));
                if (Item.ResubmissionDate.HasValue)
                {
                    Parameters.Add(new CommandParameter("@PARAM26", DbType.Date, Item.ResubmissionDate.Value.Date));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM26", DbType.Date, null));
                }
                Parameters.Add(new CommandParameter("@PARAM27", DbType.String, Item.Remarks));
                // The generic slots map one to one in order: parameters 28 to 31 fill PBOOL01 to
                // PBOOL04, 32 to 35 fill PDATE01 to PDATE04, 36 to 39 fill PNUM01 to PNUM04, and
                // 40 to 43 fill PTEXT01 to PTEXT04.
                Parameters.Add(new CommandParameter("@PARAM28", DbType.Boolean, Item.PropertyBoolean01));
                Parameters.Add(new CommandParameter("@PARAM29", DbType.Boolean, Item.PropertyBoolean02));
                Parameters.Add(new CommandParameter("@PARAM30", DbType.Boolean, Item.PropertyBoolean03));
                Parameters.Add(new CommandParameter("@PARAM31", DbType.Boolean, Item.PropertyBoolean04));
                if (Item.PropertyDate01.HasValue)
                {
                    Parameters.Add(new CommandParameter("@PARAM32", DbType.Date, Item.PropertyDate01.Value.Date));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM32", DbType.Date, null));
                }
                if (Item.PropertyDate02.HasValue)
                {
                    Parameters.Add(new CommandParameter("@PARAM33", DbType.Date, Item.PropertyDate02.Value.Date));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM33", DbType.Date, null));
                }
                if (Item.PropertyDate03.HasValue)
                {
                    Parameters.Add(new CommandParameter("@PARAM34", DbType.Date, Item.PropertyDate03.Value.Date));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM34", DbType.Date, null));
                }
                if (Item.PropertyDate04.HasValue)
                {
                    Parameters.Add(new CommandParameter("@PARAM35", DbType.Date, Item.PropertyDate04.Value.Date));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM35", DbType.Date, null));
                }
                Parameters.Add(new CommandParameter("@PARAM36", DbType.Double, Item.PropertyNumber01));
                Parameters.Add(new CommandParameter("@PARAM37", DbType.Double, Item.PropertyNumber02));
                Parameters.Add(new CommandParameter("@PARAM38", DbType.Double, Item.PropertyNumber03));
                Parameters.Add(new CommandParameter("@PARAM39", DbType.Double, Item.PropertyNumber04));
                Parameters.Add(new CommandParameter("@PARAM40", DbType.String, Item.PropertyText01));
                Parameters.Add(new CommandParameter("@PARAM41", DbType.String, Item.PropertyText02));
                Parameters.Add(new CommandParameter("@PARAM42", DbType.String, Item.PropertyText03));
                Parameters.Add(new CommandParameter("@PARAM43", DbType.String, Item.PropertyText04));
                // PERSONID1 and PERSONID2 are Int32 parameters; PERSONID3 follows later, at
                // position 49, after CREATED and STATUSID.
                Parameters.Add(new CommandParameter("@PARAM44", DbType.Int32, Item.PersonID1));
                Parameters.Add(new CommandParameter("@PARAM45", DbType.Int32, Item.PersonID2));
                if (Item.RedirectionDate.HasValue)
                {
                    Parameters.Add(new CommandParameter("@PARAM46", DbType.Date, Item.RedirectionDate.Value.Date));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM46", DbType.Date, null));
                }
                // Created keeps its time of day but is rebuilt from its year through its second,
                // which drops fractional seconds: 09:15:42.870 is sent as 09:15:42.000. The
                // rebuilt DateTime has DateTimeKind.Unspecified, whatever Kind the source value
                // had.
                if (Item.Created.HasValue)
                {
                    Parameters.Add(new CommandParameter("@PARAM47", DbType.DateTime, new DateTime(Item.Created.Value.Year, Item.Created.Value.Month, Item.Created.Value.Day, Item.Created.Value.Hour, Item.Created.Value.Minute, Item.Created.Value.Second)));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM47", DbType.DateTime, null));
                }
                // StatusID is bound as DbType.Int16 without the Convert.ToInt16 step used for Mode
                // and Internal; the value goes in exactly as the item holds it.
                Parameters.Add(new CommandParameter("@PARAM48", DbType.Int16, Item.StatusID));
                Parameters.Add(new CommandParameter("@PARAM49", DbType.Int32, Item.PersonID3));
                // TIME_STAMP is cut to whole seconds in the same way as Created.
                if (Item.TimeStamp.HasValue)
                {
                    Parameters.Add(new CommandParameter("@PARAM50", DbType.DateTime, new DateTime(Item.TimeStamp.Value.Year, Item.TimeStamp.Value.Month, Item.TimeStamp.Value.Day, Item.TimeStamp.Value.Hour, Item.TimeStamp.Value.Minute, Item.TimeStamp.Value.Second)));
                }
                else
                {
                    Parameters.Add(new CommandParameter("@PARAM50", DbType.DateTime, null));
                }

                // Only exactly one affected row counts as success. A result of zero or of more
                // than one row is thrown into the catch so that it also returns UndefinedError.
                if (SqlManager.GetNonQueryCommandResult(Command, Parameters) != 1)
                {
                    throw new Exception();
                }

                return ReturnValue.NoError;
            }
            catch
            {
                // The exception is discarded here, so the caller gets only the generic code, with
                // no detail about what failed.
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Creates a new MailEditingLog item in the database based on an already existing MailItem instance
        /// </summary>
        /// <param name="MailItem">MailItem used for Log</param>
        /// <param name="PersonID3">PersonID of the person that causes the change</param>
        public static ReturnValue AddNewFromMailItem(MailItem MailItem, int? PersonID3)
        {
            // A null MailItem returns UndefinedError before any log item is built.
            if (MailItem == null)
            {
                return ReturnValue.UndefinedError;
            }
            else
            {
                // Copies every field of MailItem one to one, with two exceptions: PersonID3 comes
                // from the argument, and TimeStamp is set to the current time. A null PersonID3 is
                // stored as null.
                MailEditingLogItem Item = new MailEditingLogItem();
                Item.MailID = MailItem.MailID;
                Item.InboxSentID = MailItem.InboxSentID;
                Item.Mode = MailItem.Mode;
                Item.Internal = MailItem.Internal;
                Item.RelatedMailID = MailItem.RelatedMailID;
                Item.MediumID = MailItem.MediumID;
                Item.EntryDate = MailItem.EntryDate;
                Item.Salutation = MailItem.Salutation;
                Item.LastName = MailItem.LastName;
                Item.FirstName = MailItem.FirstName;
                Item.ContactPerson = MailItem.ContactPerson;
                Item.Street = MailItem.Street;
                Item.District = MailItem.District;
                Item.PostalCode = MailItem.PostalCode;
                Item.City = MailItem.City;
                Item.Country = MailItem.Country;
                Item.Subject = MailItem.Subject;
                Item.InternalDate = MailItem.InternalDate;
                Item.Attachments = MailItem.Attachments;
                Item.AttachmentDescription = MailItem.AttachmentDescription;
                Item.CategoryID = MailItem.CategoryID;
                Item.Filing = MailItem.Filing;
                Item.Process = MailItem.Process;
                Item.Postage = MailItem.Postage;
                Item.Resubmission = MailItem.Resubmission;
                Item.ResubmissionDate = MailItem.ResubmissionDate;
                Item.Remarks = MailItem.Remarks;
                Item.PropertyBoolean01 = MailItem.PropertyBoolean01;
                Item.PropertyBoolean02 = MailItem.PropertyBoolean02;
                Item.PropertyBoolean03 = MailItem.PropertyBoolean03;
                Item.PropertyBoolean04 = MailItem.PropertyBoolean04;
                Item.PropertyDate01 = MailItem.PropertyDate01;
                Item.PropertyDate02 = MailItem.PropertyDate02;
                Item.PropertyDate03 = MailItem.PropertyDate03;
                Item.PropertyDate04 = MailItem.PropertyDate04;
                Item.PropertyNumber01 = MailItem.PropertyNumber01;
                Item.PropertyNumber02 = MailItem.PropertyNumber02;
                Item.PropertyNumber03 = MailItem.PropertyNumber03;
                Item.PropertyNumber04 = MailItem.PropertyNumber04;
                Item.PropertyText01 = MailItem.PropertyText01;
                Item.PropertyText02 = MailItem.PropertyText02;
                Item.PropertyText03 = MailItem.PropertyText03;
                Item.PropertyText04 = MailItem.PropertyText04;
                Item.PersonID1 = MailItem.PersonID1;
                Item.PersonID2 = MailItem.PersonID2;
                Item.RedirectionDate = MailItem.RedirectionDate;
                Item.Created = MailItem.Created;
                Item.StatusID = MailItem.StatusID;
                Item.PersonID3 = PersonID3;
                // DateTime.Now gives local time with fractions of a second; the insert below keeps
                // only the whole seconds.
                Item.TimeStamp = System.DateTime.Now;

                // Validation runs on the composed item, so a MailItem whose copied values break
                // MailEditingLogItem's rules stops here with that code and nothing is written.
                ReturnValue ItemValidationResult = Item.ValidationResult;
                if (ItemValidationResult != ReturnValue.NoError)
                {
                    return ItemValidationResult;
                }

                // This insert block repeats AddNew's insert, with the same catch-all that turns
                // any exception into UndefinedError.
                try
                {
                    List<CommandParameter> Parameters = new List<CommandParameter>();
                    // Must stay identical to the statement in AddNew, in column order, placeholder
                    // names and parameter types, so that rows written by both paths match.
                    String Command = "INSERT INTO T_MAIL_EDITING_LOG (MAILID, INBOXSENTID, SUBTYPE, INTERNAL, REL_MAILID, MEDIUMID, ENTRYDATE, SALUTATION, LASTNAME, FIRSTNAME, CONTACTPERSON, STREET, DISTRICT, POSTALCODE, CITY, COUNTRY, SUBJECT, INTERNALDATE, ATTACHMENTS, ATTACHMENTDESC, CATEGORYID, FILING, PROCESS, POSTAGE, RESUBMISSION, RESUBMISSIONDATE, REMARKS, PBOOL01, PBOOL02, PBOOL03, PBOOL04, PDATE01, PDATE02, PDATE03, PDATE04, PNUM01, PNUM02, PNUM03, PNUM04, PTEXT01, PTEXT02, PTEXT03, PTEXT04, PERSONID1, PERSONID2, REDIRECTIONDATE, CREATED, STATUSID, PERSONID3, TIME_STAMP) VALUES (@PARAM01, @PARAM02, @PARAM03, @PARAM04, @PARAM05, @PARAM06, @PARAM07, @PARAM08, @PARAM09, @PARAM10, @PARAM11, @PARAM12, @PARAM13, @PARAM14, @PARAM15, @PARAM16, @PARAM17, @PARAM18, @PARAM19, @PARAM20, @PARAM21, @PARAM22, @PARAM23, @PARAM24, @PARAM25, @PARAM26, @PARAM27, @PARAM28, @PARAM29, @PARAM30, @PARAM31, @PARAM32, @PARAM33, @PARAM34, @PARAM35, @PARAM36, @PARAM37, @PARAM38, @PARAM39, @PARAM40, @PARAM41, @PARAM42, @PARAM43, @PARAM44, @PARAM45, @PARAM46, @PARAM47, @PARAM48, @PARAM49, @PARAM50)";

                    Parameters.Add(new CommandParameter("@PARAM01", DbType.Int32, Item.MailID));
                    Parameters.Add(new CommandParameter("@PARAM02", DbType.Int32, Item.InboxSentID));
                    // Mode and Internal are copied from the MailItem but converted here exactly as
                    // in AddNew; an out-of-range value fails the same way.
                    Parameters.Add(new CommandParameter("@PARAM03", DbType.Int16, Convert.ToInt16(Item.Mode)));
                    Parameters.Add(new CommandParameter("@PARAM04", DbType.Int16, Convert.ToInt16(Item.Internal)));
                    Parameters.Add(new CommandParameter("@PARAM05", DbType.Int32, Item.RelatedMailID));
                    Parameters.Add(new CommandParameter("@PARAM06", DbType.Int32, Item.MediumID));
                    // Dates are cut to midnight or passed as null as in AddNew; only the source of
                    // the values differs.
                    if (Item.EntryDate.HasValue)
                    {
                        Parameters.Add(new CommandParameter("@PARAM07", DbType.Date, Item.EntryDate.Value.Date));
                    }
                    else
                    {
                        Parameters.Add(new CommandParameter("@PARAM07", DbType.Date, null));
                    }
                    Parameters.Add(new CommandParameter("@PARAM08", DbType.String, Item.Salutation));
                    Parameters.Add(new CommandParameter("@PARAM09", DbType.String, Item.LastName));
                    Parameters.Add(new CommandParameter("@PARAM10", DbType.String, Item.FirstName));
                    Parameters.Add(new CommandParameter("@PARAM11", DbType.String, Item.ContactPerson));
                    Parameters.Add(new CommandParameter("@PARAM12", DbType.String, Item.Street));
                    Parameters.Add(new CommandParameter("@PARAM13", DbType.String, Item.District));
                    Parameters.Add(new CommandParameter("@PARAM14", DbType.String, Item.PostalCode));
                    Parameters.Add(new CommandParameter("@PARAM15", DbType.String, Item.City));
                    Parameters.Add(new CommandParameter("@PARAM16", DbType.String, Item.Country));
                    Parameters.Add(new CommandParameter("@PARAM17", DbType.String, Item.Subject));
                    if (Item.InternalDate.HasValue)
                    {
                        Parameters.Add(new CommandParameter("@PARAM18", DbType.Date, Item.InternalDate.Value.Date));
                    }
                    else
                    {
                        Parameters.Add(new CommandParameter("@PARAM18", DbType.Date, null));
                    }
                    Parameters.Add(new CommandParameter("@PARAM19", DbType.Boolean, Item.Attachments));
                    Parameters.Add(new CommandParameter("@PARAM20", DbType.String, Item.AttachmentDescription));
                    Parameters.Add(new CommandParameter("@PARAM21", DbType.Int32, Item.CategoryID));
                    Parameters.Add(new CommandParameter("@PARAM22", DbType.String, Item.Filing));
                    Parameters.Add(new CommandParameter("@PARAM23", DbType.String, Item.Process));
                    Parameters.Add(new CommandParameter("@PARAM24", DbType.Double, Item.Postage));
                    Parameters.Add(new CommandParameter("@PARAM25", DbType.Boolean, Item.Resubmission));
                    if (Item.ResubmissionDate.HasValue)
                    {
                        Parameters.Add(new CommandParameter("@PARAM26", DbType.Date, Item.ResubmissionDate.Value.Date));
                    }
                    else
                    {
                        Parameters.Add(new CommandParameter("@PARAM26", DbType.Date, null));
                    }
                    Parameters.Add(new CommandParameter("@PARAM27", DbType.String, Item.Remarks));
                    Parameters.Add(new CommandParameter("@PARAM28", DbType.Boolean, Item.PropertyBoolean01));
                    Parameters.Add(new CommandParameter("@PARAM29", DbType.Boolean, Item.PropertyBoolean02));
                    Parameters.Add(new CommandParameter("@PARAM30", DbType.Boolean, Item.PropertyBoolean03));
                    Parameters.Add(new CommandParameter("@PARAM31", DbType.Boolean, Item.PropertyBoolean04));
                    if (Item.PropertyDate01.HasValue)
                    {
                        Parameters.Add(new CommandParameter("@PARAM32", DbType.Date, Item.PropertyDate01.Value.Date));
                    }
                    else
                    {
                        Parameters.Add(new CommandParameter("@PARAM32", DbType.Date, null));
                    }
                    if (Item.PropertyDate02.HasValue)
                    {
                        Parameters.Add(new CommandParameter("@PARAM33", DbType.Date, Item.PropertyDate02.Value.Date));
                    }
                    else
                    {
                        Parameters.Add(new CommandParameter("@PARAM33", DbType.Date, null));
                    }
                    if (Item.PropertyDate03.HasValue)
                    {
                        Parameters.Add(new CommandParameter("@PARAM34", DbType.Date, Item.PropertyDate03.Value.Date));
                    }
                    else
                    {
                        Parameters.Add(new CommandParameter("@PARAM34", DbType.Date, null));
                    }
                    if (Item.PropertyDate04.HasValue)
                    {
                        Parameters.Add(new CommandParameter("@PARAM35", DbType.Date, Item.PropertyDate04.Value.Date));
                    }
                    else
                    {
                        Parameters.Add(new CommandParameter("@PARAM35", DbType.Date, null));
                    }
                    Parameters.Add(new CommandParameter("@PARAM36", DbType.Double, Item.PropertyNumber01));
                    Parameters.Add(new CommandParameter("@PARAM37", DbType.Double, Item.PropertyNumber02));
                    Parameters.Add(new CommandParameter("@PARAM38", DbType.Double, Item.PropertyNumber03));
                    Parameters.Add(new CommandParameter("@PARAM39", DbType.Double, Item.PropertyNumber04));
                    Parameters.Add(new CommandParameter("@PARAM40", DbType.String, Item.PropertyText01));
                    Parameters.Add(new CommandParameter("@PARAM41", DbType.String, Item.PropertyText02));
                    Parameters.Add(new CommandParameter("@PARAM42", DbType.String, Item.PropertyText03));
                    Parameters.Add(new CommandParameter("@PARAM43", DbType.String, Item.PropertyText04));
                    Parameters.Add(new CommandParameter("@PARAM44", DbType.Int32, Item.PersonID1));
                    Parameters.Add(new CommandParameter("@PARAM45", DbType.Int32, Item.PersonID2));
                    if (Item.RedirectionDate.HasValue)
                    {
                        Parameters.Add(new CommandParameter("@PARAM46", DbType.Date, Item.RedirectionDate.Value.Date));
                    }
                    else
                    {
                        Parameters.Add(new CommandParameter("@PARAM46", DbType.Date, null));
                    }
                    // Created is cut to whole seconds as in AddNew, so the log copy can differ
                    // from the MailItem by its fractional seconds.
                    if (Item.Created.HasValue)
                    {
                        Parameters.Add(new CommandParameter("@PARAM47", DbType.DateTime, new DateTime(Item.Created.Value.Year, Item.Created.Value.Month, Item.Created.Value.Day, Item.Created.Value.Hour, Item.Created.Value.Minute, Item.Created.Value.Second)));
                    }
                    else
                    {
                        Parameters.Add(new CommandParameter("@PARAM47", DbType.DateTime, null));
                    }
                    Parameters.Add(new CommandParameter("@PARAM48", DbType.Int16, Item.StatusID));
                    // This parameter carries the PersonID3 argument; all other person IDs come
                    // from the MailItem.
                    Parameters.Add(new CommandParameter("@PARAM49", DbType.Int32, Item.PersonID3));
                    // Always has a value on this path, because TimeStamp was just set to
                    // DateTime.Now, so the null branch below is not reached here.
                    if (Item.TimeStamp.HasValue)
                    {
                        Parameters.Add(new CommandParameter("@PARAM50", DbType.DateTime, new DateTime(Item.TimeStamp.Value.Year, Item.TimeStamp.Value.Month, Item.TimeStamp.Value.Day, Item.TimeStamp.Value.Hour, Item.TimeStamp.Value.Minute, Item.TimeStamp.Value.Second)));
                    }
                    else
                    {
                        Parameters.Add(new CommandParameter("@PARAM50", DbType.DateTime, null));
                    }

                    // Success again requires exactly one inserted row; anything else returns
                    // UndefinedError.
                    if (SqlManager.GetNonQueryCommandResult(Command, Parameters) != 1)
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
        }
    }
}
