/*
 * Implements the Settings menu commands of the mail list window, plus mouse-wheel zoom and
 * auto-refresh helpers. Most commands come as a pair: a CanExecute handler that enables the
 * command from GlobalConfiguration and UserConfiguration flags, and an Executed handler that opens
 * a settings window modally through ShowWindowAsDialog, which dims this window while the child is
 * open. Four handlers do real work. The address import parses a whole CSV file and validates every
 * row before it inserts anything through AddressDB. The editing-log export queries the log with
 * its lookup tables and writes a qualified CSV. Backup and script execution each branch on
 * LocalConfiguration.DatabaseType. The RefreshOnChange overloads route control change events into
 * one guarded reload, and Ctrl plus the mouse wheel changes ScaleFactor.
 */
using Microsoft.Win32;
using Postbook.Configuration;
using Postbook.Data;
using Postbook.Definitions;
using Postbook.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Postbook
{
    /// <summary>
    /// <para>
    /// Fenster zum Anzeigen von Postbucheinträge
    /// </para>
    /// </summary>
    public partial class WindowMailList : Window
    {
        #region Public Methods

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsAddressesImportIncremental_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // All failures in this import end in the single catch below, which shows
            // MessageText056 with the exception: an unreadable file, a malformed field, a row that
            // fails validation, or a failed insert. No partial success message is shown.
            try
            {
                // The import reads the same encoding, delimiter and qualifier settings that the
                // editing-log export below writes with.
                var dialog = new OpenFileDialog();
                dialog.Filter = "CSV-Dateien (*.csv)|*.csv";
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                // ShowDialog returns a nullable bool. The import continues only when the user
                // confirmed a file, so cancelling leaves the database untouched.
                if (dialog.ShowDialog().Value)
                {
                    // Every row is parsed and validated into this list first. A bad row anywhere
                    // in the file therefore aborts the import before any address reaches the
                    // database.
                    var items = new List<AddressItem>();

                    // The encoding name comes from GlobalConfiguration.CsvEncoding, so the file
                    // must be saved in that code page for umlauts to read correctly.
                    using (var reader = new StreamReader(dialog.FileName, Encoding.GetEncoding(GlobalConfiguration.CsvEncoding)))
                    {
                        int rowCount = 0;
                        // Peek returns -1 once the stream is exhausted, which ends the loop after
                        // the last line.
                        while (reader.Peek() >= 0)
                        {
                            string line = reader.ReadLine();
                            if (rowCount > 0)
                            {
                                // Fields are taken strictly by position, from 0 to 31. A data row
                                // therefore needs at least 32 fields; a shorter row raises an
                                // index exception that the outer catch reports. A line break
                                // inside a qualified value is not joined, because each ReadLine is
                                // split on its own.
                                string[] fields = Common.SplitDelimitedRow(line, GlobalConfiguration.CsvDelimiter, GlobalConfiguration.CsvQualifier, true);
                                var item = new AddressItem();
                                // Column 0 encodes direction: "0" maps to External and "1" to
                                // Internal. Any other text, including an empty field, throws and
                                // stops the whole import.
                                switch (fields[0])
                                {
                                    case "0":
                                        item.Internal = Internal.External;
                                        break;
                                    case "1":
                                        item.Internal = Internal.Internal;
                                        break;
                                    default:
                                        throw new Exception();
                                }
                                // Columns 1 to 15 are copied verbatim as text in this fixed order,
                                // from salutation through remarks. No trimming is done and no
                                // empty check is made on these columns.
                                item.Salutation = fields[1];
                                item.LastName = fields[2];
                                item.FirstName = fields[3];
                                item.ContactPerson = fields[4];
                                item.Street = fields[5];
                                item.District = fields[6];
                                item.PostalCode = fields[7];
                                item.City = fields[8];
                                item.Country = fields[9];
                                item.Phone1 = fields[10];
                                item.Phone2 = fields[11];
                                item.Fax = fields[12];
                                item.Email = fields[13];
                                item.MatchCode = fields[14];
                                item.Remarks = fields[15];
                                // Columns 16 to 19 must read exactly "True" or "False", the
                                // spelling Boolean.ToString produces. The match is case-sensitive,
                                // so "true", "1" or an empty field throws.
                                switch (fields[16])
                                {
                                    case "True":
                                        item.PropertyBoolean01 = true;
                                        break;
                                    case "False":
                                        item.PropertyBoolean01 = false;
                                        break;
                                    default:
                                        throw new Exception();
                                }
                                switch (fields[17])
                                {
                                    case "True":
                                        item.PropertyBoolean02 = true;
                                        break;
                                    case "False":
                                        item.PropertyBoolean02 = false;
                                        break;
                                    default:
                                        throw new Exception();
                                }
                                switch (fields[18])
                                {
                                    case "True":
                                        item.PropertyBoolean03 = true;
                                        break;
                                    case "False":
                                        item.PropertyBoolean03 = false;
                                        break;
                                    default:
                                        throw new Exception();
                                }
                                switch (fields[19])
                                {
                                    case "True":
                                        item.PropertyBoolean04 = true;
                                        break;
                                    case "False":
                                        item.PropertyBoolean04 = false;
                                        break;
                                    default:
                                        throw new Exception();
                                }
                                // Columns 20 to 23 are optional dates. An empty field stores null.
                                // Otherwise Convert.ToDateTime parses the text with the current
                                // culture, and text it cannot read throws FormatException.
                                if (fields[20] != string.Empty)
                                {
                                    item.PropertyDate01 = Convert.ToDateTime(fields[20]);
                                }
                                else
                                {
                                    item.PropertyDate01 = null;
                                }
                                if (fields[21] != string.Empty)
                                {
                                    item.PropertyDate02 = Convert.ToDateTime(fields[21]);
                                }
                                else
                                {
                                    item.PropertyDate02 = null;
                                }
                                if (fields[22] != string.Empty)
                                {
                                    item.PropertyDate03 = Convert.ToDateTime(fields[22]);
                                }
                                else
                                {
                                    item.PropertyDate03 = null;
                                }
                                if (fields[23] != string.Empty)
                                {
                                    item.PropertyDate04 = Convert.ToDateTime(fields[23]);
                                }
                                else
                                {
                                    item.PropertyDate04 = null;
                                }
                                // Columns 24 to 27 are optional numbers, parsed with the current
                                // culture. Under a culture whose decimal separator is a comma,
                                // "1,5" reads as 1.5, while "1.5" may be read differently. An
                                // empty field stores null.
                                if (fields[24] != string.Empty)
                                {
                                    item.PropertyNumber01 = Convert.ToDouble(fields[24]);
                                }
                                else
                                {
                                    item.PropertyNumber01 = null;
                                }
                                if (fields[25] != string.Empty)
                                {
                                    item.PropertyNumber02 = Convert.ToDouble(fields[25]);
                                }
                                else
                                {
                                    item.PropertyNumber02 = null;
                                }
                                if (fields[26] != string.Empty)
                                {
                                    item.PropertyNumber03 = Convert.ToDouble(fields[26]);
                                }
                                else
                                {
                                    item.PropertyNumber03 = null;
                                }
                                if (fields[27] != string.Empty)
                                {
                                    item.PropertyNumber04 = Convert.ToDouble(fields[27]);
                                }
                                else
                                {
                                    item.PropertyNumber04 = null;
                                }
                                // Columns 28 to 31 are free text and are copied unchanged. Any
                                // columns after index 31 are ignored.
                                item.PropertyText01 = fields[28];
                                item.PropertyText02 = fields[29];
                                item.PropertyText03 = fields[30];
                                item.PropertyText04 = fields[31];
                                // ValidationResult is read only after every field is set, so it
                                // judges the complete item. Any result other than NoError aborts
                                // the import; invalid rows are not skipped.
                                if (item.ValidationResult == ReturnValue.NoError)
                                {
                                    items.Add(item);
                                }
                                else
                                {
                                    throw new Exception();
                                }
                            }
                            // The counter is incremented after the header check, so only the first
                            // line (rowCount 0) is skipped. A file that has no header line loses
                            // its first address.
                            rowCount++;
                        }
                    }

                    // Inserts start only after the whole file has parsed cleanly. The loop stops
                    // at the first AddNew that does not return NoError, and that failure is
                    // reported through the catch.
                    foreach (var item in items)
                    {
                        if (AddressDB.AddNew(item) != ReturnValue.NoError)
                        {
                            throw new Exception();
                        }
                    }

                    // Reached only when every row has been added.
                    TaskDialog.ShowInformation(Properties.Resources.MessageText059);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText056, string.Empty, ex);
            }
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsCategories_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled when persons are not in use, or when the current user has system
            // administration rights. For example, with ReferToPerson true and a non-admin user
            // this gives false || false, so the command is disabled. Most commands in this file
            // use the same gate.
            e.CanExecute = GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsCategories_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The window receives this window both as a constructor argument and as Owner, so it
            // stays above the list and ShowWindowAsDialog can dim the list behind it.
            var window = new WindowCategory(this);
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsChangePassword_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Changing a password only applies when persons are in use, and it needs no admin
            // right, so every logged-in user can do it.
            e.CanExecute = GlobalConfiguration.ReferToPerson == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsChangePassword_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = new WindowChangePassword();
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsClients_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsClients_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = new WindowClient(this);
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsDatabaseBackup_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same gate as the other administrative commands: allowed without persons, or for
            // system administrators only.
            e.CanExecute = GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsDatabaseBackup_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The question defaults to Yes. Any other answer skips the backup silently.
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText089, string.Empty, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                try
                {
                    // The variable holds only a file name, not a path. It appears in the
                    // confirmation text after the switch.
                    string file = string.Empty;
                    switch (LocalConfiguration.DatabaseType)
                    {
                        case DatabaseType.MSAccess:
                            // Access backup name: the database file name without its extension,
                            // then ".backup_", then the time formatted as yyyy_MM_dd_HHmmss, then
                            // ".mdb". The seconds in the stamp keep repeated backups from clashing
                            // unless they start within the same second. The first argument passed
                            // is null, so MSJetBackupDatabase decides the folder.
                            file = Path.GetFileNameWithoutExtension(Common.GetMSJetDatabasePath()) + ".backup_" + DateTime.Now.ToString("yyyy_MM_dd_HHmmss") + ".mdb";
                            if (Common.MSJetBackupDatabase(null, file) != ReturnValue.NoError)
                            {
                                throw new Exception();
                            }
                            break;
                        case DatabaseType.MSSqlServer:
                            // SQL Server backup name: the database name, then "_backup_", then the
                            // same timestamp, then ".bak". The second argument is a description
                            // text that goes to MSSqlServerBackupDatabase.
                            file = Common.GetMSSqlServerDatabaseName() + "_backup_" + DateTime.Now.ToString("yyyy_MM_dd_HHmmss") + ".bak";
                            if (Common.MSSqlServerBackupDatabase(file, "Datenbank-Sicherung Postbuch vor Datenbank-Update") != ReturnValue.NoError)
                            {
                                throw new Exception();
                            }
                            break;
                    }
                    // The confirmation shows the bare file name built above, not a folder.
                    TaskDialog.ShowInformation(string.Format("Die Postbuch-Datenbank wurde in die Datei '{0}' gesichert.", file));
                }
                catch
                {
                    // This is a bare catch, so exception details are discarded and only the
                    // generic MessageText090 is shown.
                    TaskDialog.ShowError(Properties.Resources.MessageText090);
                }
            }
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsDatabaseExecuteScript_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Running scripts is limited like the other administrative commands, because a script
            // changes the shared database.
            e.CanExecute = GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsDatabaseExecuteScript_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The question defaults to No, so an accidental Enter does not start a script
                // against the database.
                if (TaskDialog.ShowQuestion(Properties.Resources.MessageText091, string.Empty, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    var dialog = new OpenFileDialog();
                    // The file filter follows the database type: .txt for Access and .sql for SQL
                    // Server. For any other type no filter is set.
                    switch (LocalConfiguration.DatabaseType)
                    {
                        case DatabaseType.MSAccess:
                            dialog.Filter = "Textdateien (*.txt)|*.txt";
                            break;
                        case DatabaseType.MSSqlServer:
                            dialog.Filter = "SQL Server-Dateien (*.sql)|*.sql";
                            break;
                    }
                    dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (dialog.ShowDialog().Value)
                    {
                        // The type is switched on again to pick the executor. A non-NoError return
                        // is turned into an exception so that one catch reports it.
                        switch (LocalConfiguration.DatabaseType)
                        {
                            case DatabaseType.MSAccess:
                                if (Common.MSJetExecuteScript(dialog.FileName) != ReturnValue.NoError)
                                {
                                    throw new Exception();
                                }
                                break;
                            case DatabaseType.MSSqlServer:
                                if (Common.MSSqlServerExecuteScript(dialog.FileName) != ReturnValue.NoError)
                                {
                                    throw new Exception();
                                }
                                break;
                        }
                        TaskDialog.ShowInformation(Properties.Resources.MessageText092);
                    }
                }
            }
            catch
            {
                // As with the backup, this bare catch shows only MessageText093 and drops the
                // exception details.
                TaskDialog.ShowError(Properties.Resources.MessageText093);
            }
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsDatabaseExportMailEditingLog_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Available only when editing logging is enabled globally, and then only under the
            // usual person/admin gate. Both conditions must hold.
            e.CanExecute = GlobalConfiguration.EnableMailEditingLogging == true && (GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true);
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsDatabaseExportMailEditingLog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // AddExtension with DefaultExt appends ".csv" when the user types a name without
                // an extension.
                var dialog = new SaveFileDialog();
                dialog.AddExtension = true;
                dialog.DefaultExt = "csv";
                dialog.FileName = "bearbeitungsprotokoll.csv";
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                if (dialog.ShowDialog().Value)
                {
                    // Loads every log entry whose mail has STATUSID 1, 2 or 3, oldest TIME_STAMP
                    // first. The inner join on T_MAIL drops log rows whose mail no longer exists.
                    // The left joins keep log rows that have no related mail, medium, category or
                    // person, and those columns come back empty. Each person appears as "LastName,
                    // FirstName". The column aliases become the CSV header names.
                    DataTable data = SqlManager.GetDataTable("SELECT T_MAIL_EDITING_LOG.INBOXSENTID, T_MAIL_EDITING_LOG.SUBTYPE, T_MAIL_EDITING_LOG.INTERNAL, T_REL_MAIL.INBOXSENTID AS REL_INBOXSENTID, T_MEDIUM.TITLE AS MEDIUM, T_MAIL_EDITING_LOG.ENTRYDATE, T_MAIL_EDITING_LOG.SALUTATION, T_MAIL_EDITING_LOG.LASTNAME, T_MAIL_EDITING_LOG.FIRSTNAME, T_MAIL_EDITING_LOG.CONTACTPERSON, T_MAIL_EDITING_LOG.STREET, T_MAIL_EDITING_LOG.DISTRICT, T_MAIL_EDITING_LOG.POSTALCODE, T_MAIL_EDITING_LOG.CITY, T_MAIL_EDITING_LOG.COUNTRY, T_MAIL_EDITING_LOG.SUBJECT, T_MAIL_EDITING_LOG.INTERNALDATE, T_MAIL_EDITING_LOG.ATTACHMENTS, T_MAIL_EDITING_LOG.ATTACHMENTDESC, T_CATEGORY.TITLE AS CATEGORY, T_MAIL_EDITING_LOG.FILING, T_MAIL_EDITING_LOG.PROCESS, T_MAIL_EDITING_LOG.POSTAGE, T_MAIL_EDITING_LOG.RESUBMISSION, T_MAIL_EDITING_LOG.RESUBMISSIONDATE, T_MAIL_EDITING_LOG.REMARKS, T_MAIL_EDITING_LOG.PBOOL01, T_MAIL_EDITING_LOG.PBOOL02, T_MAIL_EDITING_LOG.PBOOL03, T_MAIL_EDITING_LOG.PBOOL04, T_MAIL_EDITING_LOG.PDATE01, T_MAIL_EDITING_LOG.PDATE02, T_MAIL_EDITING_LOG.PDATE03, T_MAIL_EDITING_LOG.PDATE04, T_MAIL_EDITING_LOG.PNUM01, T_MAIL_EDITING_LOG.PNUM02, T_MAIL_EDITING_LOG.PNUM03, T_MAIL_EDITING_LOG.PNUM04, T_MAIL_EDITING_LOG.PTEXT01, T_MAIL_EDITING_LOG.PTEXT02, T_MAIL_EDITING_LOG.PTEXT03, T_MAIL_EDITING_LOG.PTEXT04, T_PERSON1.LASTNAME + ', ' + T_PERSON1.FIRSTNAME AS PERSON1, T_PERSON2.LASTNAME + ', ' + T_PERSON2.FIRSTNAME AS PERSON2, T_MAIL_EDITING_LOG.REDIRECTIONDATE, T_MAIL_EDITING_LOG.CREATED, T_MAIL_EDITING_LOG.STATUSID, T_PERSON3.LASTNAME + ', ' + T_PERSON3.FIRSTNAME AS PERSON3, T_MAIL_EDITING_LOG.TIME_STAMP FROM ((((((T_MAIL_EDITING_LOG INNER JOIN T_MAIL ON T_MAIL_EDITING_LOG.MAILID = T_MAIL.MAILID) LEFT JOIN T_MAIL AS T_REL_MAIL ON T_MAIL_EDITING_LOG.REL_MAILID = T_REL_MAIL.MAILID) LEFT JOIN T_MEDIUM ON T_MAIL_EDITING_LOG.MEDIUMID = T_MEDIUM.MEDIUMID) LEFT JOIN T_CATEGORY ON T_MAIL_EDITING_LOG.CATEGORYID = T_CATEGORY.CATEGORYID) LEFT JOIN T_PERSON AS T_PERSON1 ON T_MAIL_EDITING_LOG.PERSONID1 = T_PERSON1.PERSONID) LEFT JOIN T_PERSON AS T_PERSON2 ON T_MAIL_EDITING_LOG.PERSONID2 = T_PERSON2.PERSONID) LEFT JOIN T_PERSON AS T_PERSON3 ON T_MAIL_EDITING_LOG.PERSONID3 = T_PERSON3.PERSONID WHERE (T_MAIL.STATUSID = 1 OR T_MAIL.STATUSID = 2 OR T_MAIL.STATUSID = 3) ORDER BY T_MAIL_EDITING_LOG.TIME_STAMP");

                    int columnCount = data.Columns.Count;
                    // The false argument overwrites an existing file instead of appending to it.
                    // The same CsvEncoding setting is used that the import reads with.
                    using (var writer = new StreamWriter(dialog.FileName, false, Encoding.GetEncoding(GlobalConfiguration.CsvEncoding)))
                    {
                        string value = string.Empty;
                        string line = string.Empty;

                        // Builds the header row. Each name is wrapped in the qualifier and
                        // separated by the delimiter, with no delimiter after the last column.
                        // With qualifier " and delimiter ; the columns A and B give "A";"B".
                        for (int ordinal = 0; ordinal < columnCount; ordinal++)
                        {
                            value = data.Columns[ordinal].ColumnName;
                            value = value.Replace(GlobalConfiguration.CsvQualifier, GlobalConfiguration.CsvQualifier + GlobalConfiguration.CsvQualifier);
                            line = line + GlobalConfiguration.CsvQualifier + value + GlobalConfiguration.CsvQualifier;
                            if (ordinal < columnCount - 1)
                            {
                                line = line + GlobalConfiguration.CsvDelimiter;
                            }
                        }
                        writer.Write(line);
                        writer.WriteLine();

                        foreach (DataRow row in data.Rows)
                        {
                            // SUBTYPE is parsed into a Mode for each row. If it is empty or not an
                            // integer, mode stays null, and both ID columns fall through to the
                            // plain ToString branch.
                            Mode? mode = null;
                            if (int.TryParse(row[data.Columns["SUBTYPE"].Ordinal].ToString(), out int modeIndex))
                            {
                                mode = (Mode)modeIndex;
                            }
                            value = string.Empty;
                            line = string.Empty;
                            for (int ordinal = 0; ordinal < columnCount; ordinal++)
                            {
                                // The number in INBOXSENTID is written in display form: the prefix
                                // for the row's own mode, then the number formatted with
                                // InboxSentIDFormatString. For example, if the inbox prefix were
                                // "E" and the format "00000", then 42 becomes "E00042".
                                if (data.Columns[ordinal].ColumnName == "INBOXSENTID" && mode != null)
                                {
                                    if (int.TryParse(row[ordinal].ToString(), out int tempID))
                                    {
                                        string prefix = string.Empty;
                                        if (mode != null)
                                        {
                                            switch (mode)
                                            {
                                                case Mode.Inbox:
                                                    prefix = GlobalConfiguration.PrefixInboxID;
                                                    break;
                                                case Mode.Sent:
                                                    prefix = GlobalConfiguration.PrefixSentID;
                                                    break;
                                            }
                                        }
                                        value = prefix + tempID.ToString(GlobalConfiguration.InboxSentIDFormatString);
                                    }
                                    else
                                    {
                                        // A non-numeric value, such as an empty string from a
                                        // database null, is written as an empty field.
                                        value = string.Empty;
                                    }
                                }
                                else if (data.Columns[ordinal].ColumnName == "REL_INBOXSENTID" && mode != null)
                                {
                                    // The related mail gets the opposite prefix, because an inbox
                                    // entry links to a sent entry and vice versa. A missing
                                    // relation comes back as a null from the left join and is
                                    // written as an empty field.
                                    if (int.TryParse(row[ordinal].ToString(), out int tempID))
                                    {
                                        string prefix = string.Empty;
                                        if (mode != null)
                                        {
                                            switch (mode)
                                            {
                                                case Mode.Inbox:
                                                    prefix = GlobalConfiguration.PrefixSentID;
                                                    break;
                                                case Mode.Sent:
                                                    prefix = GlobalConfiguration.PrefixInboxID;
                                                    break;
                                            }
                                        }
                                        value = prefix + tempID.ToString(GlobalConfiguration.InboxSentIDFormatString);
                                    }
                                    else
                                    {
                                        value = string.Empty;
                                    }
                                }
                                else
                                {
                                    // Every other column uses the value's ToString. A database
                                    // null becomes an empty string, and dates and numbers are
                                    // formatted with the current culture.
                                    value = row[ordinal].ToString();
                                }
                                // Doubling the qualifier escapes it, so with " as the qualifier
                                // the value a"b is written as "a""b". Delimiters inside a value
                                // need no escaping because every value is wrapped in the
                                // qualifier.
                                value = value.Replace(GlobalConfiguration.CsvQualifier, GlobalConfiguration.CsvQualifier + GlobalConfiguration.CsvQualifier);
                                line = line + GlobalConfiguration.CsvQualifier + value + GlobalConfiguration.CsvQualifier;
                                if (ordinal < columnCount - 1)
                                {
                                    line = line + GlobalConfiguration.CsvDelimiter;
                                }
                            }
                            writer.Write(line);
                            writer.WriteLine();
                        }
                    }

                    // Success is reported only after the using block has closed and flushed the
                    // file.
                    TaskDialog.ShowInformation(Properties.Resources.MessageText058);
                }
            }
            catch (Exception ex)
            {
                // Query, file and write errors all show MessageText055 together with the
                // exception.
                TaskDialog.ShowError(Properties.Resources.MessageText055, string.Empty, ex);
            }
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsDepartments_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Departments are managed only when persons are in use and the user is a system
            // administrator. Both conditions are required here, unlike the either/or gate of most
            // commands.
            e.CanExecute = GlobalConfiguration.ReferToPerson == true && UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsDepartments_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = new WindowDepartment();
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsGlobalSettings_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsGlobalSettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The same WindowSettings class serves several commands. Each one picks a different
            // WindowMode, which is set before the dialog opens. ShowInTaskbar is false so the
            // dialog does not appear as a separate taskbar entry.
            var window = new WindowSettings(this);
            window.Owner = this;
            window.WindowMode = WindowSettingsMode.GlobalSettings;
            window.ShowInTaskbar = false;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsGlobalSettingsAdditionalResource_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsGlobalSettingsAdditionalResource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same settings window as above, opened in the additional-resource mode.
            var window = new WindowSettings(this);
            window.Owner = this;
            window.WindowMode = WindowSettingsMode.GlobalSettingsAdditionalResource;
            window.ShowInTaskbar = false;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsGlobalSettingsProperty_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsGlobalSettingsProperty_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same settings window, opened in the property mode.
            var window = new WindowSettings(this);
            window.Owner = this;
            window.WindowMode = WindowSettingsMode.GlobalSettingsProperty;
            window.ShowInTaskbar = false;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsGlobalSettingsTitle_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsGlobalSettingsTitle_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same settings window, opened in the title mode.
            var window = new WindowSettings(this);
            window.Owner = this;
            window.WindowMode = WindowSettingsMode.GlobalSettingsTitle;
            window.ShowInTaskbar = false;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsLicenseKeyChangeLicenseKey_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // License commands ignore every configuration flag. They are enabled whenever the
            // routed source is a Control, so a non-admin user can reach them too.
            e.CanExecute = (e.Source as Control != null);
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsLicenseKeyChangeLicenseKey_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The settings window is reused in license-key mode instead of a dedicated window.
            var window = new WindowSettings(this);
            window.Owner = this;
            window.WindowMode = WindowSettingsMode.LicenseKey;
            window.ShowInTaskbar = false;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsLicenseKeyRequestLicenseKey_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Same source-only check as the change-license command above.
            e.CanExecute = (e.Source as Control != null);
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsLicenseKeyRequestLicenseKey_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // This window is created without a reference to the list and gets only Owner, unlike
            // the settings windows.
            var window = new WindowRequestLicenseKey();
            window.Owner = this;
            window.ShowInTaskbar = false;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsLocalSettings_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Local settings use the same admin gate as the global settings.
            e.CanExecute = GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsLocalSettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = new WindowSettings(this);
            window.Owner = this;
            window.WindowMode = WindowSettingsMode.LocalSettings;
            window.ShowInTaskbar = false;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsMedia_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Media are managed under the usual person/admin gate.
            e.CanExecute = GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsMedia_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = new WindowMedium(this);
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsPersons_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Persons, like departments, require both person mode and system administration.
            e.CanExecute = GlobalConfiguration.ReferToPerson == true && UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsPersons_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = new WindowPerson(this);
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsPostage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when the postage calculator is switched on, and then only under the
            // usual person/admin gate.
            e.CanExecute = GlobalConfiguration.EnablePostageCalculator == true && (GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true);
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsPostage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = new WindowPostage();
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// <para>
        /// event handler for CanExecuteRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsPresetsSubject_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Subject presets are managed under the usual person/admin gate.
            e.CanExecute = GlobalConfiguration.ReferToPerson == false || UserConfiguration.SystemAdministration == true;
        }

        /// <summary>
        /// <para>
        /// event handler for ExecutedRoutedEventHandler
        /// </para>
        /// </summary>
        public void mnuSettingsPresetsSubject_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var window = new WindowPresetSubject();
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// <para>
        /// OnPreviewMouseDown(MouseButtonEventArgs args)
        /// </para>
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            // Passes the event on unchanged, so mouse-down behaves exactly as in the base window.
            base.OnPreviewMouseDown(args);
        }

        /// <summary>
        /// <para>
        /// OnPreviewMouseWheel(MouseWheelEventArgs args)
        /// </para>
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            // The base handler runs first, so other wheel handling such as scrolling still takes
            // place.
            base.OnPreviewMouseWheel(args);

            // Zooming happens only while either Ctrl key is held down; a plain wheel turn only
            // scrolls.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // The limit is tested before the 0.1 step, so the value can end just past a bound.
                // A ScaleFactor of 1.95 would become 2.05. From 1.0 the range is roughly 0.5 to 2.
                if ((args.Delta > 0) && (ScaleFactor < 2))
                {
                    ScaleFactor += 0.1;
                    // The return applies one step per wheel event and prevents the shrink check
                    // from running in the same call.
                    return;
                }

                // Shrinking mirrors growing and stops once ScaleFactor is no longer above 0.5.
                if ((args.Delta < 0) && (ScaleFactor > 0.5))
                {
                    ScaleFactor -= 0.1;
                    return;
                }
            }
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Reloads the list through WindowMailList_Init only when three conditions hold: the window
        /// has finished loading, so events raised while controls initialise do not reload; the
        /// global RefreshOnChange setting is on; and the refreshOnChange field is true, which lets
        /// code suppress reloads while it changes several controls.
        /// </summary>
        private void RefreshOnChange(object sender)
        {
            if (this.IsLoaded && GlobalConfiguration.RefreshOnChange && refreshOnChange)
            {
                WindowMailList_Init(sender);
            }
        }

        /// <summary>
        /// These overloads adapt the handler signatures of different controls to the single check
        /// above. The event arguments are ignored, and only the sender is passed on.
        /// </summary>
        private void RefreshOnChange(object sender, RoutedEventArgs e)
        {
            RefreshOnChange(sender);
        }

        private void RefreshOnChange(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            RefreshOnChange(sender);
        }

        private void RefreshOnChange(object sender, SelectionChangedEventArgs e)
        {
            RefreshOnChange(sender);
        }

        private void RefreshOnChange(object sender, TextChangedEventArgs e)
        {
            RefreshOnChange(sender);
        }

        /// <summary>
        /// Opens a window modally, dims this window to 25% opacity while it is open, and returns
        /// the dialog result. Callers in this file ignore the result.
        /// </summary>
        private bool? ShowWindowAsDialog(Window window)
        {
            bool? result = null;
            try
            {
                // Dimming is set before ShowDialog, because ShowDialog blocks until the child
                // window closes.
                Opacity = 0.25;
                result = window.ShowDialog();
                Opacity = 1;
            }
            catch
            {
                // If ShowDialog throws, opacity is still restored so the list is not left dimmed.
                // The exception is swallowed and the method returns null.
                Opacity = 1;
            }

            return result;
        }
        #endregion Private Methods
    }
}
