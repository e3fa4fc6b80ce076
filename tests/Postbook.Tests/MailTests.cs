/*
 * Covers a mail's life through MailDB as the windows call it: adding, numbering, editing,
 * deleting, duplicating, converting between inbox and sent, changing the postman, access checks,
 * auto-archiving, postage sums, the daily status report and the editing log export. NewMail builds
 * the item the form would give, Add stores it and reads its ID back, and NewPerson and
 * AddCopyRecipient add the persons and copies that tests link to mails; MailListTests imports
 * these statically, and this class uses its List for listing checks. Tests that switch
 * GlobalConfiguration flags reset them in finally, some to a saved value and some to a fixed true
 * or false.
 */
using System;
using System.Data;
using System.Linq;
using Postbook.Configuration;
using Postbook.Data;
using Postbook.Definitions;
using Xunit;
using static Postbook.Tests.MailListTests;
using static Postbook.Tests.PostbookDatabase;

namespace Postbook.Tests
{
    /// <summary>Mail item jobs of the main window, WindowMailItem and WindowChangePostman, through MailDB as the windows call it.</summary>
    [Collection("Postbook")]
    public class MailTests
    {
        // WindowMailItem.Add_MailItem: the form's values (empty text boxes give empty strings), Status.Online
        internal static MailItem NewMail(Mode mode, Internal internal_, string lastName, string subject, DateTime? entryDate = null)
        {
            // EntryDate is cut to the date, today at midnight by default; text fields get empty
            // strings rather than null, as the form gives.
            return new MailItem
            {
                Mode = mode, Internal = internal_, EntryDate = (entryDate ?? DateTime.Now).Date, Salutation = string.Empty,
                LastName = lastName, FirstName = string.Empty, ContactPerson = string.Empty, Street = "Hauptstr. 1", District = string.Empty,
                PostalCode = "12345", City = "Musterstadt", Country = string.Empty, Subject = subject, AttachmentDescription = string.Empty,
                Filing = string.Empty, Process = string.Empty, Remarks = string.Empty, PropertyText01 = string.Empty, PropertyText02 = string.Empty,
                StatusID = Convert.ToInt16(Status.Online),
            };
        }

        // btnApply_Click: MailDB.AddNew, then the new item's ID by MailDB.GetLatestMailID(OnlineItems)
        internal static int Add(MailItem item)
        {
            // A refused add fails here instead of returning an ID that belongs to some other mail.
            Assert.Equal(ReturnValue.NoError, MailDB.AddNew(item));
            // The newest online ID is this item's only if no other mail was added in between.
            return MailDB.GetLatestMailID(MailDB.ListStatus.OnlineItems);
        }


        internal static int NewPerson(string lastName, bool advancedView = false)
        {
            // Unique in the user name keeps it distinct when tests reuse a last name.
            var person = new PersonItem { LastName = lastName, FirstName = "Erika", UserName = lastName + Unique("T"), Password = "geheim", AdvancedView = advancedView };
            Assert.Equal(ReturnValue.NoError, PersonDB.AddNew(person));
            // Looked up by UID to get the PersonID the database assigned.
            return PersonDB.Open(person.UID).PersonID;
        }

        internal static void AddCopyRecipient(int mailID, int personID)
        {
            // The copy is added online, with no TimeStamp set.
            Assert.Equal(ReturnValue.NoError, CarbonCopyDB.AddNew(new CarbonCopyItem { MailID = mailID, PersonID = personID, StatusID = Convert.ToInt16(Status.Online) }));
        }

