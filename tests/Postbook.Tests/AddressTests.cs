/*
 * Checks the address store through the same AddressDB calls the address windows make. AddAddress
 * inserts a fully filled row and reads it back through the newest ID. Each test then adds, edits,
 * deletes, searches or filters rows and compares what comes back. Last names and tags pass through
 * Unique, and the exact counts asserted here only hold if no other row in the shared database
 * contains that value. The export test builds CSV rows from a fixed query and splits them back
 * into AddressItem objects. It then swaps the whole table for them, as the full import does.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Postbook.Configuration;
using Postbook.Data;
using Postbook.Definitions;
using Xunit;
using static Postbook.Tests.PostbookDatabase;

namespace Postbook.Tests
{
    /// <summary>
    /// WindowAddress (add, edit, delete, search), WindowMailItemSelectAddress and the address export/import of WindowMailList.
    /// </summary>
    [Collection("Postbook")]
    public class AddressTests
    {

        // what WindowAddress.btnApply_Click (Add) fills in and then reads back as AddressDB.GetLatestAddressID()
        static AddressItem AddAddress(string lastName, Internal kind = Internal.External, string firstName = "Erika", string postalCode = "10115", string city = "Berlin")
        {
            // One property of each kind is set (Boolean01, Date01 with a time of 13:45, Number01,
            // Text01) and the others are left unset, so tests can check both stored values and
            // empty columns.
            var item = new AddressItem
            {
                Internal = kind, Salutation = "Frau", LastName = lastName, FirstName = firstName, ContactPerson = "", Street = "Hauptstraße 1",
                District = "", PostalCode = postalCode, City = city, Country = "Deutschland", Phone1 = "030 123", Phone2 = "", Fax = "",
                Email = "e@example.org", MatchCode = lastName.ToUpperInvariant(), Remarks = "", PropertyBoolean01 = true,
                PropertyDate01 = new DateTime(2020, 5, 17, 13, 45, 0), PropertyNumber01 = 2.5, PropertyText01 = "T1", PropertyText02 = ""
            };
            // AddNew returns a ReturnValue, not the new ID, so the row is found again through
            // GetLatestAddressID; this needs no other address to be added between the two calls.
            Assert.Equal(ReturnValue.NoError, AddressDB.AddNew(item));
            return AddressDB.Open(AddressDB.GetLatestAddressID());
        }

        [Fact]
        public void AddAddress_IsStoredWithAllFields()
        {
            string name = Unique("Mustermann");
            AddressItem a = AddAddress(name);

            Assert.Equal(name, a.LastName);
            Assert.Equal(Internal.External, a.Internal);
            Assert.Equal("Frau", a.Salutation);
            Assert.Equal("Hauptstraße 1", a.Street);
            Assert.Equal("Deutschland", a.Country);
            Assert.True(a.PropertyBoolean01);
            // Properties never set come back as false or null, not as a default date or zero.
            Assert.False(a.PropertyBoolean02);
            // Date01 was given 13:45 but comes back as midnight of the same day, so only the date
            // part is stored.
            Assert.Equal(new DateTime(2020, 5, 17), a.PropertyDate01);
            Assert.Null(a.PropertyDate02);
            Assert.Equal(2.5, a.PropertyNumber01);
            Assert.Null(a.PropertyNumber02);
            Assert.Equal("T1", a.PropertyText01);
            // The label joins the stored fields with Environment.NewLine: salutation, first and
            // last name, street, postal code with city, and country; the empty contact person and
            // district add no lines.
            Assert.Equal("Frau" + Environment.NewLine + "Erika " + name + Environment.NewLine + "Hauptstraße 1" + Environment.NewLine
                + "10115 Berlin" + Environment.NewLine + "Deutschland", AddressDB.GetAddressLabelText(a.AddressID));
        }

        [Fact]
        public void EditAddress_UpdatesTheRow()
        {
            AddressItem a = AddAddress(Unique("Schmidt"));
            a.Internal = Internal.Internal;
            a.City = "Hamburg";
            // Clearing the date and the number checks that Update writes NULL into those columns
            // instead of keeping the old values.
            a.PropertyDate01 = null;
            a.PropertyNumber01 = null;

            Assert.Equal(ReturnValue.NoError, AddressDB.Update(a));

            AddressItem b = AddressDB.Open(a.AddressID);
            Assert.Equal(Internal.Internal, b.Internal);
            Assert.Equal("Hamburg", b.City);
            Assert.Null(b.PropertyDate01);
            Assert.Null(b.PropertyNumber01);
        }

        [Fact]
        public void DeleteAddress_RemovesTheRow()
        {
            string name = Unique("Meier");
            AddressItem a = AddAddress(name);

            Assert.Equal(ReturnValue.NoError, AddressDB.Delete(a));

            // Once the row is gone, Open returns null and a count by the name finds nothing.
            Assert.Null(AddressDB.Open(a.AddressID));
            Assert.Equal(0, AddressDB.GetItemsCount(name, false));
            // A second Delete of the same item reports UndefinedError rather than NoError.
            Assert.Equal(ReturnValue.UndefinedError, AddressDB.Delete(a));
        }

        [Fact]
        public void AddressRequiredFields_FollowTheEnforceSettings()
        {
            var noName = new AddressItem { LastName = "" };
            // An empty last name is refused whatever the enforce settings are.
            Assert.Equal(ReturnValue.RequiredFieldEmpty, AddressDB.AddNew(noName));

            var noStreet = new AddressItem { LastName = Unique("OhneStrasse"), PostalCode = "1", City = "X" };
            // EnforceStreet is static and shared with other tests, so its value is kept and put
            // back in finally even when an assertion fails.
            bool street = GlobalConfiguration.EnforceStreet;
            try
            {
                GlobalConfiguration.EnforceStreet = true;
                // The same item without a street is refused while EnforceStreet is on and accepted
                // once it is off.
                Assert.Equal(ReturnValue.RequiredFieldEmpty, AddressDB.AddNew(noStreet));
                GlobalConfiguration.EnforceStreet = false;
                Assert.Equal(ReturnValue.NoError, AddressDB.AddNew(noStreet));
            }
            finally { GlobalConfiguration.EnforceStreet = street; }
        }

        [Fact]
        public void SearchAddresses_AsTheWindowFilterDoes()
        {
            string tag = Unique("Suche");
            AddAddress("Zander " + tag);
            AddAddress("Albers " + tag);
            // This row carries the tag only in its city, so three hits show that the free-text
            // search also looks at the city and matches inside a value, not just at its start.
            AddAddress(Unique("Anders"), city: "Köln " + tag);

            // WindowAddress.dataGrid1_Init: GetItems(filter text, false, GlobalConfiguration.ItemsMax), sorted by last name
            List<IBasicItem> found = AddressDB.GetItems(tag, false, GlobalConfiguration.ItemsMax);
            Assert.Equal(3, found.Count);
            // The count uses the same filter as the list, so a grid and its counter agree.
            Assert.Equal(3, AddressDB.GetItemsCount(tag, false));
            // Sorted by last name: the Albers row comes first, the Zander row last, and the row
            // whose name starts with Anders sits between them.
            Assert.StartsWith("Albers", ((AddressItem)found[0]).LastName);
            Assert.StartsWith("Zander", ((AddressItem)found[2]).LastName);

            // '*' is the user's wildcard, the search ignores case, the list is cut at ItemsMax
            Assert.Equal(2, AddressDB.GetItems("er*" + tag.ToLowerInvariant(), false, -1).Count);
            // A limit of 1 returns a single row even though three match.
            Assert.Single(AddressDB.GetItems(tag, false, 1));
        }

        [Fact]
        public void SelectAddressDialog_FiltersByKindAndFieldPrefixes()
        {
            string name = Unique("Wahl");
            AddAddress(name, Internal.External, "Anna", "80331", "München");
            AddAddress(name, Internal.Internal, "Bernd", "80331", "München");
            AddAddress(name, Internal.External, "Carl", "50667", "Köln");

            // WindowMailItemSelectAddress.dataGrid1_Init: GetItems(Internal, last name, first name, postal code, city, match code, -1)
            Assert.Equal(2, AddressDB.GetItems(Internal.External, name, "", "", "", "", -1).Count);
            Assert.Single(AddressDB.GetItems(Internal.Internal, name, "", "", "", "", -1));
            // The field filters act as prefixes: the name cut to six characters plus "*", postal
            // code "803" and city "Mün" leave only the external Munich row. The Where drops other
            // rows whose names start with the same six characters.
            var munich = AddressDB.GetItems(Internal.External, name.Substring(0, 6) + "*", "", "803", "Mün", "", -1).Cast<AddressItem>().Where(a => a.LastName == name).ToList();
            Assert.Equal("Anna", Assert.Single(munich).FirstName);
            // "ünchen" is not the start of the city, so nothing matches: the city filter is
            // anchored at the start, unlike the free-text search.
            Assert.Empty(AddressDB.GetItems(Internal.External, name, "", "", "ünchen", "", -1));
            // The match code was stored as the upper-cased last name, so its first ten characters
            // find both external rows; exactly one of the hits is Carl's.
            Assert.Single(AddressDB.GetItems(Internal.External, "", "", "", "", name.ToUpperInvariant().Substring(0, 10), -1), a => ((AddressItem)a).FirstName == "Carl");
        }

        // WindowMailList.mnuSettingsAddressesExport_Executed: this query, each value written as DataRow[i].ToString() between
        // CsvQualifiers (doubled inside), joined by CsvDelimiter; the import handlers split each row with Common.SplitDelimitedRow.
        const string ExportQuery = "SELECT INTERNAL, SALUTATION, LASTNAME, FIRSTNAME, CONTACTPERSON, STREET, DISTRICT, POSTALCODE, CITY, COUNTRY, PHONE1, PHONE2, FAX, EMAIL, MATCHCODE, REMARKS, PBOOL01, PBOOL02, PBOOL03, PBOOL04, PDATE01, PDATE02, PDATE03, PDATE04, PNUM01, PNUM02, PNUM03, PNUM04, PTEXT01, PTEXT02, PTEXT03, PTEXT04 FROM T_ADDRESS ORDER BY LASTNAME, FIRSTNAME, CONTACTPERSON";

        /// <summary>
        /// Every value, including a NULL column (DBNull gives an empty string), is wrapped in the
        /// qualifier and has inner qualifiers doubled. With a double-quote qualifier, a value
        /// holding "Hallo" in quotes would carry ""Hallo"". Booleans come out as True or False, the
        /// text ImportRow expects.
        /// </summary>
        static string CsvRow(DataRow row)
        {
            string q = GlobalConfiguration.CsvQualifier;
            return string.Join(GlobalConfiguration.CsvDelimiter, row.ItemArray.Select(v => q + v.ToString().Replace(q, q + q) + q));
        }

        // the import handlers' row -> AddressItem (WindowMailList.mnuSettingsAddressesImportIncremental_Executed / ...ImportFull_Executed)
        static AddressItem ImportRow(string[] f)
        {
            // Fields are mapped by their position in ExportQuery. INTERNAL must be 0 or 1 and a
            // PBOOL field True or False, or a FormatException is thrown; an empty date or number
            // field becomes null. Dates and numbers are parsed with the current culture, the same
            // culture that ToString wrote them in.
            var item = new AddressItem
            {
                Internal = f[0] == "0" ? Internal.External : f[0] == "1" ? Internal.Internal : throw new FormatException(f[0]),
                Salutation = f[1], LastName = f[2], FirstName = f[3], ContactPerson = f[4], Street = f[5], District = f[6], PostalCode = f[7],
                City = f[8], Country = f[9], Phone1 = f[10], Phone2 = f[11], Fax = f[12], Email = f[13], MatchCode = f[14], Remarks = f[15],
                PropertyBoolean01 = f[16] == "True" ? true : f[16] == "False" ? false : throw new FormatException(f[16]),
                PropertyBoolean02 = f[17] == "True" ? true : f[17] == "False" ? false : throw new FormatException(f[17]),
                PropertyDate01 = f[20] != string.Empty ? Convert.ToDateTime(f[20]) : (DateTime?)null,
                PropertyNumber01 = f[24] != string.Empty ? Convert.ToDouble(f[24]) : (double?)null,
                PropertyText01 = f[28], PropertyText04 = f[31]
            };
            return item;
        }

        [Fact]
        public void ExportThenFullImport_RestoresTheAddressBook()
        {
            string name = Unique("Export");
            AddressItem a = AddAddress(name, Internal.Internal);
            // The remark holds quotes and a semicolon, so the round trip must keep characters that
            // may act as qualifier or delimiter.
            a.Remarks = "sagt \"Hallo\"; und tschüss";
            Assert.Equal(ReturnValue.NoError, AddressDB.Update(a));

            DataTable table = SqlManager.GetDataTable(ExportQuery);
            // The table has one column for each of the 32 names in ExportQuery.
            Assert.Equal(32, table.Columns.Count);
            List<string[]> rows = table.Rows.Cast<DataRow>()
                .Select(r => Common.SplitDelimitedRow(CsvRow(r), GlobalConfiguration.CsvDelimiter, GlobalConfiguration.CsvQualifier, true)).ToList();
            // Every row splits back into exactly 32 fields, so no qualifier or delimiter inside a
            // value created an extra field.
            Assert.All(rows, f => Assert.Equal(32, f.Length));
            string[] mine = rows.Single(f => f[2] == name);
            // Internal is exported as 1, and the two Boolean properties as the text True and
            // False.
            Assert.Equal(new[] { "1", "True", "False" }, new[] { mine[0], mine[16], mine[17] });
            Assert.Equal(a.Remarks, mine[15]);
            // a file written by another program may leave plain fields without qualifiers
            string q = GlobalConfiguration.CsvQualifier, d = GlobalConfiguration.CsvDelimiter;
            Assert.Equal(new[] { "1", "Herr", "Müller" }, Common.SplitDelimitedRow("1" + d + q + "Herr" + q + d + "Müller", d, q, true));

            // full import: the handler checks every row, adds each row, then deletes the addresses it held before
            List<AddressItem> items = rows.Select(ImportRow).ToList();
            Assert.All(items, i => Assert.Equal(ReturnValue.NoError, i.ValidationResult));
            // The highest ID is read before anything is added, so the DELETE of IDs up to it
            // removes only the old rows and keeps the imported copies.
            var before = new List<CommandParameter> { new CommandParameter("@PARAM01", DbType.Int32, Convert.ToInt32(SqlManager.GetScalarCommandResult("SELECT MAX(ADDRESSID) AS MAXIMUM FROM T_ADDRESS"))) };
            foreach (AddressItem i in items) Assert.Equal(ReturnValue.NoError, AddressDB.AddNew(i));
            SqlManager.GetNonQueryCommandResult("DELETE FROM T_ADDRESS WHERE ADDRESSID <= @PARAM01", before);

            // After the swap the table holds exactly as many rows as were exported.
            Assert.Equal(rows.Count, AddressDB.GetItemsCount("", false));
            AddressItem b = (AddressItem)Assert.Single(AddressDB.GetItems(name, false, -1));
            Assert.Equal(Internal.Internal, b.Internal);
            Assert.Equal(a.Remarks, b.Remarks);
            Assert.True(b.PropertyBoolean01);
            // Both sides hold the date-only value read from the store, so they compare equal.
            Assert.Equal(a.PropertyDate01, b.PropertyDate01);
            Assert.Equal(2.5, b.PropertyNumber01);

            // incremental import adds the rows beside the existing ones
            Assert.Equal(ReturnValue.NoError, AddressDB.AddNew(ImportRow(mine)));
            // The name now occurs twice: the copy from the full import and the one added
            // incrementally.
            Assert.Equal(2, AddressDB.GetItemsCount(name, false));
        }
    }
}
