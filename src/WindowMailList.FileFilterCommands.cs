/*
 * Handles the File and Filter menu commands of the mail list window. The print/export command
 * reads an RDLC template for the current mode (inbox or sent) and rewrites its column widths so
 * the report matches the visible grid columns. It then turns the filter panel's controls into
 * arguments for Definitions.MailDB.GetItems2 and binds the returned items to the report. It also
 * passes the column visibility and configured titles as report parameters before showing the
 * report window as a dialog. The remaining handlers enable and run quit, switching to the sent
 * list, refreshing and resetting the filter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Postbook
{
    public partial class WindowMailList : Window
    {
        #region Event handling methods

        /// <summary>
        /// Builds and shows a report of the mail items that match the current filter. The steps run
        /// in a fixed order: load the template, patch its column widths, load the definition, query
        /// the items, attach the data source, then set the parameters. Any exception thrown inside
        /// the try block closes the half-built report window and shows MessageText037 with that
        /// exception.
        /// </summary>
        public void mnuFilePrintExport_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // When Common.IsInstanceableReportViewer returns false, no report window is created
            // and only the generic unexpected-error dialog is shown.
            if (Common.IsInstanceableReportViewer())
            {
                // The window is created outside the try block so the catch handler can still close
                // it.
                WindowReport _window;

                _window = new WindowReport();
                // The mail list window is set as the report window's owner before anything is
                // configured.
                _window.Owner = this;

                try
                {
                    // The export button follows the global EnableExport setting, and the two Word
                    // format names are passed to DisableExportFormat.
                    _window.reportViewer1.ShowExportButton = Configuration.GlobalConfiguration.EnableExport;
                    _window.DisableExportFormat("Word");
                    _window.DisableExportFormat("WORDOPENXML");
                    _window.reportViewer1.LocalReport.EnableHyperlinks = true;

                    // _mode starts as null, so the check after the switch can tell whether
                    // WindowMode matched one of the two handled cases.
                    Definitions.Mode? _mode = null;
                    String _reportText = string.Empty;
                    String _reportName = string.Empty;
                    String _titleEntryDate = string.Empty;

                    // Each mode picks its own template file under the application path, its report
                    // display name and its entry-date column title. ReadAllText throws if the
                    // template file is missing, and that exception lands in the catch below.
                    switch (WindowMode)
                    {
                        case WindowMailListMode.Inbox:
                            _mode = Definitions.Mode.Inbox;
                            _reportText = System.IO.File.ReadAllText(System.IO.Path.Combine(Common.GetApplicationPath(), "Templates\\Reports\\Posteingangsbuch.rdlc"));
                            _reportName = "Posteingangsbuch";
                            _titleEntryDate = Configuration.GlobalConfiguration.TitleEntryDateInbox;
                            break;

                        case WindowMailListMode.Sent:
                            _mode = Definitions.Mode.Sent;
                            _reportText = System.IO.File.ReadAllText(System.IO.Path.Combine(Common.GetApplicationPath(), "Templates\\Reports\\Postausgangsbuch.rdlc"));
                            _reportName = "Postausgangsbuch";
                            _titleEntryDate = Configuration.GlobalConfiguration.TitleEntryDateSent;
                            break;
                    }

                    // A WindowMode other than Inbox or Sent leaves _mode null. The plain exception
                    // thrown here goes straight to the catch, which closes the window and reports
                    // the error.
                    if (_mode == null)
                    {
                        throw new Exception();
                    }

                    // Total width in centimetres that the visible report columns share. Each
                    // visible grid column gets a slice in proportion to its on-screen width.
                    Double _reportTablixWidth = 26;
                    Double _dataGridTableWidth = 0;

                    // Sums the widths of the visible grid columns from index 3 on. The first three
                    // grid columns never count toward the report layout.
                    for (Int32 _i = 3; _i < dataGrid1.Columns.Count; _i++)
                    {
                        if (dataGrid1.Columns[_i].Visibility == Visibility.Visible)
                        {
                            _dataGridTableWidth += dataGrid1.Columns[_i].Width.Value;
                        }
                    }

                    // Holds one entry per grid column from index 3 on, so list position 0 maps to
                    // grid column 3. Hidden columns get 0 instead of being skipped, which keeps
                    // every position aligned with its report column.
                    List<Double> _tablixColumnWidthList = new List<Double>();

                    for (Int32 _i = 3; _i < dataGrid1.Columns.Count; _i++)
                    {
                        if (dataGrid1.Columns[_i].Visibility == Visibility.Visible)
                        {
                            // Example: if two visible columns are 100 and 300 wide, the total is
                            // 400. They get 100 / 400 * 26 = 6.5 cm and 300 / 400 * 26 = 19.5 cm,
                            // so all visible columns together always add up to 26 cm. This
                            // division runs only for visible columns, so it never runs when the
                            // total is zero.
                            _tablixColumnWidthList.Add(dataGrid1.Columns[_i].Width.Value / _dataGridTableWidth * _reportTablixWidth);
                        }
                        else
                        {
                            _tablixColumnWidthList.Add(0);
                        }
                    }

                    // Finds the template's TablixColumns block so it can be replaced whole. If the
                    // opening tag is absent, _startIndex is -1 and the Substring call below
                    // throws, which the catch handles.
                    Int32 _startIndex = _reportText.IndexOf("<TablixColumns>");
                    // The end index points just past the closing tag, so the replacement also
                    // swallows that tag.
                    Int32 _endIndex = _reportText.IndexOf("</TablixColumns>") + "</TablixColumns>".Length;
                    // Writes exactly 31 column widths, taken from list positions 0 through 30. The
                    // grid therefore needs at least 34 columns; fewer throw
                    // ArgumentOutOfRangeException, and entries past position 30 are ignored. Each
                    // width uses "N4" with the invariant culture, so 6.5 becomes "6.5000" with a
                    // period decimal separator, whatever the user's locale.
                    String _tablixColumns = String.Format("<TablixColumns><TablixColumn><Width>{0}cm</Width></TablixColumn><TablixColumn><Width>{1}cm</Width></TablixColumn><TablixColumn><Width>{2}cm</Width></TablixColumn><TablixColumn><Width>{3}cm</Width></TablixColumn><TablixColumn><Width>{4}cm</Width></TablixColumn><TablixColumn><Width>{5}cm</Width></TablixColumn><TablixColumn><Width>{6}cm</Width></TablixColumn><TablixColumn><Width>{7}cm</Width></TablixColumn><TablixColumn><Width>{8}cm</Width></TablixColumn><TablixColumn><Width>{9}cm</Width></TablixColumn><TablixColumn><Width>{10}cm</Width></TablixColumn><TablixColumn><Width>{11}cm</Width></TablixColumn><TablixColumn><Width>{12}cm</Width></TablixColumn><TablixColumn><Width>{13}cm</Width></TablixColumn><TablixColumn><Width>{14}cm</Width></TablixColumn><TablixColumn><Width>{15}cm</Width></TablixColumn><TablixColumn><Width>{16}cm</Width></TablixColumn><TablixColumn><Width>{17}cm</Width></TablixColumn><TablixColumn><Width>{18}cm</Width></TablixColumn><TablixColumn><Width>{19}cm</Width></TablixColumn><TablixColumn><Width>{20}cm</Width></TablixColumn><TablixColumn><Width>{21}cm</Width></TablixColumn><TablixColumn><Width>{22}cm</Width></TablixColumn><TablixColumn><Width>{23}cm</Width></TablixColumn><TablixColumn><Width>{24}cm</Width></TablixColumn><TablixColumn><Width>{25}cm</Width></TablixColumn><TablixColumn><Width>{26}cm</Width></TablixColumn><TablixColumn><Width>{27}cm</Width></TablixColumn><TablixColumn><Width>{28}cm</Width></TablixColumn><TablixColumn><Width>{29}cm</Width></TablixColumn><TablixColumn><Width>{30}cm</Width></TablixColumn></TablixColumns>", _tablixColumnWidthList[0].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[1].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[2].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[3].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[4].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[5].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[6].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[7].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[8].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[9].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[10].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[11].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[12].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[13].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[14].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[15].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[16].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[17].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[18].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[19].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[20].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[21].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[22].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[23].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[24].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[25].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[26].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[27].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[28].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[29].ToString("N4", System.Globalization.CultureInfo.InvariantCulture), _tablixColumnWidthList[30].ToString("N4", System.Globalization.CultureInfo.InvariantCulture));
                    // Splices the new block in place of the old one and keeps the text before and
                    // after it unchanged.
                    _reportText = _reportText.Substring(0, _startIndex) + _tablixColumns + _reportText.Substring(_endIndex);

                    // The patched text is handed to the report through a reader, and the template
                    // file itself is never changed.
                    System.IO.TextReader _tr = new System.IO.StringReader(_reportText);

                    // The definition is loaded before the data source and parameters are added, so
                    // the later SetParameters call refers to this patched report.
                    _window.reportViewer1.LocalReport.LoadReportDefinition(_tr);
                    _window.reportViewer1.LocalReport.DisplayName = _reportName;

                    _tr.Close();

                    // The user-mode filter is only used when ReferToPerson is enabled; otherwise
                    // it stays null.
                    Definitions.UserMode? _userMode = null;

                    if (Configuration.GlobalConfiguration.ReferToPerson)
                    {
                        // Radios are checked in order 1 to 5, and the first checked one decides
                        // the mode. IsChecked is a nullable bool, and .Value requires it to hold a
                        // value.
                        if (BoxFilter_radUserMode1.IsChecked.Value)
                        {
                            _userMode = Definitions.UserMode.Postman;
                        }
                        else if (BoxFilter_radUserMode2.IsChecked.Value)
                        {
                            _userMode = Definitions.UserMode.RecipientSender;
                        }
                        else if (BoxFilter_radUserMode3.IsChecked.Value)
                        {
                            _userMode = Definitions.UserMode.CopyRecipient;
                        }
                        else if (BoxFilter_radUserMode4.IsChecked.Value)
                        {
                            _userMode = Definitions.UserMode.Redirector;
                        }
                        else if (BoxFilter_radUserMode5.IsChecked.Value)
                        {
                            _userMode = Definitions.UserMode.AdvancedView;
                        }

                        // With ReferToPerson on, a user mode is required. If none of the five
                        // radios is checked, this throws, and the catch closes the report window.
                        if (_userMode == null)
                        {
                            throw new Exception();
                        }
                    }

                    // The user ID comes from the user configuration only when ReferToPerson is on;
                    // otherwise null is passed to the query.
                    Int32? _userID = null;

                    if (Configuration.GlobalConfiguration.ReferToPerson)
                    {
                        _userID = Configuration.UserConfiguration.AgencyPersonID;
                    }

                    // Radio 2 maps to External and radio 3 to Internal. When neither is checked,
                    // the value stays null.
                    Definitions.Internal? _internal = null;

                    if (BoxFilter_radInternal2.IsChecked.Value)
                    {
                        _internal = Definitions.Internal.External;
                    }
                    else if (BoxFilter_radInternal3.IsChecked.Value)
                    {
                        _internal = Definitions.Internal.Internal;
                    }

                    Int32? _categoryID = null;

                    // SelectedValue is converted to a string first. An empty string leaves the
                    // category filter null; any other value must convert to an Int32, or the
                    // conversion throws and the catch handles it.
                    if (BoxFilter_cboCategory.SelectedValue.ToString() != string.Empty)
                    {
                        _categoryID = Convert.ToInt32(BoxFilter_cboCategory.SelectedValue);
                    }

                    Int16? _priorityID = null;

                    // Same pattern as the category filter, but the priority value is converted to
                    // an Int16.
                    if (BoxFilter_cboPriority.SelectedValue.ToString() != string.Empty)
                    {
                        _priorityID = Convert.ToInt16(BoxFilter_cboPriority.SelectedValue);
                    }

                    // Filing ID
                    String _filingPrefix = string.Empty;
                    
                    // The filing prefix depends on the mode. For any other mode it stays empty,
                    // and the stripping loop below does not run.
                    if (WindowMode == WindowMailListMode.Inbox)
                    {
                        _filingPrefix = Configuration.GlobalConfiguration.PrefixInboxID;
                    }
                    else if (WindowMode == WindowMailListMode.Sent)
                    {
                        _filingPrefix = Configuration.GlobalConfiguration.PrefixSentID;
                    }

                    // The typed ID is upper-cased before it is compared with the configured
                    // prefix.
                    String _friendlyID = BoxFilter_txtFriendlyID.Text.ToUpper();

                    // Strips the longest leading part of the prefix that the typed ID starts with.
                    // It tries the full prefix first and drops one trailing character each pass.
                    // Example with prefix "AB": "AB12" becomes "12", "A12" fails on "AB" and then
                    // matches "A" to become "12", and "12" matches nothing, so it is passed on
                    // unchanged.
                    for (Int32 _i = _filingPrefix.Length; _i > 0; _i--)
                    {
                        // The length check comes first, so Substring is never asked for more
                        // characters than the typed ID has.
                        if (_friendlyID.Length >= _filingPrefix.Length && _friendlyID.Substring(0, _filingPrefix.Length) == _filingPrefix)
                        {
                            _friendlyID = _friendlyID.Substring(_filingPrefix.Length);
                            break;
                        }

                        _filingPrefix = _filingPrefix.Substring(0, _filingPrefix.Length - 1);
                    }

                    Int32? _mediumID = null;

                    // An empty medium selection leaves the filter null; otherwise the value is
                    // converted to an Int32.
                    if (BoxFilter_cboMedium.SelectedValue.ToString() != string.Empty)
                    {
                        _mediumID = Convert.ToInt32(BoxFilter_cboMedium.SelectedValue);
                    }

                    Boolean? _propertyBoolean01 = null;

                    // The two boolean property filters follow the same empty-or-convert pattern,
                    // using Convert.ToBoolean on the selected value.
                    if (BoxFilter_cboPropertyBoolean01.SelectedValue.ToString() != string.Empty)
                    {
                        _propertyBoolean01 = Convert.ToBoolean(BoxFilter_cboPropertyBoolean01.SelectedValue);
                    }

                    Boolean? _propertyBoolean02 = null;

                    if (BoxFilter_cboPropertyBoolean02.SelectedValue.ToString() != string.Empty)
                    {
                        _propertyBoolean02 = Convert.ToBoolean(BoxFilter_cboPropertyBoolean02.SelectedValue);
                    }

                    String _propertyText01 = string.Empty;

                    // The first text property is read only when it is both enabled and searchable
                    // in the global configuration; otherwise an empty string is passed. The
                    // configured input mode decides whether the text box or the drop-down supplies
                    // the value.
                    if (Configuration.GlobalConfiguration.EnableMailPropertyText01 && Configuration.GlobalConfiguration.IsSearchableMailPropertyText01)
                    {
                        switch (Configuration.GlobalConfiguration.InputModeMailPropertyText01)
                        {
                            case InputMode.TextBox:
                                _propertyText01 = BoxFilter_txtPropertyText01.Text;
                                break;

                            case InputMode.DropDownList:
                                _propertyText01 = BoxFilter_cboPropertyText01.SelectedValue.ToString();
                                break;
                        }
                    }

                    String _propertyText02 = string.Empty;

                    // Same rule as for the first text property, applied to the second one and its
                    // own configuration flags and controls.
                    if (Configuration.GlobalConfiguration.EnableMailPropertyText02 && Configuration.GlobalConfiguration.IsSearchableMailPropertyText02)
                    {
                        switch (Configuration.GlobalConfiguration.InputModeMailPropertyText02)
                        {
                            case InputMode.TextBox:
                                _propertyText02 = BoxFilter_txtPropertyText02.Text;
                                break;

                            case InputMode.DropDownList:
                                _propertyText02 = BoxFilter_cboPropertyText02.SelectedValue.ToString();
                                break;
                        }
                    }

                    // Online items are the default. Checking the auto-archiving box widens the
                    // query to online and archived items.
                    Definitions.MailDB.ListStatus _listStatus = Definitions.MailDB.ListStatus.OnlineItems;

                    if (BoxFilter_chkAutoArchiving.IsChecked.Value)
                    {
                        _listStatus = Definitions.MailDB.ListStatus.OnlineAndArchivedItems;
                    }

                    Definitions.MailDB.SortCriterion? _sort = null;

                    // The first checked sort radio picks the sort criterion. If none of the five
                    // is checked, null is passed as the sort.
                    if (BoxFilter_radSort1.IsChecked.Value)
                    {
                        _sort = Definitions.MailDB.SortCriterion.InboxSentID;
                    }
                    else if (BoxFilter_radSort2.IsChecked.Value)
                    {
                        _sort = Definitions.MailDB.SortCriterion.RecipientSender;
                    }
                    else if (BoxFilter_radSort3.IsChecked.Value)
                    {
                        _sort = Definitions.MailDB.SortCriterion.EntryDate;
                    }
                    else if (BoxFilter_radSort4.IsChecked.Value)
                    {
                        _sort = Definitions.MailDB.SortCriterion.LastName;
                    }
                    else if (BoxFilter_radSort5.IsChecked.Value)
                    {
                        _sort = Definitions.MailDB.SortCriterion.ResubmissionDate;
                    }

                    // Posteingangsbuch, Postausgangsbuch
                    List<Definitions.MailItem> _mailItemList = Definitions.MailDB.GetItems2(_mode.Value, _userMode, _userID, _internal, _categoryID, _priorityID, _friendlyID, BoxFilter_txtSearchPhrase.Text, BoxFilter_chkExtendedSearch.IsChecked.Value, _mediumID, BoxFilter_dpEntryDateFrom.SelectedDate, BoxFilter_dpEntryDateTo.SelectedDate, BoxFilter_chkResubmission.IsChecked.Value, _propertyBoolean01, _propertyBoolean02, _propertyText01, _propertyText02, _listStatus, _sort, BoxFilter_chkOrderDesc.IsChecked.Value, Configuration.GlobalConfiguration.ItemsMax);

                    // Standard-Parameter
                    Microsoft.Reporting.WinForms.ReportDataSource reportDataSource1 = new Microsoft.Reporting.WinForms.ReportDataSource("MailItem", _mailItemList);
                    // The data source is named "MailItem", which must match the dataset name that
                    // the RDLC template binds its table to.
                    _window.reportViewer1.LocalReport.DataSources.Add(reportDataSource1);

                    // Each column-visibility parameter is the string "true" only when the matching
                    // grid column is Visible; Hidden and Collapsed both give "false". This is how
                    // the report template learns which columns the user has hidden.
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnCategoryVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnCategoryVisible", dataGrid1_colCategory.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnCityVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnCityVisible", dataGrid1_colCity.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnContactPersonVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnContactPersonVisible", dataGrid1_colContactPerson.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnCountryVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnCountryVisible", dataGrid1_colCountry.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnDistrictVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnDistrictVisible", dataGrid1_colDistrict.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnEntryDateVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnEntryDateVisible", dataGrid1_colEntryDate.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnFilingVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnFilingVisible", dataGrid1_colFiling.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnFirstNameVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnFirstNameVisible", dataGrid1_colFirstName.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnFriendlyIDVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnFriendlyIDVisible", dataGrid1_colFriendlyID.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnInternalDateVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnInternalDateVisible", dataGrid1_colInternalDate.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnLastNameVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnLastNameVisible", dataGrid1_colLastName.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnMediumVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnMediumVisible", dataGrid1_colMedium.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnPostageVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnPostageVisible", dataGrid1_colPostage.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnPostalCodeVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnPostalCodeVisible", dataGrid1_colPostalCode.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnPostmanVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnPostmanVisible", dataGrid1_colPostman.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnProcessVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnProcessVisible", dataGrid1_colProcess.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnPropertyBoolean01Visible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnPropertyBoolean01Visible", dataGrid1_colPropertyBoolean01.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnPropertyBoolean02Visible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnPropertyBoolean02Visible", dataGrid1_colPropertyBoolean02.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnPropertyDate01Visible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnPropertyDate01Visible", dataGrid1_colPropertyDate01.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnPropertyDate02Visible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnPropertyDate02Visible", dataGrid1_colPropertyDate02.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnPropertyNumber01Visible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnPropertyNumber01Visible", dataGrid1_colPropertyNumber01.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnPropertyNumber02Visible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnPropertyNumber02Visible", dataGrid1_colPropertyNumber02.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnPropertyText01Visible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnPropertyText01Visible", dataGrid1_colPropertyText01.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnPropertyText02Visible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnPropertyText02Visible", dataGrid1_colPropertyText02.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnRecipientSenderVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnRecipientSenderVisible", dataGrid1_colRecipientSender.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnRelatedFriendlyIDVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnRelatedFriendlyIDVisible", dataGrid1_colRelatedFriendlyID.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnResubmissionVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnResubmissionVisible", dataGrid1_colResubmission.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnResubmissionDateVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnResubmissionDateVisible", dataGrid1_colResubmissionDate.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnStreetVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnStreetVisible", dataGrid1_colStreet.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnSubjectVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnSubjectVisible", dataGrid1_colSubject.Visibility == Visibility.Visible ? "true" : "false");
                    Microsoft.Reporting.WinForms.ReportParameter parameterColumnTimeStampVisible = new Microsoft.Reporting.WinForms.ReportParameter("ColumnTimeStampVisible", dataGrid1_colTimeStamp.Visibility == Visibility.Visible ? "true" : "false");
                    // The remaining parameters carry configured symbols and titles, plus the item
                    // count, so the report's headings match the window's settings.
                    Microsoft.Reporting.WinForms.ReportParameter parameterDefaultCurrencySymbol = new Microsoft.Reporting.WinForms.ReportParameter("DefaultCurrencySymbol", Configuration.GlobalConfiguration.DefaultCurrencySymbol);
                    Microsoft.Reporting.WinForms.ReportParameter parameterEnableHyperlinks = new Microsoft.Reporting.WinForms.ReportParameter("EnableHyperlinks", "false");
                    // ItemsCount is the number of items the query returned, which depends on the
                    // ItemsMax limit passed to GetItems2.
                    Microsoft.Reporting.WinForms.ReportParameter parameterItemsCount = new Microsoft.Reporting.WinForms.ReportParameter("ItemsCount", _mailItemList.Count.ToString());
                    Microsoft.Reporting.WinForms.ReportParameter parameterResubmissionFalseSymbol = new Microsoft.Reporting.WinForms.ReportParameter("ResubmissionFalseSymbol", Configuration.GlobalConfiguration.ResubmissionFalseSymbol);
                    Microsoft.Reporting.WinForms.ReportParameter parameterResubmissionTrueSymbol = new Microsoft.Reporting.WinForms.ReportParameter("ResubmissionTrueSymbol", Configuration.GlobalConfiguration.ResubmissionTrueSymbol);
                    // This title was picked per mode in the first switch, so inbox and sent
                    // reports get different entry-date headings.
                    Microsoft.Reporting.WinForms.ReportParameter parameterTitleEntryDate = new Microsoft.Reporting.WinForms.ReportParameter("TitleEntryDate", _titleEntryDate);
                    Microsoft.Reporting.WinForms.ReportParameter parameterTitleFiling = new Microsoft.Reporting.WinForms.ReportParameter("TitleFiling", Configuration.GlobalConfiguration.TitleFiling);
                    Microsoft.Reporting.WinForms.ReportParameter parameterTitleInternalDate = new Microsoft.Reporting.WinForms.ReportParameter("TitleInternalDate", Configuration.GlobalConfiguration.TitleInternalDate);
                    Microsoft.Reporting.WinForms.ReportParameter parameterTitleMailPropertyBoolean01 = new Microsoft.Reporting.WinForms.ReportParameter("TitleMailPropertyBoolean01", Configuration.GlobalConfiguration.TitleMailPropertyBoolean01);
                    Microsoft.Reporting.WinForms.ReportParameter parameterTitleMailPropertyBoolean02 = new Microsoft.Reporting.WinForms.ReportParameter("TitleMailPropertyBoolean02", Configuration.GlobalConfiguration.TitleMailPropertyBoolean02);
                    Microsoft.Reporting.WinForms.ReportParameter parameterTitleMailPropertyDate01 = new Microsoft.Reporting.WinForms.ReportParameter("TitleMailPropertyDate01", Configuration.GlobalConfiguration.TitleMailPropertyDate01);
                    Microsoft.Reporting.WinForms.ReportParameter parameterTitleMailPropertyDate02 = new Microsoft.Reporting.WinForms.ReportParameter("TitleMailPropertyDate02", Configuration.GlobalConfiguration.TitleMailPropertyDate02);
                    Microsoft.Reporting.WinForms.ReportParameter parameterTitleMailPropertyNumber01 = new Microsoft.Reporting.WinForms.ReportParameter("TitleMailPropertyNumber01", Configuration.GlobalConfiguration.TitleMailPropertyNumber01);
                    Microsoft.Reporting.WinForms.ReportParameter parameterTitleMailPropertyNumber02 = new Microsoft.Reporting.WinForms.ReportParameter("TitleMailPropertyNumber02", Configuration.GlobalConfiguration.TitleMailPropertyNumber02);
                    Microsoft.Reporting.WinForms.ReportParameter parameterTitleMailPropertyText01 = new Microsoft.Reporting.WinForms.ReportParameter("TitleMailPropertyText01", Configuration.GlobalConfiguration.TitleMailPropertyText01);
                    Microsoft.Reporting.WinForms.ReportParameter parameterTitleMailPropertyText02 = new Microsoft.Reporting.WinForms.ReportParameter("TitleMailPropertyText02", Configuration.GlobalConfiguration.TitleMailPropertyText02);
                    Microsoft.Reporting.WinForms.ReportParameter parameterTitleProcess = new Microsoft.Reporting.WinForms.ReportParameter("TitleProcess", Configuration.GlobalConfiguration.TitleProcess);
                    Microsoft.Reporting.WinForms.ReportParameter parameterUrl = new Microsoft.Reporting.WinForms.ReportParameter("Url", string.Empty);
                    // The user display string is included only when ReferToPerson is on; otherwise
                    // the parameter is empty.
                    Microsoft.Reporting.WinForms.ReportParameter parameterUser = new Microsoft.Reporting.WinForms.ReportParameter("User", Configuration.GlobalConfiguration.ReferToPerson ? Configuration.UserConfiguration.DisplayString : string.Empty);

                    // Both modes pass the same parameter set. The sent mode adds SumPostageString,
                    // which only its template receives.
                    switch (WindowMode)
                    {
                        // Posteingangsbuch
                        case WindowMailListMode.Inbox:
                            _window.reportViewer1.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter[] { parameterColumnCategoryVisible, parameterColumnCityVisible, parameterColumnContactPersonVisible, parameterColumnCountryVisible, parameterColumnDistrictVisible, parameterColumnEntryDateVisible, parameterColumnFilingVisible, parameterColumnFirstNameVisible, parameterColumnFriendlyIDVisible, parameterColumnInternalDateVisible, parameterColumnLastNameVisible, parameterColumnMediumVisible, parameterColumnPostageVisible, parameterColumnPostalCodeVisible, parameterColumnPostmanVisible, parameterColumnProcessVisible, parameterColumnPropertyBoolean01Visible, parameterColumnPropertyBoolean02Visible, parameterColumnPropertyDate01Visible, parameterColumnPropertyDate02Visible, parameterColumnPropertyNumber01Visible, parameterColumnPropertyNumber02Visible, parameterColumnPropertyText01Visible, parameterColumnPropertyText02Visible, parameterColumnRecipientSenderVisible, parameterColumnRelatedFriendlyIDVisible, parameterColumnResubmissionVisible, parameterColumnResubmissionDateVisible, parameterColumnStreetVisible, parameterColumnSubjectVisible, parameterColumnTimeStampVisible, parameterDefaultCurrencySymbol, parameterEnableHyperlinks, parameterItemsCount, parameterResubmissionFalseSymbol, parameterResubmissionTrueSymbol, parameterTitleEntryDate, parameterTitleFiling, parameterTitleInternalDate, parameterTitleMailPropertyBoolean01, parameterTitleMailPropertyBoolean02, parameterTitleMailPropertyDate01, parameterTitleMailPropertyDate02, parameterTitleMailPropertyNumber01, parameterTitleMailPropertyNumber02, parameterTitleMailPropertyText01, parameterTitleMailPropertyText02, parameterTitleProcess, parameterUrl, parameterUser });
                            break;

                        // Postausgangsbuch
                        case WindowMailListMode.Sent:
                            // Adds up postage over the returned items and skips items whose
                            // Postage has no value.
                            Double _sumPostage = 0;

                            foreach (var _item in _mailItemList)
                            {
                                if (_item.Postage.HasValue)
                                {
                                    _sumPostage += _item.Postage.Value;
                                }
                            }

                            // "N" formats with the current culture and two decimals. Example:
                            // postage values of 1.5, none and 2.25 add up to 3.75, shown as "3.75"
                            // or "3,75" depending on the locale.
                            Microsoft.Reporting.WinForms.ReportParameter parameterSumPostageString = new Microsoft.Reporting.WinForms.ReportParameter("SumPostageString", _sumPostage.ToString("N"));
                            _window.reportViewer1.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter[] { parameterColumnCategoryVisible, parameterColumnCityVisible, parameterColumnContactPersonVisible, parameterColumnCountryVisible, parameterColumnDistrictVisible, parameterColumnEntryDateVisible, parameterColumnFilingVisible, parameterColumnFirstNameVisible, parameterColumnFriendlyIDVisible, parameterColumnInternalDateVisible, parameterColumnLastNameVisible, parameterColumnMediumVisible, parameterColumnPostageVisible, parameterColumnPostalCodeVisible, parameterColumnPostmanVisible, parameterColumnProcessVisible, parameterColumnPropertyBoolean01Visible, parameterColumnPropertyBoolean02Visible, parameterColumnPropertyDate01Visible, parameterColumnPropertyDate02Visible, parameterColumnPropertyNumber01Visible, parameterColumnPropertyNumber02Visible, parameterColumnPropertyText01Visible, parameterColumnPropertyText02Visible, parameterColumnRecipientSenderVisible, parameterColumnRelatedFriendlyIDVisible, parameterColumnResubmissionVisible, parameterColumnResubmissionDateVisible, parameterColumnStreetVisible, parameterColumnSubjectVisible, parameterColumnTimeStampVisible, parameterDefaultCurrencySymbol, parameterEnableHyperlinks, parameterItemsCount, parameterResubmissionFalseSymbol, parameterResubmissionTrueSymbol, parameterTitleEntryDate, parameterTitleFiling, parameterTitleInternalDate, parameterTitleMailPropertyBoolean01, parameterTitleMailPropertyBoolean02, parameterTitleMailPropertyDate01, parameterTitleMailPropertyDate02, parameterTitleMailPropertyNumber01, parameterTitleMailPropertyNumber02, parameterTitleMailPropertyText01, parameterTitleMailPropertyText02, parameterTitleProcess, parameterSumPostageString, parameterUrl, parameterUser });
                            break;
                    }

                    // The report opens in print layout at 100 percent zoom.
                    _window.reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
                    _window.reportViewer1.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.Percent;
                    _window.reportViewer1.ZoomPercent = 100;

                    // The window is shown only after the definition, data source and all
                    // parameters are in place.
                    ShowWindowAsDialog(_window);
                }

                catch (Exception _e)
                {
                    // Closing here releases the report window that was created before the failure.
                    _window.Close();
                    TaskDialog.ShowError(Properties.Resources.MessageText037, string.Empty, _e, false);
                }
            }

            else
            {
                TaskDialog.ShowError(Properties.Resources.MessageUnexpectedError, string.Empty, new Exception(Properties.Resources.MessageUnexpectedError), false);
            }
        }

        /// <summary>
        /// Quit is available whenever the command's source is a WPF Control.
        /// </summary>
        public void mnuFileQuit_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (e.Source as Control != null);
        }

        public void mnuFileQuit_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Closes this mail list window.
            Close();
        }

        /// <summary>
        /// Switching to the sent list is disabled while the window already shows it.
        /// </summary>
        public void mnuFileSent_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WindowMode != WindowMailListMode.Sent;
        }

        public void mnuFileSent_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Setting WindowMode is the only action taken; whatever reloading follows is handled
            // by that property.
            WindowMode = WindowMailListMode.Sent;
        }

        public void mnuFilterRefresh_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Refresh is enabled whenever the command's source is a WPF Control.
            e.CanExecute = ((e.Source as Control) != null);
        }

        public void mnuFilterRefresh_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Refresh reruns the window's initialisation routine and passes along the command's
            // sender.
            WindowMailList_Init(sender);
        }

        public void mnuFilterReset_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Reset is enabled under the same rule as refresh: the command's source must be a
            // Control.
            e.CanExecute = ((e.Source as Control) != null);
        }

        #endregion Event handling methods
    }
}
