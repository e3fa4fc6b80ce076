/*
 * Exercises the master data stores (categories, media, postage, postage cash charges, preset
 * subjects, preset mails, preset values, lookup lists and clients) against the shared test
 * database, each test adding its own records through the static DB classes, then reading, updating
 * and deleting them. Most tests check the ReturnValue codes for missing required fields,
 * duplicates and records still in use. Because other tests write to the same database, sums and
 * counts are compared as differences from a baseline or with at-least checks rather than absolute
 * values. The Postbook collection attribute makes xUnit run these tests one at a time, so the
 * GetLatest…ID calls see the record just added.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Postbook.Configuration;
using Postbook.Definitions;
using Xunit;
using static Postbook.Tests.PostbookDatabase;

namespace Postbook.Tests
{
    /// <summary>
    /// The master data windows: WindowCategory, WindowMedium, WindowPostage, WindowPostageCashCharge (+ cash status sums),
    /// WindowPresetSubject, WindowPresetMail, WindowPresetValue, the lists WindowAddress/WindowPerson read, WindowClient.
    /// </summary>
    [Collection("Postbook")]
    public class MasterDataTests
    {

        [Fact]
        public void Categories_AddEditDelete()
        {
            // The title must be new to the shared database for the first AddNew to succeed; the
            // code is the same text upper-cased, so it is new as well.
            string title = Unique("Rechnung");
            Assert.Equal(ReturnValue.NoError, CategoryDB.AddNew(new CategoryItem { Title = title, CategoryCode = title.ToUpperInvariant(), Priority = 2 }));
            var c = (CategoryItem)CategoryDB.GetItems().Single(i => ((CategoryItem)i).Title == title);
            // The latest category ID is the one just inserted only because no other test in the
            // collection runs at the same time.
            Assert.Equal(c.CategoryID, CategoryDB.GetLatestCategoryID());
            // PriorityTitle joins the number and its label, so priority 2 reads back as the text
            // asserted here.
            Assert.Equal("2 - hoch", c.PriorityTitle);

            // Changing only the priority checks that Update writes the field and that Open reads
            // it back from the store, not from the edited object.
            c.Priority = 5;
            Assert.Equal(ReturnValue.NoError, CategoryDB.Update(c));
            Assert.Equal(5, CategoryDB.Open(c.CategoryID).Priority);

            Assert.Equal(ReturnValue.NoError, CategoryDB.Delete(c));
            Assert.Null(CategoryDB.Open(c.CategoryID));
        }

        [Fact]
        public void Categories_RequireTitleCodePriorityAndUniqueness()
        {
            string title = Unique("Vertrag");
            // No Priority is set, so it keeps its default of zero, which counts as an empty
            // required field even though title and code are present.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, CategoryDB.AddNew(new CategoryItem { Title = title, CategoryCode = "V" }));
            Assert.Equal(ReturnValue.NoError, CategoryDB.AddNew(new CategoryItem { Title = title, CategoryCode = title + "C", Priority = 3 }));
            // Same title with a fresh code is refused, so titles are unique on their own.
            Assert.Equal(ReturnValue.RecordNotUnique, CategoryDB.AddNew(new CategoryItem { Title = title, CategoryCode = Unique("X"), Priority = 3 }));
            // Fresh title with the code from the record above is refused, so codes are unique
            // independently of titles.
            Assert.Equal(ReturnValue.RecordNotUnique, CategoryDB.AddNew(new CategoryItem { Title = Unique("Y"), CategoryCode = title + "C", Priority = 3 }));
        }

        [Fact]
        public void Media_AddEditDelete_AndUniqueness()
        {
            string title = Unique("Fax");
            Assert.Equal(ReturnValue.NoError, MediumDB.AddNew(new MediumItem { Title = title, MediumCode = title + "C" }));
            // Reopening by the latest ID gives the stored item, whose ID is compared with the list
            // entries below.
            MediumItem m = MediumDB.Open(MediumDB.GetLatestMediumID());
            Assert.Contains(MediumDB.GetItems(), i => i.ID == m.ID);

            m.MediumCode = title + "D";
            Assert.Equal(ReturnValue.NoError, MediumDB.Update(m));
            Assert.Equal(title + "D", MediumDB.Open(m.MediumID).MediumCode);
            // Uniqueness is checked against the updated code, not the code the medium was created
            // with.
            Assert.Equal(ReturnValue.RecordNotUnique, MediumDB.AddNew(new MediumItem { Title = Unique("Z"), MediumCode = title + "D" }));
            // A medium without a MediumCode is refused even though it has a title.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, MediumDB.AddNew(new MediumItem { Title = Unique("Z") }));

            Assert.Equal(ReturnValue.NoError, MediumDB.Delete(m));
            Assert.Null(MediumDB.Open(m.MediumID));
        }

        [Fact]
        public void CategoryAndMedium_InUseByALiveMail_CannotBeDeleted()
        {
            string title = Unique("InUse");
            // Category and medium share one title and code; neither AddNew result is checked, so a
            // failure here only shows up in the later asserts.
            CategoryDB.AddNew(new CategoryItem { Title = title, CategoryCode = title, Priority = 1 });
            MediumDB.AddNew(new MediumItem { Title = title, MediumCode = title });
            CategoryItem c = CategoryDB.Open(CategoryDB.GetLatestCategoryID());
            MediumItem m = MediumDB.Open(MediumDB.GetLatestMediumID());
            var mail = MailTests.NewMail(Mode.Inbox, Internal.External, title, title);
            mail.CategoryID = c.CategoryID;
            mail.MediumID = m.MediumID;
            // The mail is reopened from the ID that MailTests.Add returns, so MailDB.Delete below
            // gets the stored item.
            mail = MailDB.Open(MailTests.Add(mail));

            // While a mail still references them, both deletes are refused with ProcessingDenied
            // rather than removing the reference.
            Assert.Equal(ReturnValue.ProcessingDenied, CategoryDB.Delete(c));
            Assert.Equal(ReturnValue.ProcessingDenied, MediumDB.Delete(m));

            // Order matters: the mail must go first, after which the category and the medium are
            // no longer in use and can be deleted.
            Assert.Equal(ReturnValue.NoError, MailDB.Delete(mail));
            Assert.Equal(ReturnValue.NoError, CategoryDB.Delete(c));
            Assert.Equal(ReturnValue.NoError, MediumDB.Delete(m));
        }

        [Fact]
        public void Postage_AddEditDelete_AndRules()
        {
            string title = Unique("Brief");
            // Postage is a decimal amount per title; 0.85 must then show up in the plain list of
            // amounts that GetPostages returns.
            Assert.Equal(ReturnValue.NoError, PostageDB.AddNew(new PostageItem { Title = title, Postage = 0.85 }));
            PostageItem p = PostageDB.Open(PostageDB.GetLatestPostageID());
            Assert.Equal(0.85, p.Postage);
            Assert.Contains(0.85, PostageDB.GetPostages());

            p.Postage = 1.6;
            Assert.Equal(ReturnValue.NoError, PostageDB.Update(p));
            // WindowPostage.dataGrid1_Init: GetItems(), by title
            Assert.Equal(1.6, PostageDB.GetItems().Cast<PostageItem>().Single(i => i.Title == title).Postage);

            // A repeated title is refused even with a different amount.
            Assert.Equal(ReturnValue.RecordNotUnique, PostageDB.AddNew(new PostageItem { Title = title, Postage = 2 }));
            // An item with a title but no Postage value is refused as incomplete.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, PostageDB.AddNew(new PostageItem { Title = Unique("Null") }));

            Assert.Equal(ReturnValue.NoError, PostageDB.Delete(p));
            Assert.Null(PostageDB.Open(p.PostageID));
        }

        [Fact]
        public void PostageCashCharges_AddEditDelete_AndRules()
        {
            string remark = Unique("Aufladung");
            // The entry date carries a time of day, which the store drops.
            Assert.Equal(ReturnValue.NoError, PostageCashChargeDB.AddNew(new PostageCashChargeItem { EntryDate = new DateTime(2021, 3, 4, 15, 30, 0), Amount = 50, Remarks = remark }));
            // The remark is the only unique field of a charge, so it is used to find the new
            // record in the full list.
            PostageCashChargeItem c = PostageCashChargeDB.GetItems().Single(i => i.Remarks == remark);
            Assert.Equal(c.PostageCashChargeID, PostageCashChargeDB.GetLatestPostageCashChargeID());
            // Only the date part comes back: the time set above is not kept.
            Assert.Equal(new DateTime(2021, 3, 4), c.EntryDate);

            c.Amount = 75.5;
            Assert.Equal(ReturnValue.NoError, PostageCashChargeDB.Update(c));
            Assert.Equal(75.5, PostageCashChargeDB.Open(c.PostageCashChargeID).Amount);

            // A charge without an EntryDate is refused.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, PostageCashChargeDB.AddNew(new PostageCashChargeItem { Amount = 10 }));
            // A charge without an Amount is refused, even with today as its date.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, PostageCashChargeDB.AddNew(new PostageCashChargeItem { EntryDate = DateTime.Today }));

            Assert.Equal(ReturnValue.NoError, PostageCashChargeDB.Delete(c));
            Assert.Null(PostageCashChargeDB.Open(c.PostageCashChargeID));
        }

        [Fact]
        public void PostageCashStatus_SumsChargesBeforeAndInThePeriod()
        {
            // WindowPostageCashStatusOptions: before = sum(null, from - 1 day), in period = sum(from, to)
            DateTime from = new DateTime(1990, 3, 15), to = new DateTime(1990, 3, 31);
            // Baselines before adding anything, since charges from other tests may already fall in
            // these ranges; the asserts compare differences.
            double before0 = PostageCashChargeDB.GetSumPostageCashCharge(null, from.AddDays(-1));
            // Both bounds are inclusive days, as the asserts below show.
            double period0 = PostageCashChargeDB.GetSumPostageCashCharge(from, to);
            // Without arguments the sum covers all charges.
            double all0 = PostageCashChargeDB.GetSumPostageCashCharge();

            // One charge per case: the day before from (counts as before), on from (in period),
            // late in the evening of to (still in period), and the day after to (in neither
            // range).
            PostageCashChargeDB.AddNew(new PostageCashChargeItem { EntryDate = new DateTime(1990, 3, 14), Amount = 10 });
            PostageCashChargeDB.AddNew(new PostageCashChargeItem { EntryDate = from, Amount = 5 });
            PostageCashChargeDB.AddNew(new PostageCashChargeItem { EntryDate = new DateTime(1990, 3, 31, 18, 0, 0), Amount = 2.5 });
            PostageCashChargeDB.AddNew(new PostageCashChargeItem { EntryDate = to.AddDays(1), Amount = 100 });

            // Only the charge of the day before from is added to the before sum: 10.
            Assert.Equal(10, PostageCashChargeDB.GetSumPostageCashCharge(null, from.AddDays(-1)) - before0, 6);
            // In period: 5 on from plus 2.5 at evening on to gives 7.5, so the upper bound covers
            // the whole last day.
            Assert.Equal(7.5, PostageCashChargeDB.GetSumPostageCashCharge(from, to) - period0, 6);
            // The total takes all four charges: 10 + 5 + 2.5 + 100 = 117.5; the last argument 6
            // lets xUnit compare the doubles to six decimal places.
            Assert.Equal(117.5, PostageCashChargeDB.GetSumPostageCashCharge() - all0, 6);
        }

        [Fact]
        public void PresetSubjects_AddEditDeleteAndFilter()
        {
            string tag = Unique("Betreff");
            // The tag keeps the subject unique across runs; the leading word is fixed text.
            Assert.Equal(ReturnValue.NoError, PresetSubjectDB.AddNew(new PresetSubjectItem { Subject = "Mahnung " + tag }));
            PresetSubjectItem s = PresetSubjectDB.Open(PresetSubjectDB.GetLatestPresetSubjectID());
            // The exact same subject is refused as a duplicate.
            Assert.Equal(ReturnValue.RecordNotUnique, PresetSubjectDB.AddNew(new PresetSubjectItem { Subject = "Mahnung " + tag }));
            // An empty subject counts as missing.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, PresetSubjectDB.AddNew(new PresetSubjectItem { Subject = "" }));

            s.Subject = "Kündigung " + tag;
            Assert.Equal(ReturnValue.NoError, PresetSubjectDB.Update(s));
            // WindowPresetSubject.dataGrid1_Init: GetItems(filter text, false)
            Assert.Equal(s.ID, Assert.Single(PresetSubjectDB.GetItems("künd*" + tag, false)).ID);
            // The bare tag also matches, though it sits after the first word, so the count filter
            // finds text inside the subject.
            Assert.Equal(1, PresetSubjectDB.GetItemsCount(tag, false));

            Assert.Equal(ReturnValue.NoError, PresetSubjectDB.Delete(s));
            // After the delete the same filter finds nothing, so presets are removed, not hidden.
            Assert.Equal(0, PresetSubjectDB.GetItemsCount(tag, false));
        }

        /// <summary>
        /// Builds and stores a sent, external preset mail with enough fields filled for AddNew to
        /// accept it; the caller picks the subject and the TimeStamp, which drives the age-based
        /// deletion.
        /// </summary>
        static PresetMailItem AddPresetMail(string subject, DateTime timeStamp)
        {
            // InternalDate and PropertyNumber01 are set so the test below can check that non-text
            // fields survive the round trip.
            var p = new PresetMailItem { Mode = Mode.Sent, Internal = Internal.External, LastName = "Vorlage", Street = "Weg 2", PostalCode = "1010",
                City = "Wien", Subject = subject, InternalDate = new DateTime(2024, 1, 2), PropertyNumber01 = 3, TimeStamp = timeStamp };
            // Callers read p.UID afterwards, so the tests depend on AddNew having filled it into
            // this object.
            Assert.Equal(ReturnValue.NoError, PresetMailDB.AddNew(p));
            return p;
        }

        [Fact]
        public void PresetMail_OpensByNumberOrByUID()
        {
            string subject = Unique("Antrag");
            PresetMailItem p = AddPresetMail(subject, DateTime.Now);

            // WindowPresetMail.btnOK_Click: 32 characters -> Open(new Guid(text)), 6 digits -> Open(int)
            PresetMailItem byUid = PresetMailDB.Open(new Guid(p.UID.ToString("N")));
            Assert.Equal(subject, byUid.Subject);
            Assert.Equal(Mode.Sent, byUid.Mode);
            Assert.Equal(new DateTime(2024, 1, 2), byUid.InternalDate);
            Assert.Equal(3, byUid.PropertyNumber01);
            // The ID is formatted to six digits and parsed back, as typed into the window: 42
            // becomes "000042" and opens preset 42.
            PresetMailItem byNumber = PresetMailDB.Open(int.Parse(byUid.PresetMailID.ToString("000000")));
            Assert.Equal(p.UID, byNumber.UID);
            // A random GUID matches no preset, so Open returns null instead of throwing.
            Assert.Null(PresetMailDB.Open(Guid.NewGuid()));

            // An item with only mode and last name lacks required fields set by AddPresetMail and
            // is refused.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, PresetMailDB.AddNew(new PresetMailItem { Mode = Mode.Sent, LastName = "X" }));
        }

        [Fact]
        public void PresetMail_WindowDeletesPresetsOlderThanTheSetMonths()
        {
            // The old preset is stamped two days beyond the configured number of months, so it is
            // past the cut-off; the recent one is a day old.
            PresetMailItem old = AddPresetMail(Unique("Alt"), DateTime.Now.AddMonths(-GlobalConfiguration.MonthsAutoDeletingPresetMail).AddDays(-2));
            PresetMailItem recent = AddPresetMail(Unique("Neu"), DateTime.Now.AddDays(-1));

            // At least one, because stale presets left by other tests may be deleted in the same
            // call.
            Assert.True(PresetMailDB.GetAutoDeletingResult() >= 1);

            // The old preset is gone and the recent one stays, so deletion goes by TimeStamp age.
            Assert.Null(PresetMailDB.Open(old.UID));
            Assert.NotNull(PresetMailDB.Open(recent.UID));
        }

        [Fact]
        public void PresetValues_AddEditDeletePerPreset()
        {
            // WindowPresetValue: the preset chosen in BoxPreset_cboPreset (PresetDB.GetItems) gives PresetID
            var presets = PresetDB.GetItems().Cast<PresetItem>().ToList();
            // The test relies on the seeded presets being listed in order with this title first;
            // the first two IDs are used as two separate presets.
            Assert.Equal("AddressPropertyText01", presets[0].Title);
            short text01 = presets[0].PresetID, text02 = presets[1].PresetID;
            string value = Unique("Kunde");

            Assert.Equal(ReturnValue.NoError, PresetValueDB.AddNew(new PresetValueItem { PresetID = text01, StringValue = value }));
            PresetValueItem v = PresetValueDB.Open(PresetValueDB.GetLatestPresetValueID());
            // The same value twice under one preset is refused.
            Assert.Equal(ReturnValue.RecordNotUnique, PresetValueDB.AddNew(new PresetValueItem { PresetID = text01, StringValue = value }));
            // The same value under a different preset is accepted, so uniqueness is per preset.
            Assert.Equal(ReturnValue.NoError, PresetValueDB.AddNew(new PresetValueItem { PresetID = text02, StringValue = value }));
            // A value with no PresetID is refused.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, PresetValueDB.AddNew(new PresetValueItem { StringValue = Unique("Ohne") }));

            // the drop-down lists of WindowAddress read the values by the preset's title
            Assert.Contains(PresetValueDB.GetItems("AddressPropertyText01"), i => i.StringValue == value);
            // Values can also be listed by the numeric preset ID; both lookups must find the new
            // value.
            Assert.Contains(PresetValueDB.GetItems(text01), i => i.PresetValueID == v.PresetValueID);

            v.StringValue = value + "X";
            Assert.Equal(ReturnValue.NoError, PresetValueDB.Update(v));
            Assert.Equal(value + "X", PresetValueDB.Open(v.PresetValueID).StringValue);
            // Count taken just before the delete so the check holds whatever other values the
            // preset already has.
            int count = PresetValueDB.GetItemsCount(text01);
            Assert.Equal(ReturnValue.NoError, PresetValueDB.Delete(v));
            Assert.Equal(count - 1, PresetValueDB.GetItemsCount(text01));
        }

        [Fact]
        public void LookupLists_AsTheWindowsFillTheirDropDowns()
        {
            // WindowAddress: salutations by ORDERNO, countries by title
            var salutations = SalutationDB.GetItems().Cast<SalutationItem>().ToList();
            // Only the first three entries are checked, so further salutations may follow.
            Assert.Equal(new[] { "Herr", "Frau", "Familie" }, salutations.Take(3).Select(s => s.Title));
            // the entries show (and WindowAddress stores as the salutation) DisplayString, cut at the program's setting
            // DisplayStringLengthMax (Postbook.exe.config; the test host reads its own config file)
            string max = XDocument.Load(typeof(Common).Assembly.Location + ".config").Descendants("add")
                .Single(e => (string)e.Attribute("key") == "DisplayStringLengthMax").Attribute("value").Value;
            // The limit must cover the longest salutation so that none is cut; Single throws if
            // the key is missing or repeated, and int.Parse throws if the value is not a number.
            Assert.True(int.Parse(max) >= salutations.Max(s => s.Title.Length));
            var countries = CountryDB.GetItems().Cast<CountryItem>().Select(c => c.Title).ToList();
            // The first country and the relative order of two others check the sort without fixing
            // the full list.
            Assert.Equal("Belgien", countries[0]);
            Assert.True(countries.IndexOf("Frankreich") < countries.IndexOf("Italien"));
            // Each country carries a two-letter ISO code alongside its title.
            Assert.Equal("DE", CountryDB.GetItems().Cast<CountryItem>().Single(c => c.Title == "Deutschland").IsoCode2);

            // WindowPerson: default list mode and assignment mode
            Assert.Equal(new short[] { 1, 2 }, MailListModeDB.GetItems().Cast<MailListModeItem>().Select(i => i.MailListModeID));
            // Assignment mode titles in their listed order, matched as plain text.
            Assert.Equal(new[] { "Person", "Abteilung" }, MailItemAssignmentModeDB.GetItems().Cast<MailItemAssignmentModeItem>().Select(i => i.Title));
        }

        [Fact]
        public void Clients_NeedTitleAndFileName()
        {
            // WindowClient.btnApply_Click: FileName = GetValidFileName("postbook.<title>.ini", true); the files live under
            // Common.GetApplicationDataPath(), which the tests can't point elsewhere, so only the checks before any file access run here.
            Assert.Equal("postbook.mein_mandant_a_b.ini", Common.GetValidFileName("postbook.mein mandant a/b.ini", true));
            // AddNew refuses an empty title before it would touch any file.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, ClientDB.AddNew(new ClientItem { Title = "", FileName = "postbook.x.ini" }));
            // Update refuses an empty file name in the same way.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, ClientDB.Update(new ClientItem { Title = "X", FileName = "" }));
        }
    }
}
