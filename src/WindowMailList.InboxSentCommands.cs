/*
 * Handles the inbox and sent-mail menu commands of the mail list window. Each command pairs a
 * CanExecute handler with an Executed handler: CanExecute enables the command from the list's
 * WindowMode and from configuration switches such as ReferToPerson and the user's rights. Most
 * Executed handlers read the key from the first column of the selected grid row and load the
 * record with Definitions.MailDB.Open. They then either pass its MailID to a child window owned by
 * this window, or change or delete the record and call WindowMailList_Init to reload the list. The
 * inbox handlers also print a one-page label and fill a local report with one mail, and failures
 * are shown through TaskDialog.ShowError.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Printing;

using Microsoft.Reporting.WinForms;

namespace Postbook
{
    public partial class WindowMailList : Window
    {
        #region Methods

        /// <summary>
        /// Prints one label for the selected inbox row. Line one is the mail's DisplayString framed
        /// by the Font1 text qualifier, and line two is its entry date. Nothing happens when no row
        /// is selected. Any exception, such as an unknown printer or a missing entry date, ends in
        /// the MessageText047 error dialog.
        /// </summary>
        public void mnuInboxPrintReceiptLabelDefaultConfiguration_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Check, if selection takes place
                if (dataGrid1.SelectedIndex != -1)
                {
                    // Retrieve inbox ID and inbox date string from database
                    string inboxIDString = string.Empty;
                    string inboxDateString = string.Empty;
                    // The first column of the selected DataRowView is the key handed to
                    // MailDB.Open. Convert.ToInt32 throws on a value it cannot convert, and the
                    // catch below reports that like any other failure.
                    Definitions.MailItem mailItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)dataGrid1.SelectedItem).Row.ItemArray[0]));
                    // A null result means the record could not be opened; the bare exception sends
                    // that case to the common error dialog.
                    if (mailItem == null)
                    {
                        throw new Exception();
                    }
                    inboxIDString = mailItem.DisplayString;
                    // EntryDate is nullable, so .Value throws when no entry date is stored and
                    // such a mail cannot be labelled. ToShortDateString formats the date in the
                    // current culture.
                    inboxDateString = mailItem.EntryDate.Value.ToShortDateString();
                    // Plausibility check
                    if (inboxIDString == string.Empty || inboxDateString == string.Empty)
                    {
                        // An empty number or date text counts as a failure, so no label is printed
                        // without them.
                        throw new Exception();
                    }
                    // Get default lengths
                    Double defaultWidth = Common.ConvertMmToDip(Configuration.LocalConfiguration.ReceiptLabelDefaultWidth);
                    Double defaultHeight = Common.ConvertMmToDip(Configuration.LocalConfiguration.ReceiptLabelDefaultHeight);
                    Double defaultMarginTop = Common.ConvertMmToDip(Configuration.LocalConfiguration.ReceiptLabelDefaultMarginTop);
                    Double defaultMarginRight = Common.ConvertMmToDip(Configuration.LocalConfiguration.ReceiptLabelDefaultMarginRight);
                    Double defaultMarginBottom = Common.ConvertMmToDip(Configuration.LocalConfiguration.ReceiptLabelDefaultMarginBottom);
                    Double defaultMarginLeft = Common.ConvertMmToDip(Configuration.LocalConfiguration.ReceiptLabelDefaultMarginLeft);
                    // The print job name shows the configured size with one decimal under "N1". A
                    // 62 by 29 mm label gives "62.0" and "29.0", with the decimal separator of the
                    // current culture.
                    String documentName = string.Concat(@"Postbuch Eingangsbeleg ",
                                                        Configuration.LocalConfiguration.ReceiptLabelDefaultWidth.ToString("N1"), @" mm x ",
                                                        Configuration.LocalConfiguration.ReceiptLabelDefaultHeight.ToString("N1"), @" mm");
                    // Get label printer name
                    String printerName = string.Empty;
                    // The configured label printer is used only when a name is set and
                    // Common.IsValidPrinter accepts it. Otherwise the job goes to the printer
                    // named by Common.GetDefaultPrinterName.
                    if (!String.IsNullOrEmpty(Configuration.LocalConfiguration.DefaultLabelPrinterName) &&
                        Common.IsValidPrinter(Configuration.LocalConfiguration.DefaultLabelPrinterName))
                    {
                        printerName = Configuration.LocalConfiguration.DefaultLabelPrinterName;
                    }
                    else
                    {
                        printerName = Common.GetDefaultPrinterName();
                    }
                    // Define print dialog for interactive user notification during printing (problems, if several pages will be printed)
                    System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();
                    // The dialog is never shown; setting its PrintQueue to a queue on the local
                    // PrintServer picks the printer without asking the user. A name that matches
                    // no queue makes the PrintQueue constructor throw, which ends in the error
                    // dialog.
                    printDialog.PrintQueue = new System.Printing.PrintQueue(new System.Printing.PrintServer(), printerName);
                    // Create document
                    FixedDocument document = new FixedDocument();
                    // The page takes the printable area the dialog reports for that queue, not the
                    // configured label size. The label area is laid out inside it through margins
                    // measured from the top-left corner.
                    document.DocumentPaginator.PageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
                    FixedPage page = new FixedPage();
                    page.Height = document.DocumentPaginator.PageSize.Height;
                    page.Width = document.DocumentPaginator.PageSize.Width;
                    // Font 1: Add label like "BI 071/15"
                    Double tbWidth1 = defaultWidth - defaultMarginLeft - defaultMarginRight;
                    Double tbHeight1 = Math.Min(Math.Ceiling(new FontFamily(Configuration.LocalConfiguration.ReceiptLabelDefaultFont1Name).LineSpacing *
                                                Common.ConvertPointToPixel(Configuration.LocalConfiguration.ReceiptLabelDefaultFont1Size)),
                                                defaultHeight - defaultMarginTop - defaultMarginBottom);
                    // A width or height of zero or less, which comes from margins larger than the
                    // label, skips this line instead of giving the TextBlock an unusable size.
                    if (tbWidth1 > 0.0 && tbHeight1 > 0.0)
                    {
                        TextBlock textBlock = new TextBlock();
                        // In DebugMode the text area is shaded light gray, so its position and
                        // size can be checked on the printed label.
                        if (Configuration.LocalConfiguration.DebugMode)
                        {
                            textBlock.Background = Brushes.LightGray;
                        }
                        textBlock.FontFamily = new FontFamily(Configuration.LocalConfiguration.ReceiptLabelDefaultFont1Name);
                        textBlock.FontSize = Common.ConvertPointToPixel(Configuration.LocalConfiguration.ReceiptLabelDefaultFont1Size);
                        textBlock.Height = tbHeight1;
                        // The page positions children from its top-left corner here, so the left
                        // and top margins alone place the text inside the label area.
                        textBlock.Margin = new Thickness(defaultMarginLeft, defaultMarginTop, 0.0, 0.0);
                        // The qualifier is put on both sides of the display string: with qualifier
                        // "*" and display string X the printed text is "*X*".
                        textBlock.Text = String.Concat(Configuration.LocalConfiguration.ReceiptLabelDefaultFont1TextQualifier,
                                                       inboxIDString,
                                                       Configuration.LocalConfiguration.ReceiptLabelDefaultFont1TextQualifier);
                        textBlock.TextAlignment = TextAlignment.Center;
                        textBlock.Width = tbWidth1;
                        page.Children.Add(textBlock); //Add textBlock to page
                    }
                    // Font 2: Add label like "15.12.2015"
                    Double lineHeight2 = Math.Ceiling(new FontFamily(Configuration.LocalConfiguration.ReceiptLabelDefaultFont2Name).LineSpacing *
                                                      Common.ConvertPointToPixel(Configuration.LocalConfiguration.ReceiptLabelDefaultFont2Size));
                    Double tbWidth2 = defaultWidth - defaultMarginLeft - defaultMarginRight;
                    // Line two is one Font2 line high and starts half a Font2 line below line one,
                    // so its height is capped by what remains after line one and that gap. For
                    // example, usable height 100, tbHeight1 20, and Font2 LineSpacing 1.2 at 12 px
                    // give lineHeight2 = ceil(14.4) = 15. The cap is 100 − 20 − 7.5 = 72.5, so
                    // tbHeight2 is 15.
                    Double tbHeight2 = Math.Min(lineHeight2,
                                                defaultHeight - defaultMarginTop - defaultMarginBottom - tbHeight1 - lineHeight2 * 0.5);
                    // On a label too short for the date, tbHeight2 drops to zero or below and only
                    // line one is printed.
                    if (tbWidth2 > 0.0 && tbHeight2 > 0.0)
                    {
                        TextBlock textBlock = new TextBlock();
                        if (Configuration.LocalConfiguration.DebugMode)
                        {
                            textBlock.Background = Brushes.LightGray;
                        }
                        textBlock.FontFamily = new FontFamily(Configuration.LocalConfiguration.ReceiptLabelDefaultFont2Name);
                        textBlock.FontSize = Common.ConvertPointToPixel(Configuration.LocalConfiguration.ReceiptLabelDefaultFont2Size);
                        textBlock.Height = tbHeight2;
                        // The top margin repeats the gap arithmetic, so line two starts at
                        // marginTop + tbHeight1 + half a Font2 line. With the numbers above that
                        // is marginTop + 27.5.
                        textBlock.Margin = new Thickness(defaultMarginLeft,
                                                         defaultMarginTop + tbHeight1 + lineHeight2 * 0.5,
                                                         0.0, 0.0);
                        textBlock.Text = inboxDateString;
                        textBlock.TextAlignment = TextAlignment.Center;
                        textBlock.Width = tbWidth2;
                        page.Children.Add(textBlock); //Add textBlock to page
                    }

                    // A FixedDocument takes pages only inside PageContent. The page is attached
                    // through IAddChild, and the document holds exactly this one page.
                    PageContent pageContent = new PageContent();
                    ((System.Windows.Markup.IAddChild)pageContent).AddChild(page);
                    document.Pages.Add(pageContent);

                    // PrintDocument sends the paginated document straight to the chosen queue
                    // under documentName, without any dialog.
                    printDialog.PrintDocument(document.DocumentPaginator, documentName);
                }
            }
            catch (Exception exception)
            {
                // Reports every failure of the label print with MessageText047 together with the
                // exception.
                TaskDialog.ShowError(Properties.Resources.MessageText047, string.Empty, exception, false);
            }
        }

        /// <summary>
        /// The manual label command needs inbox mode and the global EnableLabelPrinting switch;
        /// both must hold.
        /// </summary>
        public void mnuInboxPrintReceiptLabelManualConfiguration_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Inbox &&
                           Configuration.GlobalConfiguration.EnableLabelPrinting;
        }

        /// <summary>
        /// Opens the manual label configuration window for the selected row. The window is given
        /// the MailID read from the opened record.
        /// </summary>
        public void mnuInboxPrintReceiptLabelManualConfiguration_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Check, if selection takes place
                if (dataGrid1.SelectedIndex != -1)
                {
                    // Create a mail item to translate InboxID to MailID
                    Definitions.MailItem mailItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)dataGrid1.SelectedItem).Row.ItemArray[0]));
                    if (mailItem == null)
                    {
                        throw new Exception();
                    }
                    WindowReceiptLabelManualConfiguration window = new WindowReceiptLabelManualConfiguration();
                    window.Owner = this;
                    window.MailID = mailItem.MailID;
                    ShowWindowAsDialog(window);
                }
            }
            catch (Exception exception)
            {
                // Reports failures while opening the record or the window.
                TaskDialog.ShowError(string.Empty, string.Empty, exception);
            }
        }

        /// <summary>
        /// Redirecting needs inbox mode, person references enabled globally and the current user's
        /// RedirectItems right; all three must hold.
        /// </summary>
        public void mnuInboxRedirect_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Inbox &&
                           Configuration.GlobalConfiguration.ReferToPerson &&
                           Configuration.UserConfiguration.RedirectItems;
        }

        /// <summary>
        /// Opens the redirection window in RedirectInbox mode for the selected mail. The window
        /// receives this list in its constructor and is also owned by it.
        /// </summary>
        public void mnuInboxRedirect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Check, if selection takes place
                if (dataGrid1.SelectedIndex != -1)
                {
                    // Store data of selected mail item
                    Definitions.MailItem mailItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)dataGrid1.SelectedItem).Row.ItemArray[0])); // MailID from list instead of InboxID
                    // A record that cannot be opened is turned into an exception before any window
                    // is created.
                    if (mailItem == null)
                    {
                        throw new Exception();
                    }
                    // Open dialog window
                    WindowMailRedirection window = new WindowMailRedirection(this);
                    window.Owner = this;
                    window.WindowMode = WindowMailRedirectionMode.RedirectInbox;
                    window.MailID = mailItem.MailID;
                    ShowWindowAsDialog(window);
                }
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception);
            }
        }

        /// <summary>
        /// Viewing a single mail is offered only in inbox mode.
        /// </summary>
        public void mnuInboxView_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Inbox;
        }

        /// <summary>
        /// Shows a detail report of the selected inbox mail in a ReportViewer window. When
        /// Common.IsInstanceableReportViewer says the viewer cannot be created, an error message is
        /// shown instead.
        /// </summary>
        public void mnuInboxView_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Check, if selection takes place
                if (dataGrid1.SelectedIndex != -1)
                {
                    if (Common.IsInstanceableReportViewer())
                    {
                        // Open Window hosting ReportViewer
                        WindowReport reportWindow = new WindowReport();
                        reportWindow.Owner = this;
                        // The inner handler closes the partly set up report window before
                        // reporting. A failure while loading the report, its data or its
                        // parameters therefore leaves no empty viewer behind, and MessageText037
                        // is shown.
                        try
                        {
                            // Register report viewer event setting before ReportViewer is initialized
                            reportWindow.reportViewer1.ShowExportButton = Configuration.GlobalConfiguration.EnableExport;
                            // Both renderer names of Excel and of Word are disabled, so these
                            // formats stay unavailable even when EnableExport shows the export
                            // button.
                            reportWindow.DisableExportFormat("Excel");
                            reportWindow.DisableExportFormat("EXCELOPENXML");
                            reportWindow.DisableExportFormat("Word");
                            reportWindow.DisableExportFormat("WORDOPENXML");
                            reportWindow.reportViewer1.LocalReport.EnableHyperlinks = true;
                            // The report definition is read from the Templates\Reports folder
                            // below the application path, so the file has to be deployed with the
                            // program.
                            reportWindow.reportViewer1.LocalReport.ReportPath = Path.Combine(Common.GetApplicationPath(), @"Templates\Reports\",
                                                                                                             @"DetailansichtPosteingang.rdlc");
                            // Create MailItem
                            Definitions.MailItem mailItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)dataGrid1.SelectedItem).Row.ItemArray[0]));
                            // A record that cannot be opened is raised here, so the inner catch
                            // closes the report window.
                            if (mailItem == null)
                            {
                                throw new Exception();
                            }
                            List<Definitions.MailItem> mailItemSource = new List<Definitions.MailItem>();
                            mailItemSource.Add(mailItem);
                            // The data source name "MailItem" has to match the dataset name
                            // declared in the report definition. The list holds exactly one item,
                            // so the report shows just this mail.
                            ReportDataSource reportDataSource = new ReportDataSource("MailItem", mailItemSource);
                            reportWindow.reportViewer1.LocalReport.DataSources.Add(reportDataSource);
                            // Setup report parameters
                            String copyRecipientsTextParameterValue = String.Empty;
                            // Copy recipients are listed only with person references; otherwise
                            // the parameter stays empty. Each online person related to the mail
                            // adds one line, joined by Environment.NewLine without a trailing
                            // break: persons A and B give "A", a line break, then "B".
                            if (Configuration.GlobalConfiguration.ReferToPerson)
                            {
                                foreach (Definitions.IBasicItem copyRecipient in Definitions.MailDB.GetRelatedPersonItems(mailItem.MailID,
                                                                                                                          Definitions.PersonDB.ListStatus.OnlineItems))
                                {
                                    if (!String.IsNullOrEmpty(copyRecipientsTextParameterValue))
                                    {
                                        copyRecipientsTextParameterValue += Environment.NewLine;
                                    }
                                    copyRecipientsTextParameterValue += copyRecipient.DisplayString;
                                }
                            }
                            ReportParameter copyRecipientsTextParameter = new ReportParameter(@"CopyRecipientsText",
                                                                                               copyRecipientsTextParameterValue);
                            ReportParameter defaultCurrencySymbolParameter = new ReportParameter(@"DefaultCurrencySymbol",
                                                                                                  Configuration.GlobalConfiguration.DefaultCurrencySymbol);
                            // Report parameters are passed as strings. The enable switches become
                            // "True" or "False" through ToString, and the title parameters carry
                            // the configured captions.
                            ReportParameter enableMailPropertyBoolean01Parameter = new ReportParameter(@"EnableMailPropertyBoolean01",
                                                                                                        Configuration.GlobalConfiguration.EnableMailPropertyBoolean01.ToString());
                            ReportParameter enableMailPropertyBoolean02Parameter = new ReportParameter(@"EnableMailPropertyBoolean02",
                                                                                                        Configuration.GlobalConfiguration.EnableMailPropertyBoolean02.ToString());
                            ReportParameter enableMailPropertyDate01Parameter = new ReportParameter(@"EnableMailPropertyDate01",
                                                                                                     Configuration.GlobalConfiguration.EnableMailPropertyDate01.ToString());
                            ReportParameter enableMailPropertyDate02Parameter = new ReportParameter(@"EnableMailPropertyDate02",
                                                                                                     Configuration.GlobalConfiguration.EnableMailPropertyDate02.ToString());
                            ReportParameter enableMailPropertyNumber01Parameter = new ReportParameter(@"EnableMailPropertyNumber01",
                                                                                                       Configuration.GlobalConfiguration.EnableMailPropertyNumber01.ToString());
                            ReportParameter enableMailPropertyNumber02Parameter = new ReportParameter(@"EnableMailPropertyNumber02",
                                                                                                       Configuration.GlobalConfiguration.EnableMailPropertyNumber02.ToString());
                            ReportParameter enableMailPropertyText01Parameter = new ReportParameter(@"EnableMailPropertyText01",
                                                                                                     Configuration.GlobalConfiguration.EnableMailPropertyText01.ToString());
                            ReportParameter enableMailPropertyText02Parameter = new ReportParameter(@"EnableMailPropertyText02",
                                                                                                     Configuration.GlobalConfiguration.EnableMailPropertyText02.ToString());
                            ReportParameter titleEntryDateParameter = new ReportParameter(@"TitleEntryDate",
                                                                                           Configuration.GlobalConfiguration.TitleEntryDateInbox);
                            ReportParameter titleFilingParameter = new ReportParameter(@"TitleFiling",
                                                                                        Configuration.GlobalConfiguration.TitleFiling);
                            ReportParameter titleInternalDateParameter = new ReportParameter(@"TitleInternalDate",
                                                                                              Configuration.GlobalConfiguration.TitleInternalDate);
                            ReportParameter titleMailPropertyBoolean01Parameter = new ReportParameter(@"TitleMailPropertyBoolean01",
                                                                                                       Configuration.GlobalConfiguration.TitleMailPropertyBoolean01);
                            ReportParameter titleMailPropertyBoolean02Parameter = new ReportParameter(@"TitleMailPropertyBoolean02",
                                                                                                       Configuration.GlobalConfiguration.TitleMailPropertyBoolean02);
                            ReportParameter titleMailPropertyDate01Parameter = new ReportParameter(@"TitleMailPropertyDate01",
                                                                                                    Configuration.GlobalConfiguration.TitleMailPropertyDate01);
                            ReportParameter titleMailPropertyDate02Parameter = new ReportParameter(@"TitleMailPropertyDate02",
                                                                                                    Configuration.GlobalConfiguration.TitleMailPropertyDate02);
                            ReportParameter titleMailPropertyNumber01Parameter = new ReportParameter(@"TitleMailPropertyNumber01",
                                                                                                      Configuration.GlobalConfiguration.TitleMailPropertyNumber01);
                            ReportParameter titleMailPropertyNumber02Parameter = new ReportParameter(@"TitleMailPropertyNumber02",
                                                                                                      Configuration.GlobalConfiguration.TitleMailPropertyNumber02);
                            ReportParameter titleMailPropertyText01Parameter = new ReportParameter(@"TitleMailPropertyText01",
                                                                                                    Configuration.GlobalConfiguration.TitleMailPropertyText01);
                            ReportParameter titleMailPropertyText02Parameter = new ReportParameter(@"TitleMailPropertyText02",
                                                                                                    Configuration.GlobalConfiguration.TitleMailPropertyText02);
                            ReportParameter titleProcessParameter = new ReportParameter(@"TitleProcess",
                                                                                         Configuration.GlobalConfiguration.TitleProcess);
                            // The User parameter is the current user's display string only when
                            // person references are enabled; otherwise it is an empty string.
                            ReportParameter userParameter = new ReportParameter(@"User",
                                                                                 Configuration.GlobalConfiguration.ReferToPerson ? Configuration.UserConfiguration.DisplayString : string.Empty);
                            // All parameters are set in one call. Each name has to be declared in
                            // the report definition, or SetParameters throws and the inner catch
                            // closes the window.
                            reportWindow.reportViewer1.LocalReport.SetParameters(new ReportParameter[] {copyRecipientsTextParameter,
                                                                                                        defaultCurrencySymbolParameter,
                                                                                                        enableMailPropertyBoolean01Parameter,
                                                                                                        enableMailPropertyBoolean02Parameter,
                                                                                                        enableMailPropertyDate01Parameter,
                                                                                                        enableMailPropertyDate02Parameter,
                                                                                                        enableMailPropertyNumber01Parameter,
                                                                                                        enableMailPropertyNumber02Parameter,
                                                                                                        enableMailPropertyText01Parameter,
                                                                                                        enableMailPropertyText02Parameter,
                                                                                                        titleEntryDateParameter,
                                                                                                        titleFilingParameter,
                                                                                                        titleInternalDateParameter,
                                                                                                        titleMailPropertyBoolean01Parameter,
                                                                                                        titleMailPropertyBoolean02Parameter,
                                                                                                        titleMailPropertyDate01Parameter,
                                                                                                        titleMailPropertyDate02Parameter,
                                                                                                        titleMailPropertyNumber01Parameter,
                                                                                                        titleMailPropertyNumber02Parameter,
                                                                                                        titleMailPropertyText01Parameter,
                                                                                                        titleMailPropertyText02Parameter,
                                                                                                        titleProcessParameter,
                                                                                                        userParameter});
                            // Show report
                            reportWindow.reportViewer1.SetDisplayMode(DisplayMode.PrintLayout);
                            // ZoomPercent applies under ZoomMode.Percent, so the report opens in
                            // print layout at a fixed 100 percent.
                            reportWindow.reportViewer1.ZoomMode = ZoomMode.Percent;
                            reportWindow.reportViewer1.ZoomPercent = 100;
                            ShowWindowAsDialog(reportWindow);
                        }
                        catch (Exception exception)
                        {
                            reportWindow.Close();
                            TaskDialog.ShowError(Properties.Resources.MessageText037, string.Empty, exception, false);
                        }
                    }
                    else
                    {
                        // A new exception carrying the same message is created, so ShowError has
                        // one to display.
                        TaskDialog.ShowError(Properties.Resources.MessageUnexpectedError, string.Empty, new Exception(Properties.Resources.MessageUnexpectedError), false);
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches failures outside the report block, such as creating the WindowReport
                // itself.
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        /// <summary>
        /// Every add command of sent mode (corresponding, duplicate, external, internal, preset)
        /// uses this same rule: sent mode, and either person references are off or the user holds
        /// AddItems. With ReferToPerson false every user may add; with it true only users with
        /// AddItems may add.
        /// </summary>
        public void mnuSentAddCorresponding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Sent &&
                           (!Configuration.GlobalConfiguration.ReferToPerson || Configuration.UserConfiguration.AddItems);
        }

        /// <summary>
        /// Starts a new inbox item linked to the selected sent mail. The item window opens in
        /// InboxAddCorresponding mode, takes over the mail's Internal value and gets its MailID as
        /// RelatedMailID.
        /// </summary>
        public void mnuSentAddCorresponding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Check, if selection takes place
                if (dataGrid1.SelectedIndex != -1)
                {
                    // Store data of selected mail item
                    Definitions.MailItem mailItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)dataGrid1.SelectedItem).Row.ItemArray[0])); // MailID from list instead of OutboxID
                    if (mailItem == null)
                    {
                        throw new Exception();
                    }
                    // Open dialog window
                    WindowMailItem window = new WindowMailItem(this);
                    window.Owner = this;
                    window.WindowMode = WindowMailItemMode.InboxAddCorresponding;
                    window.Internal = mailItem.Internal;
                    window.RelatedMailID = mailItem.MailID;
                    ShowWindowAsDialog(window);
                }
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception);
            }
        }

        public void mnuSentAddDuplicate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Sent &&
                           (!Configuration.GlobalConfiguration.ReferToPerson || Configuration.UserConfiguration.AddItems);
        }

        /// <summary>
        /// Starts a new sent item from the selected one in SentAddDuplicate mode. The item takes
        /// over the Internal value and gets the selected MailID as OriginMailID.
        /// </summary>
        public void mnuSentAddDuplicate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Check, if selection takes place
                if (dataGrid1.SelectedIndex != -1)
                {
                    // Store data of selected mail item
                    Definitions.MailItem mailItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)dataGrid1.SelectedItem).Row.ItemArray[0])); // MailID from list instead of OutboxID
                    if (mailItem == null)
                    {
                        throw new Exception();
                    }
                    // Open dialog window
                    WindowMailItem window = new WindowMailItem(this);
                    window.Owner = this;
                    window.WindowMode = WindowMailItemMode.SentAddDuplicate;
                    window.Internal = mailItem.Internal;
                    window.OriginMailID = mailItem.MailID;
                    ShowWindowAsDialog(window);
                }
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception);
            }
        }

        public void mnuSentAddExternal_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Sent && 
                           (!Configuration.GlobalConfiguration.ReferToPerson || Configuration.UserConfiguration.AddItems);
        }

        /// <summary>
        /// Needs no selected row: a new sent item opens in SentAddNormal mode, marked External.
        /// </summary>
        public void mnuSentAddExternal_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WindowMailItem window = new WindowMailItem(this);
                window.Owner = this;
                window.WindowMode = WindowMailItemMode.SentAddNormal;
                window.Internal = Definitions.Internal.External;
                ShowWindowAsDialog(window);
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception);
            }
        }

        public void mnuSentAddInternal_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Sent && 
                           (!Configuration.GlobalConfiguration.ReferToPerson || Configuration.UserConfiguration.AddItems);
        }

        /// <summary>
        /// Same as the external command, but the new sent item is marked Internal.
        /// </summary>
        public void mnuSentAddInternal_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WindowMailItem window = new WindowMailItem(this);
                window.Owner = this;
                window.WindowMode = WindowMailItemMode.SentAddNormal;
                window.Internal = Definitions.Internal.Internal;
                ShowWindowAsDialog(window);
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception);
            }
        }

        public void mnuSentAddPreset_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Sent && 
                           (!Configuration.GlobalConfiguration.ReferToPerson || Configuration.UserConfiguration.AddItems);
        }

        /// <summary>
        /// Opens the preset window for new sent mails; no selected row is needed.
        /// </summary>
        public void mnuSentAddPreset_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                WindowPresetMail window = new WindowPresetMail(this);
                window.Owner = this;
                ShowWindowAsDialog(window);
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception);
            }
        }

        /// <summary>
        /// Auto archiving is offered only in sent mode.
        /// </summary>
        public void mnuSentAutoArchiving_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Sent;
        }

        public void mnuSentAutoArchiving_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The question states the configured number of months, and only a Yes answer
                // continues.
                if (TaskDialog.ShowQuestion(String.Format(@"Durch die AutoArchivierung werden Ihre Postausgänge archiviert, die älter als {0} Monat(e) sind. Möchten Sie fortfahren?",
                                                          Configuration.GlobalConfiguration.MonthsAutoArchiving.ToString()),
                                            string.Empty,
                                            MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    // Without person references null is passed as the person; with them the
                    // current user's AgencyPersonID is passed.
                    int? userPersonID = null;
                    if (Configuration.GlobalConfiguration.ReferToPerson)
                    {
                        userPersonID = Configuration.UserConfiguration.AgencyPersonID;
                    }

                    // A negative count from GetAutoArchivingResult is treated as a failure and
                    // reported with MessageText040.
                    int predictedNoOfAffectedMails = Definitions.MailDB.GetAutoArchivingResult(Definitions.Mode.Sent, userPersonID);
                    if (predictedNoOfAffectedMails < 0)
                    {
                        throw new Exception();
                    }
                    int predictedNoOfAffectedCarbonCopyMails = 0;
                    // Carbon copies are counted only with person references. The cast of
                    // userPersonID to int is safe here because the same condition assigned it
                    // above.
                    if (Configuration.GlobalConfiguration.ReferToPerson)
                    {
                        predictedNoOfAffectedCarbonCopyMails = Definitions.CarbonCopyDB.GetAutoArchivingResult(Definitions.Mode.Sent, (int)userPersonID);
                        if (predictedNoOfAffectedCarbonCopyMails < 0)
                        {
                            throw new Exception();
                        }
                    }
                    // The list is reloaded before the total is shown. The total adds both counts:
                    // 12 mails and 3 carbon copies give 15.
                    WindowMailList_Init(sender);
                    TaskDialog.ShowInformation(String.Format(@"{0} {1}",
                                                             Properties.Resources.MessageText039,
                                                             (predictedNoOfAffectedMails + predictedNoOfAffectedCarbonCopyMails).ToString()),
                                               string.Empty);
                }
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText040, string.Empty, exception, false);
            }
        }

        /// <summary>
        /// Changing the postman needs sent mode, person references and the SystemAdministration
        /// right.
        /// </summary>
        public void mnuSentChangePostman_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Sent &&
                           Configuration.GlobalConfiguration.ReferToPerson &&
                           Configuration.UserConfiguration.SystemAdministration;
        }

        public void mnuSentChangePostman_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Check, if selection takes place
                if (dataGrid1.SelectedIndex != -1)
                {
                    // Store data of selected mail item
                    Definitions.MailItem mailItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)dataGrid1.SelectedItem).Row.ItemArray[0])); // MailID from list instead of OutboxID
                    if (mailItem == null)
                    {
                        throw new Exception();
                    }
                    // For mail items that have been posted some days ago, it is not allowed to change the corresponding postman
                    DateTime editingDate = new DateTime(mailItem.Created.Value.Year,
                                                        mailItem.Created.Value.Month,
                                                        mailItem.Created.Value.Day);
                    // The change is allowed until DaysMailEditing days after the creation day,
                    // compared on whole days because the time of day is dropped from both Created
                    // and now. With 3 editing days, a mail created on day 10 can be changed
                    // through day 13 (compare result 0), and MessageText050 is shown from day 14.
                    // With 0 days only the creation day qualifies.
                    if (DateTime.Compare(editingDate.AddDays(Configuration.GlobalConfiguration.DaysMailEditing),
                                         new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day)) >= 0)
                    {
                        // Open dialog window
                        WindowChangePostman window = new WindowChangePostman(this);
                        window.Owner = this;
                        window.MailID = mailItem.MailID;
                        ShowWindowAsDialog(window);
                    }
                    else
                    {
                        // Outside the editing period no window opens; the user only gets the
                        // information message.
                        TaskDialog.ShowInformation(Properties.Resources.MessageText050, string.Empty);
                    }
                }
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception);
            }
        }

        public void mnuSentColumnsReset_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Sent;
        }

        /// <summary>
        /// Restores the default sent-mode columns. The default infos are stored first, then applied
        /// by dataGrid1_SetColumnInfo, and the list is reloaded with a null sender.
        /// </summary>
        public void mnuSentColumnsReset_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                dataGrid1_columnInfosSent = dataGrid1_GetDefaultColumnInfos(WindowMailListMode.Sent);
                dataGrid1_SetColumnInfo();
                WindowMailList_Init(null);
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception);
            }
        }

        public void mnuSentConvertToInbox_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Sent;
        }

        /// <summary>
        /// Turns the selected sent mail into an inbox mail, within the same editing period that
        /// limits changing the postman.
        /// </summary>
        public void mnuSentConvertToInbox_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Check, if selection takes place
                if (dataGrid1.SelectedIndex != -1)
                {
                    // Store data of selected mail item
                    Definitions.MailItem mailItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)dataGrid1.SelectedItem).Row.ItemArray[0])); // MailID from list instead of OutboxID
                    if (mailItem == null)
                    {
                        throw new Exception();
                    }
                    // For mail items that have been posted some days ago, it is not allowed to change something
                    DateTime editingDate = new DateTime(mailItem.Created.Value.Year,
                                                        mailItem.Created.Value.Month,
                                                        mailItem.Created.Value.Day);
                    if (DateTime.Compare(editingDate.AddDays(Configuration.GlobalConfiguration.DaysMailEditing),
                                         new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day)) >= 0)
                    {
                        // The question text depends on EnforceUniqueInboxSentID. Nothing changes
                        // unless it is answered Yes.
                        if (TaskDialog.ShowQuestion(Configuration.GlobalConfiguration.EnforceUniqueInboxSentID ? Properties.Resources.MessageText096 : Properties.Resources.MessageText097,
                                                    Properties.Resources.MessageText035, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                        {
                            // With EnforceUniqueInboxSentID the mail keeps its current number.
                            // Otherwise a new inbox number is drawn from GetNewInboxSentID before
                            // anything is saved.
                            int newInboxID;
                            if (Configuration.GlobalConfiguration.EnforceUniqueInboxSentID)
                            {
                                newInboxID = mailItem.InboxSentID;
                            }
                            else
                            {
                                newInboxID = Definitions.MailDB.GetNewInboxSentID(Definitions.Mode.Inbox);
                            }
                            // The correction note is built before InboxSentID is overwritten,
                            // because it quotes the old sent number next to the new inbox number.
                            // Each number is formatted with InboxSentIDFormatString behind its
                            // prefix: with format "000", number 7 reads prefix plus "007". The
                            // note also records the user's display string and the current short
                            // date and time.
                            String appendix = String.Format(@"Berichtigung: In Posteingang konvertieren von '{0}{1}' in '{2}{3}' durch '{4}' am {5} um {6} Uhr",
                                                            Configuration.GlobalConfiguration.PrefixSentID,
                                                            mailItem.InboxSentID.ToString(Configuration.GlobalConfiguration.InboxSentIDFormatString),
                                                            Configuration.GlobalConfiguration.PrefixInboxID,
                                                            newInboxID.ToString(Configuration.GlobalConfiguration.InboxSentIDFormatString),
                                                            Configuration.UserConfiguration.DisplayString,
                                                            DateTime.Now.ToShortDateString(),
                                                            DateTime.Now.ToShortTimeString());
                            // Moving to inbox mode clears RelatedMailID and Postage, which this
                            // code leaves unset for inbox items.
                            mailItem.InboxSentID = newInboxID;
                            mailItem.Mode = Definitions.Mode.Inbox;
                            mailItem.RelatedMailID = null;
                            mailItem.Postage = null;
                            // The note is appended on a new line so earlier remarks are kept;
                            // empty or null remarks are replaced by the note alone.
                            if (String.IsNullOrEmpty(mailItem.Remarks))
                            {
                                mailItem.Remarks = appendix;
                            }
                            else
                            {
                                mailItem.Remarks = mailItem.Remarks + Environment.NewLine + appendix;
                            }
                            mailItem.TimeStamp = DateTime.Now;
                            // Only NoError counts as success. Any other result is raised and
                            // shown, and the list is then not reloaded.
                            if (Definitions.MailDB.Update(mailItem) != ReturnValue.NoError)
                            {
                                throw new Exception();
                            }
                            WindowMailList_Init(sender);
                            // The confirmation quotes the new number with the inbox prefix and the
                            // same format string.
                            TaskDialog.ShowInformation(String.Format(@"Der Vorgang wurde unter Zuweisung der Posteingangsnummer '{0}{1}' erfolgreich beendet.",
                                                                     Configuration.GlobalConfiguration.PrefixInboxID,
                                                                     newInboxID.ToString(Configuration.GlobalConfiguration.InboxSentIDFormatString)),
                                                       string.Empty);
                        }
                    }
                    else
                    {
                        TaskDialog.ShowInformation(Properties.Resources.MessageText050, string.Empty);
                    }
                }
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception);
            }
        }

        /// <summary>
        /// Deleting is offered only in sent mode.
        /// </summary>
        public void mnuSentDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode == WindowMailListMode.Sent;
        }

        public void mnuSentDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Check, if selection takes place
                if (dataGrid1.SelectedIndex != -1)
                {
                    Definitions.MailItem mailItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)dataGrid1.SelectedItem).Row.ItemArray[0])); // MailID from list instead of OutboxID
                    if (mailItem == null)
                    {
                        throw new Exception();
                    }
                    // Nothing is deleted unless the MessageText028 question is answered Yes.
                    if (TaskDialog.ShowQuestion(Properties.Resources.MessageText028, string.Empty, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                    {
                        // What is deleted depends on the user-mode filter. Without person
                        // references, or with filter option 1, 2, 4 or 5 checked, the mail record
                        // itself is deleted. With option 3, only the current user's carbon copy
                        // entry for this mail is removed.
                        if (!Configuration.GlobalConfiguration.ReferToPerson ||
                            BoxFilter_radUserMode1.IsChecked.Value ||
                            BoxFilter_radUserMode2.IsChecked.Value ||
                            BoxFilter_radUserMode4.IsChecked.Value ||
                            BoxFilter_radUserMode5.IsChecked.Value)
                        {
                            if (Definitions.MailDB.Delete(mailItem) != ReturnValue.NoError)
                            {
                                throw new Exception();
                            }
                        }
                        else if (BoxFilter_radUserMode3.IsChecked.Value)
                        {
                            // The carbon copy is looked up by the mail's MailID and the user's
                            // AgencyPersonID. A missing entry or a failed delete raises an
                            // exception.
                            Definitions.CarbonCopyItem carbonCopyItem = Definitions.CarbonCopyDB.Open(mailItem.MailID, Configuration.UserConfiguration.AgencyPersonID);
                            if (carbonCopyItem == null)
                            {
                                throw new Exception();
                            }
                            if (Definitions.CarbonCopyDB.Delete(carbonCopyItem) != ReturnValue.NoError)
                            {
                                throw new Exception();
                            }
                        }
                        // The list is reloaded after either branch, and also when no filter option
                        // matched and nothing was deleted.
                        WindowMailList_Init(sender);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure while deleting is reported with MessageText036 together with the
                // exception.
                TaskDialog.ShowError(Properties.Resources.MessageText036, string.Empty, exception, false);
            }
        }

        #endregion Methods
    }
}