        [Fact]
        public void AddExternalInboxAndInternalSentItems()
        {
            var tag = Unique("T");
            int inboxID = Add(NewMail(Mode.Inbox, Internal.External, "Müller " + tag, "Anfrage"));
            var sent = NewMail(Mode.Sent, Internal.Internal, "Schulz " + tag, "Antwort");
            // Only the sent item gets postage.
            sent.Postage = 1.45;
            int sentID = Add(sent);

            var inbox = MailDB.Open(inboxID);
            // EntryDate defaulted to today's date, with no time part.
            Assert.Equal(new object[] { Mode.Inbox, Internal.External, "Müller " + tag, "Anfrage", DateTime.Now.Date }, new object[] { inbox.Mode, inbox.Internal, inbox.LastName, inbox.Subject, inbox.EntryDate });
            // The inbox display string is "E" and the number padded to six digits, for example 42
            // gives "E000042".
            Assert.Equal("E" + inbox.InboxSentID.ToString("000000"), inbox.DisplayString);
            sent = MailDB.Open(sentID);
            // Postage comes back as stored.
            Assert.Equal(new object[] { Mode.Sent, Internal.Internal, 1.45 }, new object[] { sent.Mode, sent.Internal, sent.Postage });
            // one number series for inbox and sent (EnforceUniqueInboxSentID of the shipped database)
            Assert.Equal(inbox.InboxSentID + 1, sent.InboxSentID);
        }

        [Fact]
        public void NumbersAreUniqueOverInboxAndSentOnlyWhenEnforced()
        {
            // The inbox number; the sent item added next gets the number after it.
            int inbox = MailDB.Open(Add(NewMail(Mode.Inbox, Internal.External, "Nummer", "Eins"))).InboxSentID;
            var sent = MailDB.Open(Add(NewMail(Mode.Sent, Internal.External, "Nummer", "Zwei")));
            // Gives the sent item the inbox item's number.
            sent.InboxSentID = inbox;
            // Refused while numbers must be unique across inbox and sent.
            Assert.Equal(ReturnValue.RecordNotUnique, MailDB.Update(sent));
            try
            {
                // Off: inbox and sent number separately.
                GlobalConfiguration.EnforceUniqueInboxSentID = false;
                // Only inbox items count for the next inbox number: the highest is still the first
                // item's, so the next is one more, though the sent item already holds that same
                // value.
                Assert.Equal(inbox + 1, MailDB.GetNewInboxSentID(Mode.Inbox));
                // The duplicate number is accepted now.
                Assert.Equal(ReturnValue.NoError, MailDB.Update(sent));
            }
            finally { GlobalConfiguration.EnforceUniqueInboxSentID = true; }
        }

        [Fact]
        public void AddWithoutRequiredFieldIsRefused()
        {
            var tag = Unique("T");
            // An empty subject makes the add fail.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, MailDB.AddNew(NewMail(Mode.Inbox, Internal.External, tag, string.Empty)));
            // Nothing with the tag was stored.
            Assert.Empty(List(query: tag));
        }

        [Fact]
        public void EditItem()
        {
            int mailID = Add(NewMail(Mode.Inbox, Internal.External, "Vorher", "Betreff"));
            var item = MailDB.Open(mailID);
            item.LastName = "Nachher";
            item.Resubmission = true;
            item.ResubmissionDate = new DateTime(2030, 1, 15);
            // TimeStamp set before Update, as the dialog does.
            item.TimeStamp = DateTime.Now;
            Assert.Equal(ReturnValue.NoError, MailDB.Update(item));

            item = MailDB.Open(mailID);
            // Name, resubmission flag and date all come back changed.
            Assert.Equal(new object[] { "Nachher", true, new DateTime(2030, 1, 15) }, new object[] { item.LastName, item.Resubmission, item.ResubmissionDate });
        }

        [Fact]
        public void ViewItemWithCopyRecipients()
        {
            int mailID = Add(NewMail(Mode.Inbox, Internal.External, "Ansicht", "Detail"));
            // This NewPerson returns the PersonID directly.
            int zander = NewPerson("Zander"), albers = NewPerson("Albers");
            AddCopyRecipient(mailID, zander);
            AddCopyRecipient(mailID, albers);

            // mnuInboxView_Executed: the item and its copy recipients (by name) for the report
            Assert.Equal("Detail", MailDB.Open(mailID).Subject);
            // The person added second comes first, so related persons are sorted by last name, not
            // by insertion.
            Assert.Equal(new[] { albers, zander }, MailDB.GetRelatedPersonItems(mailID, PersonDB.ListStatus.OnlineItems).Select(p => ((PersonItem)p).PersonID));
            // An ID with no mail gives null rather than throwing.
            Assert.Null(MailDB.Open(int.MaxValue));
        }

