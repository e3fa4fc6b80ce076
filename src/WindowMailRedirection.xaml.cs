/*
 * Lets the user pass one mail item on to another person or department and, when redirection
 * history is enabled, record that handover together with optional extra fields. The caller
 * constructs the window with the mail list that opened it, then sets MailID (and optionally
 * WindowMode) before showing it. The constructor fills the person and department lists and shows
 * or hides the extra fields from configuration, and Window_Loaded loads the mail and preselects
 * its current recipient. btnApply_Click resolves the chosen target, writes a MailRedirectionItem
 * when history is on, updates the mail's PersonID2 and refreshes the parent list. A separate
 * button renders the stored history as a local report, and Ctrl plus the mouse wheel rescales the
 * layout.
 */
using Microsoft.Reporting.WinForms;
using Postbook.Configuration;
using Postbook.Definitions;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Postbook
{
    /// <summary>
    /// Interaction logic for WindowMailRedirection.xaml
    /// </summary>
    public partial class WindowMailRedirection : Window
    {
        #region Private-Fields

        /// <summary>
        /// List window that opened this one; after a successful redirection its WindowMailList_Init
        /// is called. May be null, in which case no refresh happens.
        /// </summary>
        private WindowMailList parentWindow;

        /// <summary>
        /// Backing value for WindowMode; assigning the field directly would not update the labels,
        /// so changes go through the property.
        /// </summary>
        private WindowMailRedirectionMode windowMode = WindowMailRedirectionMode.RedirectInbox;

        /// <summary>
        /// Id of the mail being redirected; 0 means none was set, and both Window_Loaded and
        /// btnApply_Click treat that as an error and show the error dialog instead of going on.
        /// </summary>
        private int mailID = 0;

        #endregion Private-Fields

        #region Public-Properties

        /// <summary>
        /// Switches the wording between the inbox case, where the mail has a recipient, and the
        /// sent case, where it has a sender. Only the label and the group header change; the
        /// redirection logic is the same for both. Any other enum value is stored without touching
        /// the labels.
        /// </summary>
        public WindowMailRedirectionMode WindowMode
        {
            get { return windowMode; }
            set
            {
                windowMode = value;
                switch (value)
                {
                    case WindowMailRedirectionMode.RedirectInbox:
                        this.lblFriendlyIDLabel.Content = "Posteingangs-Nr.:";
                        this.grp1.Header = "Empfänger";
                        break;

                    case WindowMailRedirectionMode.RedirectSent:
                        this.lblFriendlyIDLabel.Content = "Postausgangs-Nr.:";
                        this.grp1.Header = "Absender";
                        break;
                }
            }
        }

        public int MailID
        {
            get { return mailID; }
            set { mailID = value; }
        }

        /// <summary>
        /// Current zoom of the content grid, read from ScaleX; the setter keeps ScaleX and ScaleY
        /// equal. It divides the window size by the old scale to get the unscaled size, then
        /// multiplies by the new one: a 600-pixel-wide window at 1.0 set to 1.2 becomes 720, and
        /// going on to 1.3 gives 720 / 1.2 * 1.3 = 780. The transform must change after the size,
        /// because the size calculation reads the old scale.
        /// </summary>
        private double ScaleFactor
        {
            get { return this.gridScaleTransform.ScaleX; }
            set
            {
                this.Width = (this.Width / this.gridScaleTransform.ScaleX) * value;
                this.Height = (this.Height / this.gridScaleTransform.ScaleY) * value;

                this.gridScaleTransform.ScaleX = value;
                this.gridScaleTransform.ScaleY = value;
            }
        }

        #endregion Public-Properties

        #region Contructors

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public WindowMailRedirection(WindowMailList ParentWindow)
        {
            // Must run first, because every later statement writes to controls created here.
            InitializeComponent();

            parentWindow = ParentWindow;

            try
            {
                // The stored zoom is a percentage, applied only when the application works per
                // person and the user has one saved: 125 becomes a factor of 1.25 through the
                // ScaleFactor setter, which also resizes the window.
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.DefaultZoomLevel.HasValue)
                    {
                        ScaleFactor = (double)(UserConfiguration.DefaultZoomLevel.Value / 100f);
                    }
                }

                this.Title = Common.GetWindowTitle();

                // Formularüberschrift ermitteln
                this.lblWindowTitle.Content = GlobalConfiguration.TitleRedirect;

                // Personen ermitteln
                var persons = PersonDB.GetItems(string.Empty, false, false, PersonDB.ListStatus.OnlineItems);
                // Placeholder at index 0 with an empty key; btnApply_Click treats an empty
                // selected value as no choice, and radToPersonID2_Checked resets the combo to this
                // index.
                persons.Insert(0, new BasicItem(string.Empty, Properties.Resources.TextNoSelection));

                this.cboPerson.ItemsSource = persons;
                // Starts on the placeholder; Window_Loaded later replaces this with the mail's
                // current recipient.
                this.cboPerson.SelectedValue = string.Empty;

                // Abteilungen ermitteln
                this.radToPersonID2.Content = GlobalConfiguration.TitleDepartment + ":";
                var departments = DepartmentDB.GetItems(false);
                // Same placeholder as for persons; radToPersonID1_Checked sets the department
                // combo back to this index 0 entry.
                departments.Insert(0, new BasicItem(string.Empty, Properties.Resources.TextNoSelection));

                this.cboDepartment.ItemsSource = departments;
                this.cboDepartment.SelectedValue = string.Empty;

                // Ausblenden, wenn Zusatzfelder in den Einstellungen ausgeblendet sind
                this.lblRemarks.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailRedirectionHistory, true);
                // Remarks, like every extra field below, are shown only when redirection history
                // is enabled, because btnApply_Click stores them only in the history record.
                this.txtRemarks.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailRedirectionHistory, true);

                // Property-Boolean-Felder
                this.chkPropertyBoolean01.Content = GlobalConfiguration.TitleMailRedirectionPropertyBoolean01;
                // Each extra field needs both the history switch and its own enable switch; the
                // enable switch also decides in btnApply_Click whether the field's value is saved.
                this.chkPropertyBoolean01.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyBoolean01, true
                );
                this.chkPropertyBoolean02.Content = GlobalConfiguration.TitleMailRedirectionPropertyBoolean02;
                this.chkPropertyBoolean02.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyBoolean02, true
                );

                // Property-Date-Felder
                this.lblPropertyDate01.Content = GlobalConfiguration.TitleMailRedirectionPropertyDate01 + ":";
                this.lblPropertyDate01.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyDate01, true
                );
                this.dpPropertyDate01.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyDate01, true
                );

                this.lblPropertyDate02.Content = GlobalConfiguration.TitleMailRedirectionPropertyDate02 + ":";
                this.lblPropertyDate02.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyDate02, true
                );
                this.dpPropertyDate02.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyDate02, true
                );

                // Property-Number-Felder
                this.lblPropertyNumber01.Content = GlobalConfiguration.TitleMailRedirectionPropertyNumber01 + ":";
                this.lblPropertyNumber01.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyNumber01, true
                );
                this.txtPropertyNumber01.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyNumber01, true
                );

                this.lblPropertyNumber02.Content = GlobalConfiguration.TitleMailRedirectionPropertyNumber02 + ":";
                this.lblPropertyNumber02.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyNumber02, true
                );
                this.txtPropertyNumber02.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyNumber02, true
                );

                // Property-String-Felder
                this.lblPropertyText01.Content = GlobalConfiguration.TitleMailRedirectionPropertyText01 + ":";
                this.lblPropertyText01.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyText01, true
                );
                // The free-text box and the drop-down below feed the same stored value; the
                // configured input mode decides which of the two is visible, so at most one of
                // them shows for this field.
                this.txtPropertyText01.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyText01 &&
                    (GlobalConfiguration.InputModeMailRedirectionPropertyText01 == InputMode.TextBox), true
                );

                // First drop-down entry stands for no selection and carries an empty Tag; each
                // preset entry below carries its own text as Tag, so the preset text is the value
                // taken when the drop-down mode is active.
                ComboBoxItem cboi1 = new ComboBoxItem();
                cboi1.Content = Properties.Resources.TextNoSelection;
                cboi1.Tag = string.Empty;

                this.cboPropertyText01.Items.Add(cboi1);

                // Presets are looked up under the fixed key for this field and added in the order
                // they are returned.
                foreach (PresetValueItem item in PresetValueDB.GetItems("MailRedirectionPropertyText01"))
                {
                    ComboBoxItem cboi = new ComboBoxItem();
                    cboi.Content = item.StringValue;
                    cboi.Tag = item.StringValue;

                    this.cboPropertyText01.Items.Add(cboi);
                }

                this.cboPropertyText01.SelectedValue = string.Empty;
                this.cboPropertyText01.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyText01 &&
                    (GlobalConfiguration.InputModeMailRedirectionPropertyText01 == InputMode.DropDownList), true
                );

                this.lblPropertyText02.Content = GlobalConfiguration.TitleMailRedirectionPropertyText02 + ":";
                this.lblPropertyText02.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyText02, true
                );
                // Same TextBox or drop-down choice as for the first text field, driven by this
                // field's own input mode setting.
                this.txtPropertyText02.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyText02 &&
                    (GlobalConfiguration.InputModeMailRedirectionPropertyText02 == InputMode.TextBox), true
                );

                ComboBoxItem cboi2 = new ComboBoxItem();
                cboi2.Content = Properties.Resources.TextNoSelection;
                cboi2.Tag = string.Empty;

                this.cboPropertyText02.Items.Add(cboi2);

                // Preset values for the second text field, built the same way as for the first,
                // after its own placeholder entry.
                foreach (PresetValueItem item in PresetValueDB.GetItems("MailRedirectionPropertyText02"))
                {
                    ComboBoxItem cboi = new ComboBoxItem();
                    cboi.Content = item.StringValue;
                    cboi.Tag = item.StringValue;

                    this.cboPropertyText02.Items.Add(cboi);
                }

                this.cboPropertyText02.SelectedValue = string.Empty;
                this.cboPropertyText02.Visibility = Common.GetVisibility(
                    GlobalConfiguration.EnableMailRedirectionHistory && GlobalConfiguration.EnableMailRedirectionPropertyText02 &&
                    (GlobalConfiguration.InputModeMailRedirectionPropertyText02 == InputMode.DropDownList), false
                );

                // The button caption uses the same configured term that is later passed to the
                // history report as TitleRedirections.
                this.btnRedirections.Content = GlobalConfiguration.TitleRedirections;
            }
            catch (Exception ex)
            {
                // Any failure while loading lists or configuration is reported here; the window
                // still opens with whatever was filled before the error.
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        #endregion Contructors

        #region Controls-Handling

        /// <summary>
        /// Validates the mail and the target, optionally writes a history record, then reassigns
        /// the mail and closes. Every failure, including the bare exceptions thrown for missing
        /// data, ends in one error dialog with MessageText033 and leaves the window open; no step
        /// after the failing one runs.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // MailID 0 means the caller never set it; throwing jumps straight to the shared
                // error dialog.
                if (this.MailID == 0)
                {
                    throw new Exception();
                }

                MailItem mailItem = MailDB.Open(this.MailID);

                if (mailItem == null)
                {
                    throw new Exception();
                }

                // 0 means no target yet; the department id stays null unless a department was
                // chosen, so history records for a person target carry no department.
                int lngPersonID = 0;
                int? lngDepartmentID = null;

                // Person mode takes the person id straight from the combo's value; department mode
                // looks up the department and uses its assigned person plus the department id.
                // Example: a department 7 whose PersonID is 42 yields lngPersonID 42 and
                // lngDepartmentID 7.
                if (this.radToPersonID1.IsChecked.Value == true)
                {
                    // The placeholder entry has an empty key, so this test skips it and
                    // lngPersonID stays 0.
                    if (!string.IsNullOrEmpty(this.cboPerson.SelectedValue.ToString()))
                    {
                        lngPersonID = Convert.ToInt32(this.cboPerson.SelectedValue);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.cboDepartment.SelectedValue.ToString()))
                    {
                        lngPersonID = DepartmentDB.Open(Convert.ToInt32(this.cboDepartment.SelectedValue)).PersonID;
                        lngDepartmentID = DepartmentDB.Open(Convert.ToInt32(this.cboDepartment.SelectedValue)).DepartmentID;
                    }
                }

                // Reached when neither a person nor a department was picked, or the chosen
                // department's PersonID is 0; the exception ends in the error dialog before
                // anything is saved.
                if (lngPersonID == 0)
                {
                    throw new Exception();
                }

                // Abbruch, wenn gleiche Person gewählt wurde
                if (lngPersonID == mailItem.PersonID2)
                {
                    // Redirecting to the current recipient needs confirmation; the dialog defaults
                    // to No, and answering No returns with the window still open and nothing
                    // written.
                    if (
                        TaskDialog.ShowQuestion(
                            Properties.Resources.MessageText049, string.Empty, MessageBoxResult.No
                        ) == MessageBoxResult.No
                    )
                    {
                        return;
                    }
                }

                // With history disabled this block is skipped and only the mail item itself is
                // changed further down.
                if (GlobalConfiguration.EnableMailRedirectionHistory)
                {
                    MailRedirectionItem mailRedirectionItem = new MailRedirectionItem();
                    mailRedirectionItem.MailID = this.MailID;
                    // The sequence number is requested from MailRedirectionDB for this mail, not
                    // counted in this window.
                    mailRedirectionItem.OrderNo = MailRedirectionDB.GetNewOrderNo(this.MailID);
                    mailRedirectionItem.PersonID1 = UserConfiguration.AgencyPersonID;
                    // The previous recipient is read here, before PersonID2 is overwritten further
                    // down; swapping these two steps would record the new recipient as the source.
                    mailRedirectionItem.FromPersonID = mailItem.PersonID2.Value;
                    mailRedirectionItem.ToPersonID = lngPersonID;
                    mailRedirectionItem.ToDepartmentID = lngDepartmentID;
                    mailRedirectionItem.RedirectionDate = DateTime.Now;
                    mailRedirectionItem.Remarks = this.txtRemarks.Text;

                    // Disabled boolean fields are not assigned and keep the default of a new
                    // MailRedirectionItem, while disabled dates, numbers and texts below are set
                    // to null or empty explicitly.
                    if (GlobalConfiguration.EnableMailRedirectionPropertyBoolean01)
                    {
                        mailRedirectionItem.PropertyBoolean01 = (this.chkPropertyBoolean01.IsChecked.Value);
                    }

                    if (GlobalConfiguration.EnableMailRedirectionPropertyBoolean02)
                    {
                        mailRedirectionItem.PropertyBoolean02 = (this.chkPropertyBoolean02.IsChecked.Value);
                    }

                    mailRedirectionItem.PropertyDate01 = (GlobalConfiguration.EnableMailRedirectionPropertyDate01 ? this.dpPropertyDate01.SelectedDate : null);
                    mailRedirectionItem.PropertyDate02 = (GlobalConfiguration.EnableMailRedirectionPropertyDate02 ? this.dpPropertyDate02.SelectedDate : null);

                    if (GlobalConfiguration.EnableMailRedirectionPropertyNumber01 && this.txtPropertyNumber01.Text != string.Empty)
                    {
                        mailRedirectionItem.PropertyNumber01 = Convert.ToDouble(this.txtPropertyNumber01.Text);
                    }
                    else
                    {
                        mailRedirectionItem.PropertyNumber01 = null;
                    }

                    if (GlobalConfiguration.EnableMailRedirectionPropertyNumber02 && this.txtPropertyNumber02.Text != string.Empty)
                    {
                        mailRedirectionItem.PropertyNumber02 = Convert.ToDouble(this.txtPropertyNumber02.Text);
                    }
                    else
                    {
                        mailRedirectionItem.PropertyNumber02 = null;
                    }

                    // The stored text comes from whichever control the configured input mode makes
                    // visible; an input mode other than the two handled leaves the property
                    // unassigned, and a disabled field is stored as an empty string.
                    if (GlobalConfiguration.EnableMailRedirectionPropertyText01)
                    {
                        switch (GlobalConfiguration.InputModeMailRedirectionPropertyText01)
                        {
                            case InputMode.TextBox:
                                mailRedirectionItem.PropertyText01 = this.txtPropertyText01.Text;
                                break;

                            case InputMode.DropDownList:
                                mailRedirectionItem.PropertyText01 = this.cboPropertyText01.SelectedValue.ToString();
                                break;
                        }
                    }
                    else
                    {
                        mailRedirectionItem.PropertyText01 = string.Empty;
                    }

                    if (GlobalConfiguration.EnableMailRedirectionPropertyText02)
                    {
                        switch (GlobalConfiguration.InputModeMailRedirectionPropertyText02)
                        {
                            case InputMode.TextBox:
                                mailRedirectionItem.PropertyText02 = this.txtPropertyText02.Text;
                                break;

                            case InputMode.DropDownList:
                                mailRedirectionItem.PropertyText02 = this.cboPropertyText02.SelectedValue.ToString();
                                break;
                        }
                    }
                    else
                    {
                        mailRedirectionItem.PropertyText02 = string.Empty;
                    }

                    mailRedirectionItem.TimeStamp = DateTime.Now;

                    // A failed insert aborts before the mail is touched, so the mail keeps its old
                    // recipient.
                    if (MailRedirectionDB.AddNew(mailRedirectionItem) != ReturnValue.NoError)
                    {
                        throw new Exception();
                    }
                }

                // The mail is reassigned only after the history record, if any, was stored;
                // redirection date and timestamp both take the current time.
                mailItem.PersonID2 = lngPersonID;
                mailItem.RedirectionDate = DateTime.Now;
                mailItem.TimeStamp = DateTime.Now;

                if (MailDB.Update(mailItem) != ReturnValue.NoError)
                {
                    throw new Exception();
                }

                // The parent list is re-initialised only after MailDB.Update succeeded and this
                // window has closed.
                this.Close();

                if (parentWindow != null)
                {
                    this.parentWindow.WindowMailList_Init(null);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText033, string.Empty, ex, false);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens a fresh report window each time, owned by this one, listing the redirection
        /// history of this mail. It runs only when Common.IsInstanceableReportViewer allows it;
        /// otherwise a generic unexpected-error message is shown.
        /// </summary>
        private void btnRedirections_Click(object sender, RoutedEventArgs e)
        {
            // Wir verwenden hier keine Singleton-Instance!
            if (Common.IsInstanceableReportViewer())
            {
                WindowReport windowReport = new WindowReport();
                windowReport.Owner = this;

                try
                {
                    // Export is offered per configuration, with the two Word formats removed from
                    // the export list.
                    windowReport.reportViewer1.ShowExportButton = GlobalConfiguration.EnableExport;
                    windowReport.DisableExportFormat("Word");
                    windowReport.DisableExportFormat("WORDOPENXML");
                    windowReport.reportViewer1.LocalReport.EnableHyperlinks = true;

                    // The report definition is taken from a fixed path relative to the application
                    // folder.
                    windowReport.reportViewer1.LocalReport.ReportPath =
                        Path.Combine(Common.GetApplicationPath(), "Templates\\Reports\\Weiterleitungen.rdlc");

                    var erg = MailRedirectionDB.GetItems(this.MailID);

                    // For a local report, the data source name has to match the dataset name in
                    // the report definition, here "MailRedirectionItem", and the parameter names
                    // below have to match the report's parameters, or the report cannot be
                    // rendered.
                    ReportDataSource reportDataSource =
                        new ReportDataSource("MailRedirectionItem", erg);

                    windowReport.reportViewer1.LocalReport.DataSources.Add(reportDataSource);

                    // Textvariablen im Report mit Inhalt füllen
                    ReportParameter reportParameter1 = new ReportParameter("FriendlyID", MailDB.Open(this.MailID).DisplayString);
                    // ItemsCount is the number of history rows handed to the data source, so the
                    // count shown and the rows listed come from the same query.
                    ReportParameter reportParameter2 = new ReportParameter("ItemsCount", erg.Count.ToString());
                    ReportParameter reportParameter3 = new ReportParameter("TitleDepartment", GlobalConfiguration.TitleDepartment);
                    ReportParameter reportParameter4 = new ReportParameter("TitleRedirections", GlobalConfiguration.TitleRedirections);
                    // The user name is passed only when the application works per person;
                    // otherwise the parameter is empty.
                    ReportParameter reportParameter5 = new ReportParameter("User", GlobalConfiguration.ReferToPerson ? UserConfiguration.DisplayString : string.Empty);

                    windowReport.reportViewer1.LocalReport.SetParameters(
                        new ReportParameter[] { reportParameter1, reportParameter2, reportParameter3, reportParameter4, reportParameter5 }
                    );

                    // und nun das Control initialisieren
                    windowReport.reportViewer1.SetDisplayMode(DisplayMode.PrintLayout);
                    windowReport.reportViewer1.ZoomMode = ZoomMode.Percent;
                    windowReport.reportViewer1.ZoomPercent = 100;

                    // Shows the report modally while this window is dimmed.
                    this.ShowWindowAsDialog(windowReport);
                }
                catch (Exception ex)
                {
                    // When any setup step fails, the report window is closed before MessageText037
                    // is shown.
                    windowReport.Close();
                    TaskDialog.ShowError(
                        Properties.Resources.MessageText037, string.Empty, ex, false
                    );
                }
            }
            else
            {
                TaskDialog.ShowError(
                    Properties.Resources.MessageUnexpectedError,
                    string.Empty,
                    new Exception(
                        Properties.Resources.MessageUnexpectedError
                    ),
                    false
                );
            }
        }

        #endregion Controls-Handling

        #region Window-Handling

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }

        /// <summary>
        /// Ctrl plus wheel zooms in steps of 0.1: a step up only while the factor is below 2, a
        /// step down only while it is above 0.5, so starting from 1.0 the zoom stays roughly
        /// between 0.5 and 2. Without Ctrl the wheel is left to the base behaviour.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.Delta > 0 && this.ScaleFactor < 2)
                {
                    this.ScaleFactor += 0.1;
                }
                else
                {
                    if (args.Delta < 0 && this.ScaleFactor > 0.5)
                    {
                        this.ScaleFactor -= 0.1;
                    }
                }
            }
        }

        #endregion Window-Handling

        #region Zusatzfunktionen

        /// <summary>
        /// Dims this window to a quarter of its opacity while the other window is shown modally and
        /// restores full opacity afterwards. An exception from ShowDialog is swallowed after
        /// restoring opacity, and the result is then null, as it is when the dialog returns no
        /// result.
        /// </summary>
        private bool? ShowWindowAsDialog(Window window)
        {
            bool? result = null;

            try
            {
                this.Opacity = 0.25;
                result = window.ShowDialog();
                this.Opacity = 1;
            }
            catch
            {
                this.Opacity = 1;
            }

            return result;
        }

        #endregion Zusatzfunktionen

        /// <summary>
        /// Person mode enables the person combo and its required marker, and sets the department
        /// combo back to its placeholder at index 0, so a department chosen earlier is no longer
        /// shown.
        /// </summary>
        private void radToPersonID1_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                this.cboPerson.IsEnabled = true;
                this.lblRequiredFieldMarkerPerson.Visibility = Common.GetVisibility(true, false);

                this.cboDepartment.IsEnabled = false;
                this.cboDepartment.SelectedIndex = 0;
                this.lblRequiredFieldMarkerDepartment.Visibility = Common.GetVisibility(false, false);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Department mode mirrors person mode: the person combo is disabled and reset to its
        /// placeholder, which also discards the current recipient preselected by Window_Loaded.
        /// </summary>
        private void radToPersonID2_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                this.cboPerson.IsEnabled = false;
                this.cboPerson.SelectedIndex = 0;
                this.lblRequiredFieldMarkerPerson.Visibility = Common.GetVisibility(false, false);

                this.cboDepartment.IsEnabled = true;
                this.lblRequiredFieldMarkerDepartment.Visibility = Common.GetVisibility(true, false);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Nach Laden des Formulares
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Relies on MailID having been set between construction and showing; with 0 or an
            // unknown mail the error dialog is shown and the controls keep their constructor
            // defaults.
            try
            {
                if (this.MailID == 0)
                {
                    throw new Exception();
                }

                // Postsendungsobjekt
                MailItem mailItem = MailDB.Open(this.MailID);

                if (mailItem == null)
                {
                    throw new Exception();
                }

                this.lblFriendlyID.Content = mailItem.DisplayString;
                // Preselects the mail's current recipient, so applying without changes hits the
                // same-person confirmation in btnApply_Click.
                this.cboPerson.SelectedValue = mailItem.PersonID2;

                mailItem = null;

                // Only when the application works per person does the user's default assignment
                // mode choose the radio button; the matching Checked handler then enables the
                // right combo.
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.MailItemDefaultAssignmentMode == MailItemAssignmentMode.Person)
                    {
                        this.radToPersonID1.IsChecked = true;
                    }
                    else if (UserConfiguration.MailItemDefaultAssignmentMode == MailItemAssignmentMode.Department)
                    {
                        this.radToPersonID2.IsChecked = true;
                    }
                }

                // The history report button is usable only when history is enabled and at least
                // one redirection is already recorded for this mail.
                this.btnRedirections.IsEnabled =
                    (GlobalConfiguration.EnableMailRedirectionHistory && MailRedirectionDB.GetItemsCount(this.MailID) > 0);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }
    }
}
