/*
 * Code-behind for a window that lists postage cash top-up entries in a grid and lets the user add,
 * edit and delete them. The WindowMode property drives the form: Add disables the grid and opens
 * the editors on a blank item, while Edit enables the grid and fills the editors from the selected
 * row through dataGrid1_SelectionChanged. The Apply, Delete and New buttons call the
 * PostageCashChargeDB store, then switch mode or reload the grid with dataGrid1_Init, which picks
 * the row to select. ScaleFactor zooms the content and resizes the window to match, from the
 * user's configured zoom or from Ctrl plus the mouse wheel.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Postbook
{
    public partial class WindowPostageCashCharge
    {
        /// <summary>
        /// Backing field for WindowMode. Other handlers read it to decide which buttons to enable.
        /// </summary>
        private WindowPostageCashChargeMode windowMode;

        /// <summary>
        /// Switching modes resets the whole form. Callers in Edit mode then call dataGrid1_Init, so
        /// that a row gets selected and the editors are filled.
        /// </summary>
        public WindowPostageCashChargeMode WindowMode
        {
            get { return windowMode; }
            set
            {
                // Stored before the selection is cleared, because clearing it can raise
                // dataGrid1_SelectionChanged, and that handler reads WindowMode to decide whether
                // Apply stays enabled.
                windowMode = value;
                // Clearing the selection first lets the switch below set the final editor state,
                // so whatever the selection handler did is overwritten.
                this.dataGrid1.SelectedIndex = -1;
                this.lblError.Content = string.Empty;
                switch (value)
                {
                    case WindowPostageCashChargeMode.Add:
                        // A fresh item supplies the default date, amount and remarks for the blank
                        // form.
                        Definitions.PostageCashChargeItem i =
                            new Definitions.PostageCashChargeItem();
                        this.lblWindowTitle.Content =
                            "Portokasse aufladen - Eintrag hinzufügen";
                        // The grid is disabled so that no row selection can overwrite the new
                        // entry's fields while adding.
                        this.dataGrid1.IsEnabled = false;
                        // The calendar opens on the item's date, or on today when that date is
                        // null.
                        this.dpEntryDate.DisplayDate =
                            i.EntryDate ?? DateTime.Today;
                        this.dpEntryDate.IsEnabled = true;
                        this.dpEntryDate.SelectedDate = i.EntryDate;
                        this.dudAmount.IsEnabled = true;
                        this.dudAmount.Value = i.Amount;
                        this.txtRemarks.IsEnabled = true;
                        this.txtRemarks.Text = i.Remarks;
                        this.btnNew.IsEnabled = false;
                        this.btnApply.IsEnabled = true;
                        break;
                    case WindowPostageCashChargeMode.Edit:
                        this.lblWindowTitle.Content =
                            "Portokasse aufladen - Eintrag bearbeiten";
                        this.dataGrid1.IsEnabled = true;
                        // All editors stay disabled and empty until a row is selected.
                        this.dpEntryDate.IsEnabled = false;
                        this.dpEntryDate.SelectedDate = null;
                        this.dudAmount.IsEnabled = false;
                        this.dudAmount.Value = 0;
                        this.txtRemarks.IsEnabled = false;
                        this.txtRemarks.Text = string.Empty;
                        this.btnNew.IsEnabled = true;
                        this.btnApply.IsEnabled = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the horizontal scale as the current zoom. The setter always keeps both axes equal.
        /// </summary>
        private double ScaleFactor
        {
            get { return this.gridScaleTransform.ScaleX; }
            set
            {
                // The window size is divided by the old scale before the new one is stored. For
                // example, a width of 600 at scale 1.0 set to 1.2 becomes 720. Updating the
                // transform first would compute from the wrong base.
                this.Width = this.Width / this.gridScaleTransform.ScaleX *
                    value;
                this.Height = this.Height / this.gridScaleTransform.ScaleY *
                    value;
                this.gridScaleTransform.ScaleX = value;
                this.gridScaleTransform.ScaleY = value;
            }
        }

        public WindowPostageCashCharge()
        {
            this.InitializeComponent();
            try
            {
                // The saved zoom level is applied only when ReferToPerson is set and a level
                // exists.
                if (Configuration.GlobalConfiguration.ReferToPerson)
                {
                    if (Configuration.UserConfiguration.DefaultZoomLevel !=
                        null)
                    {
                        // The configured value is a percentage, so 125 becomes a scale of 1.25.
                        this.ScaleFactor = (double)(
                             Configuration.UserConfiguration
                             .DefaultZoomLevel.Value / 100f);
                    }
                }
                this.Title = Common.GetWindowTitle();
                System.Windows.Media.Color? alternatingRowsBackColor =
                    Common.GetAlternatingRowsBackColor();
                if (alternatingRowsBackColor.HasValue)
                {
                    this.dataGrid1.AlternatingRowBackground =
                        new System.Windows.Media.SolidColorBrush(
                        alternatingRowsBackColor.Value);
                }
                // Dates before January 1 of the configured first year cannot be picked.
                this.dpEntryDate.DisplayDateStart = new DateTime(
                    Configuration.GlobalConfiguration.FirstYear, 1, 1);
                // The pattern shows at least one integer digit and always two decimals, followed
                // by the currency symbol. For example, 5 is shown as 5.00 and the symbol.
                this.dudAmount.FormatString = "###########0.00 " +
                    Configuration.GlobalConfiguration.DefaultCurrencySymbol;
                // An empty store opens directly in Add mode. Otherwise the window opens in Edit
                // mode.
                if (Definitions.PostageCashChargeDB.GetItemsCount() == 0)
                {
                    this.WindowMode = WindowPostageCashChargeMode.Add;
                }
                else
                {
                    this.WindowMode = WindowPostageCashChargeMode.Edit;
                }
                // With a null argument, the first row is selected if there is one.
                this.dataGrid1_Init(null);
            }
            catch (Exception ex)
            {
                // Any failure during setup is reported in a dialog rather than preventing the
                // window from opening.
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Builds the same amount pattern as the editor's FormatString. It reads the current
        /// currency symbol on each access.
        /// </summary>
        public static string dataGrid1_ColumnAmount_StringFormat
        {
            get
            {
                return "###########0.00 " +
                    Configuration.GlobalConfiguration.DefaultCurrencySymbol;
            }
        }

        /// <summary>
        /// Saves the form after the user confirms. Add creates a new item, and Edit writes into the
        /// selected grid item. Invalid input and store errors both end up in lblError.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            if (TaskDialog.ShowQuestion(
                Properties.Resources.MessageText030, "",
                MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                switch (this.WindowMode)
                {
                    case WindowPostageCashChargeMode.Add:
                        Definitions.PostageCashChargeItem i =
                            new Definitions.PostageCashChargeItem();
                        try
                        {
                            i.EntryDate = this.dpEntryDate.SelectedDate;
                            // A zero amount is rejected by throwing into the catch below. A null
                            // amount also lands there, because reading Value.Value then throws, so
                            // both show the input-not-valid message.
                            if (this.dudAmount.Value.Value != 0)
                            {
                                i.Amount = this.dudAmount.Value.Value;
                            }
                            else
                            {
                                throw new Exception();
                            }
                            i.Remarks = this.txtRemarks.Text;
                        }
                        catch (Exception ex)
                        {
                            string errorMessage =
                                Properties.Resources.MessageInputNotValid;
                            // In debug mode the generic text is replaced by the method name and
                            // the exception message.
                            if (Configuration.LocalConfiguration.DebugMode)
                            {
                                errorMessage =
                                    "Fehler in Komponente '" +
                                     MethodBase.GetCurrentMethod().Name +
                                     "()': " + ex.Message;
                            }
                            this.lblError.Content = errorMessage;
                            // Returning here keeps the form in its current mode so the user can
                            // correct the input.
                            return;
                        }
                        ReturnValue result =
                            Definitions.PostageCashChargeDB.AddNew(i);
                        if (result == ReturnValue.NoError)
                        {
                            // On success the window switches to Edit first, because that clears
                            // the form. It then reloads the grid and selects the newly added entry
                            // by its ID.
                            this.WindowMode = WindowPostageCashChargeMode.Edit;
                            this.dataGrid1_Init(
                                Definitions.PostageCashChargeDB
                                .GetLatestPostageCashChargeID());
                        }
                        else
                        {
                            // Store errors map to a resource named "Message" followed by the enum
                            // member's name. If no such resource exists, the generic
                            // unexpected-error text is used.
                            string messageText =
                                Properties.Resources.ResourceManager
                                .GetString("Message" + result.ToString());
                            if (string.IsNullOrEmpty(messageText))
                            {
                                messageText =
                                    Properties.Resources
                                    .MessageUnexpectedError;
                            }
                            this.lblError.Content = messageText;
                        }
                        break;
                    case WindowPostageCashChargeMode.Edit:
                        // The editors write directly into the object that the grid holds, and that
                        // object is then passed to Update.
                        Definitions.PostageCashChargeItem j =
                            (Definitions.PostageCashChargeItem)
                            this.dataGrid1.SelectedItem;
                        try
                        {
                            j.EntryDate = this.dpEntryDate.SelectedDate;
                            if (this.dudAmount.Value.Value != 0)
                            {
                                j.Amount = this.dudAmount.Value.Value;
                            }
                            else
                            {
                                throw new Exception();
                            }
                            j.Remarks = this.txtRemarks.Text;
                        }
                        catch (Exception ex)
                        {
                            string errorMessage =
                                Properties.Resources.MessageInputNotValid;
                            if (Configuration.LocalConfiguration.DebugMode)
                            {
                                errorMessage =
                                    "Fehler in Komponente '" +
                                     MethodBase.GetCurrentMethod().Name +
                                     "()': " + ex.Message;
                            }
                            this.lblError.Content = errorMessage;
                            return;
                        }
                        ReturnValue result2 =
                            Definitions.PostageCashChargeDB.Update(j);
                        if (result2 == ReturnValue.NoError)
                        {
                            // The grid is reloaded so the edited values are shown, and the same
                            // entry is selected again by its ID.
                            this.dataGrid1_Init(j.PostageCashChargeID);
                        }
                        else
                        {
                            string messageText =
                                Properties.Resources.ResourceManager
                                .GetString("Message" + result2.ToString());
                            if (string.IsNullOrEmpty(messageText))
                            {
                                messageText =
                                    Properties.Resources
                                    .MessageUnexpectedError;
                            }
                            this.lblError.Content = messageText;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// In Add mode with existing rows, Cancel returns to Edit instead of closing. The setter
        /// clears the selection, so the editors stay empty until a row is picked. In every other
        /// case the window closes.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowMode ==
                WindowPostageCashChargeMode.Add &&
                this.dataGrid1.Items.Count > 0)
            {
                this.WindowMode = WindowPostageCashChargeMode.Edit;
                return;
            }
            this.Close();
        }

        /// <summary>
        /// The confirmation dialog defaults to No, so only an explicit Yes deletes the selected
        /// row.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText028,
                string.Empty, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ReturnValue result =
                    Definitions.PostageCashChargeDB.Delete(
                    (Definitions.PostageCashChargeItem)
                    this.dataGrid1.SelectedItem);
                if (result == ReturnValue.NoError)
                {
                    // When the last entry has been deleted, the window falls back to Add mode. The
                    // grid is then reloaded either way.
                    if (Definitions.PostageCashChargeDB.GetItemsCount() == 0)
                    {
                        this.WindowMode = WindowPostageCashChargeMode.Add;
                    }
                    this.dataGrid1_Init(null);
                }
                else
                {
                    // The error text is resolved the same way as in btnApply_Click.
                    string messageText =
                            Properties.Resources.ResourceManager
                            .GetString("Message" + result.ToString());
                    if (string.IsNullOrEmpty(messageText))
                    {
                        messageText =
                            Properties.Resources.MessageUnexpectedError;
                    }
                    this.lblError.Content = messageText;
                }
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            this.WindowMode = WindowPostageCashChargeMode.Add;
        }

        /// <summary>
        /// Rebinds the grid to fresh data. It then selects the row whose ID matches SelectedValue,
        /// and otherwise the first row. Finally it updates the entry count in the status bar.
        /// </summary>
        private void dataGrid1_Init(int? SelectedValue)
        {
            try
            {
                this.dataGrid1.ItemsSource =
                    Definitions.PostageCashChargeDB.GetItems();
                if (SelectedValue != null)
                {
                    // The loop only checks whether the ID is present, so that SelectedValue is set
                    // only for an existing entry.
                    int indexValue = -1;
                    for (int i = 0; i <
                        this.dataGrid1.Items.Count; i++)
                    {
                        if (((Definitions.PostageCashChargeItem)
                            this.dataGrid1.Items[i])
                            .PostageCashChargeID == SelectedValue)
                        {
                            indexValue = i;
                            break;
                        }
                    }
                    if (indexValue != -1)
                    {
                        this.dataGrid1.SelectedValue = SelectedValue;
                        this.dataGrid1.ScrollIntoView(
                            this.dataGrid1.SelectedItem);
                    }
                }
                if (this.dataGrid1.HasItems)
                {
                    // When nothing was selected, either because no ID was given or because it was
                    // not found, the first row is selected. The layout is updated before
                    // ScrollIntoView so that the row can be brought into view.
                    if (this.dataGrid1.SelectedIndex == -1)
                    {
                        this.dataGrid1.SelectedIndex = 0;
                        this.dataGrid1.UpdateLayout();
                        this.dataGrid1.ScrollIntoView(
                            this.dataGrid1.SelectedItem);
                    }
                }
                // The error label is cleared after every successful reload, so old messages do not
                // linger after a save or delete.
                this.lblError.Content = string.Empty;
                this.statusBarItem1.Content =
                    "Einträge: " + dataGrid1.Items.Count;
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Copies the selected item into the editors and enables Apply and Delete. When the
        /// selection is empty, it clears and disables the editors.
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender,
            System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                if (this.dataGrid1.SelectedIndex != -1)
                {
                    Definitions.PostageCashChargeItem i =
                        (Definitions.PostageCashChargeItem)
                        this.dataGrid1.SelectedItem;
                    // The calendar opens on the entry's date, or on today when the entry has no
                    // date.
                    this.dpEntryDate.DisplayDate =
                        i.EntryDate ?? DateTime.Today;
                    this.dpEntryDate.IsEnabled = true;
                    this.dpEntryDate.SelectedDate = i.EntryDate;
                    this.dudAmount.IsEnabled = true;
                    this.dudAmount.Value = i.Amount;
                    this.txtRemarks.IsEnabled = true;
                    this.txtRemarks.Text = i.Remarks;
                    this.btnApply.IsEnabled = true;
                    this.btnDelete.IsEnabled = true;
                }
                else
                {
                    this.dpEntryDate.IsEnabled = false;
                    this.dpEntryDate.SelectedDate = null;
                    this.dudAmount.IsEnabled = false;
                    this.dudAmount.Value = 0;
                    this.txtRemarks.IsEnabled = false;
                    this.txtRemarks.Text = string.Empty;
                    // In Add mode Apply must stay usable even though no row is selected, because
                    // the WindowMode setter clears the selection while adding.
                    if (this.WindowMode ==
                        WindowPostageCashChargeMode.Add)
                    {
                        this.btnApply.IsEnabled = true;
                    }
                    else
                    {
                        this.btnApply.IsEnabled = false;
                    }
                    this.btnDelete.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }

        /// <summary>
        /// Holding either Ctrl key while turning the wheel zooms in or out by 0.1 per notch. The
        /// limits are checked before each step, so the scale stays around 0.5 to 2.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);
            if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
                Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.Delta > 0 && this.ScaleFactor < 2d)
                {
                    ScaleFactor += 0.1;
                }
                else if (args.Delta < 0 && this.ScaleFactor > 0.5d)
                {
                    ScaleFactor -= 0.1;
                }
            }
        }

        /// <summary>
        /// Once the window has loaded, focus moves to the next focusable element, so the keyboard
        /// works without a click.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.MoveFocus(new TraversalRequest(
                    FocusNavigationDirection.Next));
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// After a resize, the selected row is scrolled back into view if there is one.
        /// </summary>
        private void Window_SizeChanged(object sender,
            SizeChangedEventArgs e)
        {
            if (this.dataGrid1.SelectedIndex != -1)
            {
                this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
            }
        }
    }
}
