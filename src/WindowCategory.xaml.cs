/*
 * Shows the categories from CategoryDB in a grid and lets the user add, edit or delete one through
 * the text fields and the priority box below it. The WindowMode property drives the form: Add
 * disables the grid and fills the fields with a new item's defaults, while Edit enables the grid
 * and lets dataGrid1_SelectionChanged fill the fields from the chosen row. The Apply and Delete
 * handlers ask for confirmation and call CategoryDB. They then either switch mode and reload the
 * grid through dataGrid1_Init, selecting the affected row by its ID, or show a resource message
 * for the returned ReturnValue. Closing or leaving Add mode through Cancel refreshes the optional
 * parent window.
 */
using System;
using System.Linq;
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
    /// Interaction logic for WindowCategory.xaml
    /// </summary>
    public partial class WindowCategory : Window
    {
        /// <summary>
        /// May be null; when set, btnCancel_Click reloads its category filter and list each time
        /// Cancel is pressed, whether the window closes or only returns to Edit mode.
        /// </summary>
        private WindowMailList parentWindow;
        private WindowCategoryMode windowMode;

        /// <summary>
        /// Every assignment, even of the current mode, resets the selection, the error label and
        /// the Delete button before the mode's own settings are applied. A mode other than Add or
        /// Edit gets only that reset.
        /// </summary>
        public WindowCategoryMode WindowMode
        {
            get { return windowMode; }
            set
            {
                // Stored first because clearing the selection below can raise
                // dataGrid1_SelectionChanged, which reads WindowMode to decide whether Apply stays
                // enabled.
                windowMode = value;

                // This can run the selection handler, which disables and empties the inputs, so
                // the switch below must come after it to set them again for the new mode.
                dataGrid1.SelectedIndex = -1;
                lblError.Content = string.Empty;

                btnDelete.IsEnabled = false;

                switch (value)
                {
                    case WindowCategoryMode.Add:
                        // Only serves to supply the default title, code and priority shown in the
                        // empty form; the item that is saved is built anew in btnApply_Click.
                        CategoryItem newCategory = new CategoryItem();

                        lblWindowTitle.Content = "Kategorien - Eintrag hinzufügen";

                        // No row can be picked while a new entry is typed, since a selection would
                        // overwrite the fields through dataGrid1_SelectionChanged.
                        dataGrid1.IsEnabled = false;
                        txtTitle.IsEnabled = true;
                        txtTitle.Text = newCategory.Title;
                        txtCategoryCode.IsEnabled = true;
                        txtCategoryCode.Text = newCategory.CategoryCode;
                        cboPriority.IsEnabled = true;
                        cboPriority.SelectedValue = newCategory.Priority;

                        btnNew.IsEnabled = false;
                        btnApply.IsEnabled = true;
                        break;

                    case WindowCategoryMode.Edit:
                        lblWindowTitle.Content = "Kategorien - Eintrag bearbeiten";

                        // The fields stay disabled and empty until a row is selected;
                        // dataGrid1_Init selects the first row when the grid has any.
                        dataGrid1.IsEnabled = true;
                        txtTitle.IsEnabled = false;
                        txtTitle.Text = string.Empty;
                        txtCategoryCode.IsEnabled = false;
                        txtCategoryCode.Text = string.Empty;
                        cboPriority.IsEnabled = false;
                        cboPriority.SelectedIndex = -1;

                        btnNew.IsEnabled = true;
                        btnApply.IsEnabled = false;
                        break;
                }
            }
        }

        #region Windows Events
        /// <summary>
        /// Errors anywhere in the setup are shown in an error dialog and do not stop the window
        /// from opening, possibly with only part of this setup done.
        /// </summary>
        public WindowCategory(WindowMailList ParentWindow = null)
        {
            InitializeComponent();

            this.parentWindow = ParentWindow;

            try
            {
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.DefaultZoomLevel != null)
                    {
                        // The stored level is a percentage, so for example 125 gives a scale of
                        // 1.25, which also enlarges the window through ScaleFactor.
                        this.ScaleFactor = (float)UserConfiguration.DefaultZoomLevel / 100f;
                    }
                }

                this.Title = Common.GetWindowTitle();

                // The choices 1 to 5 are CategoryItem objects carrying only a priority, so the box
                // can be matched against the Priority value of a grid row or a new item.
                this.cboPriority.ItemsSource = new short[] { 1, 2, 3, 4, 5 }.Select(p => new CategoryItem { Priority = p }).ToList();

                var backColor = Common.GetAlternatingRowsBackColor();
                if (backColor != null)
                {
                    this.dataGrid1.AlternatingRowBackground = new SolidColorBrush((System.Windows.Media.Color)backColor);
                }

                // An empty table opens straight in Add mode, because Edit would have no row to
                // select.
                if (CategoryDB.GetItemsCount() == 0)
                {
                    this.WindowMode = WindowCategoryMode.Add;
                }
                else
                {
                    this.WindowMode = WindowCategoryMode.Edit;
                }

                // Called after the mode is set, because setting the mode clears the selection that
                // this call makes.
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
                // Puts keyboard focus on the first control that can take it.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the selected row visible when the window is resized, which also happens on
            // every zoom step.
            if (this.dataGrid1.SelectedIndex != -1)
            {
                this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The getter reads only the X scale, and the setter keeps both axes equal. The setter
        /// divides by the current scale before multiplying, so the window size follows the factor
        /// without compounding. For example, a window 800 wide at 1.0 set to 1.25 becomes 800 / 1.0
        /// * 1.25 = 1000, and going back to 1.0 gives 1000 / 1.25 * 1.0 = 800.
        /// </summary>
        private double ScaleFactor
        {
            get { return gridScaleTransform.ScaleX; }
            set
            {
                this.Width = this.Width / gridScaleTransform.ScaleX * value;
                this.Height = this.Height / gridScaleTransform.ScaleY * value;

                gridScaleTransform.ScaleX = value;
                gridScaleTransform.ScaleY = value;
            }
        }

        /// <summary>
        /// Reloads all rows from CategoryDB on each call. SelectedValue is a category ID that is
        /// looked up by comparing its text with each row's ID string; for example, 7 matches a row
        /// whose ID is "7". An unknown ID or no ID falls through to selecting the first row. With
        /// an empty table nothing is selected and the status shows 0 entries.
        /// </summary>
        private void dataGrid1_Init(int? SelectedValue = null)
        {
            try
            {
                this.dataGrid1.ItemsSource = CategoryDB.GetItems();

                if (SelectedValue != null)
                {
                    int newSelectedIndex = -1;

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
                        // Set only after the loop has found the ID among the rows.
                        this.dataGrid1.SelectedValue = SelectedValue;
                        this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
                    }
                }

                if (this.dataGrid1.HasItems && this.dataGrid1.SelectedIndex == -1)
                {
                    this.dataGrid1.SelectedIndex = 0;
                    // Brings the layout up to date before scrolling, so the freshly loaded rows
                    // can be scrolled to.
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
        /// Ctrl with the wheel zooms in steps of 0.1. The bound is checked before the step, so the
        /// scale can pass it by up to one step; for example, 1.95 goes to 2.05. The event is not
        /// marked handled, so the element under the pointer still receives the wheel.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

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
        /// <summary>
        /// With a row selected, copies it into the fields and enables Apply and Delete. Without
        /// one, clears and disables the fields and Delete, and leaves Apply enabled only in Add
        /// mode, where the fields are then enabled again by the WindowMode setter.
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.dataGrid1.SelectedIndex != -1)
                {
                    CategoryItem categoryItem = (CategoryItem)this.dataGrid1.SelectedItem;

                    this.txtTitle.IsEnabled = true;
                    this.txtTitle.Text = categoryItem.Title;

                    this.txtCategoryCode.IsEnabled = true;
                    this.txtCategoryCode.Text = categoryItem.CategoryCode;

                    this.cboPriority.IsEnabled = true;
                    this.cboPriority.SelectedValue = categoryItem.Priority;

                    this.btnApply.IsEnabled = true;
                    this.btnDelete.IsEnabled = true;
                }
                else
                {
                    this.txtTitle.IsEnabled = false;
                    this.txtTitle.Text = string.Empty;

                    this.txtCategoryCode.IsEnabled = false;
                    this.txtCategoryCode.Text = string.Empty;

                    this.cboPriority.IsEnabled = false;
                    this.cboPriority.SelectedIndex = -1;

                    this.btnApply.IsEnabled = (this.WindowMode == WindowCategoryMode.Add);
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
            this.WindowMode = WindowCategoryMode.Add;
        }

        /// <summary>
        /// Asks for confirmation, with Yes as the default answer. In Add mode a new item is built
        /// from the fields; in Edit mode the selected row's item is changed in place and then
        /// passed to CategoryDB.Update.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText030, "", MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                if (this.WindowMode == WindowCategoryMode.Add)
                {
                    CategoryItem newCategory = new CategoryItem();

                    try
                    {
                        newCategory.Title = this.txtTitle.Text;
                        newCategory.CategoryCode = this.txtCategoryCode.Text;
                        // Convert.ToInt16 gives 0 for a null selection and throws for a value that
                        // cannot be converted, which lands in the input-error branch below without
                        // saving.
                        newCategory.Priority = Convert.ToInt16(this.cboPriority.SelectedValue);
                    }
                    catch (Exception exception)
                    {
                        string message = Properties.Resources.MessageInputNotValid;
                        if (LocalConfiguration.DebugMode)
                        {
                            // In debug mode the generic text is replaced by the method name and
                            // the exception message.
                            message = "Fehler in Komponente '" + MethodInfo.GetCurrentMethod().Name + "()': "+ exception.Message;
                        }
                        this.lblError.Content = message;
                        return;
                    }

                    ReturnValue result = CategoryDB.AddNew(newCategory);

                    if (result == ReturnValue.NoError)
                    {
                        // Switching to Edit first matters: the WindowMode setter clears the
                        // selection, so doing it after the reload would lose the selection of the
                        // new row.
                        this.WindowMode = WindowCategoryMode.Edit;
                        this.dataGrid1_Init(CategoryDB.GetLatestCategoryID());
                    }
                    else
                    {
                        // Looks up the resource named "Message" followed by the enum member name,
                        // for example "MessageX" for a ReturnValue X. If no such resource exists,
                        // the generic unexpected-error text is shown.
                        string message = Properties.Resources.ResourceManager.GetString("Message" + result.ToString());
                        if (string.IsNullOrEmpty(message))
                        {
                            message = Properties.Resources.MessageUnexpectedError;
                        }
                        this.lblError.Content = message;
                    }
                }
                else if (this.WindowMode == WindowCategoryMode.Edit)
                {
                    CategoryItem updateCategory = (CategoryItem)this.dataGrid1.SelectedItem;

                    try
                    {
                        updateCategory.Title = this.txtTitle.Text;
                        updateCategory.CategoryCode = this.txtCategoryCode.Text;
                        updateCategory.Priority = Convert.ToInt16(this.cboPriority.SelectedValue);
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

                    ReturnValue result = CategoryDB.Update(updateCategory);

                    if (result == ReturnValue.NoError)
                    {
                        // Reloads and selects the edited row again by its ID, so the grid shows
                        // the stored values.
                        this.dataGrid1_Init(updateCategory.CategoryID);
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

        /// <summary>
        /// Asks for confirmation, with No as the default answer. After a successful delete that
        /// empties the table, Add mode is set before the reload, so the empty form is ready for a
        /// new entry.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText028, string.Empty, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ReturnValue result = CategoryDB.Delete((CategoryItem)this.dataGrid1.SelectedItem);

                if (result == ReturnValue.NoError)
                {
                    if (CategoryDB.GetItemsCount() == 0)
                    {
                        this.WindowMode = WindowCategoryMode.Add;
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
            // In Add mode with existing rows, Cancel only discards the typed entry and returns to
            // Edit. Otherwise, including Add mode on an empty table, it closes the window.
            if (this.WindowMode == WindowCategoryMode.Add && this.dataGrid1.Items.Count > 0)
            {
                this.WindowMode = WindowCategoryMode.Edit;
            }
            else
            {
                this.Close();
            }

            if (this.parentWindow != null)
            {
                // Refreshes the parent's category filter and list so they reflect any additions,
                // edits or deletions made here.
                this.parentWindow.BoxFilter_cboCategory_Init();
                this.parentWindow.WindowMailList_Init(null);
            }
        }
        #endregion
    }
}
