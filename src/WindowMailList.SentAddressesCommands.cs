/*
 * Command handlers of the mail list window for the sent-mail view and for the address book
 * settings. Each mail command pairs a CanExecute check, which requires WindowMode to be Sent plus
 * configuration switches, with an Executed handler that reads the first cell of the grid's
 * selected row, loads that mail through MailDB.Open and passes its ID or address label text to a
 * dialog window, a report or a printer. The address commands move the T_ADDRESS table through a
 * delimited text file whose delimiter, qualifier and encoding come from GlobalConfiguration:
 * export writes 32 columns in a fixed order, and full import reads those columns back by position
 * and replaces the whole table. Each Executed handler catches its own exceptions and reports them
 * through TaskDialog.ShowError, so a bare throw of a new Exception is used throughout to abort to
 * that error dialog.
 */
namespace Postbook {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Shapes;

    using System.IO;
    using System.Printing;
    using System.Text;

    using System.Data;

    using System.Windows.Documents;

    using Postbook.Configuration;
    using Postbook.Data;
    using Postbook.Definitions;

    using Microsoft.Reporting.WinForms;

    /// <summary>
    /// Interaktionslogik für WindowMailList.xaml
    /// </summary>
    public partial class WindowMailList : Window {

        /// <summary>
        /// Enabled only in the Sent view when document handling is switched on both by customer and
        /// by licence level; if entries refer to persons, the current user also needs the
        /// ViewDocuments right, otherwise that right is not checked.
        /// </summary>
        public void mnuSentDocuments_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (this.WindowMode == WindowMailListMode.Sent && GlobalConfiguration.EnableDocumentsByCustomer && GlobalConfiguration.EnableDocumentsByLicenseLevel && (!GlobalConfiguration.ReferToPerson || UserConfiguration.ViewDocuments));
        }

