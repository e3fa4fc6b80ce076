/*
 * A WPF window that lists shipping-medium records from MediumDB in a grid and lets the user add,
 * edit and delete them. The WindowMode property sets which controls are enabled. Selecting a row
 * copies that item into the two text boxes, and Apply writes the text back through MediumDB.AddNew
 * or MediumDB.Update. After a successful add, update or delete, dataGrid1_Init reloads the grid
 * and reselects a row. Ctrl plus the mouse wheel zooms through ScaleFactor. Cancel returns to Edit
 * mode or closes the window, and in both cases refreshes the parent mail list if one was given.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;
using Postbook.Configuration;
using Postbook.Definitions;

namespace Postbook
{
    /// <summary>
    /// Interaction logic for WindowMedium.xaml
    /// </summary>
    public partial class WindowMedium : Window
    {
        /// <summary>
        /// Optional owner window; when set, Cancel refreshes its medium filter and its list.
        /// </summary>
        private WindowMailList parentWindow;
        private WindowMediumMode windowMode;

        /// <summary>
        /// Setting the mode resets the selection and the error label, disables Delete, then enables
        /// or disables the inputs for that mode.
        /// </summary>
        public WindowMediumMode WindowMode
        {
            get { return windowMode; }
            set
            {
                // The field is assigned before the selection is cleared, so a SelectionChanged
                // raised by the next line already reads the new mode when it decides whether Apply
                // stays enabled.
                windowMode = value;

                dataGrid1.SelectedIndex = -1;
                lblError.Content = string.Empty;

                btnDelete.IsEnabled = false;

                switch (value)
                {
                    case WindowMediumMode.Add:
                        // A blank MediumItem supplies the default Title and MediumCode shown in
                        // the empty form.
                        MediumItem newMedium = new MediumItem();

                        lblWindowTitle.Content = "Versandarten - Eintrag hinzufügen";

                        // The grid is locked in Add mode so that picking a row cannot overwrite
                        // the new entry's inputs.
                        dataGrid1.IsEnabled = false;
                        txtTitle.IsEnabled = true;
                        txtTitle.Text = newMedium.Title;
                        txtMediumCode.IsEnabled = true;
                        txtMediumCode.Text = newMedium.MediumCode;

                        btnNew.IsEnabled = false;
                        btnApply.IsEnabled = true;
                        break;

                    case WindowMediumMode.Edit:
                        lblWindowTitle.Content = "Versandarten - Eintrag bearbeiten";

                        dataGrid1.IsEnabled = true;
                        // The inputs stay disabled until a row is selected;
                        // dataGrid1_SelectionChanged enables them again.
                        txtTitle.IsEnabled = false;
                        txtTitle.Text = string.Empty;
                        txtMediumCode.IsEnabled = false;
                        txtMediumCode.Text = string.Empty;

                        btnNew.IsEnabled = true;
                        btnApply.IsEnabled = false;
                        break;
                }
            }
        }

        #region Windows Events
        /// <summary>
        /// The parent may be null when the window is opened on its own.
        /// </summary>
        public WindowMedium(WindowMailList ParentWindow = null)
        {
            InitializeComponent();

            this.parentWindow = ParentWindow;

            try
            {
                // Zoom is applied only when both settings allow it, e.g. a stored level of 125
                // gives a ScaleFactor of 1.25.
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.DefaultZoomLevel != null)
                    {
                        this.ScaleFactor = (float)UserConfiguration.DefaultZoomLevel / 100f;
                    }
                }

                this.Title = Common.GetWindowTitle();

                var backColor = Common.GetAlternatingRowsBackColor();
                if (backColor != null)
                {
                    this.dataGrid1.AlternatingRowBackground = new SolidColorBrush((System.Windows.Media.Color)backColor);
                }

                // An empty store opens straight into Add mode, because there is nothing to edit.
                if (MediumDB.GetItemsCount() == 0)
                {
                    this.WindowMode = WindowMediumMode.Add;
                }
                else
                {
                    this.WindowMode = WindowMediumMode.Edit;
                }

                // Filling runs after the mode is set; with no ID given it selects the first row,
                // and the SelectionChanged this raises loads that row into the form.
                this.dataGrid1_Init();
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves keyboard focus to the first focusable control once the window is shown.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the selected row visible when the window resizes.
            if (this.dataGrid1.SelectedIndex != -1)
            {
                this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The getter reports the X scale only; the setter always writes X and Y together so they
        /// stay equal.
        /// </summary>
        private double ScaleFactor
        {
            get { return gridScaleTransform.ScaleX; }
            set
            {
                // Dividing by the old scale recovers the unscaled size before applying the new
                // one, e.g. a width of 600 at 1.0 becomes 720 at 1.2 and returns to 600 at 1.0.
                this.Width = this.Width / gridScaleTransform.ScaleX * value;
                this.Height = this.Height / gridScaleTransform.ScaleY * value;

                gridScaleTransform.ScaleX = value;
                gridScaleTransform.ScaleY = value;
            }
        }

        /// <summary>
        /// Reloads all items; SelectedValue is the medium ID to reselect, or null to fall back to
        /// the first row.
        /// </summary>
        private void dataGrid1_Init(int? SelectedValue = null)
        {
            try
            {
                this.dataGrid1.ItemsSource = MediumDB.GetItems();

                if (SelectedValue != null)
                {
                    int newSelectedIndex = -1;

                    // The loop only checks that the ID is present; IDs are compared as strings
                    // because IBasicItem.ID is compared to SelectedValue.ToString().
                    for (int i = 0; i < this.dataGrid1.Items.Count; i++)
                    {
                        if (((IBasicItem)this.dataGrid1.Items[i]).ID == SelectedValue.ToString())
                        {
                            newSelectedIndex = i;
                            break;
                        }
                    }

                    if (newSelectedIndex != -1)
                    {
                        // Selection goes through SelectedValue rather than the found index, so the
                        // grid resolves the row through its SelectedValuePath.
                        this.dataGrid1.SelectedValue = SelectedValue;
                        this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
                    }
                }

                // Runs when no ID was given or it was not found. UpdateLayout creates the row
                // containers so that ScrollIntoView can reach the new selection.
                if (this.dataGrid1.HasItems && this.dataGrid1.SelectedIndex == -1)
                {
                    this.dataGrid1.SelectedIndex = 0;
                    this.dataGrid1.UpdateLayout();
                    this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
                }

                this.lblError.Content = string.Empty;
                this.statusBarItem1.Content = "Einträge: " + this.dataGrid1.Items.Count.ToString();
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        /// <summary>
        /// Adds nothing beyond the base behaviour.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            // The bound is checked before each step of 0.1, so a scale of 1.95 still steps up to
            // 2.05. A wheel delta of zero changes nothing.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.Delta > 0)
                {
                    if (this.ScaleFactor < 2.0)
                    {
                        this.ScaleFactor += 0.1;
                    }
                }
                else if (args.Delta < 0)
                {
                    if (this.ScaleFactor > 0.5f)
                    {
                        this.ScaleFactor -= 0.1;
                    }
                }
            }
        }
        #endregion

        #region Events
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 after the mode setter clears the selection or when the grid
                // is empty.
                if (this.dataGrid1.SelectedIndex != -1)
                {
                    // The cast relies on the grid's ItemsSource holding MediumItem objects.
                    MediumItem mediumItem = (MediumItem)this.dataGrid1.SelectedItem;

                    this.txtTitle.IsEnabled = true;
                    this.txtTitle.Text = mediumItem.Title;

                    this.txtMediumCode.IsEnabled = true;
                    this.txtMediumCode.Text = mediumItem.MediumCode;

                    this.btnApply.IsEnabled = true;
                    this.btnDelete.IsEnabled = true;
                }
                else
                {
                    this.txtTitle.IsEnabled = false;
                    this.txtTitle.Text = string.Empty;

                    this.txtMediumCode.IsEnabled = false;
                    this.txtMediumCode.Text = string.Empty;

                    // With no row selected, Apply stays usable only in Add mode, where the text
                    // boxes hold the new entry.
                    this.btnApply.IsEnabled = (this.WindowMode == WindowMediumMode.Add);
                    btnDelete.IsEnabled = false;
                }
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            this.WindowMode = WindowMediumMode.Add;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation defaults to Yes; any other answer saves nothing.
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText030, "", MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                if (this.WindowMode == WindowMediumMode.Add)
                {
                    MediumItem newMedium = new MediumItem();

                    try
                    {
                        // The property setters may throw on invalid input. The message then goes
                        // to lblError and nothing is stored. In debug mode it names the method and
                        // the exception text instead.
                        newMedium.Title = this.txtTitle.Text;
                        newMedium.MediumCode = this.txtMediumCode.Text;
                    }
                    catch (Exception exception)
                    {
                        string message = Properties.Resources.MessageInputNotValid;
                        if (LocalConfiguration.DebugMode)
                        {
                            message = "Fehler in Komponente '" + MethodInfo.GetCurrentMethod().Name + "()': "+ exception.Message;
                        }
                        this.lblError.Content = message;
                        return;
                    }

                    ReturnValue result = MediumDB.AddNew(newMedium);

                    if (result == ReturnValue.NoError)
                    {
                        // The mode is set before the reload because the mode setter clears the
                        // selection; in the reverse order the new entry would not stay selected.
                        this.WindowMode = WindowMediumMode.Edit;
                        // The new entry is reselected by the most recent ID that MediumDB reports.
                        this.dataGrid1_Init(MediumDB.GetLatestMediumID());
                    }
                    else
                    {
                        // A failure code maps to the resource key "Message" plus the enum name; if
                        // no such text exists, the generic unexpected-error text is shown.
                        string message = Properties.Resources.ResourceManager.GetString("Message" + result.ToString());
                        if (string.IsNullOrEmpty(message))
                        {
                            message = Properties.Resources.MessageUnexpectedError;
                        }
                        this.lblError.Content = message;
                    }
                }
                else if (this.WindowMode == WindowMediumMode.Edit)
                {
                    // The edits go directly onto the grid's own item object, and the grid is
                    // reloaded only after Update succeeds.
                    MediumItem updateMedium = (MediumItem)this.dataGrid1.SelectedItem;

                    try
                    {
                        updateMedium.Title = this.txtTitle.Text;
                        updateMedium.MediumCode = this.txtMediumCode.Text;
                    }
                    catch (Exception exception)
                    {
                        string message = Properties.Resources.MessageInputNotValid;
                        if (LocalConfiguration.DebugMode)
                        {
                            message = "Fehler in Komponente '" + MethodInfo.GetCurrentMethod().Name + "()': " + exception.Message;
                        }
                        this.lblError.Content = message;
                        return;
                    }

                    ReturnValue result = MediumDB.Update(updateMedium);

                    if (result == ReturnValue.NoError)
                    {
                        this.dataGrid1_Init(updateMedium.MediumID);
                    }
                    else
                    {
                        string message = Properties.Resources.ResourceManager.GetString("Message" + result.ToString());
                        if (string.IsNullOrEmpty(message))
                        {
                            message = Properties.Resources.MessageUnexpectedError;
                        }
                        this.lblError.Content = message;
                    }
                }
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Deleting defaults to No, so the user must confirm it explicitly.
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText028, string.Empty, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ReturnValue result = MediumDB.Delete((MediumItem)this.dataGrid1.SelectedItem);

                if (result == ReturnValue.NoError)
                {
                    // Removing the last entry switches to Add mode, and the reload that follows
                    // finds no rows to select.
                    if (MediumDB.GetItemsCount() == 0)
                    {
                        this.WindowMode = WindowMediumMode.Add;
                    }
                    this.dataGrid1_Init();
                }
                else
                {
                    string message = Properties.Resources.ResourceManager.GetString("Message" + result.ToString());
                    if (string.IsNullOrEmpty(message))
                    {
                        message = Properties.Resources.MessageUnexpectedError;
                    }
                    this.lblError.Content = message;
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel in Add mode leaves the window open and returns to Edit mode only if there are
            // rows to edit; otherwise it closes.
            if (this.WindowMode == WindowMediumMode.Add && this.dataGrid1.Items.Count > 0)
            {
                this.WindowMode = WindowMediumMode.Edit;
            }
            else
            {
                this.Close();
            }

            // This runs after either branch, including after Close, so the parent always picks up
            // changes made here.
            if (this.parentWindow != null)
            {
                // Refreshes the parent's medium filter and its list, so added, edited or deleted
                // media appear there.
                this.parentWindow.BoxFilter_cboMedium_Init();
                this.parentWindow.WindowMailList_Init(null);
            }
        }
        #endregion
    }
}
