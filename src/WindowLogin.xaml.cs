/*
 * Sign-in window. It can prefill the last user name from the local configuration, then checks the
 * name and password against the person table. On success it loads the user configuration, saves
 * the name as the last user, and swaps itself for the mail list as the main window. A failed check
 * clears the password and keeps the window open. Ctrl plus the mouse wheel zooms the content.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Postbook.Configuration;
using Postbook.Definitions;

namespace Postbook
{
    public partial class WindowLogin : Window
    {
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

        public WindowLogin()
        {
            InitializeComponent();

            try
            {
                this.Title = Common.GetWindowTitle();

                // Zuletzt angemeldeten Benutzer vorschlagen
                if (LocalConfiguration.RestoreLastUserName)
                {
                    this.txtUserName.Text = LocalConfiguration.LastUserName;
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // When a name was prefilled, focus goes to the password box, so the user can type the
            // password at once.
            if (string.IsNullOrEmpty(this.txtUserName.Text))
            {
                this.txtUserName.Focus();
            }
            else
            {
                this.pwbPassword.Focus();
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Anmeldung über Benutzername und Passwort
                PersonItem personItem = PersonDB.Open(this.txtUserName.Text, this.pwbPassword.Password);
                // A record whose status is not Online is treated like a wrong password: the user
                // configuration is not opened for it.
                if (personItem != null && personItem.StatusID == Convert.ToInt16(Status.Online))
                {
                    UserConfiguration.Open(personItem.PersonID);
                }

                // Success is read from UserConfiguration.IsInitialized rather than from
                // personItem. A missing record and a record that is not Online both take this
                // branch.
                if (!UserConfiguration.IsInitialized)
                {
                    this.lblError.Content = "Benutzername oder Passwort ist nicht korrekt.";
                    this.pwbPassword.Clear();
                    this.pwbPassword.Focus();
                    return;
                }

                LocalConfiguration.LastUserName = UserConfiguration.UserName;
                // A failed save of the local settings only shows a message; sign-in still goes on.
                if (!LocalConfiguration.Update())
                {
                    TaskDialog.ShowError(Properties.Resources.MessageText017);
                }

                WindowMailList windowMailList = new WindowMailList();
                // The mail list is made the main window before this window closes, so the login
                // window is no longer the main window at the moment it is closed.
                Application.Current.MainWindow = windowMailList;
                this.Close();
                windowMailList.Show();
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.Delta > 0 && this.ScaleFactor < 2)
                {
                    this.ScaleFactor += 0.1;
                }
                else if (args.Delta < 0 && this.ScaleFactor > 0.5)
                {
                    this.ScaleFactor -= 0.1;
                }
            }
        }
    }
}