        /// <summary>
        /// Opens the document window for the selected sent mail; with no row selected the handler
        /// does nothing.
        /// </summary>
        public void mnuSentDocuments_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                if (this.dataGrid1.SelectedIndex != -1) {
                    // The first cell of the selected DataRowView is converted to an int and used
                    // as the key for MailDB.Open; a cell that cannot be converted throws and ends
                    // in the catch below.
                    MailItem Item = MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

                    // A null result is turned into an empty exception so that the single catch
                    // block reports a missing mail the same way as any other failure.
                    if (Item == null) {
                        throw new Exception();
                    }

                    WindowMailDocument Window = new WindowMailDocument(this);
                    Window.Owner = this;
                    // The dialog receives only the mail ID, not the loaded MailItem; the item is
                    // loaded here only to confirm the mail exists.
                    Window.MailID = Item.MailID;
                    this.ShowWindowAsDialog(Window);
                }
            }
            catch (Exception ExceptionObject) {
                TaskDialog.ShowError(string.Empty, string.Empty, ExceptionObject, true);
            }
        }

        /// <summary>
        /// Only the Sent view is required here; the time limit for editing is checked in the
        /// Executed handler.
        /// </summary>
        public void mnuSentEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (this.WindowMode == WindowMailListMode.Sent);
        }

        public void mnuSentEdit_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                if (this.dataGrid1.SelectedIndex != -1) {
                    MailItem Item = MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

                    if (Item == null) {
                        throw new Exception();
                    }

                    // Both values are cut to midnight so the comparison counts whole calendar days
                    // and ignores the time of day; if Created has no value, .Value throws
                    // InvalidOperationException, which the catch below reports.
                    var DateCreated = new DateTime(Item.Created.Value.Year, Item.Created.Value.Month, Item.Created.Value.Day);
                    var DateNow = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

                    // Editing is allowed while the creation day plus DaysMailEditing is not before
                    // today. Example: created on day 10 with DaysMailEditing 3 gives day 13; on
                    // day 13 Compare returns 0 and the editor opens, on day 14 it returns -1 and
                    // MessageText050 is shown instead. A setting of 0 allows editing only on the
                    // day of creation.
                    if (DateTime.Compare(DateCreated.AddDays(GlobalConfiguration.DaysMailEditing), DateNow) >= 0) {
                        WindowMailItem Window = new WindowMailItem(this);
                        Window.Owner = this;
                        // The item window is put into SentEdit mode and given the mail ID before
                        // it is shown, so both are set when it opens.
                        Window.WindowMode = WindowMailItemMode.SentEdit;
                        Window.MailID = Item.MailID;
                        this.ShowWindowAsDialog(Window);
                    }
                    else {
                        TaskDialog.ShowInformation(Properties.Resources.MessageText050, "", false);
                    }
                }
            }
            catch (Exception ExceptionObject) {
                TaskDialog.ShowError(string.Empty, string.Empty, ExceptionObject, true);
            }
        }

        public void mnuSentNotes_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (this.WindowMode == WindowMailListMode.Sent);
        }

        /// <summary>
        /// Same lookup pattern as the document command; the note window receives the mail ID of the
        /// selected row.
        /// </summary>
        public void mnuSentNotes_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                if (this.dataGrid1.SelectedIndex != -1) {
                    MailItem Item = MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

                    if (Item == null) {
                        throw new Exception();
                    }

                    WindowMailNote Window = new WindowMailNote(this);
                    Window.Owner = this;
                    Window.MailID = Item.MailID;
                    this.ShowWindowAsDialog(Window);
                }
            }
            catch (Exception ExceptionObject) {
                TaskDialog.ShowError(string.Empty, string.Empty, ExceptionObject, true);
            }
        }

        /// <summary>
        /// All three label printing commands share this gate: Sent view and EnableLabelPrinting.
        /// </summary>
        public void mnuSentPrintAddressLabelDefaultConfiguration_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (this.WindowMode == WindowMailListMode.Sent && GlobalConfiguration.EnableLabelPrinting);
        }

        /// <summary>
        /// Prints the selected mail's address label directly to a printer using the locally
        /// configured default size, margins and font; the print dialog object is used only to hold
        /// the queue and is never displayed.
        /// </summary>
        public void mnuSentPrintAddressLabelDefaultConfiguration_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                if (this.dataGrid1.SelectedIndex != -1) {
                    var Label = string.Empty;
                    MailItem Item = MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

                    if (Item == null) {
                        throw new Exception();
                    }

                    // The label text is fetched by mail ID; the loaded item only serves to confirm
                    // the mail exists.
                    Label = MailDB.GetAddressLabelText(Item.MailID);

                    // An empty label or one with more than six non-empty lines aborts with
                    // MessageText047. Splitting on both '\r' and '\n' with RemoveEmptyEntries
                    // ignores blank lines, so "A\r\n\r\nB" counts as 2 lines and a seven-line
                    // address is rejected.
                    if (Label == string.Empty || Label.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Length > 6) {
                        throw new Exception();
                    }

                    // Zahlen in Double wandeln
                    double Width = Common.ConvertMmToDip(LocalConfiguration.AddressLabelDefaultWidth);
                    // Height and margins, like the width above, are read from LocalConfiguration
                    // and passed through Common.ConvertMmToDip before use as layout sizes; the
                    // unconverted values are still used for the job name.
                    double Height = Common.ConvertMmToDip(LocalConfiguration.AddressLabelDefaultHeight);
                    double MarginTop = Common.ConvertMmToDip(LocalConfiguration.AddressLabelDefaultMarginTop);
                    double MarginRight = Common.ConvertMmToDip(LocalConfiguration.AddressLabelDefaultMarginRight);
                    double MarginBottom = Common.ConvertMmToDip(LocalConfiguration.AddressLabelDefaultMarginBottom);
                    double MarginLeft = Common.ConvertMmToDip(LocalConfiguration.AddressLabelDefaultMarginLeft);

                    // Druckauftrags-Name anlegen
                    string PrintoutJobName = "Postbuch Adressetikett " + LocalConfiguration.AddressLabelDefaultWidth.ToString("N1") + " mm x " + LocalConfiguration.AddressLabelDefaultHeight.ToString("N1") + " mm";

                    // Standarddrucker ermitteln
                    string DefaultPrinterName = string.Empty;

                    // The configured label printer is used only when it is set and accepted by
                    // Common.IsValidPrinter; otherwise the name from Common.GetDefaultPrinterName
                    // is used.
                    if (!string.IsNullOrEmpty(LocalConfiguration.DefaultLabelPrinterName) && Common.IsValidPrinter(LocalConfiguration.DefaultLabelPrinterName)) {
                        DefaultPrinterName = LocalConfiguration.DefaultLabelPrinterName;
                    } else {
                        DefaultPrinterName = Common.GetDefaultPrinterName();
                    }

                    // PrintDialog erzeugen und Druckeigenschaften anlegen
                    var PrintDialog = new System.Windows.Controls.PrintDialog();
                    // The queue is bound by name on the local print server; a name that does not
                    // resolve makes the PrintQueue constructor throw, which ends in the catch
                    // below with MessageText047.
                    PrintDialog.PrintQueue = new PrintQueue(new PrintServer(), DefaultPrinterName);

                    // FixedDocument-Objekt als Druckformat anlegen und Größe auf druckbaren Bereich des angegebenen Druckformats setzen
                    var Document = new FixedDocument();
                    // The page takes the printable area of the chosen queue, not the configured
                    // label size; the label is placed inside that page through offsets.
                    Document.DocumentPaginator.PageSize = new Size(PrintDialog.PrintableAreaWidth, PrintDialog.PrintableAreaHeight);

                    // FixedPage-Optionen auf Druckformat setzen
                    var FixedPage = new FixedPage();
                    // The FixedPage gets the same dimensions as the paginator page size so its
                    // layout area matches the printed page.
                    FixedPage.Height = Document.DocumentPaginator.PageSize.Height;
                    FixedPage.Width = Document.DocumentPaginator.PageSize.Width;

                    // Berechnen der Druckbereichsbreite und -höhe
                    double PrintAreaWidth = Width - MarginLeft - MarginRight;
                    // The text box is the label minus its margins. Example: width 100 with left
                    // margin 5 and right margin 8 leaves 87 for the text, all in converted units.
                    double PrintAreaHeight = Height - MarginTop - MarginBottom;

                    // If the margins use up the whole width or height, no TextBlock is added and
                    // an empty page is still printed.
                    if (PrintAreaWidth > 0 && PrintAreaHeight > 0) {
                        // TextBlock anlegen und auf Format anwenden
                        var TextBlock = new System.Windows.Controls.TextBlock();

                        // Im Debug-Modus Hintergrund graufärben
                        if (LocalConfiguration.DebugMode) {
                            // In debug mode the grey background makes the exact text box visible
                            // on paper, which helps when adjusting margins.
                            TextBlock.Background = System.Windows.Media.Brushes.LightGray;
                        }

                        TextBlock.FontFamily = new System.Windows.Media.FontFamily(LocalConfiguration.AddressLabelDefaultFontName);
                        // WPF FontSize is in device-independent pixels, so the configured point
                        // size is converted with Common.ConvertPointToPixel first.
                        TextBlock.FontSize = Common.ConvertPointToPixel(LocalConfiguration.AddressLabelDefaultFontSize);
                        TextBlock.Height = PrintAreaHeight;
                        // Only left and top margins act as offsets; the right and bottom margins
                        // take effect through the reduced Width and Height.
                        TextBlock.Margin = new Thickness(MarginLeft, MarginTop, 0d, 0d);
                        TextBlock.Text = Label;
                        TextBlock.Width = PrintAreaWidth;
                        FixedPage.Children.Add(TextBlock);
                    }

                    // PageContent zum Dokument hinzufügen
                    var PageContent = new PageContent();
                    ((IAddChild)(PageContent)).AddChild(FixedPage);
                    // The one-page document is printed by PrintDocument without a dialog; the job
                    // name uses the raw configured size formatted with N1 in the current culture,
                    // so width 89 and height 36 give "89.0 mm x 36.0 mm" under an English culture.
                    Document.Pages.Add(PageContent);

                    // Dokument drucken
                    PrintDialog.PrintDocument(Document.DocumentPaginator, PrintoutJobName);
                }
            }
            catch (Exception ExceptionObject) {
                // Every failure in this handler, including the empty or over-long label, shows
                // MessageText047.
                TaskDialog.ShowError(Postbook.Properties.Resources.MessageText047, string.Empty, ExceptionObject, false);
            }
        }

        public void mnuSentPrintAddressLabelL7163_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (this.WindowMode == WindowMailListMode.Sent && GlobalConfiguration.EnableLabelPrinting);
        }

        /// <summary>
        /// Opens the options window for the L7163 sheet layout with the label text; here the text
        /// is passed on without the emptiness and line-count check of the default-configuration
        /// command.
        /// </summary>
        public void mnuSentPrintAddressLabelL7163_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                if (this.dataGrid1.SelectedIndex != -1) {
                    MailItem Item = MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

                    if (Item == null) {
                        throw new Exception();
                    }

                    WindowAddressLabelL7163Options Window = new WindowAddressLabelL7163Options(this);
                    Window.Owner = this;
                    Window.LabelText = MailDB.GetAddressLabelText(Item.MailID);
                    this.ShowWindowAsDialog(Window);
                }
            }
            catch (Exception ExceptionObject) {
                TaskDialog.ShowError(string.Empty, string.Empty, ExceptionObject, true);
            }
        }

        public void mnuSentPrintAddressLabelManualConfiguration_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (this.WindowMode == WindowMailListMode.Sent && GlobalConfiguration.EnableLabelPrinting);
        }

        public void mnuSentPrintAddressLabelManualConfiguration_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                if (this.dataGrid1.SelectedIndex != -1) {
                    MailItem Item = MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

                    if (Item == null) {
                        throw new Exception();
                    }

                    // This window is constructed without the list window as argument; it is linked
                    // to it only through Owner.
                    WindowAddressLabelManualConfiguration Window = new WindowAddressLabelManualConfiguration();
                    Window.Owner = this;
                    Window.LabelText = MailDB.GetAddressLabelText(Item.MailID);
                    this.ShowWindowAsDialog(Window);
                }
            }
            catch (Exception ExceptionObject) {
                TaskDialog.ShowError(string.Empty, string.Empty, ExceptionObject, true);
            }
        }

        public void mnuSentRedirect_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // Redirecting needs entries that refer to persons and the user's RedirectItems right
            // besides the Sent view.
            e.CanExecute = (this.WindowMode == WindowMailListMode.Sent && GlobalConfiguration.ReferToPerson && UserConfiguration.RedirectItems);
        }

        public void mnuSentRedirect_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                if (this.dataGrid1.SelectedIndex != -1) {
                    MailItem Item = MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

                    if (Item == null) {
                        throw new Exception();
                    }

                    WindowMailRedirection Window = new WindowMailRedirection(this);
                    Window.Owner = this;
                    // The redirection window is set to RedirectSent mode and given the mail ID
                    // before it is shown.
                    Window.WindowMode = WindowMailRedirectionMode.RedirectSent;
                    Window.MailID = Item.MailID;
                    this.ShowWindowAsDialog(Window);
                }
            }
            catch (Exception ExceptionObject) {
                TaskDialog.ShowError(string.Empty, string.Empty, ExceptionObject, true);
            }
        }

        public void mnuSentView_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (this.WindowMode == WindowMailListMode.Sent);
        }

        /// <summary>
        /// Shows a print-layout report of the selected sent mail in a modal report window.
        /// </summary>
        public void mnuSentView_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                if (this.dataGrid1.SelectedIndex != -1) {

                    // When Common.IsInstanceableReportViewer returns false, no window is created
                    // and the generic unexpected-error message is shown.
                    if (Common.IsInstanceableReportViewer()) {
                        var DetailViewWindow = new Postbook.WindowReport();
                        DetailViewWindow.Owner = this;

                        // This inner try closes the already-created report window on any setup
                        // failure, so it is not left open, and reports MessageText037 instead of
                        // the outer generic error.
                        try {
                            // The export button follows EnableExport; even when shown, Excel and
                            // Word formats in both their legacy and OpenXML forms are removed from
                            // its list.
                            DetailViewWindow.reportViewer1.ShowExportButton = GlobalConfiguration.EnableExport;

                            // Bennenungen finden s. Common.GetReportViewerExportFormatName()/GetReportViewerExportFormatFullName()
                            DetailViewWindow.DisableExportFormat("Excel");
                            DetailViewWindow.DisableExportFormat("EXCELOPENXML");
                            DetailViewWindow.DisableExportFormat("Word");
                            DetailViewWindow.DisableExportFormat("WORDOPENXML");

                            DetailViewWindow.reportViewer1.LocalReport.EnableHyperlinks = true;
                            // The report definition is resolved relative to
                            // Common.GetApplicationPath(), under Templates\Reports.
                            DetailViewWindow.reportViewer1.LocalReport.ReportPath = System.IO.Path.Combine(Common.GetApplicationPath(), @"Templates\Reports\DetailansichtPostausgang.rdlc");

                            // The mail is loaded only after the viewer is configured and inside
                            // the inner try, so a missing mail also closes the window.
                            var Item = MailDB.Open(System.Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

                            if (Item == null) {
                                throw new Exception();
                            }

                            // Datenquelle anlegen
                            var DataSource = new List<MailItem>();
                            DataSource.Add(Item);
                            // The data source name "MailItem" must match the dataset name in the
                            // RDLC file; the single-element list makes the report show exactly one
                            // mail.
                            var MailItemDataSource = new ReportDataSource("MailItem", DataSource);
                            DetailViewWindow.reportViewer1.LocalReport.DataSources.Add(MailItemDataSource);

                            // Berichtparameter anlegen
                            var RecipientsList = string.Empty;

                            // Copy recipients are listed only when entries refer to persons;
                            // otherwise CopyRecipientsText is an empty string.
                            if (GlobalConfiguration.ReferToPerson) {
                                foreach (var Recipient in MailDB.GetRelatedPersonItems(Item.MailID, PersonDB.ListStatus.OnlineItems)) {
                                    if (RecipientsList != string.Empty) {
                                        // A line break goes before every entry except the first,
                                        // so recipients "A" and "B" become "A", NewLine, "B" with
                                        // no trailing break.
                                        RecipientsList += Environment.NewLine;
                                    }

                                    RecipientsList += Recipient.DisplayString;
                                }
                            }

                            var CopyRecipientsText = new ReportParameter("CopyRecipientsText", RecipientsList);
                            var DefaultCurrencySymbol = new ReportParameter("DefaultCurrencySymbol", GlobalConfiguration.DefaultCurrencySymbol);
                            // The feature switches are passed as the strings "True" or "False"
                            // because each ReportParameter here is built from a string value.
                            var EnableMailPropertyBoolean01 = new ReportParameter("EnableMailPropertyBoolean01", GlobalConfiguration.EnableMailPropertyBoolean01.ToString());
                            var EnableMailPropertyBoolean02 = new ReportParameter("EnableMailPropertyBoolean02", GlobalConfiguration.EnableMailPropertyBoolean02.ToString());
                            var EnableMailPropertyDate01 = new ReportParameter("EnableMailPropertyDate01", GlobalConfiguration.EnableMailPropertyDate01.ToString());
                            var EnableMailPropertyDate02 = new ReportParameter("EnableMailPropertyDate02", GlobalConfiguration.EnableMailPropertyDate02.ToString());
                            var EnableMailPropertyNumber01 = new ReportParameter("EnableMailPropertyNumber01", GlobalConfiguration.EnableMailPropertyNumber01.ToString());
                            var EnableMailPropertyNumber02 = new ReportParameter("EnableMailPropertyNumber02", GlobalConfiguration.EnableMailPropertyNumber02.ToString());
                            var EnableMailPropertyText01 = new ReportParameter("EnableMailPropertyText01", GlobalConfiguration.EnableMailPropertyText01.ToString());
                            var EnableMailPropertyText02 = new ReportParameter("EnableMailPropertyText02", GlobalConfiguration.EnableMailPropertyText02.ToString());
                            // The entry-date caption uses the sent-specific TitleEntryDateSent
                            // setting.
                            var TitleEntryDate = new ReportParameter("TitleEntryDate", GlobalConfiguration.TitleEntryDateSent);
                            var TitleFiling = new ReportParameter("TitleFiling", GlobalConfiguration.TitleFiling);
                            var TitleInternalDate = new ReportParameter("TitleInternalDate", GlobalConfiguration.TitleInternalDate);
                            var TitleMailPropertyBoolean01 = new ReportParameter("TitleMailPropertyBoolean01", GlobalConfiguration.TitleMailPropertyBoolean01);
                            var TitleMailPropertyBoolean02 = new ReportParameter("TitleMailPropertyBoolean02", GlobalConfiguration.TitleMailPropertyBoolean02);
                            var TitleMailPropertyDate01 = new ReportParameter("TitleMailPropertyDate01", GlobalConfiguration.TitleMailPropertyDate01);
                            var TitleMailPropertyDate02 = new ReportParameter("TitleMailPropertyDate02", GlobalConfiguration.TitleMailPropertyDate02);
                            var TitleMailPropertyNumber01 = new ReportParameter("TitleMailPropertyNumber01", GlobalConfiguration.TitleMailPropertyNumber01);
                            var TitleMailPropertyNumber02 = new ReportParameter("TitleMailPropertyNumber02", GlobalConfiguration.TitleMailPropertyNumber02);
                            var TitleMailPropertyText01 = new ReportParameter("TitleMailPropertyText01", GlobalConfiguration.TitleMailPropertyText01);
                            var TitleMailPropertyText02 = new ReportParameter("TitleMailPropertyText02", GlobalConfiguration.TitleMailPropertyText02);
                            var TitleProcess = new ReportParameter("TitleProcess", GlobalConfiguration.TitleProcess);
                            // The user name is passed only when entries refer to persons;
                            // otherwise the parameter is empty.
                            var User = new ReportParameter("User", GlobalConfiguration.ReferToPerson ? UserConfiguration.DisplayString : String.Empty);
                            // All parameters are set in one call; each name must be defined in the
                            // report, or SetParameters throws and the inner catch closes the
                            // window.
                            DetailViewWindow.reportViewer1.LocalReport.SetParameters(new[] { CopyRecipientsText, DefaultCurrencySymbol, EnableMailPropertyBoolean01, EnableMailPropertyBoolean02, EnableMailPropertyDate01, EnableMailPropertyDate02, EnableMailPropertyNumber01, EnableMailPropertyNumber02, EnableMailPropertyText01, EnableMailPropertyText02, TitleEntryDate, TitleFiling, TitleInternalDate, TitleMailPropertyBoolean01, TitleMailPropertyBoolean02, TitleMailPropertyDate01, TitleMailPropertyDate02, TitleMailPropertyNumber01, TitleMailPropertyNumber02, TitleMailPropertyText01, TitleMailPropertyText02, TitleProcess, User });
                            // Print layout at a fixed 100 percent zoom shows the report as it
                            // would print.
                            DetailViewWindow.reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
                            DetailViewWindow.reportViewer1.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.Percent;
                            DetailViewWindow.reportViewer1.ZoomPercent = 100;

                            this.ShowWindowAsDialog(DetailViewWindow);
                        }
                        catch (Exception ExceptionObject) {
                            DetailViewWindow.Close();
                            TaskDialog.ShowError(Properties.Resources.MessageText037, string.Empty, ExceptionObject, false);
                        }
                    }
                    else {
                        // The exception is built from the same resource text so the error dialog
                        // has a message to display.
                        TaskDialog.ShowError(Properties.Resources.MessageUnexpectedError, string.Empty, new Exception(Properties.Resources.MessageUnexpectedError), false);
                    }
                }
            }
            catch (Exception ExceptionObject) {
                TaskDialog.ShowError(string.Empty, string.Empty, ExceptionObject, true);
            }
        }

        public void mnuSettingsAddressesExport_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // Enabled whenever the command source is a Control; no mode or configuration check
            // applies, and the two import commands use the same condition.
            e.CanExecute = (e.Source as Control == null ? false : true);
        }

        /// <summary>
        /// Exports the whole address table to a user-chosen delimited text file, a header line
        /// first, then one line per address.
        /// </summary>
        public void mnuSettingsAddressesExport_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                // SaveFileDialog initialisieren
                Microsoft.Win32.SaveFileDialog SaveFileDialog = new Microsoft.Win32.SaveFileDialog();
                SaveFileDialog.AddExtension = true;
                SaveFileDialog.DefaultExt = "csv";
                // AddExtension with DefaultExt "csv" appends ".csv" when the user enters a name
                // without an extension.
                SaveFileDialog.FileName = "adressbuch.csv";
                SaveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                // Dialog anzeigen und auf OK überprüfen
                if (SaveFileDialog.ShowDialog().Value) {
                    // Daten holen
                    var Table = SqlManager.GetDataTable("SELECT INTERNAL, SALUTATION, LASTNAME, FIRSTNAME, CONTACTPERSON, STREET, DISTRICT, POSTALCODE, CITY, COUNTRY, PHONE1, PHONE2, FAX, EMAIL, MATCHCODE, REMARKS, PBOOL01, PBOOL02, PBOOL03, PBOOL04, PDATE01, PDATE02, PDATE03, PDATE04, PNUM01, PNUM02, PNUM03, PNUM04, PTEXT01, PTEXT02, PTEXT03, PTEXT04 FROM T_ADDRESS ORDER BY LASTNAME, FIRSTNAME, CONTACTPERSON");
                    // The 32 columns are selected in the fixed order that full import reads back
                    // by position (0 is INTERNAL, 31 is PTEXT04), sorted by last name, first name
                    // and contact person; changing this list means changing the import indexes
                    // too.
                    int ColumnCount = Table.Columns.Count;

                    // Datei öffnen
                    using (var OutputFile = new StreamWriter(SaveFileDialog.FileName, false, Encoding.GetEncoding(GlobalConfiguration.CsvEncoding))) {
                        // Spaltenkoepfe schreiben
                        string Value = string.Empty;
                        // Buffer collects one whole output line; the writer opened above replaces
                        // any existing file and uses the encoding named by CsvEncoding, where an
                        // unknown name makes Encoding.GetEncoding throw and MessageText055 is
                        // shown.
                        string Buffer = string.Empty;

                        for (int i = 0; i < ColumnCount; i++) {
                            Value = Table.Columns[i].ColumnName;
                            // Qualifier characters inside a value are doubled before wrapping;
                            // with a double quote as qualifier, Say "hi" becomes "Say ""hi""".
                            Value = Value.Replace(GlobalConfiguration.CsvQualifier, GlobalConfiguration.CsvQualifier + GlobalConfiguration.CsvQualifier);
                            Buffer += GlobalConfiguration.CsvQualifier + Value + GlobalConfiguration.CsvQualifier;

                            // The delimiter goes only between columns, so a line of 32 fields has
                            // 31 delimiters and none at the end.
                            if (i < ColumnCount - 1) {
                                Buffer += GlobalConfiguration.CsvDelimiter;
                            }
                        }

                        OutputFile.Write(Buffer);
                        OutputFile.WriteLine();

                        // Daten schreiben
                        foreach (DataRow DataRow in Table.Rows) {
                            // Both strings are reset for each row so that lines do not accumulate.
                            Value = string.Empty;
                            Buffer = string.Empty;

                            for (int i = 0; i < ColumnCount; i++) {
                                // DBNull turns into an empty string, which import reads back as
                                // null for date and number columns; dates and numbers are
                                // formatted in the current culture, and import parses them in the
                                // current culture too, so a file round-trips under the same
                                // culture settings.
                                Value = DataRow[i].ToString();
                                Value = Value.Replace(GlobalConfiguration.CsvQualifier, GlobalConfiguration.CsvQualifier + GlobalConfiguration.CsvQualifier);
                                Buffer += GlobalConfiguration.CsvQualifier + Value + GlobalConfiguration.CsvQualifier;

                                if (i < ColumnCount - 1) {
                                    Buffer += GlobalConfiguration.CsvDelimiter;
                                }
                            }

                            OutputFile.Write(Buffer);
                            OutputFile.WriteLine();
                        }
                    }

                    TaskDialog.ShowInformation(Properties.Resources.MessageText058, "", false);
                }
            }
            catch (Exception ExceptionObject) {
                // Any failure, from the dialog to the last written line, reports MessageText055; a
                // partly written file may remain.
                TaskDialog.ShowError(Properties.Resources.MessageText055, string.Empty, ExceptionObject, false);
            }
        }

        public void mnuSettingsAddressesImportFull_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (e.Source as Control == null ? false : true);
        }

        /// <summary>
        /// Replaces the entire address book with the contents of a delimited file; every line is
        /// parsed and validated in memory before the table is changed.
        /// </summary>
        public void mnuSettingsAddressesImportFull_Executed(object sender, ExecutedRoutedEventArgs e) {
            try {
                // Final-Sperre
                if (TaskDialog.ShowQuestion(Postbook.Properties.Resources.MessageText057, string.Empty, MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes) {
                    // OpenFileDialog initialisieren
                    Microsoft.Win32.OpenFileDialog OpenFileDialog = new Microsoft.Win32.OpenFileDialog();
                    // Reached only after the user confirms MessageText057, whose default answer is
                    // No.
                    OpenFileDialog.Filter = "CSV-Dateien (*.csv)|*.csv";
                    OpenFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                    // Dialog anzeigen und auf OK überprüfen
                    if (OpenFileDialog.ShowDialog().Value) {
                        // Adressbuch zwischenspeichern
                        var AddressList = new List<AddressItem>();

                        // Datei öffnen
                        using (var InputFile = new StreamReader(OpenFileDialog.FileName, Encoding.GetEncoding(GlobalConfiguration.CsvEncoding))) {
                            // RowCounter 0 marks the first line, which is read but skipped as the
                            // header.
                            var RowCounter = 0;

                            // Each physical line is one record; Peek returns -1 at the end of the
                            // file.
                            while (InputFile.Peek() >= 0) {
                                // Zeile importieren
                                var Buffer = InputFile.ReadLine();

                                // Überschriftszeile überspringen
                                if (RowCounter > 0) {
                                    // Zeile zu Einträgen auflösen
                                    var Row = Common.SplitDelimitedRow(Buffer, GlobalConfiguration.CsvDelimiter, GlobalConfiguration.CsvQualifier, true);

                                    // Struktur-Objekt erzeugen und Boolean-Felder füllen (erforderlich, weil unten nicht möglich)
                                    // Spalten 1 bis 4
                                    AddressItem Item = new AddressItem();

                                    // Fields are taken by position 0 to 31 in the order the export
                                    // writes them; an index beyond the split fields throws and
                                    // aborts the import before any database change. Column 0 must
                                    // be exactly "0" for external or "1" for internal.
                                    switch (Row[0]) {
                                        case "0":
                                            Item.Internal = Internal.External;
                                            break;
                                        case "1":
                                            Item.Internal = Internal.Internal;
                                            break;
                                        default:
                                            throw new Exception();
                                    }

                                    Item.Salutation = Row[1];
                                    Item.LastName = Row[2];
                                    Item.FirstName = Row[3];

                                    // Spalten 5 bis 9
                                    Item.ContactPerson = Row[4];
                                    Item.Street = Row[5];
                                    Item.District = Row[6];
                                    Item.PostalCode = Row[7];
                                    Item.City = Row[8];

                                    // Spalten 10 bis 21
                                    Item.Country = Row[9];
                                    Item.Phone1 = Row[10];
                                    Item.Phone2 = Row[11];
                                    Item.Fax = Row[12];
                                    Item.Email = Row[13];
                                    Item.MatchCode = Row[14];
                                    Item.Remarks = Row[15];
                                    // Boolean columns 16 to 19 accept only the exact,
                                    // case-sensitive strings "True" or "False", as produced by
                                    // bool.ToString; values such as "true", "1" or an empty field
                                    // abort.
                                    switch (Row[16]) {
                                        case "True":
                                            Item.PropertyBoolean01 = true;
                                            break;
                                        case "False":
                                            Item.PropertyBoolean01 = false;
                                            break;
                                        default:
                                            throw new Exception();
                                    }
                                    switch (Row[17]) {
                                        case "True":
                                            Item.PropertyBoolean02 = true;
                                            break;
                                        case "False":
                                            Item.PropertyBoolean02 = false;
                                            break;
                                        default:
                                            throw new Exception();
                                    }
                                    switch (Row[18]) {
                                        case "True":
                                            Item.PropertyBoolean03 = true;
                                            break;
                                        case "False":
                                            Item.PropertyBoolean03 = false;
                                            break;
                                        default:
                                            throw new Exception();
                                    }
                                    switch (Row[19]) {
                                        case "True":
                                            Item.PropertyBoolean04 = true;
                                            break;
                                        case "False":
                                            Item.PropertyBoolean04 = false;
                                            break;
                                        default:
                                            throw new Exception();
                                    }

                                    // Spalten 22 bis 31
                                    if (Row[20] != string.Empty) {
                                        // An empty date field becomes null; any other text is
                                        // parsed by Convert.ToDateTime in the current culture, and
                                        // unparsable text throws FormatException.
                                        Item.PropertyDate01 = Convert.ToDateTime(Row[20]);
                                    } else {
                                        Item.PropertyDate01 = null;
                                    }

                                    if (Row[21] != string.Empty) {
                                        Item.PropertyDate02 = Convert.ToDateTime(Row[21]);
                                    } else {
                                        Item.PropertyDate02 = null;
                                    }

                                    if (Row[22] != string.Empty) {
                                        Item.PropertyDate03 = Convert.ToDateTime(Row[22]);
                                    } else {
                                        Item.PropertyDate03 = null;
                                    }

                                    if (Row[23] != string.Empty) {
                                        Item.PropertyDate04 = Convert.ToDateTime(Row[23]);
                                    } else {
                                        Item.PropertyDate04 = null;
                                    }

                                    if (Row[24] != string.Empty) {
                                        Item.PropertyNumber01 = Convert.ToDouble(Row[24]);
                                    } else {
                                        Item.PropertyNumber01 = null;
                                    }

                                    if (Row[25] != string.Empty) {
                                        Item.PropertyNumber02 = Convert.ToDouble(Row[25]);
                                    } else {
                                        Item.PropertyNumber02 = null;
                                    }

                                    if (Row[26] != string.Empty) {
                                        Item.PropertyNumber03 = Convert.ToDouble(Row[26]);
                                    } else {
                                        Item.PropertyNumber03 = null;
                                    }

                                    if (Row[27] != string.Empty) {
                                        Item.PropertyNumber04 = Convert.ToDouble(Row[27]);
                                    } else {
                                        Item.PropertyNumber04 = null;
                                    }

                                    // Text columns are copied unchanged, empty strings included.
                                    Item.PropertyText01 = Row[28];
                                    Item.PropertyText02 = Row[29];
                                    Item.PropertyText03 = Row[30];
                                    Item.PropertyText04 = Row[31];

                                    // Importierte Zeile in Zwischenspeicher kopieren
                                    if (Item.ValidationResult == ReturnValue.NoError) {
                                        // Only items whose ValidationResult is NoError are kept; a
                                        // single invalid row aborts the whole import while nothing
                                        // has been written yet.
                                        AddressList.Add(Item);
                                    } else {
                                        throw new Exception();
                                    }
                                }

                                // Zählen
                                RowCounter = RowCounter + 1;
                            }
                        }

                        // Bisherige Adressen merken, sie werden erst nach dem vollständigen Einfügen gelöscht
                        var Maximum = SqlManager.GetScalarCommandResult("SELECT MAX(ADDRESSID) AS MAXIMUM FROM T_ADDRESS");
                        // The highest existing ADDRESSID marks the boundary between old and new
                        // rows; on an empty table MAX yields DBNull and the boundary is 0. Both
                        // DELETE statements below use this parameter.
                        var Parameters = new List<CommandParameter> { new CommandParameter("@PARAM01", DbType.Int32, Maximum is DBNull ? 0 : Convert.ToInt32(Maximum)) };

                        // Zwischenspeicher in AdressDB einfügen
                        foreach (AddressItem Item in AddressList) {
                            // Rows are inserted one by one, relying on AddNew giving them IDs
                            // above the boundary. Example: old IDs 1 to 50 give boundary 50; if
                            // the 12th of 30 new rows fails, the DELETE with "> 50" removes the 11
                            // already inserted and the old 50 remain.
                            if (AddressDB.AddNew(Item) != ReturnValue.NoError) {
                                // Bereits eingefügte Adressen entfernen, das bisherige Adressbuch bleibt erhalten
                                SqlManager.GetNonQueryCommandResult("DELETE FROM T_ADDRESS WHERE ADDRESSID > @PARAM01", Parameters);
                                throw new Exception();
                            }
                        }

                        // AdressDB leeren (bisherige Adressen)
                        SqlManager.GetNonQueryCommandResult("DELETE FROM T_ADDRESS WHERE ADDRESSID <= @PARAM01", Parameters);

                        // The DELETE above removed the old rows at or below the boundary only
                        // after every insert had succeeded, so a failed insert never leaves the
                        // table without the old addresses.
                        TaskDialog.ShowInformation(Properties.Resources.MessageText059, "", false);
                    }
                }
            }
            catch (Exception ExceptionObject) {
                // Any failure, including a parse error or an aborted insert, reports
                // MessageText056.
                TaskDialog.ShowError(Properties.Resources.MessageText056, string.Empty, ExceptionObject, false);
            }
        }

        public void mnuSettingsAddressesImportIncremental_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            // Incremental import is enabled under the same Control-source condition as the other
            // address commands.
            e.CanExecute = (e.Source as Control == null ? false : true);
        }
    }
}
