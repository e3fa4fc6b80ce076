/*
 * Exercises persons, logins, the password encryption setting, the per-user configuration, Windows
 * account links, copy recipients, departments and user switching against the shared test database.
 * NewPerson adds a person and reads it back so tests start from stored values; KeepingTheLogin
 * restores the logged-in user after a test changes it, and the IDs helpers sort IDs so link lists
 * compare without regard to order. Tests that change static GlobalConfiguration settings save the
 * old value and put it back in a finally block, since every test in the Postbook collection shares
 * it and xUnit runs them one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Postbook.Configuration;
using Postbook.Definitions;
using Xunit;
using static Postbook.Tests.PostbookDatabase;

namespace Postbook.Tests
{
    [Collection("Postbook")]
    public class PersonTests
    {

        // WindowPerson, mode Add: a new PersonItem with the form's values, PersonDB.AddNew, then PersonDB.GetLatestPersonID.
        internal static PersonItem NewPerson(string userName, string password = "Geheim1", string windowsSID = "")
        {
            // Optional text fields are set to empty strings; the password and Windows SID come
            // from the caller, so tests can check login and SID uniqueness.
            var item = new PersonItem
            {
                LastName = "Muster " + userName, FirstName = "Erika", Phone = string.Empty, Email = string.Empty, UserName = userName, Password = password,
                WindowsUserName = string.Empty, WindowsSID = windowsSID, PresetvaluePostalCode = string.Empty, PresetvalueCity = string.Empty
            };
            Assert.Equal(ReturnValue.NoError, PersonDB.AddNew(item));
            // Reopening by the latest ID returns what the store filled in, such as defaults and
            // status, and relies on no other insert happening between the two calls.
            return PersonDB.Open(PersonDB.GetLatestPersonID());
        }

        // The user configuration (the logged-in user) as it was before the test, restored afterwards.
        static void KeepingTheLogin(Action job)
        {
            // With no user logged in, 0 is kept; reopening with 0 leaves the configuration
            // uninitialized, as UserConfigurationReadsTheSavedProfileAndWindowLayout shows.
            int personID = UserConfiguration.IsInitialized ? UserConfiguration.PersonID : 0;
            try { job(); }
            finally { UserConfiguration.Open(personID); }
        }

        /// <summary>
        /// Sorted IDs let link lists be compared regardless of the order the store returns them in.
        /// </summary>
        static string[] IDs(IEnumerable<IBasicItem> items) => items.Select(i => i.ID).OrderBy(i => i).ToArray();

        /// <summary>
        /// Same sort for persons given directly, so expected and actual arrays line up.
        /// </summary>
        static string[] IDs(params PersonItem[] persons) => persons.Select(p => p.ID).OrderBy(i => i).ToArray();

        [Fact]
        public void AddPerson()
        {
            string userName = Unique("neu");
            PersonItem person = NewPerson(userName);

            Assert.Equal(userName, person.UserName);
            Assert.Equal("Geheim1", person.Password);
            // New persons may add items and are not administrators by default.
            Assert.True(person.AddItems);
            Assert.False(person.SystemAdministration);
            Assert.Equal((short)Status.Online, person.StatusID);
            // The last name includes the user name, so the filtered online list holds this one
            // person only.
            Assert.Equal(new[] { person.ID }, IDs(PersonDB.GetItems(person.LastName, false, null, PersonDB.ListStatus.OnlineItems)));
        }

        [Fact]
        public void EditPerson()
        {
            PersonItem person = NewPerson(Unique("edit"));
            person.Phone = "0711 12345";
            person.AdvancedView = true;
            person.DefaultZoomLevel = 120;
            person.MailListDefaultMode = (short)Mode.Sent;

            Assert.Equal(ReturnValue.NoError, PersonDB.Update(person));
            PersonItem read = PersonDB.Open(person.PersonID);
            Assert.Equal("0711 12345", read.Phone);
            Assert.True(read.AdvancedView);
            // DefaultZoomLevel is a nullable short, hence the cast in the comparison.
            Assert.Equal((short?)120, read.DefaultZoomLevel);
            Assert.Equal((short)Mode.Sent, read.MailListDefaultMode);
        }

        [Fact]
        public void DeletePerson()
        {
            PersonItem person = NewPerson(Unique("weg"));

            // Deleting only marks the person: the online list no longer counts it, but Open still
            // finds the record with status Deleted.
            Assert.Equal(ReturnValue.NoError, PersonDB.Delete(person));
            Assert.Equal(0, PersonDB.GetItemsCount(person.LastName, false, null, PersonDB.ListStatus.OnlineItems));
            Assert.Equal((short)Status.Deleted, PersonDB.Open(person.PersonID).StatusID);
        }

        [Fact]
        public void PersonNeedsRequiredFieldsAndAUniqueLogin()
        {
            string userName = Unique("regel"), sid = Unique("S-1-5-21-");
            PersonItem person = NewPerson(userName, "Geheim1", sid);

            // An empty password counts as a missing required field.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, PersonDB.AddNew(new PersonItem { LastName = "A", FirstName = "B", UserName = Unique("ohne"), Password = "" }));
            // A second person with an existing user name is refused.
            Assert.Equal(ReturnValue.RecordNotUnique, PersonDB.AddNew(new PersonItem { LastName = "A", FirstName = "B", UserName = userName, Password = "Geheim1" }));
            // A fresh user name with an existing Windows SID is also refused, so the SID is unique
            // on its own.
            Assert.Equal(ReturnValue.RecordNotUnique, PersonDB.AddNew(new PersonItem { LastName = "A", FirstName = "B", UserName = Unique("sid"), Password = "x", WindowsSID = sid }));

            // A deleted person no longer holds the login.
            Assert.Equal(ReturnValue.NoError, PersonDB.Delete(person));
            // Once the first person is marked deleted, both its user name and its SID can be
            // reused.
            Assert.Equal(ReturnValue.NoError, PersonDB.AddNew(new PersonItem { LastName = "A", FirstName = "B", UserName = userName, Password = "Geheim1", WindowsSID = sid }));
        }

        /// <summary>
        /// Runs the login once with password encryption on and once with it off.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Login(bool passwordEncryption)
        {
            // The setting is static and shared by all tests, so it is restored in the finally
            // block below.
            bool saved = GlobalConfiguration.EnablePasswordEncryption;
            GlobalConfiguration.EnablePasswordEncryption = passwordEncryption;
            try
            {
                string userName = Unique("login");
                NewPerson(userName, "Sommer2024");

                KeepingTheLogin(() =>
                {
                    // WindowLogin.btnOK
                    PersonItem person = PersonDB.Open(userName, "Sommer2024");
                    Assert.Equal((short)Status.Online, person.StatusID);
                    UserConfiguration.Open(person.PersonID);

                    Assert.True(UserConfiguration.IsInitialized);
                    Assert.Equal(userName, UserConfiguration.UserName);
                    // Right after login the user acts as themselves, so the agency person is the
                    // logged-in person.
                    Assert.Equal(person.PersonID, UserConfiguration.AgencyPersonID);
                });
            }
            finally
            {
                GlobalConfiguration.EnablePasswordEncryption = saved;
            }
        }

        [Fact]
        public void ShippedAdministratorLogsInAfterTheFirstRunChoiceWithPersons()
        {
            bool referToPerson = GlobalConfiguration.ReferToPerson;
            try
            {
                // WindowStart: "Erweitert (mit Personenbezug)", then WindowLogin.btnOK with the login the README names
                GlobalConfiguration.ReferToPerson = true;
                // Update stores the changed setting and returns true on success; the license level
                // is passed along unchanged.
                Assert.True(GlobalConfiguration.Update(ApplicationInfo.LicenseLevel));
                KeepingTheLogin(() =>
                {
                    // The shipped administrator account must be able to log in once persons are
                    // enabled.
                    PersonItem person = PersonDB.Open("admin", "admin");
                    Assert.Equal((short)Status.Online, person.StatusID);
                    UserConfiguration.Open(person.PersonID);
                    Assert.True(UserConfiguration.IsInitialized);
                    // The shipped account carries system administration rights.
                    Assert.True(UserConfiguration.SystemAdministration);
                });
            }
            finally
            {
                // The previous setting is put back and stored again so later tests see the
                // original configuration.
                GlobalConfiguration.ReferToPerson = referToPerson;
                GlobalConfiguration.Update(ApplicationInfo.LicenseLevel);
            }
        }

        [Fact]
        public void LoginRefusesWrongPasswordsAndFindsPasswordsStoredUnderTheOtherSetting()
        {
            bool saved = GlobalConfiguration.EnablePasswordEncryption;
            try
            {
                GlobalConfiguration.EnablePasswordEncryption = true;
                string encrypted = Unique("verschl");
                PersonItem person = NewPerson(encrypted, "Sommer2024");
                // A wrong password, one differing only in letter case, and an empty one are all
                // refused.
                Assert.Null(PersonDB.Open(encrypted, "Winter2024"));
                Assert.Null(PersonDB.Open(encrypted, "sommer2024"));
                Assert.Null(PersonDB.Open(encrypted, string.Empty));

                GlobalConfiguration.EnablePasswordEncryption = false;
                string plain = Unique("klar");
                NewPerson(plain, "Herbst2024");
                // The stored password of the person created with encryption on is not the plain
                // text.
                Assert.NotEqual("Sommer2024", PersonDB.Open(person.PersonID).Password);
                // With encryption now off, that person still logs in with the plain password, so
                // login handles a password stored under the other setting.
                Assert.Equal(person.PersonID, PersonDB.Open(encrypted, "Sommer2024").PersonID);
                string longPassword = Unique("lang");
                NewPerson(longPassword, "Herbstferien2024-Oktober");
                // The two passwords share their first 17 characters and differ only after that;
                // the refusal shows the comparison covers the whole password.
                Assert.Null(PersonDB.Open(longPassword, "Herbstferien2024-November"));

                GlobalConfiguration.EnablePasswordEncryption = true;
                // A password stored as plain text still logs in after encryption is switched back
                // on, and reads back as plain text.
                Assert.Equal("Herbst2024", PersonDB.Open(plain, "Herbst2024").Password);
            }
            finally
            {
                GlobalConfiguration.EnablePasswordEncryption = saved;
            }
        }

        [Fact]
        public void ChangePassword()
        {
            string userName = Unique("pw");
            NewPerson(userName, "Alt-1");

            // WindowChangePassword.btnOK: the person of UserConfiguration.PersonID, old password compared, new one stored.
            PersonItem person = PersonDB.Open(PersonDB.Open(userName, "Alt-1").PersonID);
            Assert.Equal("Alt-1", person.Password);
            person.Password = "Neu-2";

            Assert.Equal(ReturnValue.NoError, PersonDB.Update(person));
            // After the update the old password no longer opens the person and the new one does.
            Assert.Null(PersonDB.Open(userName, "Alt-1"));
            Assert.Equal(person.PersonID, PersonDB.Open(userName, "Neu-2").PersonID);
        }

        [Fact]
        public void UserConfigurationReadsTheSavedProfileAndWindowLayout()
        {
            PersonItem person = NewPerson(Unique("profil"));
            person.MailListDefaultUserMode = (short)UserMode.CopyRecipient;
            person.MailItemDefaultAssignmentMode = (short)MailItemAssignmentMode.Department;
            // The default user mode and assignment mode are stored first, as the profile fields
            // the configuration reads.
            Assert.Equal(ReturnValue.NoError, PersonDB.Update(person));

            // WindowMailList.Window_Closed stores the layout of the logged-in user.
            person = PersonDB.Open(person.PersonID);
            person.MailListWidth = 1024;
            person.MailListTop = 20;
            person.MailListColumnInfosInbox = new List<ColumnInfo> { new ColumnInfo("Subject", 2, false) };
            Assert.Equal(ReturnValue.NoError, PersonDB.Update(person));

            KeepingTheLogin(() =>
            {
                // Opening the configuration for this person loads profile and layout into the
                // static UserConfiguration properties.
                UserConfiguration.Open(person.PersonID);
                Assert.True(UserConfiguration.IsInitialized);
                Assert.Equal(UserMode.CopyRecipient, UserConfiguration.MailListDefaultUserMode);
                Assert.Equal(MailItemAssignmentMode.Department, UserConfiguration.MailItemDefaultAssignmentMode);
                Assert.Equal(1024, UserConfiguration.MailListWidth);
                Assert.Equal(20, UserConfiguration.MailListTop);
                Assert.Equal("Subject", UserConfiguration.MailListColumnInfosInbox.Single().Name);
                // Column infos never set for sent mails come back as null, not as an empty list.
                Assert.Null(UserConfiguration.MailListColumnInfosSent);

                // Opening with 0 clears the configuration, so no user is logged in afterwards.
                UserConfiguration.Open(0);
                Assert.False(UserConfiguration.IsInitialized);
            });
        }

        [Fact]
        public void AssignWindowsAccount()
        {
            PersonItem person = NewPerson(Unique("ad"));
            string sid = Unique("S-1-5-21-");

            // WindowPersonADAssignment.btnOK fills the form's Windows fields, WindowPerson.btnApply stores them.
            person.WindowsUserName = "emuster";
            person.WindowsSID = sid;
            Assert.Equal(ReturnValue.NoError, PersonDB.Update(person));
            // Open with a single string finds the person by Windows SID.
            Assert.Equal(person.PersonID, PersonDB.Open(sid).PersonID);

            // WindowPersonADAssignment.btnDelete empties them again.
            person.WindowsUserName = person.WindowsSID = string.Empty;
            Assert.Equal(ReturnValue.NoError, PersonDB.Update(person));
            // Once both Windows fields are empty, the SID finds no one.
            Assert.Null(PersonDB.Open(sid));
        }

        [Fact]
        public void PersonCopyRecipients()
        {
            PersonItem owner = NewPerson(Unique("cc")), a = NewPerson(Unique("cc")), b = NewPerson(Unique("cc"));

            // WindowPersonCopyRecipient.btnApply: all links removed, one added per checked person.
            void Apply(params PersonItem[] selected)
            {
                // Applying replaces the whole set: all links of the owner are removed first, then
                // one is added per selected person.
                Assert.Equal(ReturnValue.NoError, PersonCopyRecipientDB.DeleteAllCopyRecipientItems(owner.PersonID));
                foreach (PersonItem p in selected)
                    Assert.Equal(ReturnValue.NoError, PersonCopyRecipientDB.AddNew(new PersonCopyRecipientItem { PersonID1 = owner.PersonID, PersonID2 = p.PersonID }));
            }

            Apply(a, b);
            Assert.Equal(IDs(a, b), IDs(PersonCopyRecipientDB.GetCopyRecipientItems(owner.PersonID, PersonDB.ListStatus.OnlineItems)));
            // Applying with only b drops the link to a.
            Apply(b);
            Assert.Equal(IDs(b), IDs(PersonCopyRecipientDB.GetCopyRecipientItems(owner.PersonID, PersonDB.ListStatus.OnlineItems)));
            // The delete result is not checked; b marked deleted drops out of the online copy
            // recipient list, leaving it empty.
            PersonDB.Delete(b);
            Assert.Empty(PersonCopyRecipientDB.GetCopyRecipientItems(owner.PersonID, PersonDB.ListStatus.OnlineItems));
        }

        [Fact]
        public void AddDepartment()
        {
            PersonItem head = NewPerson(Unique("abt"));
            string title = Unique("Buchhaltung ");

            // WindowDepartment.btnApply, mode Add
            Assert.Equal(ReturnValue.NoError, DepartmentDB.AddNew(new DepartmentItem { Title = title, PersonID = head.PersonID, Hidden = false }));
            // Reopened by the latest ID, which relies on no other department being added in
            // between.
            DepartmentItem department = DepartmentDB.Open(DepartmentDB.GetLatestDepartmentID());

            Assert.Equal(title, department.Title);
            Assert.Equal(head.PersonID, department.PersonID);
            Assert.Contains(DepartmentDB.GetItems(), d => d.ID == department.ID);
        }

        [Fact]
        public void EditDepartment()
        {
            PersonItem head = NewPerson(Unique("abt")), other = NewPerson(Unique("abt"));
            DepartmentDB.AddNew(new DepartmentItem { Title = Unique("Einkauf "), PersonID = head.PersonID });
            DepartmentItem department = DepartmentDB.Open(DepartmentDB.GetLatestDepartmentID());

            department.PersonID = other.PersonID;
            department.Hidden = true;
            Assert.Equal(ReturnValue.NoError, DepartmentDB.Update(department));

            Assert.Equal(other.PersonID, DepartmentDB.Open(department.DepartmentID).PersonID);
            // Hidden departments are listed only when GetItems is asked to include them.
            Assert.Contains(DepartmentDB.GetItems(true), d => d.ID == department.ID);
            Assert.DoesNotContain(DepartmentDB.GetItems(false), d => d.ID == department.ID);
        }

        [Fact]
        public void DeleteDepartment()
        {
            DepartmentDB.AddNew(new DepartmentItem { Title = Unique("Lager "), PersonID = NewPerson(Unique("abt")).PersonID });
            // The count after the add is the baseline, since other tests leave departments behind.
            int count = DepartmentDB.GetItemsCount();
            DepartmentItem department = DepartmentDB.Open(DepartmentDB.GetLatestDepartmentID());

            // Unlike persons, a deleted department cannot be opened again.
            Assert.Equal(ReturnValue.NoError, DepartmentDB.Delete(department));
            Assert.Null(DepartmentDB.Open(department.DepartmentID));
            Assert.Equal(count - 1, DepartmentDB.GetItemsCount());
        }

        [Fact]
        public void DepartmentNeedsTitleDefaultPersonAndAUniqueTitle()
        {
            string title = Unique("Vertrieb ");
            int head = NewPerson(Unique("abt")).PersonID;
            DepartmentDB.AddNew(new DepartmentItem { Title = title, PersonID = head });

            // A default person ID of 0 counts as missing.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, DepartmentDB.AddNew(new DepartmentItem { Title = Unique("Ohne "), PersonID = 0 }));
            Assert.Equal(ReturnValue.RequiredFieldEmpty, DepartmentDB.AddNew(new DepartmentItem { Title = string.Empty, PersonID = head }));
            // A repeated title is refused even with the same default person.
            Assert.Equal(ReturnValue.RecordNotUnique, DepartmentDB.AddNew(new DepartmentItem { Title = title, PersonID = head }));
        }

        [Fact]
        public void DepartmentCopyRecipients()
        {
            PersonItem head = NewPerson(Unique("dcc")), a = NewPerson(Unique("dcc")), b = NewPerson(Unique("dcc"));
            DepartmentDB.AddNew(new DepartmentItem { Title = Unique("Technik "), PersonID = head.PersonID });
            int departmentID = DepartmentDB.GetLatestDepartmentID();

            // WindowDepartmentCopyRecipient.btnApply
            void Apply(params PersonItem[] selected)
            {
                // Same replace-all pattern as for person copy recipients, keyed by the department.
                Assert.Equal(ReturnValue.NoError, DepartmentCopyRecipientDB.DeleteAllCopyRecipientItems(departmentID));
                foreach (PersonItem p in selected)
                    Assert.Equal(ReturnValue.NoError, DepartmentCopyRecipientDB.AddNew(new DepartmentCopyRecipientItem { DepartmentID = departmentID, PersonID = p.PersonID }));
            }

            Apply(a, b);
            Assert.Equal(IDs(a, b), IDs(DepartmentCopyRecipientDB.GetCopyRecipientItems(departmentID, PersonDB.ListStatus.OnlineItems)));
            Apply(a);
            Assert.Equal(IDs(a), IDs(DepartmentCopyRecipientDB.GetCopyRecipientItems(departmentID, PersonDB.ListStatus.OnlineItems)));
        }

        [Fact]
        public void UserSwitching()
        {
            PersonItem agent = NewPerson(Unique("vertr")), a = NewPerson(Unique("vertr")), b = NewPerson(Unique("vertr"));

            // WindowUserSwitching.btnApply: the edited person may act for each checked person.
            void Apply(params PersonItem[] selected)
            {
                // Replaces all persons this agent may act for with the selected ones.
                Assert.Equal(ReturnValue.NoError, UserSwitchingDB.DeleteAllUserAgencyItems(agent.PersonID));
                foreach (PersonItem p in selected)
                    Assert.Equal(ReturnValue.NoError, UserSwitchingDB.AddNew(new UserSwitchingItem { PersonID = p.PersonID, AgentPersonID = agent.PersonID }));
            }

            Apply(a, b);
            // GetUserAgencyItems lists the persons the agent acts for; GetUserAgentItems goes the
            // other way and lists the agents of a person.
            Assert.Equal(IDs(a, b), IDs(UserSwitchingDB.GetUserAgencyItems(agent.PersonID, PersonDB.ListStatus.OnlineItems)));
            Assert.Equal(IDs(agent), IDs(UserSwitchingDB.GetUserAgentItems(a.PersonID, PersonDB.ListStatus.OnlineItems)));
            Apply(b);
            Assert.Equal(IDs(b), IDs(UserSwitchingDB.GetUserAgencyItems(agent.PersonID, PersonDB.ListStatus.OnlineItems)));
        }

        [Fact]
        public void PersonLinksNeedBothSides()
        {
            int id = NewPerson(Unique("link")).PersonID;

            // Each link item with only one side set is refused as incomplete: a person copy
            // recipient without PersonID2, a department copy recipient without DepartmentID, and a
            // user switching item without PersonID.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, PersonCopyRecipientDB.AddNew(new PersonCopyRecipientItem { PersonID1 = id }));
            Assert.Equal(ReturnValue.RequiredFieldEmpty, DepartmentCopyRecipientDB.AddNew(new DepartmentCopyRecipientItem { PersonID = id }));
            Assert.Equal(ReturnValue.RequiredFieldEmpty, UserSwitchingDB.AddNew(new UserSwitchingItem { AgentPersonID = id }));
        }
    }
}
