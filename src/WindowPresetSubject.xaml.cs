/*
 * Maintains the list of preset subjects in a filtered grid and switches between two modes. In Add
 * mode the grid is locked and a new subject is typed. In Edit mode the selected row's subject can
 * be changed, or the row deleted. Every change goes through PresetSubjectDB and is followed by
 * dataGrid1_Init, which reloads the filtered list and restores or defaults the selection. The
 * WindowMode setter and the grid's SelectionChanged handler together decide which controls are
 * enabled, so the mode is set before the grid is reloaded. Ctrl with the mouse wheel zooms the
 * content.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Postbook.Configuration;
using Postbook.Definitions;

namespace Postbook
{
    /// <summary>
    ///     Interaktionslogik für WindowPresetSubject.xaml
    /// </summary>
    public partial class WindowPresetSubject : Window
    {
        /// <summary>
        /// Backing field of WindowMode. The setter assigns it first so that handlers it triggers
        /// already see the new mode.
        /// </summary>
        private WindowPresetSubjectMode windowMode;

        public WindowPresetSubject()
        {
            InitializeComponent();
            try
            {
                if (GlobalConfiguration.ReferToPerson)
                    if (UserConfiguration.DefaultZoomLevel != null)
                        ScaleFactor = (float) UserConfiguration.DefaultZoomLevel/100;
                Title = Common.GetWindowTitle();
                var alternatingRowsBackColor = Common.GetAlternatingRowsBackColor();
                if (alternatingRowsBackColor != null)
                    dataGrid1.AlternatingRowBackground = new SolidColorBrush(alternatingRowsBackColor.Value);

                // With no rows matching the filter there is nothing to edit, so the window opens
                // straight in Add mode. dataGrid1_Init then loads the grid under whichever mode
                // was chosen.
                if (PresetSubjectDB.GetItemsCount(BoxFilter_txtQuery.Text, false) == 0)
                    WindowMode = WindowPresetSubjectMode.Add;
                else
                    WindowMode = WindowPresetSubjectMode.Edit;

                dataGrid1_Init();
            }
            catch (Exception Exc)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, Exc, true);
            }
        }

        public WindowPresetSubjectMode WindowMode
        {
            get { return windowMode; }
            set
            {
                // The field is set before the selection is cleared, because clearing it raises
                // SelectionChanged, which reads WindowMode to decide whether Apply stays enabled.
                windowMode = value;
                dataGrid1.SelectedIndex = -1;
                lblError.Content = string.Empty;
                btnDelete.IsEnabled = false;
                switch (value)
                {
                    // Add locks the filter and the grid, and pre-fills the text box with a new
                    // item's default subject.
                    case WindowPresetSubjectMode.Add:
                        PresetSubjectItem presetSubjectDefaultValues = new PresetSubjectItem();
                        lblWindowTitle.Content = "Vorbelegungen Betreff - Eintrag hinzufügen";
                        BoxFilter_grp1.IsEnabled = false;
                        dataGrid1.IsEnabled = false;
                        txtSubject.IsEnabled = true;
                        txtSubject.Text = presetSubjectDefaultValues.Subject;
                        btnNew.IsEnabled = false;
                        btnApply.IsEnabled = true;
                        break;
                    // Edit leaves the text box empty and disabled until a row is selected;
                    // SelectionChanged then fills and enables it.
                    case WindowPresetSubjectMode.Edit:
                        lblWindowTitle.Content = "Vorbelegungen Betreff - Eintrag bearbeiten";
                        BoxFilter_grp1.IsEnabled = true;
                        dataGrid1.IsEnabled = true;
                        txtSubject.IsEnabled = false;
                        txtSubject.Text = string.Empty;
                        btnNew.IsEnabled = true;
                        btnApply.IsEnabled = false;
                        break;
                }
            }
        }

        private double ScaleFactor
        {
            get { return gridScaleTransform.ScaleX; }
            set
            {
                // The window is rescaled from its unscaled size before the transform changes: at
                // scale 1.0, a height of 500 set to 0.8 becomes 400.
                Width = Width/gridScaleTransform.ScaleX*value;
                Height = Height/gridScaleTransform.ScaleY*value;

                gridScaleTransform.ScaleX = value;
                gridScaleTransform.ScaleY = value;
            }
        }

        private void BoxFilter_btnReset_Click(object sender, RoutedEventArgs e)
        {
            BoxFilter_txtQuery.Text = string.Empty;
        }

        private void BoxFilter_txtQuery_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The current row's value is kept so that the reloaded, filtered list can reselect it
            // if it still matches. Otherwise dataGrid1_Init falls back to the first row.
            int? selectedValue = null;
            if (dataGrid1.SelectedIndex != -1)
                selectedValue = Convert.ToInt32(dataGrid1.SelectedValue);

            dataGrid1_Init(selectedValue);
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation defaults to Yes, and any other answer leaves everything unchanged.
            if (
                TaskDialog.ShowQuestion(Properties.Resources.MessageText030, "", MessageBoxResult.Yes) !=
                MessageBoxResult.Yes) return;

            if (WindowMode == WindowPresetSubjectMode.Add)
            {
                PresetSubjectItem Item = new PresetSubjectItem();
                // Assigning Subject is wrapped because the item may reject the text. A rejection
                // is shown in the error label and nothing is stored; the exception text and method
                // name appear only in debug mode.
                try
                {
                    Item.Subject = txtSubject.Text;
                }
                catch (Exception Exc)
                {
                    var sExc = Properties.Resources.MessageInputNotValid;
                    if (LocalConfiguration.DebugMode)
                        sExc = "Fehler in Komponente '" + MethodBase.GetCurrentMethod().Name + "()': " + Exc.Message;
                    lblError.Content = sExc;
                    return;
                }
                ReturnValue result = PresetSubjectDB.AddNew(Item);
                if (result == ReturnValue.NoError)
                {
                    // After a successful insert the window returns to Edit mode and reselects the
                    // newest entry by its ID.
                    WindowMode = WindowPresetSubjectMode.Edit;
                    dataGrid1_Init(PresetSubjectDB.GetLatestPresetSubjectID());
                }
                else
                {
                    // The result's name picks a resource: a result named Foo looks up MessageFoo.
                    // A result without such a resource falls back to the generic unexpected-error
                    // text.
                    var Message = Properties.Resources.ResourceManager.GetString("Message" + result);
                    if (string.IsNullOrEmpty(Message))
                        Message = Properties.Resources.MessageUnexpectedError;
                    lblError.Content = Message;
                }
            }
            else if (WindowMode == WindowPresetSubjectMode.Edit)
                {
                    // The text is written into the grid's own selected item, which is then passed
                    // to Update. The reload afterwards reselects that item by its ID.
                    PresetSubjectItem Item = (PresetSubjectItem) dataGrid1.SelectedItem;
                    try
                    {
                        Item.Subject = txtSubject.Text;
                    }
                    catch (Exception Exc)
                    {
                        var sExc = Properties.Resources.MessageInputNotValid;
                        if (LocalConfiguration.DebugMode)
                            sExc = "Fehler in Komponente '" + MethodBase.GetCurrentMethod().Name + "()': " + Exc.Message;
                        lblError.Content = sExc;
                        return;
                    }
                    ReturnValue result = PresetSubjectDB.Update(Item);
                    if (result == ReturnValue.NoError)
                        dataGrid1_Init(Item.PresetSubjectID);
                    else
                    {
                        var Message = Properties.Resources.ResourceManager.GetString("Message" + result);
                        if (string.IsNullOrEmpty(Message))
                            Message = Properties.Resources.MessageUnexpectedError;
                        lblError.Content = Message;
                    }
                }
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel steps back one level. In Add mode with rows present it returns to Edit.
            // Otherwise it clears an active filter, which reloads the full list through
            // TextChanged. It closes the window only when that full list is empty or when no
            // filter was set.
            if ((WindowMode == WindowPresetSubjectMode.Add) && (dataGrid1.Items.Count > 0))
                WindowMode = WindowPresetSubjectMode.Edit;
            else if (!(BoxFilter_txtQuery.Text == string.Empty))
                {
                    BoxFilter_txtQuery.Text = string.Empty;
                    if (dataGrid1.Items.Count > 0)
                        WindowMode = WindowPresetSubjectMode.Edit;
                    else
                        Close();
                }
                else Close();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Deletion asks first, with No as the default answer.
            if (
                TaskDialog.ShowQuestion(Properties.Resources.MessageText028, string.Empty, MessageBoxResult.No) !=
                MessageBoxResult.Yes) return;

            ReturnValue result = PresetSubjectDB.Delete((PresetSubjectItem) dataGrid1.SelectedItem);
            if (result == ReturnValue.NoError)
            {
                // When the delete removed the last row matching the filter, the window switches to
                // Add mode before the reload.
                if (PresetSubjectDB.GetItemsCount(BoxFilter_txtQuery.Text, false) == 0)
                    WindowMode = WindowPresetSubjectMode.Add;
                dataGrid1_Init();
            }
            else
            {
                var Message = Properties.Resources.ResourceManager.GetString("Message" + result);
                if (string.IsNullOrEmpty(Message))
                    Message = Properties.Resources.MessageUnexpectedError;
                lblError.Content = Message;
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            WindowMode = WindowPresetSubjectMode.Add;
        }

        /// <summary>
        /// Reloads the grid with the current filter. It selects the row whose ID equals
        /// SelectedValue, or the first row when none is given or that row is not listed. With no
        /// rows, nothing is selected.
        /// </summary>
        private void dataGrid1_Init(int? SelectedValue = null)
        {
            try
            {
                dataGrid1.ItemsSource = PresetSubjectDB.GetItems(BoxFilter_txtQuery.Text, false);
                if (SelectedValue != null)
                {
                    // check if value exists a index
                    int Index = -1;
                    // IDs are compared as strings, so a value of 7 matches an item whose ID is 7
                    // in text form. The selection is set only when a matching row exists.
                    for (int i = 0; i < dataGrid1.Items.Count; i++)
                        if (((IBasicItem) dataGrid1.Items[i]).ID == SelectedValue.ToString())
                        {
                            Index = i;
                            break;
                        }
                    if (Index != -1)
                    {
                        dataGrid1.SelectedValue = SelectedValue.Value;
                        dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
                    }
                }
                // Without a row to restore, the first row is selected so that the edit fields show
                // an entry whenever the list is not empty. The layout is updated before scrolling
                // to it.
                if (dataGrid1.HasItems && (dataGrid1.SelectedIndex == -1))
                {
                    dataGrid1.SelectedIndex = 0;
                    dataGrid1.UpdateLayout();
                    dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
                }
                lblError.Content = string.Empty;
                // The count reflects only the rows that match the current filter.
                statusBarItem1.Content = "Einträge: " + dataGrid1.Items.Count;
            }
            catch (Exception Exc)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, Exc, true);
            }
        }

        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A selected row fills the text box and enables Apply and Delete. With no
                // selection, the text box is cleared and Apply stays enabled only in Add mode,
                // where the WindowMode setter re-enables the text box afterwards.
                if (dataGrid1.SelectedIndex != -1)
                {
                    var Item = (PresetSubjectItem) dataGrid1.SelectedItem;
                    txtSubject.IsEnabled = true;
                    txtSubject.Text = Item.Subject;
                    btnApply.IsEnabled = true;
                    btnDelete.IsEnabled = true;
                }
                else
                {
                    txtSubject.IsEnabled = false;
                    txtSubject.Text = string.Empty;
                    btnApply.IsEnabled = (WindowMode == WindowPresetSubjectMode.Add);
                    btnDelete.IsEnabled = false;
                }
            }
            catch (Exception Exc)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, Exc, true);
            }
        }

        #region Basis-Tasks

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                if (args.MiddleButton == MouseButtonState.Pressed)
                {
                }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.Delta > 0)
                {
                    if (ScaleFactor < 2)
                        ScaleFactor = ScaleFactor + 0.1;
                }
                else if (args.Delta < 0)
                {
                    if (ScaleFactor > 0.5)
                        ScaleFactor = ScaleFactor - 0.1;
                }
            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves keyboard focus to the next focusable element so that the window starts
                // with an input focused.
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception Exc)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, Exc, true);
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the selected row visible when resizing or zooming changes how many rows fit.
            if (dataGrid1.SelectedIndex != -1)
                dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
        }

        #endregion
    }
}
