/*
 * Lets the signed-in person change their password. It reloads the person record by the configured
 * ID, compares the old password, checks that both new entries match, and writes the record back.
 * Any failure is shown in the error label and the window stays open; only a successful update
 * closes it. Ctrl plus the mouse wheel zooms the content, starting from the user's default zoom
 * level.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Postbook.Configuration;
using Postbook.Definitions;

namespace Postbook
{
    public partial class WindowChangePassword : Window
    {
        /// <summary>
        /// Zoom lives in the grid's scale transform. The setter divides the window size by the old
        /// scale and multiplies it by the new one, so the window grows with its content: a width of
        /// 400 at scale 1.0 becomes 480 at 1.2.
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

        public WindowChangePassword()
        {
            InitializeComponent();

            try
            {
                if (UserConfiguration.DefaultZoomLevel.HasValue)
                {
                    // The stored level is a percentage, so 120 gives a scale of 1.2.
                    this.ScaleFactor = UserConfiguration.DefaultZoomLevel.Value / 100f;
                }

                this.Title = Common.GetWindowTitle();
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            PersonItem personItem = PersonDB.Open(UserConfiguration.PersonID);
            if (personItem == null)
            {
                this.lblError.Content = Properties.Resources.MessageUnexpectedError;
                return;
            }

            if (personItem.Password != this.pwbOldPassword.Password)
            {
                this.lblError.Content = "Das bisherige Passwort ist nicht korrekt.";
                return;
            }

            if (this.pwbNewPassword.Password != this.pwbNewPassword2.Password)
            {
                this.lblError.Content = "Die neuen Passwörter stimmen nicht überein.";
                return;
            }

            personItem.Password = this.pwbNewPassword.Password;

            ReturnValue result = PersonDB.Update(personItem);
            if (result == ReturnValue.NoError)
            {
                TaskDialog.ShowInformation("Das Passwort wurde geändert.");
                this.Close();
            }
            else
            {
                // An error code maps to the resource string named "Message" plus the code's name.
                // A code without such a string shows the generic unexpected-error text.
                string message = Properties.Resources.ResourceManager.GetString("Message" + result.ToString());
                if (string.IsNullOrEmpty(message))
                {
                    message = Properties.Resources.MessageUnexpectedError;
                }
                this.lblError.Content = message;
            }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Each wheel notch changes the scale by 0.1. Zooming in is taken only while the
                // scale is below 2, and zooming out only while it is above 0.5.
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
