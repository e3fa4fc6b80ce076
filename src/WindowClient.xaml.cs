/*
 * Maintains the list of client entries in a dialog that switches between an add mode and an edit
 * mode. The WindowMode setter resets the grid selection, the error label and the button states for
 * each mode. The constructor and the New, Cancel, Apply and Delete handlers change state through
 * that setter and then reload the grid with dataGrid1_Init, which reselects a given ClientID or
 * falls back to the first row. Selecting a row fills the title box and enables editing, except for
 * the entry stored in "postbook.ini". Changing or deleting the entry whose title matches the
 * active configuration shows a notice and restarts the application through the parent window. Ctrl
 * plus the mouse wheel zooms the whole window.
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
    public partial class WindowClient : Window
    {
        /// <summary>
        /// In Add the grid is locked and the title box holds a new entry; in Edit the grid is
        /// unlocked and the box edits the selected row.
        /// </summary>
        public enum WindowClientMode
        {
            Add,
            Edit
        }

        /// <summary>
        /// Owning mail list window. When it is null, changing the active client still shows its
        /// notice, but no restart happens.
        /// </summary>
        private WindowMailList parentWindow;
        private WindowClientMode windowMode;

        public WindowClientMode WindowMode
        {
            get { return this.windowMode; }
            set
            {
                // The mode is stored first. The selection reset below can raise
                // dataGrid1_SelectionChanged, and that handler reads WindowMode to decide whether
                // Apply stays enabled.
                this.windowMode = value;

                // Clearing the selection empties the title box through the selection handler. The
                // switch below then sets the final state of each control for the new mode.
                this.dataGrid1.SelectedIndex = -1;
                this.lblError.Content = string.Empty;

                this.btnDelete.IsEnabled = false; ;

                switch (value)
                {
                    case WindowClientMode.Add:
                        // A fresh ClientItem supplies the default title shown for a new entry.
                        ClientItem clientItem = new ClientItem();

                        this.lblWindowTitle.Content = "Mandanten - Eintrag hinzufügen";

                        // While the grid is locked, no row selection can reach
                        // dataGrid1_SelectionChanged and overwrite the title being typed.
                        this.dataGrid1.IsEnabled = false;

                        this.txtTitle.IsEnabled = true;
                        this.txtTitle.Text = clientItem.Title;

                        this.btnNew.IsEnabled = false;
                        this.btnApply.IsEnabled = true;

                        break;

                    case WindowClientMode.Edit:
                        this.lblWindowTitle.Content = "Mandanten - Eintrag bearbeiten";

                        this.dataGrid1.IsEnabled = true;

                        // In edit mode the box stays disabled and empty until a row is selected.
                        // dataGrid1_Init or the user then selects one, which enables it.
                        this.txtTitle.IsEnabled = false;
                        this.txtTitle.Text = string.Empty;

                        this.btnNew.IsEnabled = true;
                        this.btnApply.IsEnabled = false;

                        break;
                }
            }
        }

        /// <summary>
        /// Uniform zoom factor held in the grid's scale transform; ScaleX is read as the current
        /// value.
        /// </summary>
        private double ScaleFactor
        {
            get { return this.gridScaleTransform.ScaleX; }
            set
            {
                // The size is recalculated before the transform changes because it divides by the
                // old factor. For example, a 600-wide window at 1.0 set to 1.2 becomes 720 wide,
                // and setting it back to 1.0 gives 720 / 1.2 = 600 again.
                this.Width = this.Width / this.gridScaleTransform.ScaleX * value;
                this.Height = this.Height / this.gridScaleTransform.ScaleY * value;

                this.gridScaleTransform.ScaleX = value;
                this.gridScaleTransform.ScaleY = value;
            }
        }

        /// <summary>
        /// The default zoom applies only when GlobalConfiguration.ReferToPerson is set. Any
        /// exception during setup is shown in an error dialog instead of being raised to the
        /// caller.
        /// </summary>
        public WindowClient(WindowMailList ParentWindow)
        {
            this.InitializeComponent();

            this.parentWindow = ParentWindow;

            try
            {
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.DefaultZoomLevel.HasValue)
                    {
                        // The zoom level is a percentage; dividing by 100F turns 125 into 1.25.
                        this.ScaleFactor = (UserConfiguration.DefaultZoomLevel.Value / 100F);
                    }
                }

                this.Title = Common.GetWindowTitle();

                /* Alternativ-Farbe in DataGrid anzeigen */
                Color? color = Common.GetAlternatingRowsBackColor();
                if (color != null)
                {
                    this.dataGrid1.AlternatingRowBackground = new SolidColorBrush((Color)color);
                }

                // With no clients stored, the window opens in add mode so the first entry can be
                // typed at once; otherwise it opens in edit mode.
                if (ClientDB.GetItemsCount() == 0)
                {
                    this.WindowMode = WindowClientMode.Add;
                }
                else
                {
                    this.WindowMode = WindowClientMode.Edit;
                }

                /* Element aktivieren */
                this.dataGrid1_Init();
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
        /// Zooming changes the window size through ScaleFactor, so this also keeps the selected row
        /// in view after each zoom step.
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
        /// <summary>
        /// Zooms in 0.1 steps only while a Ctrl key is held; a wheel delta of zero changes nothing.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) //z.B. aktuelle Seite mit "Strg"+ Mausrad vergrößern
            {
                if (args.Delta > 0)     //vergrössern  
                {
                    // The limit is tested before stepping, so the factor can pass it by up to one
                    // step: 1.95 becomes 2.05, and 0.55 becomes 0.45 below.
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
        /// Reloads all clients from ClientDB and selects the row whose ClientID equals
        /// SelectedValue. Without an ID, or with an ID not in the list, it selects the first row.
        /// Either selection fills the edit controls through dataGrid1_SelectionChanged.
        /// </summary>
        private void dataGrid1_Init(Guid? SelectedValue = null)
        {
            try
            {
                this.dataGrid1.ItemsSource = ClientDB.GetItems();

                /* Element aurählen: beim ersten Start: 1.Datensatz, beim letzter Auswahl: alte Auswahl */
                if (SelectedValue != null)
                {
                    // Postion des Datensatzes in der DB feststellen
                    int selRecord = -1;
                    // The search ensures SelectedValue is only assigned for an ID present in the
                    // reloaded list. An unknown ID leaves the selection to the first-row fallback
                    // below.
                    for (int i = 0; i < this.dataGrid1.Items.Count; i++)
                    {
                        if (((ClientItem)this.dataGrid1.Items[i]).ClientID == (Guid)SelectedValue)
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

                // Runs a layout pass before scrolling so that the newly selected first row can be
                // brought into view.
                if (this.dataGrid1.HasItems && this.dataGrid1.SelectedIndex == -1)
                {
                    this.dataGrid1.SelectedIndex = 0;
                    this.dataGrid1.UpdateLayout();
                    this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
                }

                this.lblError.Content = string.Empty;
                // Shows the total row count, e.g. "Einträge: 3" for three clients.
                this.statusBarItem1.Content = "Einträge: " + this.dataGrid1.Items.Count.ToString();
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// With a row selected, the title box shows that client's title. Without a selection, the
        /// box is cleared and Apply stays enabled only in add mode.
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.dataGrid1.SelectedIndex != -1)
                {
                    ClientItem clientItem = (ClientItem)this.dataGrid1.SelectedItem;

                    this.txtTitle.IsEnabled = true;
                    this.txtTitle.Text = clientItem.Title;

                    // The entry whose FileName is "postbook.ini" can be selected and viewed, but
                    // Apply and Delete stay disabled for it.
                    this.btnApply.IsEnabled = (clientItem.FileName != "postbook.ini");
                    this.btnDelete.IsEnabled = (clientItem.FileName != "postbook.ini");
                }
                else
                {
                    this.txtTitle.IsEnabled = false;
                    this.txtTitle.Text = string.Empty;

                    this.btnApply.IsEnabled = (this.WindowMode == WindowClientMode.Add);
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
            this.WindowMode = WindowClientMode.Add;
        }

        /// <summary>
        /// The confirmation defaults to Yes in add mode. In edit mode it defaults to No and adds an
        /// extra message.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            string messageContent = string.Empty;
            MessageBoxResult resultDefault = MessageBoxResult.Yes;

            if (this.WindowMode == WindowClientMode.Edit)
            {
                messageContent = Properties.Resources.MessageText106;
                resultDefault = MessageBoxResult.No;
            }

            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText030, messageContent, resultDefault) == MessageBoxResult.Yes)
            {
                if (this.WindowMode == WindowClientMode.Add)
                {
                    ClientItem clientItem = new ClientItem();

                    try
                    {
                        /* Eingabe überprüfen */
                        clientItem.Title = this.txtTitle.Text;
                        // The file name is derived from the lowercased title, e.g. "Nord" gives
                        // "postbook.nord.ini", before GetValidFileName checks it. An exception
                        // here is reported in the error label, with the method name and exception
                        // text in debug mode, and nothing is saved.
                        clientItem.FileName = Common.GetValidFileName(string.Format("postbook.{0}.ini", this.txtTitle.Text.ToLower()), true);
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

                    // On success the window switches to edit mode and reselects the new entry by
                    // its ClientID.
                    ReturnValue returnValue = ClientDB.AddNew(clientItem);
                    if (returnValue == ReturnValue.NoError)
                    {
                        this.WindowMode = WindowClientMode.Edit;

                        /* letztes Element DataGrid in Liste mit der letzten DB-ID auswählnen */
                        this.dataGrid1_Init(clientItem.ClientID);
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

                else if (this.WindowMode == WindowClientMode.Edit)
                {
                    /* Element aus dem DataGrid auslesen (ClientID wurde beim SelectionChanged-Event zugewiesen */
                    ClientItem clientItem = (ClientItem)this.dataGrid1.SelectedItem;

                    /* Der aktuell ausgewählte Eintrag entspricht dem aktuell eingestellten Client ? */
                    bool isCurrentClient = false;

                    // The title is compared with LocalConfiguration.Title before it is
                    // overwritten, so the check sees the stored title and not the new one. The
                    // selected grid item is modified in place and then passed to ClientDB.Update.
                    try
                    {
                        /* Eingabe überprüfen */
                        if (clientItem.Title == LocalConfiguration.Title)
                        {
                            isCurrentClient = true;
                        }

                        clientItem.Title = this.txtTitle.Text;
                        clientItem.FileName = Common.GetValidFileName(string.Format("postbook.{0}.ini", this.txtTitle.Text.ToLower()), true);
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

                    ReturnValue returnValue = ClientDB.Update(clientItem);
                    if (returnValue == ReturnValue.NoError)
                    {
                        // Reloading with the same ClientID keeps the edited row selected.
                        this.dataGrid1_Init(clientItem.ClientID);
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

                    // For the active client, sets the parent's HideMessageOnClosing, clears its
                    // SaveStatusOnClosed and calls Common.Restart after showing the notice.
                    if (isCurrentClient)
                    {
                        TaskDialog.ShowInformation(Properties.Resources.MessageText104, "", false);

                        if (this.parentWindow != null)
                        {
                            this.parentWindow.HideMessageOnClosing = true;
                            this.parentWindow.SaveStatusOnClosed = false;

                            Common.Restart();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// In add mode with existing entries, Cancel only returns to edit mode. In any other case,
        /// including add mode on an empty list, it closes the window.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if ((this.WindowMode == WindowClientMode.Add) && (this.dataGrid1.Items.Count > 0))
            {
                this.WindowMode = WindowClientMode.Edit;
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// The confirmation defaults to No. A successful delete leaves the grid to reselect its
        /// first row; if the table is now empty, the window switches to add mode first.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText028, Properties.Resources.MessageText107, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                /* Element aus dem DataGrid auslesen (ClientID wurde beim SelectionChanged-Event zugewiesen */
                ClientItem clientItem = (ClientItem)this.dataGrid1.SelectedItem;

                ReturnValue returnValue = ClientDB.Delete(clientItem);
                if (returnValue == ReturnValue.NoError)
                {
                    if (ClientDB.GetItemsCount() == 0)
                    {
                        this.WindowMode = WindowClientMode.Add;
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

                /* Der aktuell ausgewählte Eintrag entspricht dem aktuell eingestellten Client ? */
                if (clientItem.Title == LocalConfiguration.Title)
                {
                    // Deleting the active client triggers the same notice and restart sequence as
                    // editing it, using a different message.
                    TaskDialog.ShowInformation(Properties.Resources.MessageText105, "", false);

                    if (this.parentWindow != null)
                    {
                        this.parentWindow.HideMessageOnClosing = true;
                        this.parentWindow.SaveStatusOnClosed = false;

                        Common.Restart();
                    }
                }
            }
        }
    }
}
