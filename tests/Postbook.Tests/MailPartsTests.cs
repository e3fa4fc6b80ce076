/*
 * Covers the parts attached to a mail (notes, documents, redirections and carbon copies) by
 * calling the data classes in the order the mail windows do. Each test first adds an external
 * inbox mail through AddMail, then adds parts to it and reads them back by mail ID. The settings
 * that change behaviour are static. AsUser turns person mode on with a given person logged in, and
 * InDocumentsFolder points the documents path at a fresh temporary folder. Both helpers restore
 * the old values in finally, so work that relies on them must run inside the callback. Persons are
 * created with PersonTests.NewPerson.
 */
using System;
using System.IO;
using System.Linq;
using Postbook.Configuration;
using Postbook.Data;
using Postbook.Definitions;
using Xunit;
using static Postbook.Tests.PersonTests;
using static Postbook.Tests.PostbookDatabase;

namespace Postbook.Tests
{
    [Collection("Postbook")]
    public class MailPartsTests
    {
        // WindowMailItem.btnApply (Add, inbox, external): Add_MailItem fills a MailItem, MailDB.AddNew, then MailDB.GetLatestMailID.
        static MailItem AddMail(int? recipientID = null)
        {
            var item = MailTests.NewMail(Mode.Inbox, Internal.External, Unique("Absender "), "Anfrage");
            // In person mode the logged-in person becomes PersonID1 and the given recipient
            // PersonID2; without person mode PersonID1 stays null.
            item.PersonID1 = GlobalConfiguration.ReferToPerson ? UserConfiguration.AgencyPersonID : (int?)null;
            item.PersonID2 = recipientID;
            // MailTests.Add returns the new mail's ID, and the row is opened again so callers get
            // what was stored.
            return MailDB.Open(MailTests.Add(item));
        }

        // The program with persons (GlobalConfiguration.ReferToPerson), the given person logged in; both restored afterwards.
        static void AsUser(int personID, Action job)
        {
            bool referToPerson = GlobalConfiguration.ReferToPerson;
            int agencyPersonID = UserConfiguration.AgencyPersonID;
            GlobalConfiguration.ReferToPerson = true;
            UserConfiguration.AgencyPersonID = personID;
            // The job sees the changed static settings; tests in one xUnit collection don't run in
            // parallel, so other tests don't see the change.
            try { job(); }
            finally
            {
                GlobalConfiguration.ReferToPerson = referToPerson;
                UserConfiguration.AgencyPersonID = agencyPersonID;
            }
        }

        // A documents folder of its own (LocalConfiguration.PathDocuments), restored and removed afterwards.
        static void InDocumentsFolder(Action<string> job)
        {
            string saved = LocalConfiguration.PathDocuments, folder = Path.Combine(Path.GetTempPath(), Unique("PostbookDocuments_"));
            Directory.CreateDirectory(folder);
            LocalConfiguration.PathDocuments = folder;
            try { job(folder); }
            finally
            {
                LocalConfiguration.PathDocuments = saved;
                // The folder is deleted recursively, together with every file the job copied into
                // it.
                Directory.Delete(folder, true);
            }
        }

        // WindowMailDocument.btnAddFile: the chosen file copied under a unique name into the documents path, then MailDocumentDB.AddNew.
        static string AddFile(int mailID, string chosenFile)
        {
            // A GUID name keeps apart copies of files that share a name. Only the chosen file's
            // extension is kept; its title and original name are stored in the row.
            string fileName = Guid.NewGuid().ToString() + Path.GetExtension(chosenFile);
            File.Copy(chosenFile, Path.Combine(LocalConfiguration.PathDocuments, fileName));
            var item = new MailDocumentItem { MailID = mailID, Title = Path.GetFileNameWithoutExtension(chosenFile), FileName = fileName, OriginalFileName = Path.GetFileName(chosenFile) };
            Assert.Equal(ReturnValue.NoError, MailDocumentDB.AddNew(item));
            return fileName;
        }