        [Fact]
        public void DeleteItemAndDeleteAsCopyRecipient()
        {
            var tag = Unique("T");
            int deleted = Add(NewMail(Mode.Sent, Internal.External, tag, "Weg"));
            int copied = Add(NewMail(Mode.Sent, Internal.External, tag, "Kopie"));
            int person = NewPerson("Kopie" + tag);
            AddCopyRecipient(copied, person);

            // Deleting moves the mail out of the online list; the row stays and is listed under
            // DeletedItems.
            Assert.Equal(ReturnValue.NoError, MailDB.Delete(MailDB.Open(deleted)));
            Assert.Equal(new[] { copied }, List(Mode.Sent, query: tag));
            Assert.Equal(new[] { deleted }, List(Mode.Sent, query: tag, status: MailDB.ListStatus.DeletedItems));
            // in the copy recipient's list only the copy is deleted (CarbonCopyDB.Delete), not the mail
            Assert.Equal(ReturnValue.NoError, CarbonCopyDB.Delete(CarbonCopyDB.Open(copied, person)));
            // The copy recipient's list no longer shows the mail.
            Assert.Empty(List(Mode.Sent, UserMode.CopyRecipient, person, query: tag));
            // The mail itself is still online for everyone else.
            Assert.Equal(new[] { copied }, List(Mode.Sent, query: tag));
        }

        [Fact]
        public void AddDuplicateTakesRecipientAndCopyRecipientsOfOrigin()
        {
            // Postman, recipient and copy recipient of the original mail.
            int postman = NewPerson("Bote"), recipient = NewPerson("Empfang"), copy = NewPerson("Kopie");
            var origin = NewMail(Mode.Inbox, Internal.External, "Original", "Einladung");
            origin.PersonID1 = postman;
            origin.PersonID2 = recipient;
            int originID = Add(origin);
            AddCopyRecipient(originID, copy);
            try
            {
                // Persons on so recipient and copies count; reset to false in finally, not to a
                // saved value.
                GlobalConfiguration.ReferToPerson = true;
                // Init_Duplicate fills the form from the origin; Add_MailItem takes PersonID2 from it, btnApply_Click its copy recipients
                var duplicate = NewMail(Mode.Inbox, Internal.External, "Original", "Einladung");
                duplicate.PersonID1 = postman;
                // The recipient is read back from the stored original.
                duplicate.PersonID2 = MailDB.Open(originID).PersonID2;
                int duplicateID = Add(duplicate);
                // Each copy recipient of the original becomes one of the duplicate too.
                foreach (PersonItem person in MailDB.GetRelatedPersonItems(originID, PersonDB.ListStatus.OnlineItems))
                {
                    AddCopyRecipient(duplicateID, person.PersonID);
                }

                // The duplicate draws its own number on adding.
                Assert.NotEqual(MailDB.Open(originID).InboxSentID, MailDB.Open(duplicateID).InboxSentID);
                Assert.Equal(recipient, MailDB.Open(duplicateID).PersonID2);
                // The duplicate has exactly the original's one copy recipient.
                Assert.Equal(new[] { copy }, MailDB.GetRelatedPersonItems(duplicateID, PersonDB.ListStatus.OnlineItems).Select(p => ((PersonItem)p).PersonID));
            }
            finally { GlobalConfiguration.ReferToPerson = false; }
        }

