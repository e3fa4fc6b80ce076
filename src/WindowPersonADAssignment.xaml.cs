/*
 * A dialog that searches Active Directory for user accounts and writes the chosen account's name
 * and SID into the owning WindowPerson's text boxes. The last name, first name, phone and email go
 * across too when their check boxes are ticked. The Refresh button substitutes the search phrase
 * into the configured filter and fills the grid. A selection enables OK, which copies the fields
 * and closes. Delete clears the two account fields on the parent. Holding Ctrl while turning the
 * mouse wheel zooms the grid and resizes the window with it.
 */
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.Properties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Postbook
{
    /// <summary>
    /// Interaktionslogik für WindowPersonADAssignment.xaml
    /// </summary>
    public partial class WindowPersonADAssignment : Window
    {
        /*
         * 
         * 
         * === === === Elementvariablen und -konstanten
         * 
         * 
         */
        private WindowPerson parentWindow;
        /*
         * 
         * 
         * === === === Ressourcen (ScaleTransform)
         * 
         * 
         */
        private double ScaleFactor
        {
            get
            {
                // The setter keeps ScaleX and ScaleY equal, so ScaleX alone stands for the whole
                // zoom.
                return this.gridScaleTransform.ScaleX;
            }
            set
            {
                // Width and height are computed before the transform is updated, because they
                // divide by the old scale. A width of 600 at scale 1.0 set to 1.2 becomes 600 /
                // 1.0 * 1.2 = 720.
                this.Width = this.Width / this.gridScaleTransform.ScaleX * value;
                this.Height = this.Height / this.gridScaleTransform.ScaleY * value;
                this.gridScaleTransform.ScaleX = value;
                this.gridScaleTransform.ScaleY = value;
            }
        }
        /*
         * 
         * 
         * === === === Konstruktor
         * 
         * 
         */
        public WindowPersonADAssignment(WindowPerson ParentWindow)
        {
            this.InitializeComponent();
            this.parentWindow = ParentWindow;
            try
            {
                // The stored zoom is applied only when ReferToPerson is true. It is a percentage,
                // so 125 becomes a factor of 1.25.
                if (GlobalConfiguration.ReferToPerson == true)
                {
                    if (UserConfiguration.DefaultZoomLevel != null)
                    {
                        this.ScaleFactor = System.Convert.ToDouble(UserConfiguration.DefaultZoomLevel) / 100;
                    }
                }
                this.Title = Common.GetWindowTitle();
                this.BoxFilter_txtActiveDirectorySearchPath.Text = GlobalConfiguration.ActiveDirectorySearchPath;
                // OK stays disabled until dataGrid1_SelectionChanged sees a selected row.
                this.btnOK.IsEnabled = false;
                // Delete is offered only when the parent already holds an account name or SID to
                // clear.
                if (this.parentWindow != null && (this.parentWindow.txtWindowsUserName.Text != System.String.Empty || this.parentWindow.txtWindowsSID.Text != System.String.Empty))
                {
                    this.btnDelete.IsEnabled = true;
                }
                else
                {
                    this.btnDelete.IsEnabled = false;
                }
            }
            catch (System.Exception exception)
            {
                // A setup failure is shown in a dialog, but the window is still created and can be
                // shown.
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }
        /*
         * 
         * 
         * === === === EventHandler (Window)
         * 
         * 
         */
        /* EventHandler (Mouse) -> */
        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {            
            base.OnPreviewMouseDown(args);
        }
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);
            // The wheel zooms only while either Ctrl key is held. Otherwise the event keeps its
            // normal scrolling behaviour through the base call.
            if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                if (args.Delta > 0)
                {
                    // The limit is checked before the 0.1 step, so the factor can slightly pass
                    // the bounds. Stepping from 1.25 goes 1.35 … 1.95, then 2.05.
                    if (this.ScaleFactor < 2)
                    {
                        this.ScaleFactor += 0.1;
                    }
                }
                if (args.Delta < 0)
                {
                    if (this.ScaleFactor > 0.5)
                    {
                        this.ScaleFactor -= 0.1;
                    }
                }
            }
        }
        /*
         * 
         * 
         * === === === EventHandler (Control)
         * 
         * 
         */
        /* EventHandler (Button) -> */
        private void BoxFilter_btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // The grid is filled only on this click, and the constructor loads nothing.
            this.dataGrid1_Init();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a parent, Delete only closes the window.
                if (this.parentWindow != null)
                {
                    this.parentWindow.txtWindowsUserName.Text = System.String.Empty;
                    this.parentWindow.txtWindowsSID.Text = System.String.Empty;
                }
                this.Close();
            }
            catch (System.Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // OK closes the window even with no row selected, and in that case it changes
                // nothing on the parent.
                if (this.dataGrid1.SelectedIndex != -1)
                {
                    if (this.parentWindow != null)
                    {
                        // The rows come from ADUserDB.GetItems in dataGrid1_Init, so each selected
                        // item is an ADUserItem.
                        ADUserItem item = (ADUserItem)this.dataGrid1.SelectedItem;
                        this.parentWindow.txtWindowsUserName.Text = item.SamAccountName;
                        this.parentWindow.txtWindowsSID.Text = item.ObjectSid;
                        // IsChecked is a nullable bool, so an indeterminate check box counts as
                        // unchecked here.
                        if (this.chkApplyUserName.IsChecked == true)
                        {
                            this.parentWindow.txtUserName.Text = item.SamAccountName;
                        }
                        if (this.chkApplyLastName.IsChecked == true)
                        {
                            this.parentWindow.txtLastName.Text = item.Sn;
                        }
                        if (this.chkApplyFirstName.IsChecked == true)
                        {
                            this.parentWindow.txtFirstName.Text = item.GivenName;
                        }
                        if (this.chkApplyPhone.IsChecked == true)
                        {
                            this.parentWindow.txtPhone.Text = item.TelephoneNumber;
                        }
                        if (this.chkApplyEmail.IsChecked == true)
                        {
                            this.parentWindow.txtEmail.Text = item.Mail;
                        }
                    }
                }
                this.Close();
            }
            catch (System.Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }
        /* EventHandler (DataGrid) -> */
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is selected, including after ItemsSource is
                // replaced by a new search.
                if (this.dataGrid1.SelectedIndex != -1)
                {
                    this.btnOK.IsEnabled = true;
                }
                else
                {
                    this.btnOK.IsEnabled = false;
                }
            }
            catch (System.Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }
        /*
         * 
         * 
         * === === === Methodiken (Init)
         * 
         * 
         */
        private void dataGrid1_Init()
        {
            try
            {
                // The wait cursor is applied to the whole application until it is reset on either
                // the success path or the error path.
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                ADUserDBGetItemsReturnValue returnValue;
                // The search phrase is inserted verbatim in place of the %SAMACCOUNTNAME%
                // placeholder. A filter "(sAMAccountName=%SAMACCOUNTNAME%)" with the phrase
                // "mill*" becomes "(sAMAccountName=mill*)".
                string filter = GlobalConfiguration.ActiveDirectorySearchFilter.Replace("%SAMACCOUNTNAME%", this.BoxFilter_txtSearchPhrase.Text);
                // The path is read from the text box, which starts with the configured path but
                // can be edited by the user.
                returnValue = ADUserDB.GetItems(this.BoxFilter_txtActiveDirectorySearchPath.Text, filter, false);
                // GetItems reports failure through ExceptionMessage rather than by throwing, so
                // the message is rethrown here to reach the shared error display.
                if (string.IsNullOrEmpty(returnValue.ExceptionMessage))
                {
                    this.dataGrid1.ItemsSource = returnValue.ADUserItems;
                }
                else
                {
                    throw new System.Exception(returnValue.ExceptionMessage);
                }
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            }
            catch (System.Exception exception)
            {
                // The cursor is reset here as well, because the throw skips the reset above.
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                TaskDialog.ShowError(Properties.Resources.MessageText101, string.Empty, exception, false);
            }
        }
    }
}
