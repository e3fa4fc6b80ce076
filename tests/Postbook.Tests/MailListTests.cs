/*
 * Checks the main window's mail list filters by calling MailDB.GetItems3 through the helper List,
 * whose defaults give an unfiltered list of online items with every column on. Each test adds
 * mails marked with a fresh tag from Unique and passes that tag as the search phrase, so a result
 * holds only that test's rows and can be compared in exact order. The "Postbook" collection makes
 * xUnit run these tests one at a time with the other classes in it, which also change
 * GlobalConfiguration statics and share the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Postbook.Configuration;
using Postbook.Definitions;
using Xunit;
using static Postbook.Tests.MailTests;
using static Postbook.Tests.PostbookDatabase;

namespace Postbook.Tests
{
    /// <summary>The filters of the main window's mail list: MailDB.GetItems3 with the arguments WindowMailList_Init passes.</summary>
    [Collection("Postbook")]
    public class MailListTests
    {
        // WindowMailList_Init after "Filter zurücksetzen": no filter, OnlineItems, default sort, GlobalConfiguration.ItemsMax; every column shown
        internal static List<int> List(Mode mode = Mode.Inbox, UserMode? userMode = null, int? personID = null, Internal? internal_ = null,
            int? categoryID = null, short? priority = null, string friendlyID = "", string query = "", bool extendedSearch = false,
            DateTime? from = null, DateTime? to = null, bool resubmissionOnly = false, bool? pbool01 = null, string ptext01 = "",
            MailDB.ListStatus status = MailDB.ListStatus.OnlineItems, MailDB.SortCriterion? sort = null, bool descend = false, int itemsMax = -1)
        {
            // Held as object so that SetValue changes this one instance even if
            // GetItems3ColumnInfo is a value type; a typed local would be boxed afresh on each
            // call and the changes lost. The cast in the call below unboxes the filled values.
            object columns = new GetItems3ColumnInfo();
            // Turns on every public field by reflection without naming each one; a field that
            // can't take a bool makes SetValue throw.
            foreach (var field in typeof(GetItems3ColumnInfo).GetFields()) field.SetValue(columns, true);
            // The arguments are positional in GetItems3's order; the nulls and string.Empty fill
            // places that this helper doesn't expose.
            DataTable items = MailDB.GetItems3(mode, userMode, personID, internal_, categoryID, priority, friendlyID, query, extendedSearch, null,
                from, to, resubmissionOnly, pbool01, null, ptext01, string.Empty, status, sort, descend, itemsMax, (GetItems3ColumnInfo)columns);
            // A null table fails here rather than as a NullReferenceException in the projection
            // below.
            Assert.NotNull(items);
            // Keeps the table's row order, so callers can assert the sort and not only which mails
            // came back.
            return items.Rows.Cast<DataRow>().Select(row => Convert.ToInt32(row["MAILID"])).ToList();
        }

        [Fact]
        public void FilterByModeAndSearchPhrase()
        {
            var tag = Unique("T");
            // The tag sits in the subject, where a plain search looks.
            int inbox = Add(NewMail(Mode.Inbox, Internal.External, "Meier", "Rechnung " + tag));
            int sent = Add(NewMail(Mode.Sent, Internal.External, "Meier", "Mahnung " + tag));
            // This subject lacks the tag, which goes only into the remarks, so only the extended
            // search can find this mail.
            var remark = NewMail(Mode.Inbox, Internal.External, "Krause", "Brief");
            remark.Remarks = "Notiz " + tag;
            int inRemarks = Add(remark);

            // Mode.Inbox keeps the sent mail out, and the plain search skips remarks, so only the
            // first mail matches.
            Assert.Equal(new[] { inbox }, List(Mode.Inbox, query: tag));
            // A lower-case word with an asterisk in place of the space still finds the sent
            // subject, so the search is expected to ignore case and treat the asterisk as a
            // wildcard.
            Assert.Equal(new[] { sent }, List(Mode.Sent, query: "mahnung*" + tag));
            // Extended search adds the mail whose tag is only in its remarks; both IDs come in
            // insertion order.
            Assert.Equal(new[] { inbox, inRemarks }, List(Mode.Inbox, query: tag, extendedSearch: true));
        }

        [Fact]
        public void FilterByFriendlyID()
        {
            var tag = Unique("T");
            // The tag is the last name here, and the query below matches it, so both mails are in
            // play.
            var first = MailDB.Open(Add(NewMail(Mode.Inbox, Internal.External, tag, "Nummer")));
            // A second mail whose number follows the first, so a shortened number can match both.
            Add(NewMail(Mode.Inbox, Internal.External, tag, "Nummer"));
            // the window takes the prefix "E" off the entered "E000123" and passes "000123"; a beginning finds all numbers that start with it
            string digits = first.InboxSentID.ToString("000000");
            Assert.Equal(new[] { first.MailID }, List(friendlyID: digits, query: tag));
            // The first five digits are often shared with the second mail's number, so only
            // Contains is asserted.
            Assert.Contains(first.MailID, List(friendlyID: digits.Substring(0, 5), query: tag));
            // A value that isn't digits gives an empty list, not an error.
            Assert.Empty(List(friendlyID: "X12", query: tag));
        }

        [Fact]
        public void FilterByEntryDateRangeAndResubmission()
        {
            var tag = Unique("T");
            DateTime day = new DateTime(2005, 3, 10);
            // Three mails on consecutive days around a fixed day, to test each bound of the date
            // filter.
            int before = Add(NewMail(Mode.Inbox, Internal.External, tag, "Datum", day.AddDays(-1)));
            var onDay = NewMail(Mode.Inbox, Internal.External, tag, "Datum", day);
            // Only the middle mail is set for resubmission, with a date a week later.
            onDay.Resubmission = true;
            onDay.ResubmissionDate = day.AddDays(7);
            int on = Add(onDay);
            int after = Add(NewMail(Mode.Inbox, Internal.External, tag, "Datum", day.AddDays(1)));

            // with chkAutoArchiving (OnlineAndArchivedItems): items of 2005 may have been archived
            var all = MailDB.ListStatus.OnlineAndArchivedItems;
            // From and to both equal the day and both bounds are inclusive, so only that day's
            // mail remains.
            Assert.Equal(new[] { on }, List(query: tag, from: day, to: day, status: all));
            // With only a lower bound, the day itself and the one after match.
            Assert.Equal(new[] { on, after }, List(query: tag, from: day, status: all));
            // With only an upper bound, the day before and the day itself match.
            Assert.Equal(new[] { before, on }, List(query: tag, to: day, status: all));
            // The resubmission filter finds the flagged mail even though its resubmission date
            // lies outside any range given here.
            Assert.Equal(new[] { on }, List(query: tag, resubmissionOnly: true, status: all));
        }

        [Fact]
        public void FilterByInternalCategoryPriorityAndProperties()
        {
            var tag = Unique("T");
            // The category carries Priority 1, which the priority filter below is expected to
            // follow.
            var category = new CategoryItem { Title = "Kategorie " + tag, CategoryCode = tag, Priority = 1 };
            Assert.Equal(ReturnValue.NoError, CategoryDB.AddNew(category));
            // Picks the category just added; this relies on no other category being added in
            // between.
            int categoryID = CategoryDB.GetLatestCategoryID();
            var urgent = NewMail(Mode.Sent, Internal.Internal, tag, "Eilig");
            urgent.CategoryID = categoryID;
            urgent.PropertyBoolean01 = true;
            urgent.PropertyText01 = "Projekt Nord";
            int withAll = Add(urgent);
            int plain = Add(NewMail(Mode.Sent, Internal.External, tag, "Normal"));

            // The Internal filter separates the two sent mails.
            Assert.Equal(new[] { withAll }, List(Mode.Sent, internal_: Internal.Internal, query: tag));
            Assert.Equal(new[] { plain }, List(Mode.Sent, internal_: Internal.External, query: tag));
            Assert.Equal(new[] { withAll }, List(Mode.Sent, categoryID: categoryID, query: tag));
            // The mail has no priority of its own, only a category with Priority 1, so the filter
            // is expected to read the priority through the category.
            Assert.Equal(new[] { withAll }, List(Mode.Sent, priority: 1, query: tag));
            // pbool01 false matches the plain mail, whose PropertyBoolean01 was never set to true.
            Assert.Equal(new[] { plain }, List(Mode.Sent, pbool01: false, query: tag));
            // "Projekt" is only the start of the stored text, so ptext01 matches a part of the
            // value.
            Assert.Equal(new[] { withAll }, List(Mode.Sent, ptext01: "Projekt", query: tag));
        }

        [Fact]
        public void FilterByUserModeOfPerson()
        {
            var tag = Unique("T");
            // One person per role, each name made distinct by the tag.
            int postman = NewPerson("Modus1" + tag), recipient = NewPerson("Modus2" + tag), copy = NewPerson("Modus3" + tag), redirector = NewPerson("Modus4" + tag);
            var mail = NewMail(Mode.Inbox, Internal.External, tag, "Modus");
            mail.PersonID1 = postman;
            mail.PersonID2 = recipient;
            int mailID = Add(mail);
            AddCopyRecipient(mailID, copy);
            // A redirection entry gives the fourth person the redirector role for this mail.
            Assert.Equal(ReturnValue.NoError, MailRedirectionDB.AddNew(new MailRedirectionItem { MailID = mailID, OrderNo = 1, PersonID1 = redirector, FromPersonID = redirector, ToPersonID = recipient, RedirectionDate = DateTime.Now }));

            // radUserMode1..5 with the user's agency person
            Assert.Equal(new[] { mailID }, List(userMode: UserMode.Postman, personID: postman, query: tag));
            // The Postman mode looks at PersonID1 only, so the recipient doesn't get the mail this
            // way.
            Assert.Empty(List(userMode: UserMode.Postman, personID: recipient, query: tag));
            Assert.Equal(new[] { mailID }, List(userMode: UserMode.RecipientSender, personID: recipient, query: tag));
            Assert.Equal(new[] { mailID }, List(userMode: UserMode.CopyRecipient, personID: copy, query: tag));
            // The copy mode looks at copy recipients only, so the mail's own recipient is left
            // out.
            Assert.Empty(List(userMode: UserMode.CopyRecipient, personID: recipient, query: tag));
            Assert.Equal(new[] { mailID }, List(userMode: UserMode.Redirector, personID: redirector, query: tag));
            // AdvancedView with the copy recipient's ID still returns the mail.
            Assert.Equal(new[] { mailID }, List(userMode: UserMode.AdvancedView, personID: copy, query: tag));
        }

        [Fact]
        public void ArchivedCopyLeavesOnlyTheCopyRecipientsOnlineList()
        {
            // Saved so the finally block can put the setting back.
            int months = GlobalConfiguration.MonthsAutoArchiving;
            var tag = Unique("T");
            int copy = NewPerson("Kopie" + tag);
            // An entry date in 2000 lies before the archiving cutoff set below.
            int mailID = Add(NewMail(Mode.Inbox, Internal.External, tag, "Kopie", new DateTime(2000, 6, 1)));
            AddCopyRecipient(mailID, copy);
            try
            {
                // Posteingang > AutoArchivierung in user mode "Kopieempfänger": the copy is archived, the mail stays online
                GlobalConfiguration.MonthsAutoArchiving = (DateTime.Now.Year - 2001) * 12 + DateTime.Now.Month - 1;
                // Exactly one copy row is archived: this person's copy of this mail.
                Assert.Equal(1, CarbonCopyDB.GetAutoArchivingResult(Mode.Inbox, copy));
            }
            finally { GlobalConfiguration.MonthsAutoArchiving = months; }
            // The default list still shows the mail, since only the copy changed status.
            Assert.Equal(new[] { mailID }, List(query: tag));
            // The copy recipient's online list no longer holds it.
            Assert.Empty(List(userMode: UserMode.CopyRecipient, personID: copy, query: tag));
            // Asking for archived items brings it back for that copy recipient.
            Assert.Equal(new[] { mailID }, List(userMode: UserMode.CopyRecipient, personID: copy, query: tag, status: MailDB.ListStatus.ArchivedItems));
        }

        [Fact]
        public void ListStatusSortAndItemsMax()
        {
            var tag = Unique("T");
            // The letters before the tag make insertion order (B, C, A) differ from name order.
            int b = Add(NewMail(Mode.Inbox, Internal.External, "B" + tag, "Liste"));
            int c = Add(NewMail(Mode.Inbox, Internal.External, "C" + tag, "Liste"));
            int a = Add(NewMail(Mode.Inbox, Internal.External, "A" + tag, "Liste"));
            int archived = Add(NewMail(Mode.Inbox, Internal.External, "D" + tag, "Liste"));
            // The fourth mail is archived, so it leaves the online list.
            MailDB.Archive(MailDB.Open(archived));

            // The default sort keeps insertion order and drops the archived mail.
            Assert.Equal(new[] { b, c, a }, List(query: tag));
            // chkAutoArchiving shows archived items too
            Assert.Equal(new[] { b, c, a, archived }, List(query: tag, status: MailDB.ListStatus.OnlineAndArchivedItems));
            // ArchivedItems returns the archived mail alone.
            Assert.Equal(new[] { archived }, List(query: tag, status: MailDB.ListStatus.ArchivedItems));
            // ItemsMax keeps the newest items; chkOrderDesc turns the order round
            Assert.Equal(new[] { c, a }, List(query: tag, itemsMax: 2));
            Assert.Equal(new[] { a, c, b }, List(query: tag, descend: true));
            // Sorting by last name follows the A, B, C letters.
            Assert.Equal(new[] { a, b, c }, List(query: tag, sort: MailDB.SortCriterion.LastName));
        }

        [Fact]
        public void PrintListHasTheItemsOfTheList()
        {
            var tag = Unique("T");
            // Two sent mails, the second added after the first.
            int first = Add(NewMail(Mode.Sent, Internal.External, tag, "Druck"));
            int second = Add(NewMail(Mode.Sent, Internal.External, tag, "Druck"));
            // mnuFilePrintExport_Executed: MailDB.GetItems2 with the list's filter
            var items = MailDB.GetItems2(Mode.Sent, null, null, null, null, null, string.Empty, tag, false, null, null, null, false, null, null,
                string.Empty, string.Empty, MailDB.ListStatus.OnlineItems, null, true, -1);
            // The true argument sets descending order for GetItems2, so the later mail comes
            // first.
            Assert.Equal(new[] { second, first }, items.Select(item => item.MailID));
            // The print list matches the window's list with the same filter, item for item and in
            // the same order.
            Assert.Equal(List(Mode.Sent, query: tag, descend: true), items.Select(item => item.MailID));
        }
    }
}