        [Fact]
        public void AddCorrespondingSentItemClearsResubmissionOfInboxItem()
        {
            var inbox = NewMail(Mode.Inbox, Internal.External, "Bezug", "Angebot");
            inbox.Resubmission = true;
            // Resubmission due today, to be cleared by the reply.
            inbox.ResubmissionDate = DateTime.Now.Date;
            int inboxID = Add(inbox);

            // Init_Corresponding: address and "AW: " subject from the inbox item; btnApply_Click with chkRelatedResubmission
            var sent = NewMail(Mode.Sent, Internal.External, "Bezug", GlobalConfiguration.PrefixRe + ": Angebot");
            // Links the reply to the inbox item.
            sent.RelatedMailID = inboxID;
            int sentID = Add(sent);
            var related = MailDB.Open(inboxID);
            // The test clears the inbox item's resubmission itself with a second Update after
            // adding the reply.
            related.Resubmission = false;
            related.ResubmissionDate = null;
            Assert.Equal(ReturnValue.NoError, MailDB.Update(related));

            // The reply shows the inbox item's display string as its related mail.
            Assert.Equal(MailDB.Open(inboxID).DisplayString, MailDB.Open(sentID).RelatedMailDisplayString);
            Assert.False(MailDB.Open(inboxID).Resubmission);
            Assert.Equal("AW: Angebot", MailDB.Open(sentID).Subject);
        }

        [Fact]
        public void ConvertInboxToSentKeepsNumber()
        {
            var tag = Unique("T");
            var item = MailDB.Open(Add(NewMail(Mode.Inbox, Internal.External, tag, "Falsch eingetragen")));
            // Kept to check that conversion doesn't renumber.
            int number = item.InboxSentID;
            // mnuInboxConvertToSent_Executed with EnforceUniqueInboxSentID
            item.Mode = Mode.Sent;
            // The link to a related mail is dropped on conversion.
            item.RelatedMailID = null;
            item.Remarks = "Berichtigung: In Postausgang konvertieren";
            item.TimeStamp = DateTime.Now;
            Assert.Equal(ReturnValue.NoError, MailDB.Update(item));

            // The inbox list no longer shows it.
            Assert.Empty(List(Mode.Inbox, query: tag));
            Assert.Equal(new[] { item.MailID }, List(Mode.Sent, query: tag));
            // Same number, now shown with "A" as the sent prefix.
            Assert.Equal("A" + number.ToString("000000"), MailDB.Open(item.MailID).DisplayString);
        }

        [Fact]
        public void ConvertSentToInboxWithOwnNumberSeries()
        {
            var tag = Unique("T");
            var sent = NewMail(Mode.Sent, Internal.External, tag, "Falsch eingetragen");
            sent.Postage = 0.85;
            var item = MailDB.Open(Add(sent));
            try
            {
                // Off, so the inbox has its own number series and the converted item needs a new
                // number.
                GlobalConfiguration.EnforceUniqueInboxSentID = false;
                // mnuSentConvertToInbox_Executed without EnforceUniqueInboxSentID
                int newInboxID = MailDB.GetNewInboxSentID(Mode.Inbox);
                item.InboxSentID = newInboxID;
                item.Mode = Mode.Inbox;
                item.RelatedMailID = null;
                // Postage is cleared, since the converted item is an inbox item now.
                item.Postage = null;
                item.TimeStamp = DateTime.Now;
                Assert.Equal(ReturnValue.NoError, MailDB.Update(item));

                item = MailDB.Open(item.MailID);
                // Mode, new number and null postage are all stored.
                Assert.Equal(new object[] { Mode.Inbox, newInboxID, null }, new object[] { item.Mode, item.InboxSentID, item.Postage });
                Assert.Equal(new[] { item.MailID }, List(Mode.Inbox, query: tag));
            }
            finally { GlobalConfiguration.EnforceUniqueInboxSentID = true; }
        }

        [Fact]
        public void ChangePostman()
        {
            int oldPostman = NewPerson("Altbote"), newPostman = NewPerson("Neubote");
            var mail = NewMail(Mode.Inbox, Internal.External, "Zustellung", "Paket");
            mail.PersonID1 = oldPostman;
            // The old postman is the recipient too.
            mail.PersonID2 = oldPostman;
            int mailID = Add(mail);

            // WindowChangePostman.btnApply_Click
            var item = MailDB.Open(mailID);
            item.Remarks = "Berichtigung: Postzusteller ändern";
            // Only the postman changes; the recipient stays the old postman.
            item.PersonID1 = newPostman;
            item.TimeStamp = DateTime.Now;
            Assert.Equal(ReturnValue.NoError, MailDB.Update(item));

            Assert.Equal(newPostman, MailDB.Open(mailID).PersonID1);
            // No search phrase: the new postman is postman of this mail alone.
            Assert.Equal(new[] { mailID }, List(userMode: UserMode.Postman, personID: newPostman));
            // The old postman is still recipient, but the Postman mode reads PersonID1 only, so
            // nothing is listed.
            Assert.Empty(List(userMode: UserMode.Postman, personID: oldPostman));
        }