        // WindowMailRedirection.btnApply with the redirection history on.
        static void Redirect(int mailID, int toPersonID, int? toDepartmentID)
        {
            MailItem mailItem = MailDB.Open(mailID);
            var redirection = new MailRedirectionItem
            {
                MailID = mailID, OrderNo = MailRedirectionDB.GetNewOrderNo(mailID), PersonID1 = UserConfiguration.AgencyPersonID, FromPersonID = mailItem.PersonID2.Value,
                ToPersonID = toPersonID, ToDepartmentID = toDepartmentID, RedirectionDate = DateTime.Now, Remarks = "Zur Bearbeitung", TimeStamp = DateTime.Now
            };
            Assert.Equal(ReturnValue.NoError, MailRedirectionDB.AddNew(redirection));
            // After the history row is stored, the mail itself points to the new recipient, so the
            // next redirection starts from that person.
            mailItem.PersonID2 = toPersonID;
            mailItem.RedirectionDate = DateTime.Now;
            mailItem.TimeStamp = DateTime.Now;
            Assert.Equal(ReturnValue.NoError, MailDB.Update(mailItem));
        }

        [Fact]
        public void AddNote()
        {
            int mailID = AddMail().MailID;

            // WindowMailNote.btnApply, mode Add (no persons: no author)
            Assert.Equal(ReturnValue.NoError, MailNoteDB.AddNew(new MailNoteItem { MailID = mailID, Note = "Rückruf erbeten" }));

            // Without person mode the note has no author, and its ID is the one
            // GetLatestMailNoteID reports.
            MailNoteItem note = MailNoteDB.GetItems(mailID).Single();
            Assert.Equal("Rückruf erbeten", note.Note);
            Assert.Null(note.PersonID1);
            Assert.Equal(note.MailNoteID, MailNoteDB.GetLatestMailNoteID());
            // note IDs are int: one above 32767 is still read back as the latest
            SqlManager.GetNonQueryCommandResult("UPDATE T_MAIL_NOTE SET MAIL_NOTEID = 40000 WHERE MAIL_NOTEID = " + note.MailNoteID);
            Assert.Equal(40000, MailNoteDB.GetLatestMailNoteID());
        }

        [Fact]
        public void EditNote()
        {
            int mailID = AddMail().MailID;
            MailNoteDB.AddNew(new MailNoteItem { MailID = mailID, Note = "Entwurf" });
            MailNoteItem note = MailNoteDB.GetItems(mailID).Single();

            note.Note = "Erledigt";
            note.TimeStamp = DateTime.Now;
            Assert.Equal(ReturnValue.NoError, MailNoteDB.Update(note));

            Assert.Equal("Erledigt", MailNoteDB.Open(note.MailNoteID).Note);
        }

        [Fact]
        public void DeleteNote()
        {
            int mailID = AddMail().MailID;
            MailNoteDB.AddNew(new MailNoteItem { MailID = mailID, Note = "Eins" });
            MailNoteDB.AddNew(new MailNoteItem { MailID = mailID, Note = "Zwei" });

            // Deleting either of the two notes leaves exactly one.
            Assert.Equal(ReturnValue.NoError, MailNoteDB.Delete(MailNoteDB.GetItems(mailID).First()));
            Assert.Equal(1, MailNoteDB.GetItemsCount(mailID));
        }

        [Fact]
        public void NoteWithPersonsHasTheUserAsAuthor()
        {
            int author = NewPerson(Unique("notiz")).PersonID;
            AsUser(author, () =>
            {
                int mailID = AddMail(author).MailID;
                // In person mode a note needs both an author and a non-empty text; each missing
                // part gives RequiredFieldEmpty.
                Assert.Equal(ReturnValue.RequiredFieldEmpty, MailNoteDB.AddNew(new MailNoteItem { MailID = mailID, Note = "ohne Autor" }));
                Assert.Equal(ReturnValue.RequiredFieldEmpty, MailNoteDB.AddNew(new MailNoteItem { MailID = mailID, PersonID1 = author, Note = string.Empty }));

                Assert.Equal(ReturnValue.NoError, MailNoteDB.AddNew(new MailNoteItem { MailID = mailID, PersonID1 = UserConfiguration.AgencyPersonID, Note = "Gesehen" }));
                // The stored author is the logged-in person.
                Assert.Equal(author, MailNoteDB.GetItems(mailID).Single().PersonID1);
            });
        }

