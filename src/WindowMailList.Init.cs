/*
 * Reloads the mail list grid from the filter panel. The filter controls are read into nullable
 * criteria, and MailDB.GetItems3 is queried with them for a DataTable. The table's default view is
 * bound to the grid, and each visible column gets a fresh binding and cell style. The selected
 * mail is then restored by ID, and the status bar count and postage totals are refreshed. The mail
 * ID captured before rebinding, the mode derived from WindowMode and the tab-stop flag shared by
 * the style lambdas all tie these steps together. Any exception resets the wait cursor and is
 * reported through TaskDialog.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Postbook.Configuration;
using Postbook.Definitions;

namespace Postbook
{
    /// <summary>
    /// Interaction logic for WindowMailList.xaml
    /// </summary>
    public partial class WindowMailList : Window
    {
        /// <summary>
        /// Safe to call repeatedly: every call replaces the grid's source and rebuilds each visible
        /// column's binding and style, so nothing from an earlier call is reused.
        /// </summary>
        public void WindowMailList_Init(object sender)
        {
            // The wait cursor is reset to Arrow both at the end of the try block and first thing
            // in the catch, so every exit from this method restores it.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // The selection is captured before ItemsSource is replaced so it can be found
                // again in the new rows. Position 0 of the row's ItemArray is read as the mail ID,
                // the same position the restore loop compares. The value stays 0 when nothing is
                // selected.
                int selectedMailID = 0;
                if (dataGrid1.SelectedIndex != -1)
                {
                    selectedMailID = Convert.ToInt32(((DataRowView)dataGrid1.SelectedItem).Row.ItemArray[0]);
                }

                // Only Inbox and Sent map to a Mode. Any other WindowMode leaves mode null and
                // throws below, and the catch turns that into an error dialog. After this check,
                // mode is one of those two values for the rest of the method.
                Mode? mode = null;
                switch (WindowMode)
                {
                    case WindowMailListMode.Inbox:
                        mode = Mode.Inbox;
                        break;
                    case WindowMailListMode.Sent:
                        mode = Mode.Sent;
                        break;
                }
                if (!mode.HasValue)
                {
                    throw new Exception();
                }

                UserMode? userMode = null;
                // When ReferToPerson is off, userMode stays null and no radio button is read. When
                // it is on, exactly one of the five user-mode buttons must be checked, or the
                // check below throws.
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (BoxFilter_radUserMode1.IsChecked.Value)
                        userMode = UserMode.Postman;
                    else if (BoxFilter_radUserMode2.IsChecked.Value)
                        userMode = UserMode.RecipientSender;
                    else if (BoxFilter_radUserMode3.IsChecked.Value)
                        userMode = UserMode.CopyRecipient;
                    else if (BoxFilter_radUserMode4.IsChecked.Value)
                        userMode = UserMode.Redirector;
                    else if (BoxFilter_radUserMode5.IsChecked.Value)
                        userMode = UserMode.AdvancedView;

                    if (!userMode.HasValue)
                    {
                        throw new Exception();
                    }
                }

                // The agency person ID is taken from the user configuration only when
                // ReferToPerson is on. It is passed to the list query and to both postage sums.
                int? agencyPersonID = null;
                if (GlobalConfiguration.ReferToPerson)
                {
                    agencyPersonID = UserConfiguration.AgencyPersonID;
                }

                // If neither the external nor the internal button is checked, isInternal stays
                // null.
                Internal? isInternal = null;
                if (BoxFilter_radInternal2.IsChecked.Value)
                    isInternal = Internal.External;
                else if (BoxFilter_radInternal3.IsChecked.Value)
                    isInternal = Internal.Internal;

                int? categoryID = null;
                // An empty SelectedValue leaves the criterion null. Any other value is converted
                // to the numeric type the query takes, and a value that cannot be converted throws
                // into the catch. The medium combo below follows the same rule.
                if (BoxFilter_cboCategory.SelectedValue.ToString() != string.Empty)
                {
                    categoryID = Convert.ToInt32(BoxFilter_cboCategory.SelectedValue);
                }

                short? priority = null;
                if (BoxFilter_cboPriority.SelectedValue.ToString() != string.Empty)
                {
                    priority = Convert.ToInt16(BoxFilter_cboPriority.SelectedValue);
                }

                // Strip the longest leading part of the configured prefix from the entered ID
                string prefix = string.Empty;
                // The prefix comes from the window mode. Because mode was already checked, one of
                // these two branches always runs.
                if (WindowMode == WindowMailListMode.Inbox)
                    prefix = GlobalConfiguration.PrefixInboxID;
                else if (WindowMode == WindowMailListMode.Sent)
                    prefix = GlobalConfiguration.PrefixSentID;

                // Only the typed text is upper-cased, and the == comparison below is ordinal.
                // Whatever is left after stripping is passed to the query as the friendly ID.
                string friendlyID = BoxFilter_txtFriendlyID.Text.ToUpper();
                // Worked example with the prefix "EA": "ea5" becomes "EA5" and matches at length
                // 2, leaving "5". "e5" fails at length 2 ("E5" is not "EA") but matches "E" at
                // length 1, also leaving "5". With an empty prefix the loop body never runs.
                for (int length = prefix.Length; length > 0; length--)
                {
                    string part = prefix.Substring(0, length);
                    // The length guard keeps Substring from throwing ArgumentOutOfRangeException
                    // when the entry is shorter than the prefix part being tried.
                    if (friendlyID.Length >= length && friendlyID.Substring(0, length) == part)
                    {
                        friendlyID = friendlyID.Substring(length);
                        break;
                    }
                }

                int? mediumID = null;
                if (BoxFilter_cboMedium.SelectedValue.ToString() != string.Empty)
                {
                    mediumID = Convert.ToInt32(BoxFilter_cboMedium.SelectedValue);
                }

                // Non-empty values in the boolean combos must be accepted by Convert.ToBoolean,
                // for example a bool or the strings "True"/"False". Anything else throws a
                // FormatException into the catch.
                bool? propertyBoolean01 = null;
                if (BoxFilter_cboPropertyBoolean01.SelectedValue.ToString() != string.Empty)
                {
                    propertyBoolean01 = Convert.ToBoolean(BoxFilter_cboPropertyBoolean01.SelectedValue);
                }

                bool? propertyBoolean02 = null;
                if (BoxFilter_cboPropertyBoolean02.SelectedValue.ToString() != string.Empty)
                {
                    propertyBoolean02 = Convert.ToBoolean(BoxFilter_cboPropertyBoolean02.SelectedValue);
                }

                string propertyText01 = string.Empty;
                // A text property only takes part in filtering when it is both enabled and
                // searchable. Otherwise, or for an input mode other than the two handled, an empty
                // string is passed.
                if (GlobalConfiguration.EnableMailPropertyText01 && GlobalConfiguration.IsSearchableMailPropertyText01)
                {
                    switch (GlobalConfiguration.InputModeMailPropertyText01)
                    {
                        case InputMode.TextBox:
                            propertyText01 = BoxFilter_txtPropertyText01.Text;
                            break;
                        case InputMode.DropDownList:
                            propertyText01 = BoxFilter_cboPropertyText01.SelectedValue.ToString();
                            break;
                    }
                }

                string propertyText02 = string.Empty;
                if (GlobalConfiguration.EnableMailPropertyText02 && GlobalConfiguration.IsSearchableMailPropertyText02)
                {
                    switch (GlobalConfiguration.InputModeMailPropertyText02)
                    {
                        case InputMode.TextBox:
                            propertyText02 = BoxFilter_txtPropertyText02.Text;
                            break;
                        case InputMode.DropDownList:
                            propertyText02 = BoxFilter_cboPropertyText02.SelectedValue.ToString();
                            break;
                    }
                }

                // By default only online items are listed. The auto-archiving box widens this to
                // online and archived items, and the same status is reused for the filtered
                // postage sum.
                MailDB.ListStatus listStatus = MailDB.ListStatus.OnlineItems;
                if (BoxFilter_chkAutoArchiving.IsChecked.Value)
                {
                    listStatus = MailDB.ListStatus.OnlineAndArchivedItems;
                }

                // If no sort button is checked, sortCriterion stays null and is passed on as null.
                MailDB.SortCriterion? sortCriterion = null;
                if (BoxFilter_radSort1.IsChecked.Value)
                    sortCriterion = MailDB.SortCriterion.InboxSentID;
                else if (BoxFilter_radSort2.IsChecked.Value)
                    sortCriterion = MailDB.SortCriterion.RecipientSender;
                else if (BoxFilter_radSort3.IsChecked.Value)
                    sortCriterion = MailDB.SortCriterion.EntryDate;
                else if (BoxFilter_radSort4.IsChecked.Value)
                    sortCriterion = MailDB.SortCriterion.LastName;
                else if (BoxFilter_radSort5.IsChecked.Value)
                    sortCriterion = MailDB.SortCriterion.ResubmissionDate;

                // Each flag mirrors whether the matching grid column is visible, so the query is
                // told which optional columns the grid will display. MAILID, INBOXSENTID,
                // ENTRYDATE, LASTNAME, PERSON2, RESUBMISSIONDATE, PDATE01 and PDATE02 have no flag
                // here. A new optional column needs both a flag here and a binding below.
                GetItems3ColumnInfo columnInfo = new GetItems3ColumnInfo();
                columnInfo.DOCUMENTS_COUNT = dataGrid1_colDocuments.Visibility == Visibility.Visible;
                columnInfo.COPY_RECIPIENTS_COUNT = dataGrid1_colCopyRecipients.Visibility == Visibility.Visible;
                columnInfo.MEDIUMCODE = dataGrid1_colMedium.Visibility == Visibility.Visible;
                columnInfo.CATEGORYCODE = dataGrid1_colCategory.Visibility == Visibility.Visible;
                columnInfo.REL_INBOXSENTID = dataGrid1_colRelatedFriendlyID.Visibility == Visibility.Visible;
                columnInfo.FIRSTNAME = dataGrid1_colFirstName.Visibility == Visibility.Visible;
                columnInfo.CONTACTPERSON = dataGrid1_colContactPerson.Visibility == Visibility.Visible;
                columnInfo.STREET = dataGrid1_colStreet.Visibility == Visibility.Visible;
                columnInfo.DISTRICT = dataGrid1_colDistrict.Visibility == Visibility.Visible;
                columnInfo.POSTALCODE = dataGrid1_colPostalCode.Visibility == Visibility.Visible;
                columnInfo.CITY = dataGrid1_colCity.Visibility == Visibility.Visible;
                columnInfo.COUNTRY = dataGrid1_colCountry.Visibility == Visibility.Visible;
                columnInfo.SUBJECT = dataGrid1_colSubject.Visibility == Visibility.Visible;
                columnInfo.INTERNALDATE = dataGrid1_colInternalDate.Visibility == Visibility.Visible;
                columnInfo.FILING = dataGrid1_colFiling.Visibility == Visibility.Visible;
                columnInfo.PROCESS = dataGrid1_colProcess.Visibility == Visibility.Visible;
                columnInfo.POSTAGE = dataGrid1_colPostage.Visibility == Visibility.Visible;
                columnInfo.RESUBMISSION = dataGrid1_colResubmission.Visibility == Visibility.Visible;
                columnInfo.PBOOL01 = dataGrid1_colPropertyBoolean01.Visibility == Visibility.Visible;
                columnInfo.PBOOL02 = dataGrid1_colPropertyBoolean02.Visibility == Visibility.Visible;
                columnInfo.PNUM01 = dataGrid1_colPropertyNumber01.Visibility == Visibility.Visible;
                columnInfo.PNUM02 = dataGrid1_colPropertyNumber02.Visibility == Visibility.Visible;
                columnInfo.PTEXT01 = dataGrid1_colPropertyText01.Visibility == Visibility.Visible;
                columnInfo.PTEXT02 = dataGrid1_colPropertyText02.Visibility == Visibility.Visible;
                columnInfo.PERSON1 = dataGrid1_colPostman.Visibility == Visibility.Visible;
                columnInfo.TIME_STAMP = dataGrid1_colTimeStamp.Visibility == Visibility.Visible;

                // The arguments are positional and must follow GetItems3's parameter order.
                // ItemsMax is also compared with the row count below to decide whether the count
                // label gets a trailing plus.
                DataTable items = MailDB.GetItems3(
                    mode.Value, userMode, agencyPersonID, isInternal, categoryID, priority, friendlyID,
                    BoxFilter_txtSearchPhrase.Text, BoxFilter_chkExtendedSearch.IsChecked.Value, mediumID,
                    BoxFilter_dpEntryDateFrom.SelectedDate, BoxFilter_dpEntryDateTo.SelectedDate,
                    BoxFilter_chkResubmission.IsChecked.Value, propertyBoolean01, propertyBoolean02,
                    propertyText01, propertyText02, listStatus, sortCriterion,
                    BoxFilter_chkOrderDesc.IsChecked.Value, GlobalConfiguration.ItemsMax, columnInfo);

                dataGrid1.DataContext = items;
                // The view comes from DefaultView, so each item is a DataRowView. The
                // selection-restore loop casts to that type.
                dataGrid1.ItemsSource = items.DefaultView;

                // Only the first visible column is reachable by tab
                bool tabStopAssigned = false;
                // Each call builds a new style based on the application's implicit DataGridCell
                // style. The first call only sets the flag; every later call adds IsTabStop=false.
                // The tab stop therefore goes to whichever visible column is styled first in the
                // call sequence below, so reordering these calls moves it.
                Func<Style> createCellStyle = () =>
                {
                    Style cellStyle = new Style(typeof(DataGridCell));
                    cellStyle.BasedOn = (Style)Application.Current.FindResource(typeof(DataGridCell));
                    if (!tabStopAssigned)
                        tabStopAssigned = true;
                    else
                        cellStyle.Setters.Add(new Setter(KeyboardNavigation.IsTabStopProperty, false));
                    return cellStyle;
                };
                // Hidden columns return before createCellStyle runs, so they never use up the
                // single tab stop. For visible columns, the same Binding, with its converter or
                // format, drives both the cell content and its tooltip.
                Action<DataGridBoundColumn, Binding> bindColumn = (column, binding) =>
                {
                    if (column.Visibility != Visibility.Visible)
                        return;
                    Style cellStyle = createCellStyle();
                    cellStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, binding));
                    column.Binding = binding;
                    column.CellStyle = cellStyle;
                };

                // The mail ID column is bound whatever its visibility and keeps its existing cell
                // style, so it takes no part in tab-stop assignment.
                dataGrid1_colMailID.Binding = new Binding("MAILID");

                if (dataGrid1_colDocuments.Visibility == Visibility.Visible)
                {
                    // The document count is shown through a symbol converter. Unlike the
                    // bindColumn path, this column gets no tooltip.
                    Binding documentsBinding = new Binding("DOCUMENTS_COUNT") { Converter = new Int32ToDocumentsSymbolConverter() };
                    Style documentsStyle = createCellStyle();
                    dataGrid1_colDocuments.Binding = documentsBinding;
                    dataGrid1_colDocuments.CellStyle = documentsStyle;
                }

                if (dataGrid1_colCopyRecipients.Visibility == Visibility.Visible)
                {
                    // The cell shows a symbol derived from COPY_RECIPIENTS_COUNT, while the
                    // tooltip binds MAILID through Int32ToCopyRecipientsTextConverter.
                    Binding copyRecipientsBinding = new Binding("COPY_RECIPIENTS_COUNT") { Converter = new Int32ToCopyRecipientsSymbolConverter() };
                    Binding copyRecipientsTextBinding = new Binding("MAILID") { Converter = new Int32ToCopyRecipientsTextConverter() };
                    Style copyRecipientsStyle = createCellStyle();
                    copyRecipientsStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, copyRecipientsTextBinding));
                    dataGrid1_colCopyRecipients.Binding = copyRecipientsBinding;
                    dataGrid1_colCopyRecipients.CellStyle = copyRecipientsStyle;
                }

                bindColumn(dataGrid1_colMedium, new Binding("MEDIUMCODE"));
                bindColumn(dataGrid1_colCategory, new Binding("CATEGORYCODE"));

                if (dataGrid1_colFriendlyID.Visibility == Visibility.Visible)
                {
                    Binding friendlyIDBinding = null;
                    // Since mode is Inbox or Sent, one converter is always chosen and the binding
                    // is never null here.
                    if (mode == Mode.Inbox)
                        friendlyIDBinding = new Binding("INBOXSENTID") { Converter = new Int32ToInboxIDConverter() };
                    else if (mode == Mode.Sent)
                        friendlyIDBinding = new Binding("INBOXSENTID") { Converter = new Int32ToSentIDConverter() };

                    Style friendlyIDStyle = createCellStyle();
                    friendlyIDStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, friendlyIDBinding));

                    Color? accentColor = null;
                    if (mode == Mode.Inbox)
                        accentColor = Common.GetInboxAccentColor();
                    else if (mode == Mode.Sent)
                        accentColor = Common.GetSentAccentColor();

                    // With an accent color, the trigger paints the background only while the cell
                    // is not selected, so the selection highlight still shows on selected rows.
                    // Without one, the cell keeps the base style's background.
                    if (accentColor.HasValue)
                    {
                        Trigger notSelectedTrigger = new Trigger();
                        notSelectedTrigger.Property = DataGridCell.IsSelectedProperty;
                        notSelectedTrigger.Value = false;
                        notSelectedTrigger.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(accentColor.Value)));
                        friendlyIDStyle.Triggers.Add(notSelectedTrigger);
                    }

                    dataGrid1_colFriendlyID.Binding = friendlyIDBinding;
                    dataGrid1_colFriendlyID.CellStyle = friendlyIDStyle;
                }

                // The related ID uses the converter opposite to the row's own ID: inbox rows show
                // sent-style IDs and sent rows show inbox-style IDs. The binding is built even
                // when the column is hidden, but bindColumn then discards it.
                Binding relatedFriendlyIDBinding = null;
                if (mode == Mode.Inbox)
                    relatedFriendlyIDBinding = new Binding("REL_INBOXSENTID") { Converter = new Int32ToSentIDConverter() };
                else if (mode == Mode.Sent)
                    relatedFriendlyIDBinding = new Binding("REL_INBOXSENTID") { Converter = new Int32ToInboxIDConverter() };
                bindColumn(dataGrid1_colRelatedFriendlyID, relatedFriendlyIDBinding);

                // Date columns use the "d" short-date pattern of the culture the binding formats
                // with.
                bindColumn(dataGrid1_colEntryDate, new Binding("ENTRYDATE") { StringFormat = "d" });
                bindColumn(dataGrid1_colLastName, new Binding("LASTNAME"));
                bindColumn(dataGrid1_colFirstName, new Binding("FIRSTNAME"));
                bindColumn(dataGrid1_colContactPerson, new Binding("CONTACTPERSON"));
                bindColumn(dataGrid1_colStreet, new Binding("STREET"));
                bindColumn(dataGrid1_colDistrict, new Binding("DISTRICT"));
                bindColumn(dataGrid1_colPostalCode, new Binding("POSTALCODE"));
                bindColumn(dataGrid1_colCity, new Binding("CITY"));
                bindColumn(dataGrid1_colCountry, new Binding("COUNTRY"));
                bindColumn(dataGrid1_colSubject, new Binding("SUBJECT"));
                bindColumn(dataGrid1_colInternalDate, new Binding("INTERNALDATE") { StringFormat = "d" });
                bindColumn(dataGrid1_colFiling, new Binding("FILING"));
                bindColumn(dataGrid1_colProcess, new Binding("PROCESS"));
                // The custom format prints at least one integer digit, exactly two decimals and no
                // group separators, followed by a space and the configured symbol. For example,
                // 1.5 prints as "1.50 " plus the symbol, and 0 as "0.00 " plus the symbol.
                bindColumn(dataGrid1_colPostage, new Binding("POSTAGE") { StringFormat = "###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol });
                bindColumn(dataGrid1_colResubmission, new Binding("RESUBMISSION") { Converter = new BoolToResubmissionSymbolConverter() });
                bindColumn(dataGrid1_colResubmissionDate, new Binding("RESUBMISSIONDATE") { StringFormat = "d" });
                bindColumn(dataGrid1_colPropertyBoolean01, new Binding("PBOOL01") { Converter = new BoolToYesNoConverter() });
                bindColumn(dataGrid1_colPropertyBoolean02, new Binding("PBOOL02") { Converter = new BoolToYesNoConverter() });
                bindColumn(dataGrid1_colPropertyDate01, new Binding("PDATE01") { StringFormat = "d" });
                bindColumn(dataGrid1_colPropertyDate02, new Binding("PDATE02") { StringFormat = "d" });
                bindColumn(dataGrid1_colPropertyNumber01, new Binding("PNUM01"));
                bindColumn(dataGrid1_colPropertyNumber02, new Binding("PNUM02"));
                bindColumn(dataGrid1_colPropertyText01, new Binding("PTEXT01"));
                bindColumn(dataGrid1_colPropertyText02, new Binding("PTEXT02"));
                bindColumn(dataGrid1_colPostman, new Binding("PERSON1"));
                bindColumn(dataGrid1_colRecipientSender, new Binding("PERSON2"));
                bindColumn(dataGrid1_colTimeStamp, new Binding("TIME_STAMP") { Converter = new DateTimeToStringConverter() });

                // The rows are scanned for the remembered mail ID, again reading position 0 of
                // each row's ItemArray, and the first match is selected.
                if (dataGrid1.Items.Count > 0)
                {
                    for (int i = 0; i < dataGrid1.Items.Count; i++)
                    {
                        if (Convert.ToInt32(((DataRowView)dataGrid1.Items[i]).Row.ItemArray[0]) == selectedMailID)
                        {
                            dataGrid1.SelectedIndex = i;
                            break;
                        }
                    }
                    // Fallback when the loop left no selection: ascending order selects the last
                    // row and descending order selects the first.
                    if (dataGrid1.SelectedIndex == -1)
                    {
                        if (!BoxFilter_chkOrderDesc.IsChecked.Value)
                            dataGrid1.SelectedIndex = dataGrid1.Items.Count - 1;
                        else
                            dataGrid1.SelectedIndex = 0;
                    }
                    // UpdateLayout forces a layout pass over the newly bound rows before the
                    // view's current item is synced to the selection and the row is scrolled into
                    // view.
                    dataGrid1.UpdateLayout();
                    dataGrid1.Items.MoveCurrentTo(dataGrid1.SelectedItem);
                    dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
                    // Switch_Menu2 is passed true only when the list has at least one row.
                    Switch_Menu2(true);
                }
                else
                {
                    Switch_Menu2(false);
                }

                // A trailing "+" marks a count that reached the limit, and -1 disables this check.
                // For example, with ItemsMax 500, 500 rows show "500+" and 499 rows show "499".
                if (GlobalConfiguration.ItemsMax != -1 && dataGrid1.Items.Count == GlobalConfiguration.ItemsMax)
                    statusBar1_itemsCount.Content = "Einträge: " + dataGrid1.Items.Count.ToString() + "+";
                else
                    statusBar1_itemsCount.Content = "Einträge: " + dataGrid1.Items.Count.ToString();

                // Shown only in Sent mode with the postage calculator on. The sum uses the same
                // filters as the list but receives no mode, sort, item limit or column info.
                if (GlobalConfiguration.EnablePostageCalculator && WindowMode == WindowMailListMode.Sent)
                {
                    double sumPostage = MailDB.GetSumPostage(
                        userMode, agencyPersonID, isInternal, categoryID, priority, friendlyID,
                        BoxFilter_txtSearchPhrase.Text, BoxFilter_chkExtendedSearch.IsChecked.Value, mediumID,
                        BoxFilter_dpEntryDateFrom.SelectedDate, BoxFilter_dpEntryDateTo.SelectedDate,
                        BoxFilter_chkResubmission.IsChecked.Value, propertyBoolean01, propertyBoolean02,
                        propertyText01, propertyText02, listStatus);
                    statusBar1_separatorPostage.Visibility = Visibility.Visible;
                    // "N" formats the sum with the current culture's number pattern, including
                    // group separators.
                    statusBar1_postage.Content = "Summe Porto: " + sumPostage.ToString("N") + " " + GlobalConfiguration.DefaultCurrencySymbol;
                    statusBar1_postage.Visibility = Visibility.Visible;
                }
                else
                {
                    statusBar1_separatorPostage.Visibility = Visibility.Collapsed;
                    statusBar1_postage.Visibility = Visibility.Collapsed;
                }

                // The cash status does not depend on the window mode or the filters. It is the
                // total of all cash charges minus postage over all items, queried with empty or
                // null filters and ListStatus.AllItems. For example, charges of 100.00 and postage
                // of 37.50 show 62.50.
                if (GlobalConfiguration.EnablePostageCalculator)
                {
                    double sumCashCharge = PostageCashChargeDB.GetSumPostageCashCharge();
                    // Under ReferToPerson the total uses AdvancedView, while agencyPersonID is
                    // still passed as read above.
                    UserMode? allUsersMode = null;
                    if (GlobalConfiguration.ReferToPerson)
                    {
                        allUsersMode = UserMode.AdvancedView;
                    }
                    double sumAllPostage = MailDB.GetSumPostage(
                        allUsersMode, agencyPersonID, null, null, null, string.Empty, string.Empty, false, null,
                        null, null, false, null, null, string.Empty, string.Empty, MailDB.ListStatus.AllItems);
                    statusBar1_separatorPostageCashStatus.Visibility = Visibility.Visible;
                    statusBar1_postageCashStatus.Content = "Status Portokasse: " + (sumCashCharge - sumAllPostage).ToString("N") + " " + GlobalConfiguration.DefaultCurrencySymbol;
                    statusBar1_postageCashStatus.Visibility = Visibility.Visible;
                }
                else
                {
                    statusBar1_separatorPostageCashStatus.Visibility = Visibility.Collapsed;
                    statusBar1_postageCashStatus.Visibility = Visibility.Collapsed;
                }

                // This resets the cursor on success; the catch resets it on failure.
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            catch (Exception ex)
            {
                // The cursor is reset before the dialog opens. Work already done stays as it is,
                // for example a new ItemsSource when a later step threw.
                Mouse.OverrideCursor = Cursors.Arrow;
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }
    }
}