        [Fact]
        public void HasAccessFollowsUserMode()
        {
            int postman = NewPerson("Zugang1"), recipient = NewPerson("Zugang2"), redirector = NewPerson("Zugang3");
            var mail = NewMail(Mode.Inbox, Internal.External, "Zugang", "Akte");
            mail.PersonID1 = postman;
            mail.PersonID2 = recipient;
            var item = MailDB.Open(Add(mail));
            // A redirection entry makes the third person a redirector of this mail.
            Assert.Equal(ReturnValue.NoError, MailRedirectionDB.AddNew(new MailRedirectionItem { MailID = item.MailID, OrderNo = 1, PersonID1 = redirector, FromPersonID = redirector, ToPersonID = recipient, RedirectionDate = DateTime.Now }));
            // Reopens each person so HasAccess gets a full PersonItem.
            PersonItem Person(int id) => PersonDB.Open(id);

            // Each mode checks its own person field: PersonID1 for Postman, PersonID2 for
            // RecipientSender.
            Assert.True(MailDB.HasAccess(Person(postman), UserMode.Postman, item));
            Assert.False(MailDB.HasAccess(Person(recipient), UserMode.Postman, item));
            Assert.True(MailDB.HasAccess(Person(recipient), UserMode.RecipientSender, item));
            Assert.True(MailDB.HasAccess(Person(redirector), UserMode.Redirector, item));
            // The postman has no AdvancedView flag, so that mode is denied.
            Assert.False(MailDB.HasAccess(Person(postman), UserMode.AdvancedView, item));
            // A person made with the AdvancedView flag gets access in that mode.
            Assert.True(MailDB.HasAccess(PersonDB.Open(NewPerson("Zugang4", advancedView: true)), UserMode.AdvancedView, item));
            // Without a user mode access is denied.
            Assert.False(MailDB.HasAccess(Person(postman), null, item));
            try
            {
                // With the redirection history off the redirector loses access; finally sets it
                // back to true.
                GlobalConfiguration.EnableMailRedirectionHistory = false;
                Assert.False(MailDB.HasAccess(Person(redirector), UserMode.Redirector, item));
            }
            finally { GlobalConfiguration.EnableMailRedirectionHistory = true; }
        }

        [Fact]
        public void AutoArchivingOfInboxSentAndAll()
        {
            // Saved so finally can put it back.
            int months = GlobalConfiguration.MonthsAutoArchiving;
            int person = NewPerson("Archiv"), otherPerson = NewPerson("Archiv2");
            MailItem Old(Mode mode, int? recipient)
            {
                // June 2000, before the cutoff set below.
                var mail = NewMail(mode, Internal.External, "Archiv", "Alt", new DateTime(2000, 6, 1));
                mail.PersonID2 = recipient;
                return mail;
            }
            // Three old mails: an inbox item without recipient, a sent item to the person, and a
            // sent item to someone else.
            int oldInbox = Add(Old(Mode.Inbox, null)), oldSent = Add(Old(Mode.Sent, person)), oldSentOther = Add(Old(Mode.Sent, otherPerson));
            // June 2001 lies after the cutoff, so this mail is never archived.
            int newInbox = Add(NewMail(Mode.Inbox, Internal.External, "Archiv", "Neu", new DateTime(2001, 6, 1)));
            // The person also holds a copy of the old inbox item.
            AddCopyRecipient(oldInbox, person);
            // A local helper that reads a mail's stored StatusID.
            short Status(int mailID) => MailDB.Open(mailID).StatusID;
            try
            {
                // items older than 1 January 2001 only
                GlobalConfiguration.MonthsAutoArchiving = (DateTime.Now.Year - 2001) * 12 + DateTime.Now.Month - 1;

                // Posteingang > AutoArchivierung (without persons: PersonID null)
                Assert.True(MailDB.GetAutoArchivingResult(Mode.Inbox, null) >= 1);
                // Only the old inbox item changed to 3; the old sent items and the new inbox item
                // keep 1.
                Assert.Equal(new short[] { 3, 1, 1, 1 }, new[] { Status(oldInbox), Status(oldSent), Status(oldSentOther), Status(newInbox) });
                // Postausgang > AutoArchivierung of a person: the sent items to the person and the person's copies
                Assert.Equal(1, MailDB.GetAutoArchivingResult(Mode.Sent, person));
                // The person's copy of the old inbox item is archived separately.
                Assert.Equal(1, CarbonCopyDB.GetAutoArchivingResult(Mode.Inbox, person));
                Assert.Equal(new short[] { 3, 1, 3 }, new[] { Status(oldSent), Status(oldSentOther), CarbonCopyDB.Open(oldInbox, person).StatusID });
                // Extras > AutoArchivierung: all items
                Assert.True(MailDB.GetAutoArchivingResult() >= 1);
                // The other person's sent item is archived now; the new inbox item stays at 1.
                Assert.Equal(new short[] { 3, 1 }, new[] { Status(oldSentOther), Status(newInbox) });
            }
            finally { GlobalConfiguration.MonthsAutoArchiving = months; }
        }

