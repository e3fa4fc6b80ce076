/*
 * Edits the list of string values that belong to a preset chosen in a combo box. The PresetID
 * property reads the combo's selected value as a short. Its setter and the combo's selection
 * handler both choose add mode when that preset has no values and edit mode otherwise, then reload
 * the grid. dataGrid1_Init loads the values of the current PresetID and reselects a given
 * PresetValueID or the first row. Apply stores new or edited values, Delete removes the selected
 * one, and Ctrl plus the mouse wheel zooms the window.
 */
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Postbook
{
    public partial class WindowPresetValue : Window
    {
        private WindowPresetValueMode windowMode;

        public WindowPresetValueMode WindowMode
        {
            get { return this.windowMode; }
            set
            {
                // The mode is stored before the selection is cleared. dataGrid1_SelectionChanged,
                // which that reset can raise, reads WindowMode to keep Apply enabled only in add
                // mode.
                this.windowMode = value;

                this.dataGrid1.SelectedIndex = -1;
                this.lblError.Content = string.Empty;

                this.btnDelete.IsEnabled = false;

                switch (value)
                {
                    case WindowPresetValueMode.Add:
                        // A fresh PresetValueItem supplies the default text for a new value.
                        PresetValueItem presetValueItem = new PresetValueItem();

						this.lblWindowTitle.Content = "Auswahloptionen - Eintrag hinzufügen";

						// While the grid is locked, no row selection can overwrite the value being
						// typed.
						this.dataGrid1.IsEnabled = false;

                        this.txtStringValue.IsEnabled = true;
						this.txtStringValue.Text = presetValueItem.StringValue;

						this.btnNew.IsEnabled = false;
                        this.btnApply.IsEnabled = true;

						break;

                    case WindowPresetValueMode.Edit:
						this.lblWindowTitle.Content = "Auswahloptionen - Eintrag bearbeiten";

                        this.dataGrid1.IsEnabled = true;

                        // The value box stays disabled and empty until a row is selected.
                        this.txtStringValue.IsEnabled = false;
                        this.txtStringValue.Text = string.Empty;

						this.btnNew.IsEnabled = true;
                        this.btnApply.IsEnabled = false;

                        break;
                }
            }
        }

        /// <summary>
        /// The getter returns null when no preset is selected in the combo box.
        /// </summary>
        public short? PresetID
        {
            get
            {
                if (this.BoxPreset_cboPreset.SelectedValue != null)
                {
                    // Convert.ToInt16 throws if the selected value does not fit in a short.
                    return Convert.ToInt16(this.BoxPreset_cboPreset.SelectedValue);
                }

                return null;
            }

            set
            {
                // The setter disables the preset group so the choice stays fixed. Selecting the
                // value may already raise BoxPreset_cboPreset_SelectionChanged, which does the
                // same mode choice and reload; repeating them here also covers a value equal to
                // the current selection.
                this.BoxPreset_grp1.IsEnabled = false;

                this.BoxPreset_cboPreset.SelectedValue = value;

                if (PresetValueDB.GetItemsCount(value) == 0)
                {
                    this.WindowMode = WindowPresetValueMode.Add;
                }
                else
                {
                    this.WindowMode = WindowPresetValueMode.Edit;
                }

                this.dataGrid1_Init();
            }
        }

        /// <summary>
        /// Zoom factor read from the transform's ScaleX.
        /// </summary>
        private double ScaleFactor
        {
            get { return this.gridScaleTransform.ScaleX; }
            set
            {
                // The size is rescaled by the new factor over the old one before the transform
                // changes. For example, a 400-high window at 1.0 set to 0.9 becomes 360 high.
                this.Width = this.Width / this.gridScaleTransform.ScaleX * value;
                this.Height = this.Height / this.gridScaleTransform.ScaleY * value;

                this.gridScaleTransform.ScaleX = value;
                this.gridScaleTransform.ScaleY = value;
            }
        }

        /// <summary>
        /// Fills the preset combo box but sets no mode. The mode and the grid contents follow once
        /// a preset is selected through PresetID or the combo box. Setup errors are shown in an
        /// error dialog.
        /// </summary>
        public WindowPresetValue()
        {
            this.InitializeComponent();

            try
            {
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.DefaultZoomLevel.HasValue)
                    {
                        // A percentage zoom level such as 80 becomes a factor of 0.8.
                        this.ScaleFactor = (UserConfiguration.DefaultZoomLevel.Value / 100F);
                    }
                }

                this.Title = Common.GetWindowTitle();

                this.BoxPreset_cboPreset.ItemsSource = PresetDB.GetItems();

                /* Alternativ-Farbe in DataGrid anzeigen */
                Color? color = Common.GetAlternatingRowsBackColor();
                if (color != null)
                {
                    this.dataGrid1.AlternatingRowBackground = new SolidColorBrush((Color)color);
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Moves keyboard focus to the first focusable control once the window is shown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Keeps the selected row in view after resizing, including the size changes caused by
        /// zooming.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.dataGrid1.SelectedIndex != -1)
            {
                this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
            }
        }
        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            // Steps by 0.1 only while a Ctrl key is held. Each limit is tested before the step, so
            // 1.95 becomes 2.05 and 0.55 becomes 0.45.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) //z.B. aktuelle Seite mit "Strg"+ Mausrad vergrößern
            {
                if (args.Delta > 0)     //vergrössern  
                {
                    if (this.ScaleFactor < 2)
                    {
                        this.ScaleFactor = this.ScaleFactor + 0.1;
                    }
                }
                else if (args.Delta < 0)  //verkleinern
                {
                    if (this.ScaleFactor > 0.5)
                    {
                        this.ScaleFactor = this.ScaleFactor - 0.1;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the preset ID straight from the combo box with the same null handling as PresetID.
        /// A preset with no values opens add mode and one with values opens edit mode, and the grid
        /// is then reloaded.
        /// </summary>
        private void BoxPreset_cboPreset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            short? presetID = null;

			if (this.BoxPreset_cboPreset.SelectedValue != null)
			{
                presetID = Convert.ToInt16(this.BoxPreset_cboPreset.SelectedValue);
            }

            if (PresetValueDB.GetItemsCount(presetID) == 0)
            {
				this.WindowMode = WindowPresetValueMode.Add;
            }
            else
            {
                this.WindowMode = WindowPresetValueMode.Edit;
			}


            this.dataGrid1_Init();
        }

        /// <summary>
        /// Loads only the values of the current preset, or of a null PresetID when none is
        /// selected. It reselects the row with the given PresetValueID, or else the first row.
        /// </summary>
        private void dataGrid1_Init(int? SelectedValue = null)
        {
            try
            {
                this.dataGrid1.ItemsSource = PresetValueDB.GetItems(this.PresetID);

                /* Element aurählen: beim ersten Start: 1.Datensatz, beim letzter Auswahl: alte Auswahl */
                if (SelectedValue != null)
                {
                    /* Position des Datensatzes in der DB feststellen */
                    int selRecord = -1;
                    // Only an ID found in the reloaded list is assigned to SelectedValue.
                    // Otherwise the first-row fallback below takes over.
                    for (int i = 0; i < this.dataGrid1.Items.Count; i++)
                    {
                        if (((PresetValueItem)this.dataGrid1.Items[i]).PresetValueID == (int)SelectedValue)
                        {
                            selRecord = i;
                            break;
                        }
                    }

                    if (selRecord != -1)
                    {
                        this.dataGrid1.SelectedValue = SelectedValue;
                        this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
                    }
                }

                /* Element aktivieren */
                if (this.dataGrid1.HasItems && this.dataGrid1.SelectedIndex == -1)
                {
                    // Runs a layout pass before scrolling to the newly selected first row.
                    this.dataGrid1.SelectedIndex = 0;
                    this.dataGrid1.UpdateLayout();
                    this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
                }

                this.lblError.Content = string.Empty;
                // Shows the number of values listed for the current preset.
                this.statusBarItem1.Content = "Einträge: " + this.dataGrid1.Items.Count.ToString();
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Every selected value can be applied or deleted; unlike the client list, this list has no
        /// protected entry.
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.dataGrid1.SelectedIndex != -1)
                {
                    PresetValueItem presetValueItem = (PresetValueItem)this.dataGrid1.SelectedItem;

                    this.txtStringValue.IsEnabled = true;
                    this.txtStringValue.Text = presetValueItem.StringValue;

                    this.btnApply.IsEnabled = true;
                    this.btnDelete.IsEnabled = true;
                }
                else
                {
                    this.txtStringValue.IsEnabled = false;
                    this.txtStringValue.Text = string.Empty;

                    // With nothing selected, Apply stays usable only while a new value is being
                    // added.
                    this.btnApply.IsEnabled = (this.WindowMode == WindowPresetValueMode.Add);
                    this.btnDelete.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            this.WindowMode = WindowPresetValueMode.Add;
        }

		private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation defaults to Yes in both modes and has no extra message.
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText030, string.Empty, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                if (this.WindowMode == WindowPresetValueMode.Add)
                {
                    PresetValueItem PresetValueItem = new PresetValueItem();

                    try
                    {
                        /* Eingabe überprüfen */
						if (this.PresetID != null)
                        {
                            // With no preset selected, the value is stored under PresetID 0.
                            PresetValueItem.PresetID = this.PresetID.Value;
                        }
                        else
                        {
                            PresetValueItem.PresetID = 0;
                        }

						PresetValueItem.StringValue = this.txtStringValue.Text;

                    }
                    catch (Exception ex)
                    {
                        string message = Properties.Resources.MessageInputNotValid;
                        if (LocalConfiguration.DebugMode)
                        {
                            message = "Fehler in Komponente '" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "()': " + ex.Message;
                        }

                        this.lblError.Content = message;

                        return;
                    }

                    // After adding, the new row is located through
                    // PresetValueDB.GetLatestPresetValueID rather than through an ID on the item.
                    ReturnValue returnValue = PresetValueDB.AddNew(PresetValueItem);
                    if (returnValue == ReturnValue.NoError)
                    {
                        this.WindowMode = WindowPresetValueMode.Edit;

                        /* letztes Element DataGrid in Liste mit der letzten DB-ID auswählnen */
                        this.dataGrid1_Init(PresetValueDB.GetLatestPresetValueID());
                    }
                    else
                    {
                        // The error text is the resource named "Message" plus the ReturnValue
                        // name. When no such resource exists, the generic unexpected-error text is
                        // used.
                        string message = Properties.Resources.ResourceManager.GetString("Message" + returnValue.ToString());
                        if (string.IsNullOrEmpty(message))
                        {
                            message = Properties.Resources.MessageUnexpectedError;
                        }

                        this.lblError.Content = message;
                    }
                }

                else if (this.WindowMode == WindowPresetValueMode.Edit)
                {
                    /* Eingabe überprüfen */
                    PresetValueItem PresetValueItem = (PresetValueItem)this.dataGrid1.SelectedItem;

                    // The selected grid item is modified in place and then passed to
                    // PresetValueDB.Update. Its preset is reset to the combo's current choice, or
                    // to 0 when nothing is selected.
                    try
                    {
                        /* Eingabe überprüfen */
                        if (this.PresetID != null)
                        {
                            PresetValueItem.PresetID = this.PresetID.Value;
                        }
                        else
                        {
                            PresetValueItem.PresetID = 0;
                        }

                        PresetValueItem.StringValue = this.txtStringValue.Text;
                    }
                    catch (Exception ex)
                    {
                        string message = Properties.Resources.MessageInputNotValid;
                        if (LocalConfiguration.DebugMode)
                        {
                            message = "Fehler in Komponente '" + System.Reflection.MethodInfo.GetCurrentMethod().Name + "()': " + ex.Message;
                        }

                        this.lblError.Content = message;

                        return;
                    }

                    ReturnValue returnValue = PresetValueDB.Update(PresetValueItem);
                    if (returnValue == ReturnValue.NoError)
                    {
                        // Reloading with the same PresetValueID keeps the edited row selected.
                        this.dataGrid1_Init(PresetValueItem.PresetValueID);
                    }
                    else
                    {
                        string message = Properties.Resources.ResourceManager.GetString("Message" + returnValue.ToString());
                        if (string.IsNullOrEmpty(message))
                        {
                            message = Properties.Resources.MessageUnexpectedError;
                        }

                        this.lblError.Content = message;
                    }
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves add mode only if the list already has values; otherwise it closes the
            // window.
            if ((this.WindowMode == WindowPresetValueMode.Add) && (this.dataGrid1.Items.Count > 0))
            {
                this.WindowMode = WindowPresetValueMode.Edit;
            }
            else
            {
                this.Close();
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation defaults to No. After a successful delete, the remaining values of
            // the combo's preset are counted; zero switches to add mode before the grid is
            // reloaded with its first row selected.
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText028, string.Empty, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ReturnValue returnValue = PresetValueDB.Delete((PresetValueItem)this.dataGrid1.SelectedItem);
                if (returnValue == ReturnValue.NoError)
                {
					short? presetID = null;

					if (this.BoxPreset_cboPreset.SelectedValue != null)
					{
                        presetID = Convert.ToInt16(this.BoxPreset_cboPreset.SelectedValue);
					}

                    if (PresetValueDB.GetItemsCount(presetID) == 0)
                    {
						this.WindowMode = WindowPresetValueMode.Add;
					}

					/* Element aktivieren */
					this.dataGrid1_Init();
                }
                else
                {
                    string message = Properties.Resources.ResourceManager.GetString("Message" + returnValue.ToString());
                    if (string.IsNullOrEmpty(message))
                    {
                        message = Properties.Resources.MessageUnexpectedError;
                    }

                    this.lblError.Content = message;
                }
            }
        }
    }
}