        [Fact]
        public void AddDocument()
        {
            InDocumentsFolder(folder =>
            {
                int mailID = AddMail().MailID;
                // The chosen file lies outside the documents folder and is deleted right after
                // AddFile; only the GUID-named copy stays.
                string chosen = Path.Combine(Path.GetTempPath(), Unique("Rechnung") + ".pdf");
                File.WriteAllText(chosen, "%PDF-");
                try { AddFile(mailID, chosen); }
                finally { File.Delete(chosen); }

                // WindowMailDocument.dataGrid1_Init
                MailDocumentItem document = MailDocumentDB.GetItems(mailID).Single();
                Assert.Equal(Path.GetFileNameWithoutExtension(chosen), document.Title);
                Assert.Equal(Path.GetFileName(chosen), document.OriginalFileName);
                // FileType and FileSize come from the data layer, not from AddFile: "PDF" from the
                // .pdf extension, and 5 for the five single-byte characters written.
                Assert.Equal("PDF", document.FileType);
                Assert.Equal(5, document.FileSize);
                Assert.Equal(1, MailDocumentDB.GetItemsCount(mailID));
            });
        }

        [Fact]
        public void DeleteDocumentRemovesTheFile()
        {
            InDocumentsFolder(folder =>
            {
                int mailID = AddMail().MailID;
                // The chosen file lies in the documents folder under its own name, so the checks
                // below show that Delete removes only the GUID-named copy.
                string chosen = Path.Combine(folder, "Brief.txt");
                File.WriteAllText(chosen, "Brief");
                string fileName = AddFile(mailID, chosen);

                // WindowMailDocument.btnDelete
                Assert.Equal(ReturnValue.NoError, MailDocumentDB.Delete(MailDocumentDB.GetItems(mailID).Single()));

                Assert.Empty(MailDocumentDB.GetItems(mailID));
                // Deleting the row also deletes its file from the documents folder.
                Assert.False(File.Exists(Path.Combine(folder, fileName)));
                Assert.True(File.Exists(chosen));
            });
        }

        [Fact]
        public void DocumentNeedsTitleFileAndWithPersonsAnAuthor()
        {
            int mailID = AddMail().MailID;
            // An empty title is refused, and so is a null file name below.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, MailDocumentDB.AddNew(new MailDocumentItem { MailID = mailID, Title = string.Empty, FileName = "a.pdf", OriginalFileName = "a.pdf" }));
            Assert.Equal(ReturnValue.RequiredFieldEmpty, MailDocumentDB.AddNew(new MailDocumentItem { MailID = mailID, Title = "a", FileName = null, OriginalFileName = "a.pdf" }));
            // In person mode a document without an author is refused as well.
            AsUser(NewPerson(Unique("dok")).PersonID, () =>
                Assert.Equal(ReturnValue.RequiredFieldEmpty, MailDocumentDB.AddNew(new MailDocumentItem { MailID = mailID, Title = "a", FileName = "a.pdf", OriginalFileName = "a.pdf" })));
            // None of the three documents was stored.
            Assert.Equal(0, MailDocumentDB.GetItemsCount(mailID));
        }