        [Fact]
        public void PostageSumsOfListAndPostageCashStatus()
        {
            var tag = Unique("T");
            DateTime day = new DateTime(2006, 7, 3);
            void AddSent(double postage, DateTime entryDate, Status status)
            {
                var mail = NewMail(Mode.Sent, Internal.External, tag, "Porto", entryDate);
                mail.Postage = postage;
                int mailID = Add(mail);
                if (status == Status.Archived) MailDB.Archive(MailDB.Open(mailID));
                if (status == Status.Deleted) MailDB.Delete(MailDB.Open(mailID));
            }
            // The total before the adds, so the later check measures only this test's postage.
            double allBefore = MailDB.GetSumPostage(null, null, null, null, null, string.Empty, string.Empty, false, null, null, null, false, null, null, string.Empty, string.Empty, MailDB.ListStatus.AllItems);
            // Sent postage: 2.5 online on the day, 1.0 archived and 4.0 deleted on the next day,
            // 0.7 online two days later.
            AddSent(2.5, day, Status.Online);
            AddSent(1.0, day.AddDays(1), Status.Archived);
            AddSent(4.0, day.AddDays(1), Status.Deleted);
            AddSent(0.7, day.AddDays(2), Status.Online);
            var inbox = NewMail(Mode.Inbox, Internal.External, tag, "Porto", day);
            // Postage on an inbox item, which the sent sums leave out.
            inbox.Postage = 9;
            Add(inbox);

            // status bar of the sent list (WindowMailList_Init): the list's filter, here with chkAutoArchiving
            Assert.Equal(4.2, MailDB.GetSumPostage(null, null, null, null, null, string.Empty, tag, false, null, null, null, false, null, null, string.Empty, string.Empty, MailDB.ListStatus.OnlineAndArchivedItems), 6);
            // From and to both the first day: only the 2.5 item.
            Assert.Equal(2.5, MailDB.GetSumPostage(null, null, null, null, null, string.Empty, tag, false, null, day, day, false, null, null, string.Empty, string.Empty, MailDB.ListStatus.OnlineAndArchivedItems), 6);
            // "Status Portokasse": all sent items of every status
            Assert.Equal(allBefore + 8.2, MailDB.GetSumPostage(null, null, null, null, null, string.Empty, string.Empty, false, null, null, null, false, null, null, string.Empty, string.Empty, MailDB.ListStatus.AllItems), 6);
            // WindowPostageCashStatusOptions: the period, online and archived
            Assert.Equal(3.5, MailDB.GetSumPostage(day, day.AddDays(1), MailDB.ListStatus.OnlineAndArchivedItems), 6);
        }

