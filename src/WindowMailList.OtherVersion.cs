/*
 * Restores and saves the mail list window's layout, and keeps the window sized to its content. On
 * load it reads the window state and bounds, then the width, display order, visibility and text
 * alignment of every column from the application settings. It then takes header and filter
 * captions from the first Option1 row for this application, builds the title, and runs the filter
 * and the first list refresh. On closing the same values go back to the settings and the captions
 * back to that Option1 row, and the close is cancelled while WindowInfo is still open. After the
 * close, DataChanged subscribers are notified; each resize rebuilds the size from the content
 * parts and pulls the window onto the screen.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using TaskDialogInterop;


namespace Postbook
{
    /// <summary>
    /// Interaktionslogik für das Fenster MailList.
    /// </summary>
    public partial class WindowMailList : Window
    {
        #region --- constructors ---

        /// <summary>
        /// Only builds the XAML-defined elements. All persisted settings and database captions are
        /// applied later in Window_Loaded, so until the Loaded event fires the columns carry their
        /// designer defaults.
        /// </summary>
        public WindowMailList()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Raised from Window_Closed through RaiseDataChangedEvent, so listeners learn of it only
        /// after the window has really closed. It carries no details, only this window as sender
        /// and an empty EventArgs.
        /// </summary>
        public event EventHandler<EventArgs> DataChanged;

        #region --- methods ---

        /// <summary>
        /// Notifies DataChanged subscribers. The null check skips the call when nobody has
        /// subscribed, because invoking a null delegate would throw a NullReferenceException. The
        /// method is protected, so a derived window can raise the event too.
        /// </summary>
        protected void RaiseDataChangedEvent()
        {
            /// Ein actionPerformed-Ereigniss zum Aufrufer schicken wenn sich etwas geändert hat.

            if ((DataChanged != null))
            {
                // Each call creates a new, empty EventArgs. Handlers run synchronously on the
                // calling thread before this method returns, so any exception they throw reaches
                // the caller's catch block.
                DataChanged(this, new EventArgs());
            }
        }

        #endregion

        #region --- eventHandlers ---

        /// <summary>
        /// Applies every persisted preference before data is shown: window state and bounds, then
        /// per column the width, DisplayIndex, visibility and alignment, then captions from the
        /// database, then the title, and finally the filter and list. An exception at any step
        /// skips all later steps and is logged and shown through CtrlError. The window stays open
        /// with whatever was applied up to that point.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //--- Fensterposition und -größe ---

                WindowState = Properties.Settings.Default.MailListWindowState;

                // Stored bounds are used only for a normal window. A maximized or minimized window
                // keeps the state just read and ignores the stored Top, Left, Height and Width.
                if (WindowState == WindowState.Normal)
                {
                    Top = Properties.Settings.Default.MailListWindowTop;
                    Left = Properties.Settings.Default.MailListWindowLeft;
                    Height = Properties.Settings.Default.MailListWindowHeight;
                    Width = Properties.Settings.Default.MailListWindowWidth;

                    // The bounds are kept only when the screen size saved at closing equals the
                    // current one. Example: a window saved on a 1920 by 1080 screen and opened on
                    // 1366 by 768 fails this comparison and is maximized, instead of being placed
                    // with coordinates meant for the other screen.
                    if ((Properties.Settings.Default.MailListWindowScreenHeight == Screen_Height) && (Properties.Settings.Default.MailListWindowScreenWidth == Screen_Width))
                    {
                        // SetWindowPosition(Launcher.cs) macht das gleiche.
                    }
                    else
                    {
                        WindowState = WindowState.Maximized;
                    }
                }

                //--- DataGrid: Spaltenbreiten und -ausrichtungen ---

                dataGrid1_colMailID.Width = Properties.Settings.Default.MailListcolMailIDWidth.GetWidth();
                dataGrid1_colDocuments.Width = Properties.Settings.Default.MailListcolDocumentsWidth.GetWidth();
                dataGrid1_colCopyRecipients.Width = Properties.Settings.Default.MailListcolCopyRecipientsWidth.GetWidth();
                dataGrid1_colMedium.Width = Properties.Settings.Default.MailListcolMediumWidth.GetWidth();
                dataGrid1_colCategory.Width = Properties.Settings.Default.MailListcolCategoryWidth.GetWidth();
                dataGrid1_colFriendlyID.Width = Properties.Settings.Default.MailListcolFriendlyIDWidth.GetWidth();
                dataGrid1_colRelatedFriendlyID.Width = Properties.Settings.Default.MailListcolRelatedFriendlyIDWidth.GetWidth();
                dataGrid1_colEntryDate.Width = Properties.Settings.Default.MailListcolEntryDateWidth.GetWidth();
                dataGrid1_colLastName.Width = Properties.Settings.Default.MailListcolLastNameWidth.GetWidth();
                dataGrid1_colFirstName.Width = Properties.Settings.Default.MailListcolFirstNameWidth.GetWidth();
                dataGrid1_colContactPerson.Width = Properties.Settings.Default.MailListcolContactPersonWidth.GetWidth();
                dataGrid1_colStreet.Width = Properties.Settings.Default.MailListcolStreetWidth.GetWidth();
                dataGrid1_colDistrict.Width = Properties.Settings.Default.MailListcolDistrictWidth.GetWidth();
                dataGrid1_colPostalCode.Width = Properties.Settings.Default.MailListcolPostalCodeWidth.GetWidth();
                dataGrid1_colCity.Width = Properties.Settings.Default.MailListcolCityWidth.GetWidth();
                dataGrid1_colCountry.Width = Properties.Settings.Default.MailListcolCountryWidth.GetWidth();
                dataGrid1_colSubject.Width = Properties.Settings.Default.MailListcolSubjectWidth.GetWidth();
                // Subject is the only column with a stored minimum width. WPF lays the column out
                // no narrower than this value, even when the width restored just above is smaller.
                // Window_Closing stores the MinWidth property back directly, not through GetWidth.
                dataGrid1_colSubject.MinWidth = Properties.Settings.Default.MailListcolSubjectMinWidth.GetWidth();
                dataGrid1_colInternalDate.Width = Properties.Settings.Default.MailListcolInternalDateWidth.GetWidth();
                dataGrid1_colFiling.Width = Properties.Settings.Default.MailListcolFilingWidth.GetWidth();
                dataGrid1_colProcess.Width = Properties.Settings.Default.MailListcolProcessWidth.GetWidth();
                dataGrid1_colPostage.Width = Properties.Settings.Default.MailListcolPostageWidth.GetWidth();
                dataGrid1_colResubmission.Width = Properties.Settings.Default.MailListcolResubmissionWidth.GetWidth();
                dataGrid1_colResubmissionDate.Width = Properties.Settings.Default.MailListcolResubmissionDateWidth.GetWidth();
                dataGrid1_colPropertyBoolean01.Width = Properties.Settings.Default.MailListcolPropertyBoolean01Width.GetWidth();
                dataGrid1_colPropertyBoolean02.Width = Properties.Settings.Default.MailListcolPropertyBoolean02Width.GetWidth();
                dataGrid1_colPropertyDate01.Width = Properties.Settings.Default.MailListcolPropertyDate01Width.GetWidth();
                dataGrid1_colPropertyDate02.Width = Properties.Settings.Default.MailListcolPropertyDate02Width.GetWidth();
                dataGrid1_colPropertyNumber01.Width = Properties.Settings.Default.MailListcolPropertyNumber01Width.GetWidth();
                dataGrid1_colPropertyNumber02.Width = Properties.Settings.Default.MailListcolPropertyNumber02Width.GetWidth();
                dataGrid1_colPropertyText01.Width = Properties.Settings.Default.MailListcolPropertyText01Width.GetWidth();
                dataGrid1_colPropertyText02.Width = Properties.Settings.Default.MailListcolPropertyText02Width.GetWidth();
                dataGrid1_colPostman.Width = Properties.Settings.Default.MailListcolPostmanWidth.GetWidth();
                dataGrid1_colRecipientSender.Width = Properties.Settings.Default.MailListcolRecipientSenderWidth.GetWidth();
                dataGrid1_colTimeStamp.Width = Properties.Settings.Default.MailListcolTimeStampWidth.GetWidth();

                // DisplayIndex is set one column at a time. The DataGrid shifts the other columns
                // to keep all indices distinct, so the final order matches the stored one when the
                // stored values are the distinct set from 0 to the column count minus one that
                // Window_Closing writes. An index outside that range makes the DataGrid throw, and
                // control jumps to the catch block below.
                dataGrid1_colMailID.DisplayIndex = Properties.Settings.Default.MailListcolMailIDOrder;
                dataGrid1_colDocuments.DisplayIndex = Properties.Settings.Default.MailListcolDocumentsOrder;
                dataGrid1_colCopyRecipients.DisplayIndex = Properties.Settings.Default.MailListcolCopyRecipientsOrder;
                dataGrid1_colMedium.DisplayIndex = Properties.Settings.Default.MailListcolMediumOrder;
                dataGrid1_colCategory.DisplayIndex = Properties.Settings.Default.MailListcolCategoryOrder;
                dataGrid1_colFriendlyID.DisplayIndex = Properties.Settings.Default.MailListcolFriendlyIDOrder;
                dataGrid1_colRelatedFriendlyID.DisplayIndex = Properties.Settings.Default.MailListcolRelatedFriendlyIDOrder;
                dataGrid1_colEntryDate.DisplayIndex = Properties.Settings.Default.MailListcolEntryDateOrder;
                dataGrid1_colLastName.DisplayIndex = Properties.Settings.Default.MailListcolLastNameOrder;
                dataGrid1_colFirstName.DisplayIndex = Properties.Settings.Default.MailListcolFirstNameOrder;
                dataGrid1_colContactPerson.DisplayIndex = Properties.Settings.Default.MailListcolContactPersonOrder;
                dataGrid1_colStreet.DisplayIndex = Properties.Settings.Default.MailListcolStreetOrder;
                dataGrid1_colDistrict.DisplayIndex = Properties.Settings.Default.MailListcolDistrictOrder;
                dataGrid1_colPostalCode.DisplayIndex = Properties.Settings.Default.MailListcolPostalCodeOrder;
                dataGrid1_colCity.DisplayIndex = Properties.Settings.Default.MailListcolCityOrder;
                dataGrid1_colCountry.DisplayIndex = Properties.Settings.Default.MailListcolCountryOrder;
                dataGrid1_colSubject.DisplayIndex = Properties.Settings.Default.MailListcolSubjectOrder;
                dataGrid1_colInternalDate.DisplayIndex = Properties.Settings.Default.MailListcolInternalDateOrder;
                dataGrid1_colFiling.DisplayIndex = Properties.Settings.Default.MailListcolFilingOrder;
                dataGrid1_colProcess.DisplayIndex = Properties.Settings.Default.MailListcolProcessOrder;
                dataGrid1_colPostage.DisplayIndex = Properties.Settings.Default.MailListcolPostageOrder;
                dataGrid1_colResubmission.DisplayIndex = Properties.Settings.Default.MailListcolResubmissionOrder;
                dataGrid1_colResubmissionDate.DisplayIndex = Properties.Settings.Default.MailListcolResubmissionDateOrder;
                dataGrid1_colPropertyBoolean01.DisplayIndex = Properties.Settings.Default.MailListcolPropertyBoolean01Order;
                dataGrid1_colPropertyBoolean02.DisplayIndex = Properties.Settings.Default.MailListcolPropertyBoolean02Order;
                dataGrid1_colPropertyDate01.DisplayIndex = Properties.Settings.Default.MailListcolPropertyDate01Order;
                dataGrid1_colPropertyDate02.DisplayIndex = Properties.Settings.Default.MailListcolPropertyDate02Order;
                dataGrid1_colPropertyNumber01.DisplayIndex = Properties.Settings.Default.MailListcolPropertyNumber01Order;
                dataGrid1_colPropertyNumber02.DisplayIndex = Properties.Settings.Default.MailListcolPropertyNumber02Order;
                dataGrid1_colPropertyText01.DisplayIndex = Properties.Settings.Default.MailListcolPropertyText01Order;
                dataGrid1_colPropertyText02.DisplayIndex = Properties.Settings.Default.MailListcolPropertyText02Order;
                dataGrid1_colPostman.DisplayIndex = Properties.Settings.Default.MailListcolPostmanOrder;
                dataGrid1_colRecipientSender.DisplayIndex = Properties.Settings.Default.MailListcolRecipientSenderOrder;
                dataGrid1_colTimeStamp.DisplayIndex = Properties.Settings.Default.MailListcolTimeStampOrder;

                // Visibility comes from each stored Visible setting passed through GetWidth. A
                // result above 0 shows the column; 0 or less sets it to Hidden. The width and
                // order applied above still stay on a hidden column.
                dataGrid1_colMailID.Visibility = Properties.Settings.Default.MailListcolMailIDVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colDocuments.Visibility = Properties.Settings.Default.MailListcolDocumentsVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colCopyRecipients.Visibility = Properties.Settings.Default.MailListcolCopyRecipientsVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colMedium.Visibility = Properties.Settings.Default.MailListcolMediumVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colCategory.Visibility = Properties.Settings.Default.MailListcolCategoryVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colFriendlyID.Visibility = Properties.Settings.Default.MailListcolFriendlyIDVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colRelatedFriendlyID.Visibility = Properties.Settings.Default.MailListcolRelatedFriendlyIDVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colEntryDate.Visibility = Properties.Settings.Default.MailListcolEntryDateVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colLastName.Visibility = Properties.Settings.Default.MailListcolLastNameVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colFirstName.Visibility = Properties.Settings.Default.MailListcolFirstNameVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colContactPerson.Visibility = Properties.Settings.Default.MailListcolContactPersonVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colStreet.Visibility = Properties.Settings.Default.MailListcolStreetVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colDistrict.Visibility = Properties.Settings.Default.MailListcolDistrictVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colPostalCode.Visibility = Properties.Settings.Default.MailListcolPostalCodeVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colCity.Visibility = Properties.Settings.Default.MailListcolCityVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colCountry.Visibility = Properties.Settings.Default.MailListcolCountryVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colSubject.Visibility = Properties.Settings.Default.MailListcolSubjectVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colInternalDate.Visibility = Properties.Settings.Default.MailListcolInternalDateVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colFiling.Visibility = Properties.Settings.Default.MailListcolFilingVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colProcess.Visibility = Properties.Settings.Default.MailListcolProcessVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colPostage.Visibility = Properties.Settings.Default.MailListcolPostageVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colResubmission.Visibility = Properties.Settings.Default.MailListcolResubmissionVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colResubmissionDate.Visibility = Properties.Settings.Default.MailListcolResubmissionDateVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colPropertyBoolean01.Visibility = Properties.Settings.Default.MailListcolPropertyBoolean01Visible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colPropertyBoolean02.Visibility = Properties.Settings.Default.MailListcolPropertyBoolean02Visible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colPropertyDate01.Visibility = Properties.Settings.Default.MailListcolPropertyDate01Visible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colPropertyDate02.Visibility = Properties.Settings.Default.MailListcolPropertyDate02Visible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colPropertyNumber01.Visibility = Properties.Settings.Default.MailListcolPropertyNumber01Visible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colPropertyNumber02.Visibility = Properties.Settings.Default.MailListcolPropertyNumber02Visible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colPropertyText01.Visibility = Properties.Settings.Default.MailListcolPropertyText01Visible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colPropertyText02.Visibility = Properties.Settings.Default.MailListcolPropertyText02Visible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colPostman.Visibility = Properties.Settings.Default.MailListcolPostmanVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colRecipientSender.Visibility = Properties.Settings.Default.MailListcolRecipientSenderVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;
                dataGrid1_colTimeStamp.Visibility = Properties.Settings.Default.MailListcolTimeStampVisible.GetWidth() > 0 ? Visibility.Visible : Visibility.Hidden;

                // SetAlignment applies the stored text alignment to each column. These values
                // round-trip with GetAlignment in Window_Closing, so whatever that method reads
                // from a column is what is restored here on the next start.
                dataGrid1_colMailID.SetAlignment(Properties.Settings.Default.MailListcolMailIDTextAlignment);
                dataGrid1_colDocuments.SetAlignment(Properties.Settings.Default.MailListcolDocumentsTextAlignment);
                dataGrid1_colCopyRecipients.SetAlignment(Properties.Settings.Default.MailListcolCopyRecipientsTextAlignment);
                dataGrid1_colMedium.SetAlignment(Properties.Settings.Default.MailListcolMediumTextAlignment);
                dataGrid1_colCategory.SetAlignment(Properties.Settings.Default.MailListcolCategoryTextAlignment);
                dataGrid1_colFriendlyID.SetAlignment(Properties.Settings.Default.MailListcolFriendlyIDTextAlignment);
                dataGrid1_colRelatedFriendlyID.SetAlignment(Properties.Settings.Default.MailListcolRelatedFriendlyIDTextAlignment);
                dataGrid1_colEntryDate.SetAlignment(Properties.Settings.Default.MailListcolEntryDateTextAlignment);
                dataGrid1_colLastName.SetAlignment(Properties.Settings.Default.MailListcolLastNameTextAlignment);
                dataGrid1_colFirstName.SetAlignment(Properties.Settings.Default.MailListcolFirstNameTextAlignment);
                dataGrid1_colContactPerson.SetAlignment(Properties.Settings.Default.MailListcolContactPersonTextAlignment);
                dataGrid1_colStreet.SetAlignment(Properties.Settings.Default.MailListcolStreetTextAlignment);
                dataGrid1_colDistrict.SetAlignment(Properties.Settings.Default.MailListcolDistrictTextAlignment);
                dataGrid1_colPostalCode.SetAlignment(Properties.Settings.Default.MailListcolPostalCodeTextAlignment);
                dataGrid1_colCity.SetAlignment(Properties.Settings.Default.MailListcolCityTextAlignment);
                dataGrid1_colCountry.SetAlignment(Properties.Settings.Default.MailListcolCountryTextAlignment);
                dataGrid1_colSubject.SetAlignment(Properties.Settings.Default.MailListcolSubjectTextAlignment);
                dataGrid1_colInternalDate.SetAlignment(Properties.Settings.Default.MailListcolInternalDateTextAlignment);
                dataGrid1_colFiling.SetAlignment(Properties.Settings.Default.MailListcolFilingTextAlignment);
                dataGrid1_colProcess.SetAlignment(Properties.Settings.Default.MailListcolProcessTextAlignment);
                dataGrid1_colPostage.SetAlignment(Properties.Settings.Default.MailListcolPostageTextAlignment);
                dataGrid1_colResubmission.SetAlignment(Properties.Settings.Default.MailListcolResubmissionTextAlignment);
                dataGrid1_colResubmissionDate.SetAlignment(Properties.Settings.Default.MailListcolResubmissionDateTextAlignment);
                dataGrid1_colPropertyBoolean01.SetAlignment(Properties.Settings.Default.MailListcolPropertyBoolean01TextAlignment);
                dataGrid1_colPropertyBoolean02.SetAlignment(Properties.Settings.Default.MailListcolPropertyBoolean02TextAlignment);
                dataGrid1_colPropertyDate01.SetAlignment(Properties.Settings.Default.MailListcolPropertyDate01TextAlignment);
                dataGrid1_colPropertyDate02.SetAlignment(Properties.Settings.Default.MailListcolPropertyDate02TextAlignment);
                dataGrid1_colPropertyNumber01.SetAlignment(Properties.Settings.Default.MailListcolPropertyNumber01TextAlignment);
                dataGrid1_colPropertyNumber02.SetAlignment(Properties.Settings.Default.MailListcolPropertyNumber02TextAlignment);
                dataGrid1_colPropertyText01.SetAlignment(Properties.Settings.Default.MailListcolPropertyText01TextAlignment);
                dataGrid1_colPropertyText02.SetAlignment(Properties.Settings.Default.MailListcolPropertyText02TextAlignment);
                dataGrid1_colPostman.SetAlignment(Properties.Settings.Default.MailListcolPostmanTextAlignment);
                dataGrid1_colRecipientSender.SetAlignment(Properties.Settings.Default.MailListcolRecipientSenderTextAlignment);
                dataGrid1_colTimeStamp.SetAlignment(Properties.Settings.Default.MailListcolTimeStampTextAlignment);

                // The Option1 row is chosen by the application name, bound as the @AppName
                // parameter of the filter text. Every read below uses Rows[0], so an empty result
                // throws on the first access. That skips the title, the filter and the list, and
                // lands in the catch block.
                DataTable dtOption1 = Global_Var.dbFunctions.Table_Select("Option1", "AppName = @AppName", new SqlParameter("@AppName", Properties.Settings.Default.ApplicationName));

                //--- Anzeigeoptionen ---

                dataGrid1_colContactPerson.Header = DBNull.Value.Equals(dtOption1.Rows[0]["ContactPerson"]) ? Properties.Resources.headerContactPerson : (string)dtOption1.Rows[0]["ContactPerson"];
                // Each header follows the same pattern: DBNull in the Option1 column falls back to
                // a resource caption, and any other value is cast to string and shown.
                // Window_Closing writes the headers back into the same columns. After one close
                // the fallback caption itself is stored, so the field is no longer DBNull.
                dataGrid1_colDistrict.Header = DBNull.Value.Equals(dtOption1.Rows[0]["District"]) ? Properties.Resources.headerDistrict : (string)dtOption1.Rows[0]["District"];
                dataGrid1_colRelatedFriendlyID.Header = DBNull.Value.Equals(dtOption1.Rows[0]["RelatedMail"]) ? Properties.Resources.headerRelatedMail : (string)dtOption1.Rows[0]["RelatedMail"];

                //--- Filteroptionen ---

                BoxFilter_radSort1.Content = DBNull.Value.Equals(dtOption1.Rows[0]["Sort1"]) ? Properties.Resources.radSortByProp : (string)dtOption1.Rows[0]["Sort1"];
                // All five sort radio buttons share one fallback caption, radSortByProp, so with
                // no stored texts they all read the same. Their contents are written back to Sort1
                // to Sort5 on closing.
                BoxFilter_radSort2.Content = DBNull.Value.Equals(dtOption1.Rows[0]["Sort2"]) ? Properties.Resources.radSortByProp : (string)dtOption1.Rows[0]["Sort2"];
                BoxFilter_radSort3.Content = DBNull.Value.Equals(dtOption1.Rows[0]["Sort3"]) ? Properties.Resources.radSortByProp : (string)dtOption1.Rows[0]["Sort3"];
                BoxFilter_radSort4.Content = DBNull.Value.Equals(dtOption1.Rows[0]["Sort4"]) ? Properties.Resources.radSortByProp : (string)dtOption1.Rows[0]["Sort4"];
                BoxFilter_radSort5.Content = DBNull.Value.Equals(dtOption1.Rows[0]["Sort5"]) ? Properties.Resources.radSortByProp : (string)dtOption1.Rows[0]["Sort5"];

                // Each of the three internal radio buttons has its own resource fallback. Like the
                // sort buttons, they are written back to Internal1 to Internal3 when the window
                // closes.
                BoxFilter_radInternal1.Content = DBNull.Value.Equals(dtOption1.Rows[0]["Internal1"]) ? Properties.Resources.radInternal1 : (string)dtOption1.Rows[0]["Internal1"];
                BoxFilter_radInternal2.Content = DBNull.Value.Equals(dtOption1.Rows[0]["Internal2"]) ? Properties.Resources.radInternal2 : (string)dtOption1.Rows[0]["Internal2"];
                BoxFilter_radInternal3.Content = DBNull.Value.Equals(dtOption1.Rows[0]["Internal3"]) ? Properties.Resources.radInternal3 : (string)dtOption1.Rows[0]["Internal3"];

                // Die PropertyBoolean-Felder für die Anzeige und für die Filterung/Suche.
                BoxFilter_lblPropertyBoolean01.Content = DBNull.Value.Equals(dtOption1.Rows[0]["PropertyBoolean01"]) ? Properties.Resources.labelBoolean01 : (string)dtOption1.Rows[0]["PropertyBoolean01"] + " " + (string)Properties.Resources.labelQualifierFilter;
                // The conditional operator binds more weakly than +, so the space and
                // labelQualifierFilter are appended only to a stored text. A DBNull field shows
                // the bare resource label. Example: a stored text X becomes X, a space, then the
                // qualifier. These boolean labels are not written back on closing.
                BoxFilter_lblPropertyBoolean02.Content = DBNull.Value.Equals(dtOption1.Rows[0]["PropertyBoolean02"]) ? Properties.Resources.labelBoolean02 : (string)dtOption1.Rows[0]["PropertyBoolean02"] + " " + (string)Properties.Resources.labelQualifierFilter;

                // Die PropertyText-Felder für die Anzeige und für die Filterung/Suche:
                // Ist kein eigener Text hinterlegt, wird die Standardbeschriftung verwendet, sonst der hinterlegte Text mit dem Zusatz für den Filter.
                BoxFilter_lblPropertyText01.Content = DBNull.Value.Equals(dtOption1.Rows[0]["PropertyText01Display"]) ? Properties.Resources.labelText01Display + Properties.Resources.labelText01DisplaySuffix : (string)dtOption1.Rows[0]["PropertyText01Display"] + " " + (string)Properties.Resources.labelText01DisplaySuffixFilter + ":";
                // Same shape as the boolean labels, with other suffixes. The fallback joins the
                // display label and its suffix without a space. A stored text gets a space, the
                // filter suffix and a trailing colon. Like the boolean labels, these are not
                // written back when the window closes.
                BoxFilter_lblPropertyText02.Content = DBNull.Value.Equals(dtOption1.Rows[0]["PropertyText02Display"]) ? Properties.Resources.labelText02Display + Properties.Resources.labelText02DisplaySuffix : (string)dtOption1.Rows[0]["PropertyText02Display"] + " " + (string)Properties.Resources.labelText02DisplaySuffixFilter + ":";

                //--- Fensterüberschrift ---

                System.Windows.Markup.XmlLanguage z_language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                // RevisionDate is passed with the year-month-day pattern to
                // Functions.dateTimeFromString. The result appears in the title in the long date
                // form "D" of the specific culture that z_language derives from the current thread
                // culture.
                DateTime z_datetime = Functions.dateTimeFromString(Properties.Settings.Default.RevisionDate, "yyyy-MM-dd");

                // Administrators get the administrator label in both the title and the start log
                // entry. Everyone else gets the same text without it, and the separators around it
                // stay in place. The user name comes from Thread.CurrentPrincipal; the client name
                // and ID come from Global_Var.
                if (Global_Var.Administrator)
                {
                    // Title order: product name, list caption, user, administrator label, client
                    // name with its ID in parentheses, version, and the revision date in long
                    // form.
                    lblWindowTitle.Content = Properties.Settings.Default.ProductName + "   " + Global_Var.ListCaption + "  -  " + Properties.Resources.labelUser + " " + Thread.CurrentPrincipal.Identity.Name + "   " + Properties.Resources.labelAdministrator + "  -  " + Properties.Resources.labelClient + " " + Global_Var.Customer_Name + " (" + Global_Var.Customer_ID + ")  -   " + Properties.Settings.Default.Version + "   (" + z_datetime.ToString("D", z_language.GetSpecificCulture()) + ")";
                    // The start log entry repeats the user and client part of the title but leaves
                    // out version and date. It is written only when loading gets this far, so a
                    // failure in the earlier steps leaves no start entry.
                    Global_Var.dbFunctions.WriteToLogFile(2, Properties.Resources.msgProgramStarted + "  -  " + Properties.Resources.labelUser + " " + Thread.CurrentPrincipal.Identity.Name + "   " + Properties.Resources.labelAdministrator + "  -  " + Properties.Resources.labelClient + " " + Global_Var.Customer_Name + " (" + Global_Var.Customer_ID + ")");
                }
                else
                {
                    // Identical to the administrator branch except that the administrator label is
                    // missing; the two separators that would surround it remain next to each
                    // other.
                    lblWindowTitle.Content = Properties.Settings.Default.ProductName + "   " + Global_Var.ListCaption + "  -  " + Properties.Resources.labelUser + " " + Thread.CurrentPrincipal.Identity.Name + "   " + "  -  " + Properties.Resources.labelClient + " " + Global_Var.Customer_Name + " (" + Global_Var.Customer_ID + ")  -   " + Properties.Settings.Default.Version + "   (" + z_datetime.ToString("D", z_language.GetSpecificCulture()) + ")";
                    Global_Var.dbFunctions.WriteToLogFile(2, Properties.Resources.msgProgramStarted + "  -  " + Properties.Resources.labelUser + " " + Thread.CurrentPrincipal.Identity.Name + "   " + "  -  " + Properties.Resources.labelClient + " " + Global_Var.Customer_Name + " (" + Global_Var.Customer_ID + ")");
                }

                // Status stays WorkInProgress while the filter and the first refresh run, and is
                // set back to Normal afterwards whether or not they succeeded. An exception in
                // between skips that reset.
                Status = Status.WorkInProgress;

                // Der Filter. Der Filter kann auch aktiviert werden wenn das Hilfsfenster nicht geöffnet ist (siehe WindowFilter.cs).
                Boolean z_Success = WindowMailList_Filter(0);

                // WindowMailList_Filter(0) reports success as a Boolean, and the list is loaded
                // only when it returns true. The refresh is called with the key NothingSelected
                // and true as its second argument.
                if (z_Success)
                {
                    z_Success = WindowMailList_RefreshList("NothingSelected", true);
                }

                Status = Status.Normal;

                // Focus moves to the friendly ID filter box only when both the filter and the
                // refresh succeeded. On failure the focus is left where WPF placed it.
                if (z_Success)
                {
                    BoxFilter_txtFriendlyID.Focus();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the method name and shown to the user through CtrlError.
                // Nothing is rethrown, so the window remains open.
                Global_Var.dbFunctions.WriteToLogFile(0, "WindowMailList.Window_Loaded", ex.Message);
                CtrlError.ShowError("WindowMailList.Window_Loaded", ex.Message);
            }
        }

        /// <summary>
        /// Persists layout and captions on every close attempt, mirroring Window_Loaded: window
        /// state and bounds, then column order, width, visibility and alignment, then
        /// Settings.Save, then the Option1 captions. Saving comes before the cancel check at the
        /// end, so a cancelled close still stores the current layout. An exception stops the
        /// remaining steps and is logged and shown; the close itself is not cancelled.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                //--- Fensterposition und -größe ---

                Properties.Settings.Default.MailListWindowState = WindowState;

                // Bounds and the current screen size are stored only for a normal window, because
                // Window_Loaded reads them only for that state. For any other state the previously
                // saved bounds stay unchanged in the settings, and the screen size is reset to 0.
                if (WindowState == WindowState.Normal)
                {
                    Properties.Settings.Default.MailListWindowTop = Top;
                    Properties.Settings.Default.MailListWindowLeft = Left;
                    Properties.Settings.Default.MailListWindowHeight = Height;
                    Properties.Settings.Default.MailListWindowWidth = Width;

                    // Storing the screen size with the bounds lets Window_Loaded notice a
                    // different display on the next start and maximize, instead of reusing these
                    // coordinates.
                    Properties.Settings.Default.MailListWindowScreenHeight = Screen_Height;
                    Properties.Settings.Default.MailListWindowScreenWidth = Screen_Width;
                }
                else
                {

                    // Storing 0 makes the screen-size comparison in Window_Loaded fail against any
                    // display with nonzero dimensions.
                    Properties.Settings.Default.MailListWindowScreenHeight = 0;
                    Properties.Settings.Default.MailListWindowScreenWidth = 0;
                }

                //--- DataGrid ---

                Properties.Settings.Default.MailListcolMailIDOrder = dataGrid1_colMailID.DisplayIndex;
                Properties.Settings.Default.MailListcolDocumentsOrder = dataGrid1_colDocuments.DisplayIndex;
                Properties.Settings.Default.MailListcolCopyRecipientsOrder = dataGrid1_colCopyRecipients.DisplayIndex;
                Properties.Settings.Default.MailListcolMediumOrder = dataGrid1_colMedium.DisplayIndex;
                Properties.Settings.Default.MailListcolCategoryOrder = dataGrid1_colCategory.DisplayIndex;
                Properties.Settings.Default.MailListcolFriendlyIDOrder = dataGrid1_colFriendlyID.DisplayIndex;
                Properties.Settings.Default.MailListcolRelatedFriendlyIDOrder = dataGrid1_colRelatedFriendlyID.DisplayIndex;
                Properties.Settings.Default.MailListcolEntryDateOrder = dataGrid1_colEntryDate.DisplayIndex;
                Properties.Settings.Default.MailListcolLastNameOrder = dataGrid1_colLastName.DisplayIndex;
                Properties.Settings.Default.MailListcolFirstNameOrder = dataGrid1_colFirstName.DisplayIndex;
                Properties.Settings.Default.MailListcolContactPersonOrder = dataGrid1_colContactPerson.DisplayIndex;
                Properties.Settings.Default.MailListcolStreetOrder = dataGrid1_colStreet.DisplayIndex;
                Properties.Settings.Default.MailListcolDistrictOrder = dataGrid1_colDistrict.DisplayIndex;
                Properties.Settings.Default.MailListcolPostalCodeOrder = dataGrid1_colPostalCode.DisplayIndex;
                Properties.Settings.Default.MailListcolCityOrder = dataGrid1_colCity.DisplayIndex;
                Properties.Settings.Default.MailListcolCountryOrder = dataGrid1_colCountry.DisplayIndex;
                Properties.Settings.Default.MailListcolSubjectOrder = dataGrid1_colSubject.DisplayIndex;
                Properties.Settings.Default.MailListcolInternalDateOrder = dataGrid1_colInternalDate.DisplayIndex;
                Properties.Settings.Default.MailListcolFilingOrder = dataGrid1_colFiling.DisplayIndex;
                Properties.Settings.Default.MailListcolProcessOrder = dataGrid1_colProcess.DisplayIndex;
                Properties.Settings.Default.MailListcolPostageOrder = dataGrid1_colPostage.DisplayIndex;
                Properties.Settings.Default.MailListcolResubmissionOrder = dataGrid1_colResubmission.DisplayIndex;
                Properties.Settings.Default.MailListcolResubmissionDateOrder = dataGrid1_colResubmissionDate.DisplayIndex;
                Properties.Settings.Default.MailListcolPropertyBoolean01Order = dataGrid1_colPropertyBoolean01.DisplayIndex;
                Properties.Settings.Default.MailListcolPropertyBoolean02Order = dataGrid1_colPropertyBoolean02.DisplayIndex;
                Properties.Settings.Default.MailListcolPropertyDate01Order = dataGrid1_colPropertyDate01.DisplayIndex;
                Properties.Settings.Default.MailListcolPropertyDate02Order = dataGrid1_colPropertyDate02.DisplayIndex;
                Properties.Settings.Default.MailListcolPropertyNumber01Order = dataGrid1_colPropertyNumber01.DisplayIndex;
                Properties.Settings.Default.MailListcolPropertyNumber02Order = dataGrid1_colPropertyNumber02.DisplayIndex;
                Properties.Settings.Default.MailListcolPropertyText01Order = dataGrid1_colPropertyText01.DisplayIndex;
                Properties.Settings.Default.MailListcolPropertyText02Order = dataGrid1_colPropertyText02.DisplayIndex;
                Properties.Settings.Default.MailListcolPostmanOrder = dataGrid1_colPostman.DisplayIndex;
                Properties.Settings.Default.MailListcolRecipientSenderOrder = dataGrid1_colRecipientSender.DisplayIndex;
                Properties.Settings.Default.MailListcolTimeStampOrder = dataGrid1_colTimeStamp.DisplayIndex;

                // Each width is read from its column with GetWidth and stored in the setting that
                // Window_Loaded converts back with GetWidth on the next start.
                Properties.Settings.Default.MailListcolMailIDWidth = dataGrid1_colMailID.GetWidth();
                Properties.Settings.Default.MailListcolDocumentsWidth = dataGrid1_colDocuments.GetWidth();
                Properties.Settings.Default.MailListcolCopyRecipientsWidth = dataGrid1_colCopyRecipients.GetWidth();
                Properties.Settings.Default.MailListcolMediumWidth = dataGrid1_colMedium.GetWidth();
                Properties.Settings.Default.MailListcolCategoryWidth = dataGrid1_colCategory.GetWidth();
                Properties.Settings.Default.MailListcolFriendlyIDWidth = dataGrid1_colFriendlyID.GetWidth();
                Properties.Settings.Default.MailListcolRelatedFriendlyIDWidth = dataGrid1_colRelatedFriendlyID.GetWidth();
                Properties.Settings.Default.MailListcolEntryDateWidth = dataGrid1_colEntryDate.GetWidth();
                Properties.Settings.Default.MailListcolLastNameWidth = dataGrid1_colLastName.GetWidth();
                Properties.Settings.Default.MailListcolFirstNameWidth = dataGrid1_colFirstName.GetWidth();
                Properties.Settings.Default.MailListcolContactPersonWidth = dataGrid1_colContactPerson.GetWidth();
                Properties.Settings.Default.MailListcolStreetWidth = dataGrid1_colStreet.GetWidth();
                Properties.Settings.Default.MailListcolDistrictWidth = dataGrid1_colDistrict.GetWidth();
                Properties.Settings.Default.MailListcolPostalCodeWidth = dataGrid1_colPostalCode.GetWidth();
                Properties.Settings.Default.MailListcolCityWidth = dataGrid1_colCity.GetWidth();
                Properties.Settings.Default.MailListcolCountryWidth = dataGrid1_colCountry.GetWidth();
                Properties.Settings.Default.MailListcolSubjectWidth = dataGrid1_colSubject.GetWidth();
                // MinWidth is copied directly from the column property. Window_Loaded restores it
                // from the same setting.
                Properties.Settings.Default.MailListcolSubjectMinWidth = dataGrid1_colSubject.MinWidth;
                Properties.Settings.Default.MailListcolInternalDateWidth = dataGrid1_colInternalDate.GetWidth();
                Properties.Settings.Default.MailListcolFilingWidth = dataGrid1_colFiling.GetWidth();
                Properties.Settings.Default.MailListcolProcessWidth = dataGrid1_colProcess.GetWidth();
                Properties.Settings.Default.MailListcolPostageWidth = dataGrid1_colPostage.GetWidth();
                Properties.Settings.Default.MailListcolResubmissionWidth = dataGrid1_colResubmission.GetWidth();
                Properties.Settings.Default.MailListcolResubmissionDateWidth = dataGrid1_colResubmissionDate.GetWidth();
                Properties.Settings.Default.MailListcolPropertyBoolean01Width = dataGrid1_colPropertyBoolean01.GetWidth();
                Properties.Settings.Default.MailListcolPropertyBoolean02Width = dataGrid1_colPropertyBoolean02.GetWidth();
                Properties.Settings.Default.MailListcolPropertyDate01Width = dataGrid1_colPropertyDate01.GetWidth();
                Properties.Settings.Default.MailListcolPropertyDate02Width = dataGrid1_colPropertyDate02.GetWidth();
                Properties.Settings.Default.MailListcolPropertyNumber01Width = dataGrid1_colPropertyNumber01.GetWidth();
                Properties.Settings.Default.MailListcolPropertyNumber02Width = dataGrid1_colPropertyNumber02.GetWidth();
                Properties.Settings.Default.MailListcolPropertyText01Width = dataGrid1_colPropertyText01.GetWidth();
                Properties.Settings.Default.MailListcolPropertyText02Width = dataGrid1_colPropertyText02.GetWidth();
                Properties.Settings.Default.MailListcolPostmanWidth = dataGrid1_colPostman.GetWidth();
                Properties.Settings.Default.MailListcolRecipientSenderWidth = dataGrid1_colRecipientSender.GetWidth();
                Properties.Settings.Default.MailListcolTimeStampWidth = dataGrid1_colTimeStamp.GetWidth();

                // GetVisible reads each column's visibility into its Visible setting. On the next
                // load, Window_Loaded turns that value into Visible or Hidden by testing its
                // GetWidth result against 0.
                Properties.Settings.Default.MailListcolMailIDVisible = dataGrid1_colMailID.GetVisible();
                Properties.Settings.Default.MailListcolDocumentsVisible = dataGrid1_colDocuments.GetVisible();
                Properties.Settings.Default.MailListcolCopyRecipientsVisible = dataGrid1_colCopyRecipients.GetVisible();
                Properties.Settings.Default.MailListcolMediumVisible = dataGrid1_colMedium.GetVisible();
                Properties.Settings.Default.MailListcolCategoryVisible = dataGrid1_colCategory.GetVisible();
                Properties.Settings.Default.MailListcolFriendlyIDVisible = dataGrid1_colFriendlyID.GetVisible();
                Properties.Settings.Default.MailListcolRelatedFriendlyIDVisible = dataGrid1_colRelatedFriendlyID.GetVisible();
                Properties.Settings.Default.MailListcolEntryDateVisible = dataGrid1_colEntryDate.GetVisible();
                Properties.Settings.Default.MailListcolLastNameVisible = dataGrid1_colLastName.GetVisible();
                Properties.Settings.Default.MailListcolFirstNameVisible = dataGrid1_colFirstName.GetVisible();
                Properties.Settings.Default.MailListcolContactPersonVisible = dataGrid1_colContactPerson.GetVisible();
                Properties.Settings.Default.MailListcolStreetVisible = dataGrid1_colStreet.GetVisible();
                Properties.Settings.Default.MailListcolDistrictVisible = dataGrid1_colDistrict.GetVisible();
                Properties.Settings.Default.MailListcolPostalCodeVisible = dataGrid1_colPostalCode.GetVisible();
                Properties.Settings.Default.MailListcolCityVisible = dataGrid1_colCity.GetVisible();
                Properties.Settings.Default.MailListcolCountryVisible = dataGrid1_colCountry.GetVisible();
                Properties.Settings.Default.MailListcolSubjectVisible = dataGrid1_colSubject.GetVisible();
                Properties.Settings.Default.MailListcolInternalDateVisible = dataGrid1_colInternalDate.GetVisible();
                Properties.Settings.Default.MailListcolFilingVisible = dataGrid1_colFiling.GetVisible();
                Properties.Settings.Default.MailListcolProcessVisible = dataGrid1_colProcess.GetVisible();
                Properties.Settings.Default.MailListcolPostageVisible = dataGrid1_colPostage.GetVisible();
                Properties.Settings.Default.MailListcolResubmissionVisible = dataGrid1_colResubmission.GetVisible();
                Properties.Settings.Default.MailListcolResubmissionDateVisible = dataGrid1_colResubmissionDate.GetVisible();
                Properties.Settings.Default.MailListcolPropertyBoolean01Visible = dataGrid1_colPropertyBoolean01.GetVisible();
                Properties.Settings.Default.MailListcolPropertyBoolean02Visible = dataGrid1_colPropertyBoolean02.GetVisible();
                Properties.Settings.Default.MailListcolPropertyDate01Visible = dataGrid1_colPropertyDate01.GetVisible();
                Properties.Settings.Default.MailListcolPropertyDate02Visible = dataGrid1_colPropertyDate02.GetVisible();
                Properties.Settings.Default.MailListcolPropertyNumber01Visible = dataGrid1_colPropertyNumber01.GetVisible();
                Properties.Settings.Default.MailListcolPropertyNumber02Visible = dataGrid1_colPropertyNumber02.GetVisible();
                Properties.Settings.Default.MailListcolPropertyText01Visible = dataGrid1_colPropertyText01.GetVisible();
                Properties.Settings.Default.MailListcolPropertyText02Visible = dataGrid1_colPropertyText02.GetVisible();
                Properties.Settings.Default.MailListcolPostmanVisible = dataGrid1_colPostman.GetVisible();
                Properties.Settings.Default.MailListcolRecipientSenderVisible = dataGrid1_colRecipientSender.GetVisible();
                Properties.Settings.Default.MailListcolTimeStampVisible = dataGrid1_colTimeStamp.GetVisible();

                // Alignments are read with GetAlignment and restored by SetAlignment in
                // Window_Loaded on the next start.
                Properties.Settings.Default.MailListcolMailIDTextAlignment = dataGrid1_colMailID.GetAlignment();
                Properties.Settings.Default.MailListcolDocumentsTextAlignment = dataGrid1_colDocuments.GetAlignment();
                Properties.Settings.Default.MailListcolCopyRecipientsTextAlignment = dataGrid1_colCopyRecipients.GetAlignment();
                Properties.Settings.Default.MailListcolMediumTextAlignment = dataGrid1_colMedium.GetAlignment();
                Properties.Settings.Default.MailListcolCategoryTextAlignment = dataGrid1_colCategory.GetAlignment();
                Properties.Settings.Default.MailListcolFriendlyIDTextAlignment = dataGrid1_colFriendlyID.GetAlignment();
                Properties.Settings.Default.MailListcolRelatedFriendlyIDTextAlignment = dataGrid1_colRelatedFriendlyID.GetAlignment();
                Properties.Settings.Default.MailListcolEntryDateTextAlignment = dataGrid1_colEntryDate.GetAlignment();
                Properties.Settings.Default.MailListcolLastNameTextAlignment = dataGrid1_colLastName.GetAlignment();
                Properties.Settings.Default.MailListcolFirstNameTextAlignment = dataGrid1_colFirstName.GetAlignment();
                Properties.Settings.Default.MailListcolContactPersonTextAlignment = dataGrid1_colContactPerson.GetAlignment();
                Properties.Settings.Default.MailListcolStreetTextAlignment = dataGrid1_colStreet.GetAlignment();
                Properties.Settings.Default.MailListcolDistrictTextAlignment = dataGrid1_colDistrict.GetAlignment();
                Properties.Settings.Default.MailListcolPostalCodeTextAlignment = dataGrid1_colPostalCode.GetAlignment();
                Properties.Settings.Default.MailListcolCityTextAlignment = dataGrid1_colCity.GetAlignment();
                Properties.Settings.Default.MailListcolCountryTextAlignment = dataGrid1_colCountry.GetAlignment();
                Properties.Settings.Default.MailListcolSubjectTextAlignment = dataGrid1_colSubject.GetAlignment();
                Properties.Settings.Default.MailListcolInternalDateTextAlignment = dataGrid1_colInternalDate.GetAlignment();
                Properties.Settings.Default.MailListcolFilingTextAlignment = dataGrid1_colFiling.GetAlignment();
                Properties.Settings.Default.MailListcolProcessTextAlignment = dataGrid1_colProcess.GetAlignment();
                Properties.Settings.Default.MailListcolPostageTextAlignment = dataGrid1_colPostage.GetAlignment();
                Properties.Settings.Default.MailListcolResubmissionTextAlignment = dataGrid1_colResubmission.GetAlignment();
                Properties.Settings.Default.MailListcolResubmissionDateTextAlignment = dataGrid1_colResubmissionDate.GetAlignment();
                Properties.Settings.Default.MailListcolPropertyBoolean01TextAlignment = dataGrid1_colPropertyBoolean01.GetAlignment();
                Properties.Settings.Default.MailListcolPropertyBoolean02TextAlignment = dataGrid1_colPropertyBoolean02.GetAlignment();
                Properties.Settings.Default.MailListcolPropertyDate01TextAlignment = dataGrid1_colPropertyDate01.GetAlignment();
                Properties.Settings.Default.MailListcolPropertyDate02TextAlignment = dataGrid1_colPropertyDate02.GetAlignment();
                Properties.Settings.Default.MailListcolPropertyNumber01TextAlignment = dataGrid1_colPropertyNumber01.GetAlignment();
                Properties.Settings.Default.MailListcolPropertyNumber02TextAlignment = dataGrid1_colPropertyNumber02.GetAlignment();
                Properties.Settings.Default.MailListcolPropertyText01TextAlignment = dataGrid1_colPropertyText01.GetAlignment();
                Properties.Settings.Default.MailListcolPropertyText02TextAlignment = dataGrid1_colPropertyText02.GetAlignment();
                Properties.Settings.Default.MailListcolPostmanTextAlignment = dataGrid1_colPostman.GetAlignment();
                Properties.Settings.Default.MailListcolRecipientSenderTextAlignment = dataGrid1_colRecipientSender.GetAlignment();
                Properties.Settings.Default.MailListcolTimeStampTextAlignment = dataGrid1_colTimeStamp.GetAlignment();

                // Save writes every setting assigned above in one call. Until it runs, the new
                // values exist only in memory, so an exception earlier in this method leaves the
                // stored layout from the previous session in place.
                Properties.Settings.Default.Save();

                // The Option1 row is read again here, not kept from Window_Loaded, so the update
                // starts from the row as it currently is in the database. As on load, only Rows[0]
                // is read and changed.
                DataTable dtOption1 = Global_Var.dbFunctions.Table_Select("Option1", "AppName = @AppName", new SqlParameter("@AppName", Properties.Settings.Default.ApplicationName));

                // Internal and sort captions are copied back from the radio buttons. A caption
                // that came from a resource fallback on load is stored now, so on the next start
                // the field is no longer DBNull and the stored text is shown.
                dtOption1.Rows[0]["Internal1"] = BoxFilter_radInternal1.Content;
                dtOption1.Rows[0]["Internal2"] = BoxFilter_radInternal2.Content;
                dtOption1.Rows[0]["Internal3"] = BoxFilter_radInternal3.Content;
                dtOption1.Rows[0]["Sort1"] = BoxFilter_radSort1.Content;
                dtOption1.Rows[0]["Sort2"] = BoxFilter_radSort2.Content;
                dtOption1.Rows[0]["Sort3"] = BoxFilter_radSort3.Content;
                dtOption1.Rows[0]["Sort4"] = BoxFilter_radSort4.Content;
                dtOption1.Rows[0]["Sort5"] = BoxFilter_radSort5.Content;

                // The headers are copied back the same way. DataGridColumn.Header is an object, so
                // whatever the header holds is written into the field as it is.
                dtOption1.Rows[0]["ContactPerson"] = dataGrid1_colContactPerson.Header;
                dtOption1.Rows[0]["District"] = dataGrid1_colDistrict.Header;
                dtOption1.Rows[0]["RelatedMail"] = dataGrid1_colRelatedFriendlyID.Header;

                // Table_Update writes the changed row back to the database. The captions are
                // therefore stored whether the close goes on or is cancelled below.
                Global_Var.dbFunctions.Table_Update(dtOption1);

                // The close is cancelled only while WindowInfo exists and its Status is not
                // Closing. With no WindowInfo, or one that is already closing, the window closes
                // normally and Window_Closed follows.
                if ((WindowInfo != null) && (WindowInfo.Status != Status.Closing))
                {
                    e.Cancel = true; // Das Fenster wird vom System nicht schon geschlossen (nur wenn vorher die aufgerufene Details-Fenster-Klasse geschlossen wurde).
                }


            }
            catch (Exception ex)
            {
                Global_Var.dbFunctions.WriteToLogFile(0, "WindowMailList.Window_Closing", ex.Message);
                CtrlError.ShowError("WindowMailList.Window_Closing", ex.Message);
            }
        }

        /// <summary>
        /// Runs only after the window has actually closed, so a close cancelled in Window_Closing
        /// never reaches it. It raises DataChanged first and then logs the end of the program.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // Listeners are notified before the log entry is written. An exception from a
                // listener skips the log entry and is logged and shown by the catch block instead.
                RaiseDataChangedEvent();
                // The closing log entry names only the user, while the start entry in
                // Window_Loaded also names the client.
                Global_Var.dbFunctions.WriteToLogFile(2, Properties.Resources.msgProgramClosed + "  -  " + Properties.Resources.labelUser + " " + Thread.CurrentPrincipal.Identity.Name);
            }
            catch (Exception ex)
            {
                Global_Var.dbFunctions.WriteToLogFile(0, "WindowMailList.Window_Closed", ex.Message);
                CtrlError.ShowError("WindowMailList.Window_Closed", ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the window size from its content parts whenever the size changes, then moves or
        /// trims the window to fit the screen. Setting Height, Width, Left or Top here changes the
        /// window again and can raise this handler once more. The previous Status is restored at
        /// the end.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Nothing is adjusted while the window is closing or in an error state.
                // WorkInProgress and Normal both pass, so the adjustment also runs while
                // Window_Loaded is running the filter and the refresh.
                if ((Status != Status.Closing) && (Status != Status.Error))
                {
                    // The status from before the adjustment is kept so it can be restored at the
                    // end. An exception in between leaves WorkInProgress in place, because the
                    // catch block does not reset it.
                    Status z_StatusOriginal = Status;

                    Status = Status.WorkInProgress;

                    // 1. Auf den Inhalt anpassen.
                    if ((Properties.Settings.Default.InboxSentSameWindow || (Global_Var.ListeRufer == "PMI")) && (Global_Var.Session_LastWindow != "WindowPostOut"))
                    {
                        // PMI soll keine zu hohe Fenstergröße haben - lieber einen zusätzlichen unteren Rand akzeptieren.
                        Height = z_StatusBarResizeLimit;
                    }
                    else if ((Global_Var.ListeRufer == "PMO") && (Global_Var.Session_LastWindow != "WindowPostIn"))
                    {
                        // PMO soll keine zu hohe Fenstergröße haben - lieber einen zusätzlichen unteren Rand akzeptieren.
                        Height = Tabelle_Height;
                    }
                    else
                    {
                        // In allen anderen Fällen soll es keinen Unterschied zwischen Inhalt und Fenstergröße geben.
                        Height = Rahmen_Height + Tabelle_Height + Semaphor_Height + Statusleiste_Height;
                    }

                    // Width is always the frame width plus the table width. For height, one of
                    // three cases applies. If the inbox and sent lists share one window, or the
                    // caller is PMI, and the last window was not WindowPostOut, the height is
                    // z_StatusBarResizeLimit alone. For PMO, unless the last window was
                    // WindowPostIn, it is the table height only. Otherwise it is the sum of frame,
                    // table, semaphore and status bar heights.
                    Width = Rahmen_Width + Tabelle_Width;

                    // 2. Falls möglich in den sichtbaren Ausschnitt des Bildschirms rücken.
                    if ((Screen_Width - 5) - (Left + Width) < 0)
                    {
                        // The right edge is kept 5 units inside the screen. Example: Screen_Width
                        // 1920, Left 1000, Width 1200 gives 1915 minus 2200, which is negative.
                        // Because 1200 is below 1915, the window moves to Left 715 and its right
                        // edge ends exactly at 1915.
                        if (Width < (Screen_Width - 5))
                        {
                            Left = (Screen_Width - 5) - Width;
                        }
                        else
                        {
                            // A window at least as wide as the usable width is placed at the left
                            // screen edge instead.
                            Left = 0;

                            if (Width < (Screen_Width - 5))
                            {
                                Width = Screen_Width - 5;
                            }
                        }
                    }

                    // 3. Auf den eingenommenen Ausschnitt des Bildschirms anpassen.
                    if (((Top + Height) > Screen_Height) && (Top == 0))
                    {
                        // A window at the top edge that is taller than the screen is cut to the
                        // screen height. Example: Screen_Height 1080, Top 0, Height 1200 gives
                        // Height 1080.
                        Height = Screen_Height;
                    }
                    else if ((Top + Height) > Screen_Height)
                    {
                        // Otherwise a window that reaches past the bottom is moved up by the
                        // overflow. Example: Screen_Height 1080, Top 200, Height 1000 puts the
                        // bottom at 1200, so Top becomes 80. A window taller than the screen gets
                        // a negative Top in this branch.
                        Top = Screen_Height - Height;
                    }

                    // The saved status is restored rather than Normal. A resize during
                    // Window_Loaded's filter and refresh therefore leaves WorkInProgress in place
                    // until Window_Loaded resets it itself.
                    Status = z_StatusOriginal;
                }

            }
            catch (Exception ex)
            {
                // As in the other handlers, the error is logged and shown. The window keeps
                // whatever size and position were set before the exception.
                Global_Var.dbFunctions.WriteToLogFile(0, "WindowMailList.Window_SizeChanged", ex.Message);
                CtrlError.ShowError("WindowMailList.Window_SizeChanged", ex.Message);
            }
        }

        #endregion
    }
}