        [Fact]
        public void RedirectMail()
        {
            // Four persons: the one logged in, two recipients in turn, and the head of a new
            // department.
            PersonItem postman = NewPerson(Unique("post")), first = NewPerson(Unique("erst")), second = NewPerson(Unique("zweit")), head = NewPerson(Unique("leit"));
            DepartmentDB.AddNew(new DepartmentItem { Title = Unique("Poststelle "), PersonID = head.PersonID });
            DepartmentItem department = DepartmentDB.Open(DepartmentDB.GetLatestDepartmentID());

            AsUser(postman.PersonID, () =>
            {
                int mailID = AddMail(first.PersonID).MailID;
                Redirect(mailID, second.PersonID, null);
                // The mail is redirected to the department with its head as the person, so the
                // head ends up as the recipient.
                Redirect(mailID, department.PersonID, department.DepartmentID);

                var redirections = MailRedirectionDB.GetItems(mailID);
                // Order numbers count up from 1 for each mail, each FromPersonID is the previous
                // ToPersonID, and only the second row names a department.
                Assert.Equal(new[] { 1, 2 }, redirections.Select(r => r.OrderNo));
                Assert.Equal(new[] { first.PersonID, second.PersonID }, redirections.Select(r => r.FromPersonID));
                Assert.Equal(new[] { second.PersonID, head.PersonID }, redirections.Select(r => r.ToPersonID));
                Assert.Equal(new int?[] { null, department.DepartmentID }, redirections.Select(r => r.ToDepartmentID));
                Assert.Equal(postman.PersonID, redirections[0].PersonID1);
                Assert.Equal(head.PersonID, MailDB.Open(mailID).PersonID2);
            });

            // A department that mail was redirected to can't be deleted.
            Assert.Equal(ReturnValue.ProcessingDenied, DepartmentDB.Delete(department));
            Assert.NotNull(DepartmentDB.Open(department.DepartmentID));
        }

        [Fact]
        public void RedirectionNeedsDateAndPersons()
        {
            int mailID = AddMail().MailID, id = NewPerson(Unique("umleit")).PersonID;

            // A redirection without a date is refused, and one without a ToPersonID below is
            // refused too.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, MailRedirectionDB.AddNew(new MailRedirectionItem { MailID = mailID, OrderNo = 1, PersonID1 = id, FromPersonID = id, ToPersonID = id }));
            Assert.Equal(ReturnValue.RequiredFieldEmpty, MailRedirectionDB.AddNew(new MailRedirectionItem { MailID = mailID, OrderNo = 1, PersonID1 = id, FromPersonID = id, RedirectionDate = DateTime.Now }));
            Assert.Equal(0, MailRedirectionDB.GetItemsCount(mailID));
        }

        [Fact]
        public void CopyRecipientsOfMail()
        {
            PersonItem postman = NewPerson(Unique("post")), a = NewPerson(Unique("kopie")), b = NewPerson(Unique("kopie")), c = NewPerson(Unique("kopie"));

            // WindowMailItem.Add_CarbonCopyItems: one row per checked person that the mail doesn't have yet.
            void Apply(int mailID, params PersonItem[] selected)
            {
                // Persons the mail already copies are skipped, so picking b twice still leaves one
                // row for b.
                foreach (PersonItem p in selected.Where(p => CarbonCopyDB.Open(mailID, p.PersonID) == null))
                    Assert.Equal(ReturnValue.NoError, CarbonCopyDB.AddNew(new CarbonCopyItem { MailID = mailID, PersonID = p.PersonID, TimeStamp = DateTime.Now, StatusID = (short)Status.Online }));
            }

            AsUser(postman.PersonID, () =>
            {
                int mailID = AddMail(postman.PersonID).MailID;
                Apply(mailID, a, b);
                Apply(mailID, b, c);

                // The related persons are exactly the three copied persons, once each, not the
                // logged-in person who is also the recipient. Both sides are sorted because the
                // order isn't asserted.
                Assert.Equal(new[] { a.ID, b.ID, c.ID }.OrderBy(i => i), MailDB.GetRelatedPersonItems(mailID, PersonDB.ListStatus.OnlineItems).Select(p => p.ID).OrderBy(i => i));
                Assert.Equal((short)Status.Online, CarbonCopyDB.Open(mailID, b.PersonID).StatusID);
            });
        }
    }
}