        [Fact]
        public void InboxSentStatusReport()
        {
            DateTime day = new DateTime(2007, 5, 2);
            var sent = NewMail(Mode.Sent, Internal.External, "Status", "Bericht", day);
            sent.Postage = 2.2;
            Add(sent);
            // An external and an internal inbox item, both counted as inbox.
            Add(NewMail(Mode.Inbox, Internal.External, "Status", "Bericht", day));
            Add(NewMail(Mode.Inbox, Internal.Internal, "Status", "Bericht", day));
            // Archived on the next day, so it still counts.
            MailDB.Archive(MailDB.Open(Add(NewMail(Mode.Inbox, Internal.External, "Status", "Bericht", day.AddDays(1)))));
            // Deleted on the next day, so it doesn't count.
            MailDB.Delete(MailDB.Open(Add(NewMail(Mode.Sent, Internal.External, "Status", "Bericht", day.AddDays(1)))));

            // WindowInboxSentStatusOptions: one row per day, online and archived items
            var rows = InboxSentStatusDB.GetItems(day, day.AddDays(1), -1);
            // First day: 2 inbox, 1 sent, 2.2 postage; next day: the archived inbox item only, no
            // sent item and 0 postage. Rounding to 6 places removes floating-point noise from the
            // sum.
            Assert.Equal(new object[] { day, 2, 1, 2.2, day.AddDays(1), 1, 0, 0d },
                rows.SelectMany(r => new object[] { r.EntryDate, r.SumInbox, r.SumSent, Math.Round(r.SumPostage, 6) }));
        }

        // WindowMailList.mnuSettingsDatabaseExportMailEditingLog_Executed
        const string ExportMailEditingLog = "SELECT T_MAIL_EDITING_LOG.INBOXSENTID, T_MAIL_EDITING_LOG.SUBTYPE, T_MAIL_EDITING_LOG.INTERNAL, T_REL_MAIL.INBOXSENTID AS REL_INBOXSENTID, T_MEDIUM.TITLE AS MEDIUM, T_MAIL_EDITING_LOG.ENTRYDATE, T_MAIL_EDITING_LOG.SALUTATION, T_MAIL_EDITING_LOG.LASTNAME, T_MAIL_EDITING_LOG.FIRSTNAME, T_MAIL_EDITING_LOG.CONTACTPERSON, T_MAIL_EDITING_LOG.STREET, T_MAIL_EDITING_LOG.DISTRICT, T_MAIL_EDITING_LOG.POSTALCODE, T_MAIL_EDITING_LOG.CITY, T_MAIL_EDITING_LOG.COUNTRY, T_MAIL_EDITING_LOG.SUBJECT, T_MAIL_EDITING_LOG.INTERNALDATE, T_MAIL_EDITING_LOG.ATTACHMENTS, T_MAIL_EDITING_LOG.ATTACHMENTDESC, T_CATEGORY.TITLE AS CATEGORY, T_MAIL_EDITING_LOG.FILING, T_MAIL_EDITING_LOG.PROCESS, T_MAIL_EDITING_LOG.POSTAGE, T_MAIL_EDITING_LOG.RESUBMISSION, T_MAIL_EDITING_LOG.RESUBMISSIONDATE, T_MAIL_EDITING_LOG.REMARKS, T_MAIL_EDITING_LOG.PBOOL01, T_MAIL_EDITING_LOG.PBOOL02, T_MAIL_EDITING_LOG.PBOOL03, T_MAIL_EDITING_LOG.PBOOL04, T_MAIL_EDITING_LOG.PDATE01, T_MAIL_EDITING_LOG.PDATE02, T_MAIL_EDITING_LOG.PDATE03, T_MAIL_EDITING_LOG.PDATE04, T_MAIL_EDITING_LOG.PNUM01, T_MAIL_EDITING_LOG.PNUM02, T_MAIL_EDITING_LOG.PNUM03, T_MAIL_EDITING_LOG.PNUM04, T_MAIL_EDITING_LOG.PTEXT01, T_MAIL_EDITING_LOG.PTEXT02, T_MAIL_EDITING_LOG.PTEXT03, T_MAIL_EDITING_LOG.PTEXT04, T_PERSON1.LASTNAME + ', ' + T_PERSON1.FIRSTNAME AS PERSON1, T_PERSON2.LASTNAME + ', ' + T_PERSON2.FIRSTNAME AS PERSON2, T_MAIL_EDITING_LOG.REDIRECTIONDATE, T_MAIL_EDITING_LOG.CREATED, T_MAIL_EDITING_LOG.STATUSID, T_PERSON3.LASTNAME + ', ' + T_PERSON3.FIRSTNAME AS PERSON3, T_MAIL_EDITING_LOG.TIME_STAMP FROM ((((((T_MAIL_EDITING_LOG INNER JOIN T_MAIL ON T_MAIL_EDITING_LOG.MAILID = T_MAIL.MAILID) LEFT JOIN T_MAIL AS T_REL_MAIL ON T_MAIL_EDITING_LOG.REL_MAILID = T_REL_MAIL.MAILID) LEFT JOIN T_MEDIUM ON T_MAIL_EDITING_LOG.MEDIUMID = T_MEDIUM.MEDIUMID) LEFT JOIN T_CATEGORY ON T_MAIL_EDITING_LOG.CATEGORYID = T_CATEGORY.CATEGORYID) LEFT JOIN T_PERSON AS T_PERSON1 ON T_MAIL_EDITING_LOG.PERSONID1 = T_PERSON1.PERSONID) LEFT JOIN T_PERSON AS T_PERSON2 ON T_MAIL_EDITING_LOG.PERSONID2 = T_PERSON2.PERSONID) LEFT JOIN T_PERSON AS T_PERSON3 ON T_MAIL_EDITING_LOG.PERSONID3 = T_PERSON3.PERSONID WHERE (T_MAIL.STATUSID = 1 OR T_MAIL.STATUSID = 2 OR T_MAIL.STATUSID = 3) ORDER BY T_MAIL_EDITING_LOG.TIME_STAMP";

