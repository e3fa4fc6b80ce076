/*
 * Backs a WPF mail list window with filter combo boxes, grid column handling, a user-switching
 * menu and the handlers for the Extras and File commands. Each filter combo is rebuilt from a
 * database list behind a leading empty-tagged entry, with RefreshOnChange detached while it is
 * rebuilt. Column order and visibility are kept in one ColumnInfo list per WindowMode (Inbox or
 * Sent), and check marks in the column menus are matched to grid columns through shared name
 * suffixes. Each command has a CanExecute handler, mostly gated by GlobalConfiguration or
 * UserConfiguration flags, and an Executed handler that starts a shell URL, runs archiving, or
 * opens a dialog owned by this window. Several handlers end by calling WindowMailList_Init to
 * reload the window.
 */
namespace Postbook
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Microsoft.Win32;
    using Microsoft.Maps.MapControl.WPF;
    using Postbook.Configuration;
    using Postbook.Definitions;
    using ResourceDialog = Postbook.Properties.Resources;

    public partial class WindowMailList : Window, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Rebuilds the category filter list: a leading "no selection" entry whose Tag is empty,
        /// then one entry per CategoryDB item, with the item's ID as Tag.
        /// </summary>
        public void BoxFilter_cboCategory_Init()
        {
            // RefreshOnChange is detached first so that Clear and the SelectedValue reset below do
            // not trigger refreshes. The -= / += pair also keeps the handler attached once, even
            // when this method runs again.
            BoxFilter_cboCategory.SelectionChanged -= new SelectionChangedEventHandler(RefreshOnChange);
            BoxFilter_cboCategory.Items.Clear();

            ComboBoxItem itemDefault = new ComboBoxItem();
            itemDefault.Content = ResourceDialog.TextNoSelection;
            // An empty Tag marks the entry that stands for "no filter". Database entries carry
            // their ID instead.
            itemDefault.Tag = string.Empty;
            BoxFilter_cboCategory.Items.Add(itemDefault);			

            foreach (var item in CategoryDB.GetItems())
            {
                ComboBoxItem i = new ComboBoxItem();
                i.Content = item.DisplayString;
                i.Tag = item.ID;
                BoxFilter_cboCategory.Items.Add(i);
            }

            // Aims the selection at the entry whose value is an empty string. This is the leading
            // default entry when the combo reads its values from Tag.
            BoxFilter_cboCategory.SelectedValue = string.Empty;
            BoxFilter_cboCategory.SelectionChanged += new SelectionChangedEventHandler(RefreshOnChange);
        }

        /// <summary>
        /// Same build pattern as the category combo, fed from MediumDB. Tags are medium IDs, and
        /// the leading entry has an empty Tag.
        /// </summary>
        public void BoxFilter_cboMedium_Init()
        {
            BoxFilter_cboMedium.SelectionChanged -= new SelectionChangedEventHandler(RefreshOnChange);
            BoxFilter_cboMedium.Items.Clear();

            ComboBoxItem itemDefault = new ComboBoxItem();
            itemDefault.Content = ResourceDialog.TextNoSelection;
            itemDefault.Tag = string.Empty;
            BoxFilter_cboMedium.Items.Add(itemDefault);

            foreach (var item in MediumDB.GetItems())
            {
                ComboBoxItem i = new ComboBoxItem();
                i.Content = item.DisplayString;
                i.Tag = item.ID;
                BoxFilter_cboMedium.Items.Add(i);
            }

            BoxFilter_cboMedium.SelectedValue = string.Empty;
            BoxFilter_cboMedium.SelectionChanged += new SelectionChangedEventHandler(RefreshOnChange);
        }

        /// <summary>
        /// Unlike the category and medium combos, both Content and Tag hold the preset text itself,
        /// so the selected value is the text, not an ID. Presets are read under the key
        /// "MailPropertyText01".
        /// </summary>
        public void BoxFilter_cboPropertyText01_Init()
        {
            BoxFilter_cboPropertyText01.SelectionChanged -= new SelectionChangedEventHandler(RefreshOnChange);
            BoxFilter_cboPropertyText01.Items.Clear();

            ComboBoxItem itemDefault = new ComboBoxItem();
            itemDefault.Content = ResourceDialog.TextNoSelection;
            itemDefault.Tag = string.Empty;
            BoxFilter_cboPropertyText01.Items.Add(itemDefault);

            foreach (var item in PresetValueDB.GetItems("MailPropertyText01"))
            {
                ComboBoxItem i = new ComboBoxItem();
                i.Content = item.StringValue;
                i.Tag = item.StringValue;
                BoxFilter_cboPropertyText01.Items.Add(i);
            }

            BoxFilter_cboPropertyText01.SelectedValue = string.Empty;
            BoxFilter_cboPropertyText01.SelectionChanged += new SelectionChangedEventHandler(RefreshOnChange);
        }

        /// <summary>
        /// Same as the PropertyText01 combo, but it reads the presets stored under
        /// "MailPropertyText02".
        /// </summary>
        public void BoxFilter_cboPropertyText02_Init()
        {
            BoxFilter_cboPropertyText02.SelectionChanged -= new SelectionChangedEventHandler(RefreshOnChange);
            BoxFilter_cboPropertyText02.Items.Clear();

            ComboBoxItem itemDefault = new ComboBoxItem();
            itemDefault.Content = ResourceDialog.TextNoSelection;
            itemDefault.Tag = string.Empty;
            BoxFilter_cboPropertyText02.Items.Add(itemDefault);

            foreach (var item in PresetValueDB.GetItems("MailPropertyText02"))
            {
                ComboBoxItem i = new ComboBoxItem();
                i.Content = item.StringValue;
                i.Tag = item.StringValue;
                BoxFilter_cboPropertyText02.Items.Add(i);
            }

            BoxFilter_cboPropertyText02.SelectedValue = string.Empty;
            BoxFilter_cboPropertyText02.SelectionChanged += new SelectionChangedEventHandler(RefreshOnChange);
        }

        /// <summary>
        /// Refreshes only when the picked date differs from the value cached at the last event. For
        /// example, going from null to a date, or from one date to another, triggers a refresh,
        /// while an event that reports the same date does not.
        /// </summary>
        private void BoxFilter_dpEntryDateFrom_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.boxFilter_dpEntryDateFromSelectedDate != BoxFilter_dpEntryDateFrom.SelectedDate)
            {
                RefreshOnChange(sender);
            }
            // The cache is updated on every event, whether or not a refresh ran, so the next
            // comparison is always against the latest value.
            this.boxFilter_dpEntryDateFromSelectedDate = BoxFilter_dpEntryDateFrom.SelectedDate;
        }

        private void BoxFilter_dpEntryDateTo_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.boxFilter_dpEntryDateToSelectedDate != BoxFilter_dpEntryDateTo.SelectedDate)
            {
                RefreshOnChange(sender);
            }
            this.boxFilter_dpEntryDateToSelectedDate = BoxFilter_dpEntryDateTo.SelectedDate;
        }

        /// <summary>
        /// When a context menu opens, work on its separators is queued at Loaded priority so it
        /// runs after the menu's visual tree is built. Run immediately, the separators could still
        /// have no visual children.
        /// </summary>
        protected void BugfixingSeparators_OnContextMenuOpened(object sender, RoutedEventArgs e)
        {
            var menu = e.Source as ContextMenu;
            if (menu != null)
            {
                this.Dispatcher.BeginInvoke(new Action<ItemCollection>(this.BugfixingSeparators_SetGridMargin), DispatcherPriority.Loaded, menu.Items);
            }
        }

        /// <summary>
        /// Same deferred pass as for context menus, applied to a submenu's own items when it opens.
        /// </summary>
        protected void BugfixingSeparators_OnSubMenuOpened(object sender, RoutedEventArgs e)
        {
            var menu = e.Source as MenuItem;
            if (menu != null)
            {
                this.Dispatcher.BeginInvoke(new Action<ItemCollection>(this.BugfixingSeparators_SetGridMargin), DispatcherPriority.Loaded, menu.Items);
            }
        }

        /// <summary>
        /// For every Separator that has a visual child Grid at index 0, sets that Grid's margin to
        /// zero. Non-separator items, and separators whose template has not produced a Grid yet,
        /// are skipped.
        /// </summary>
        private void BugfixingSeparators_SetGridMargin(ItemCollection items)
        {
            foreach (var item in items)
            {
                var separator = item as Separator;
                if (separator != null && VisualTreeHelper.GetChildrenCount(separator) > 0)
                {
                    var grid = VisualTreeHelper.GetChild(separator, 0) as Grid;
                    if (grid != null)
                    {
                        grid.Margin = new Thickness(0);
                    }
                }
            }
        }

        /// <summary>
        /// After the user drags a column, captures the grid's current layout into the list for the
        /// active mode. The other mode's saved layout is untouched.
        /// </summary>
        private void dataGrid1_ColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            switch (this.WindowMode)
            {
                case WindowMailListMode.Inbox:
                    this.dataGrid1_columnInfosInbox = Common.GetColumnInfo(this.dataGrid1);
                    break;

                case WindowMailListMode.Sent:
                    this.dataGrid1_columnInfosSent = Common.GetColumnInfo(this.dataGrid1);
                    break;
            }
        }

        /// <summary>
        /// Default layout: each entry gives a column name, its display index (0 to 33 in order) and
        /// whether it starts visible. The recipient/sender column is visible only when
        /// GlobalConfiguration.ReferToPerson is set. All names start with "col", which
        /// dataGrid1_SetColumnInfo strips to find matching menu items.
        /// </summary>
        private List<ColumnInfo> dataGrid1_GetDefaultColumnInfos(WindowMailListMode WindowMailListMode)
        {
            return new List<ColumnInfo>()
            {
                new ColumnInfo("colMailID", 0, false),
                new ColumnInfo("colDocuments", 1, true),
                new ColumnInfo("colCopyRecipients", 2, false),
                new ColumnInfo("colMedium", 3, true),
                new ColumnInfo("colCategory", 4, true),
                new ColumnInfo("colFriendlyID", 5, true),
                new ColumnInfo("colRelatedFriendlyID", 6, true),
                new ColumnInfo("colEntryDate", 7, true),
                new ColumnInfo("colLastName", 8, true),
                new ColumnInfo("colFirstName", 9, true),
                new ColumnInfo("colContactPerson", 10, false),
                new ColumnInfo("colStreet", 11, false),
                new ColumnInfo("colDistrict", 12, false),
                new ColumnInfo("colPostalCode", 13, true),
                new ColumnInfo("colCity", 14, true),
                new ColumnInfo("colCountry", 15, false),
                new ColumnInfo("colSubject", 16, true),
                new ColumnInfo("colInternalDate", 17, false),
                new ColumnInfo("colFiling", 18, false),
                new ColumnInfo("colProcess", 19, false),
                new ColumnInfo("colPostage", 20, false),
                new ColumnInfo("colResubmission", 21, true),
                new ColumnInfo("colResubmissionDate", 22, true),
                new ColumnInfo("colPropertyBoolean01", 23, false),
                new ColumnInfo("colPropertyBoolean02", 24, false),
                new ColumnInfo("colPropertyDate01", 25, false),
                new ColumnInfo("colPropertyDate02", 26, false),
                new ColumnInfo("colPropertyNumber01", 27, false),
                new ColumnInfo("colPropertyNumber02", 28, false),
                new ColumnInfo("colPropertyText01", 29, false),
                new ColumnInfo("colPropertyText02", 30, false),
                new ColumnInfo("colPostman", 31, false),
                new ColumnInfo("colRecipientSender", 32, GlobalConfiguration.ReferToPerson),
                new ColumnInfo("colTimeStamp", 33, false
            )};
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element until it finds a DataGridRow. A
        /// right-click on a header or on empty grid space finds none and returns without changing
        /// focus.
        /// </summary>
        private void dataGrid1_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject source = null;
            try
            {
                source = (DependencyObject)e.OriginalSource;
                while ((source != null) && (!(source is DataGridRow)))
                {
                    source = VisualTreeHelper.GetParent(source);
                }
                if (source == null)
                {
                    return;
                }
                // Focuses the grid first, then makes the clicked row its own focus scope and
                // focused element, so logical focus sits on the row under the pointer. Any
                // exception during the walk or focusing is shown through TaskDialog.ShowError
                // instead of being thrown further.
                this.dataGrid1.Focus();
                if (source is DataGridRow)
                {
                    DataGridRow row = source as DataGridRow;
                    FocusManager.SetIsFocusScope(row, true);
                    FocusManager.SetFocusedElement(row, row);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Applies the stored layout for the active mode to the grid, then syncs the column menu
        /// check marks with it.
        /// </summary>
        private void dataGrid1_SetColumnInfo()
        {
            switch (this.WindowMode)
            {
                case WindowMailListMode.Inbox:
                    Common.SetColumnInfo(this.dataGrid1, this.dataGrid1_columnInfosInbox);
                    foreach (var item in this.dataGrid1_columnInfosInbox)
                    {
                        // Menu names are built from the column name minus its "col" prefix. For
                        // example, "colSubject" becomes "menu1_inboxColumnsSubject". Columns
                        // without a matching named element give null and are skipped.
                        var m = (MenuItem)this.FindName("menu1_inboxColumns" + item.Name.Substring(3));
                        if (m != null)
                        {
                            m.IsChecked = item.Visible;
                        }
                    }
                    break;

                case WindowMailListMode.Sent:
                    Common.SetColumnInfo(this.dataGrid1, this.dataGrid1_columnInfosSent);
                    foreach (var item in this.dataGrid1_columnInfosSent)
                    {
                        var m = (MenuItem)this.FindName("menu1_sentColumns" + item.Name.Substring(3));
                        if (m != null)
                        {
                            m.IsChecked = item.Visible;
                        }
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Counts only columns that are exactly Visible. Hidden and Collapsed columns are both left
        /// out.
        /// </summary>
        private int dataGrid1_VisibleColumnsCount()
        {
            int i = 0;
            foreach (var c in this.dataGrid1.Columns)
            {
                if (c.Visibility == System.Windows.Visibility.Visible)
                {
                    i += 1;
                }
            }
            return i;
        }

        /// <summary>
        /// A left double-click on a row runs the mode's view command. Other buttons, or senders
        /// that are not rows, do nothing.
        /// </summary>
        private void dataGrid1Row_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if ((e.ChangedButton == MouseButton.Left) && (sender is DataGridRow))
                {
                    switch (this.WindowMode)
                    {
                        case WindowMailListMode.Inbox:
                            // Execute is given no target, so the routed command starts from the
                            // element that has keyboard focus.
                            WindowMailList.routedCommandInboxView.Execute(null, null);
                            break;

                        case WindowMailListMode.Sent:
                            WindowMailList.routedCommandSentView.Execute(null, null);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Clicking an item that is already checked does nothing. Any other item switches the
        /// agency person, updates the status bar text, moves the check mark, and reloads the
        /// window.
        /// </summary>
        private void menu1_fileUserSwitching_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem m = (MenuItem)sender;
                int? agencyPersonID = null;
                if ((m != null) && (!m.IsChecked))
                {
                    if (m == this.menu1_fileUserSwitchingLoginUser)
                    {
                        // The login-user entry switches back to the user's own PersonID and marks
                        // switching as inactive.
                        agencyPersonID = UserConfiguration.PersonID;
                        this.statusBar1_userSwitching.Content = "Benutzerumschaltung: inaktiv";
                    }
                    else
                    {
                        // Other entries carry the person ID in their name, as written by
                        // menu1_fileUserSwitching_Init. For example, "menu1_fileUserSwitching_42"
                        // yields 42. A non-numeric suffix throws and ends in the error dialog.
                        agencyPersonID = Convert.ToInt32(m.Name.Replace("menu1_fileUserSwitching_", string.Empty)); 
                        // PersonDB.Open is evaluated before the assignment, so if it throws, the
                        // status bar keeps its previous text and no ID has been stored yet.
                        this.statusBar1_userSwitching.Content = "Benutzerumschaltung: aktiv (" + PersonDB.Open(agencyPersonID.Value).DisplayString + ")";
                    }
                    if (agencyPersonID != null)
                    {
                        UserConfiguration.AgencyPersonID = agencyPersonID.Value;
                        // Clears every MenuItem check in the menu, skipping separators and other
                        // entries, so that only the clicked item ends up checked.
                        for (int i = 0; i < this.menu1_fileUserSwitching.Items.Count; i++)
                        {
                            if (this.menu1_fileUserSwitching.Items[i] is MenuItem)
                            {
                                ((MenuItem)this.menu1_fileUserSwitching.Items[i]).IsChecked = false;
                            }
                        }
                        m.IsChecked = true;
                        // WindowMailList_Init runs only after UserConfiguration.AgencyPersonID has
                        // been set.
                        WindowMailList_Init(null);
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Runs only when user switching is enabled. The login user's entry starts checked and
        /// shows the user's display string.
        /// </summary>
        private void menu1_fileUserSwitching_Init()
        {
            try
            {
                if (GlobalConfiguration.EnableUserSwitching)
                {
                    this.menu1_fileUserSwitchingLoginUser.IsChecked = true;
                    this.menu1_fileUserSwitchingLoginUser.Header = UserConfiguration.DisplayString;
                    // Each agency person returned for the login user becomes a menu item whose
                    // name ends in that person's ID. The shared click handler parses the ID back
                    // out of the name.
                    List<IBasicItem> items = UserSwitchingDB.GetUserAgencyItems(UserConfiguration.PersonID, PersonDB.ListStatus.OnlineItems);
                    foreach (var item in items)
                    {
                        MenuItem m = new MenuItem();
                        m.Header = item.DisplayString;
                        m.Name = "menu1_fileUserSwitching_" + item.ID;
                        m.Click += new RoutedEventHandler(menu1_fileUserSwitching_Click);
                        this.menu1_fileUserSwitching.Items.Add(m);
                    }
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// The menu name after its 18-character "menu1_inboxColumns" prefix maps to a grid column.
        /// For example, "menu1_inboxColumnsSubject" maps to "dataGrid1_colSubject". If no such
        /// column exists, c is null and the resulting exception goes to the error dialog.
        /// </summary>
        private void menu1_inboxColumns_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem m = (MenuItem)sender;
                DataGridColumn c = (DataGridColumn)this.FindName("dataGrid1_col" + m.Name.Substring(18));
                // Hiding is refused when this is the last visible column, so the grid always keeps
                // at least one visible column. Showing a column is always allowed.
                if ((c.Visibility == System.Windows.Visibility.Visible) && (this.dataGrid1_VisibleColumnsCount() <= 1))
                {
                    TaskDialog.ShowInformation(ResourceDialog.MessageText080, string.Empty, false);
                }
                else
                {
                    // Toggles between Visible and Hidden, then mirrors the new state in the check
                    // mark. It then saves the layout into the Inbox list before reloading the
                    // window.
                    c.Visibility = ((c.Visibility == System.Windows.Visibility.Visible) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible);
                    m.IsChecked = (c.Visibility == System.Windows.Visibility.Visible);
                    this.dataGrid1_columnInfosInbox = Common.GetColumnInfo(this.dataGrid1);
                    WindowMailList_Init(null);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Same as the inbox handler, with a 17-character "menu1_sentColumns" prefix. For example,
        /// "menu1_sentColumnsCity" maps to "dataGrid1_colCity". The layout is saved into the Sent
        /// list.
        /// </summary>
        private void menu1_sentColumns_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem m = (MenuItem)sender;
                DataGridColumn c = (DataGridColumn)this.FindName("dataGrid1_col" + m.Name.Substring(17));
                if ((c.Visibility == System.Windows.Visibility.Visible) && (this.dataGrid1_VisibleColumnsCount() <= 1))
                {
                    TaskDialog.ShowInformation(ResourceDialog.MessageText080, string.Empty, false);
                }
                else
                {
                    c.Visibility = ((c.Visibility == System.Windows.Visibility.Visible) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible);
                    m.IsChecked = (c.Visibility == System.Windows.Visibility.Visible);
                    this.dataGrid1_columnInfosSent = Common.GetColumnInfo(this.dataGrid1);
                    WindowMailList_Init(null);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Each of the five additional-resource commands is enabled by its own GlobalConfiguration
        /// flag.
        /// </summary>
        public void mnuExtrasAdditionalResource01_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalConfiguration.EnableAdditionalResource01;
        }

        /// <summary>
        /// Hands the configured URL or path to the shell through UseShellExecute, so the operating
        /// system picks the program that opens it. Disposing the Process object releases only the
        /// handle and does not close the started program.
        /// </summary>
        public void mnuExtrasAdditionalResource01_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = GlobalConfiguration.UrlAdditionalResource01;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    p.StartInfo.UseShellExecute = true;
                    p.Start();
                }
            }
            catch (Exception ex)
            {
                // Launch failures are shown with MessageText045.
                TaskDialog.ShowError(ResourceDialog.MessageText045, string.Empty, ex, false);
            }
        }

        public void mnuExtrasAdditionalResource02_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalConfiguration.EnableAdditionalResource02;
        }

        public void mnuExtrasAdditionalResource02_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = GlobalConfiguration.UrlAdditionalResource02;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    p.StartInfo.UseShellExecute = true;
                    p.Start();
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(ResourceDialog.MessageText045, string.Empty, ex, false);
            }
        }

        public void mnuExtrasAdditionalResource03_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalConfiguration.EnableAdditionalResource03;
        }

        public void mnuExtrasAdditionalResource03_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = GlobalConfiguration.UrlAdditionalResource03;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    p.StartInfo.UseShellExecute = true;
                    p.Start();
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(ResourceDialog.MessageText045, string.Empty, ex, false);
            }
        }

        public void mnuExtrasAdditionalResource04_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalConfiguration.EnableAdditionalResource04;
        }

        public void mnuExtrasAdditionalResource04_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = GlobalConfiguration.UrlAdditionalResource04;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    p.StartInfo.UseShellExecute = true;
                    p.Start();
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(ResourceDialog.MessageText045, string.Empty, ex, false);
            }
        }

        public void mnuExtrasAdditionalResource05_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalConfiguration.EnableAdditionalResource05;
        }

        public void mnuExtrasAdditionalResource05_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = GlobalConfiguration.UrlAdditionalResource05;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                    p.StartInfo.UseShellExecute = true;
                    p.Start();
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(ResourceDialog.MessageText045, string.Empty, ex, false);
            }
        }

        /// <summary>
        /// Enabled only when the command's source is a Control.
        /// </summary>
        public void mnuExtrasAddresses_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (e.Source as Control) == null ? false : true;
        }

        /// <summary>
        /// The address window is owned by this window before ShowWindowAsDialog is called.
        /// </summary>
        public void mnuExtrasAddresses_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            WindowAddress window = new WindowAddress();
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// When ReferToPerson is off, every user may auto-archive. When it is on, only users with
        /// SystemAdministration may.
        /// </summary>
        public void mnuExtrasAutoArchiving_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (!GlobalConfiguration.ReferToPerson ? true : UserConfiguration.SystemAdministration);
        }

        public void mnuExtrasAutoArchiving_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // Nothing is archived unless the user answers Yes. The question shows the
                // configured month count, and Yes is passed as the default result.
                if (TaskDialog.ShowQuestion(string.Format(
                    "Durch die AutoArchivierung werden alle Posteingänge und Postausgänge archiviert, " +
                    "die älter als {0} Monat(e) sind. Möchten Sie fortfahren?", 
                    GlobalConfiguration.MonthsAutoArchiving.ToString()), string.Empty, MessageBoxResult.Yes) == 
                    MessageBoxResult.Yes)
                {
                    // A negative count from MailDB signals failure and is turned into an
                    // exception, so the user sees MessageText040.
                    int entryCountMail = MailDB.GetAutoArchivingResult();

                    if (entryCountMail < 0)
                    {
                        throw new Exception();
                    }

                    int entryCountCarbonCopy = 0;
                    // Carbon copies are archived only in the ReferToPerson setup. This runs after
                    // mail archiving, so if it fails, the mail part has already been carried out.
                    if (GlobalConfiguration.ReferToPerson)
                    {
                        entryCountCarbonCopy = CarbonCopyDB.GetAutoArchivingResult();

                        if (entryCountCarbonCopy < 0)
                        {
                            throw new Exception();
                        }
                    }

                    WindowMailList_Init(sender);
                    // Reports the combined total. For example, 12 archived mails and 3 carbon
                    // copies are shown as MessageText039 followed by " 15".
                    TaskDialog.ShowInformation(ResourceDialog.MessageText039 + " " + (entryCountMail + entryCountCarbonCopy).ToString(), string.Empty, false);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(ResourceDialog.MessageText040, string.Empty, ex, false);
            }
        }

        /// <summary>
        /// Requires the postage calculator to be enabled. On top of that, the same rule as
        /// auto-archiving applies: when ReferToPerson is on, the user needs SystemAdministration.
        /// </summary>
        public void mnuExtrasPostageCashCharge_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (GlobalConfiguration.EnablePostageCalculator && (!GlobalConfiguration.ReferToPerson ? true : UserConfiguration.SystemAdministration));
        }

        /// <summary>
        /// The window is reloaded through WindowMailList_Init once ShowWindowAsDialog returns.
        /// </summary>
        public void mnuExtrasPostageCashCharge_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            WindowPostageCashCharge window = new WindowPostageCashCharge();
            window.Owner = this;
            ShowWindowAsDialog(window);
            WindowMailList_Init(sender);
        }

        public void mnuExtrasPostageCashStatus_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (e.Source as Control) == null ? false : true;
        }

        /// <summary>
        /// The status options window takes this window as a constructor argument and is also set as
        /// its Owner.
        /// </summary>
        public void mnuExtrasPostageCashStatus_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            WindowPostageCashStatusOptions window = new WindowPostageCashStatusOptions(this);
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// Both label printing commands depend only on GlobalConfiguration.EnableLabelPrinting.
        /// </summary>
        public void mnuExtrasPrintAddressLabelL7163_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalConfiguration.EnableLabelPrinting;
        }

        public void mnuExtrasPrintAddressLabelL7163_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            WindowAddressLabelL7163Options window = new WindowAddressLabelL7163Options(this);
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        public void mnuExtrasPrintAddressLabelManualConfiguration_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GlobalConfiguration.EnableLabelPrinting;
        }

        public void mnuExtrasPrintAddressLabelManualConfiguration_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            WindowAddressLabelManualConfiguration window = new WindowAddressLabelManualConfiguration();
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// The Inbox command is disabled while the window is already in Inbox mode.
        /// </summary>
        public void mnuFileInbox_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (this.WindowMode == WindowMailListMode.Inbox ? false : true);
        }

        /// <summary>
        /// Switching is done only by assigning WindowMode. Any reloading depends on that property's
        /// setter.
        /// </summary>
        public void mnuFileInbox_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.WindowMode = WindowMailListMode.Inbox;
        }

        public void mnuFileInboxSentStatus_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (e.Source as Control) == null ? false : true;
        }

        public void mnuFileInboxSentStatus_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            WindowInboxSentStatusOptions window = new WindowInboxSentStatusOptions(this);
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// Like the other always-available commands, it is enabled only when its source is a
        /// Control.
        /// </summary>
        public void mnuFilePrintExport_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (e.Source as Control) == null ? false : true;
        }
    }
}