        [Fact]
        public void AddAndEditAreLoggedAndExported()
        {
            var tag = Unique("T");
            int editor = NewPerson("Bearbeiter" + tag);
            var mail = NewMail(Mode.Inbox, Internal.External, tag, "Erste Fassung");
            // The editor is both postman and recipient.
            mail.PersonID1 = mail.PersonID2 = editor;
            int mailID = Add(mail);
            // Picks this test's log rows by their last name, which is the tag, as subject and
            // PERSON3, the editor formatted "last name, first name" by the query.
            string[] Logged() => SqlManager.GetDataTable(ExportMailEditingLog).Rows.Cast<DataRow>().Where(r => r["LASTNAME"].ToString() == tag)
                .Select(r => r["SUBJECT"] + "|" + r["PERSON3"]).ToArray();
            try
            {
                // With persons on, an editor is required; reset to false in finally.
                GlobalConfiguration.ReferToPerson = true;
                // Add_MailEditingLogItem after adding and after editing: the stored item, editor UserConfiguration.PersonID
                Assert.Equal(ReturnValue.NoError, MailEditingLogDB.AddNewFromMailItem(MailDB.Open(mailID), editor));
                var item = MailDB.Open(mailID);
                item.Subject = "Zweite Fassung";
                Assert.Equal(ReturnValue.NoError, MailDB.Update(item));
                // The second entry holds the changed subject.
                Assert.Equal(ReturnValue.NoError, MailEditingLogDB.AddNewFromMailItem(MailDB.Open(mailID), editor));
                // with persons the editor is required
                Assert.Equal(ReturnValue.RequiredFieldEmpty, MailEditingLogDB.AddNewFromMailItem(item, null));
            }
            finally { GlobalConfiguration.ReferToPerson = false; }

            // The first name is the one NewPerson always sets.
            string editorName = "Bearbeiter" + tag + ", Erika";
            // Rows come in TIME_STAMP order, so the first version is listed before the second.
            Assert.Equal(new[] { "Erste Fassung|" + editorName, "Zweite Fassung|" + editorName }, Logged());
            // the export leaves out deleted items
            MailDB.Delete(MailDB.Open(mailID));
            // Neither log entry is exported any more.
            Assert.Empty(Logged());
        }
    }
}
