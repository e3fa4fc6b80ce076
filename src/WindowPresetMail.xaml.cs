/*
 * Lets the user enter a preset mail identifier, opens the matching preset and starts a mail item
 * window in SentAddPreset mode prefilled from it. The identifier is either 6 characters parsed as
 * an integer or 32 characters parsed as a Guid. txtUID_TextChanged enables OK only for those two
 * lengths, and btnOK_Click does the lookup and reports any failure in an error dialog. The
 * constructor also treats a negative result from PresetMailDB.GetAutoDeletingResult as an error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Postbook.Configuration;
using Postbook.Definitions;

namespace Postbook
{
    /// <summary>
    /// Interaktionslogik für WindowPresetMail.xaml
    /// </summary>
    /// 
    public partial class WindowPresetMail : Window
    {
        private WindowMailList parentWindow;
        private double ScaleFactor { get { return this.gridScaleTransform.ScaleX; } set { this.Width = this.Width / this.gridScaleTransform.ScaleX * value; this.Height = this.Height / this.gridScaleTransform.ScaleY * value; this.gridScaleTransform.ScaleX = value; this.gridScaleTransform.ScaleY = value; } }

        public WindowPresetMail(WindowMailList ParentWindow)
        {
            InitializeComponent();

            this.parentWindow = ParentWindow;

            try
            {
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.DefaultZoomLevel.HasValue)
                        this.ScaleFactor = UserConfiguration.DefaultZoomLevel.Value / 100f;
                }

                this.Title = Common.GetWindowTitle();

                txtUID.Focus();

                // A negative result is turned into a generic exception so that it reaches the
                // error dialog in the catch block.
                if (PresetMailDB.GetAutoDeletingResult() < 0) throw new Exception();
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

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PresetMailItem presetMailItem = null;
                // Six characters that do not parse as an integer leave presetMailItem null. For 32
                // characters, new Guid needs 32 hex digits and throws otherwise; that exception
                // also ends in the error dialog.
                if (txtUID.Text.Length == 6)
                {
                    int intUID;
                    if (int.TryParse(txtUID.Text, out intUID))
                        presetMailItem = PresetMailDB.Open(intUID);
                }
                else if (txtUID.Text.Length == 32)                
                    presetMailItem = PresetMailDB.Open(new Guid(txtUID.Text));

                // An unknown identifier or a failed parse leaves null here, which becomes the
                // MessageText044 error.
                if (presetMailItem == null) throw new Exception();

                // The mail item window is owned by the mail list window and receives the preset's
                // UID and Internal flag before it is shown.
                WindowMailItem windowMailItem = new WindowMailItem(parentWindow);
                windowMailItem.Owner = parentWindow;
                windowMailItem.WindowMode = WindowMailItemMode.SentAddPreset;
                windowMailItem.PresetUID = presetMailItem.UID;
                windowMailItem.Internal = presetMailItem.Internal;

                // This window closes before the mail item dialog opens, so only the new dialog
                // remains on top of the parent.
                this.Close();

                this.ShowWindowAsDialog(windowMailItem);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText044, string.Empty, ex, false);
            }
        }

        protected override void OnPreviewMouseDown(System.Windows.Input.MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);

            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                if (args.MiddleButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                }
            }
        }

        protected override void OnPreviewMouseWheel(System.Windows.Input.MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                // Each Ctrl+wheel step changes the scale by 0.1. The bounds are checked before
                // each step, keeping it roughly between 0.5 and 2.0.
                if (args.Delta > 0 && this.ScaleFactor < 2.0d)
                    this.ScaleFactor += 0.1d;
                else if (args.Delta < 0 && this.ScaleFactor > 0.5d)
                    this.ScaleFactor -= 0.1d;
            }
        }

        /// <summary>
        /// Dims this window while the dialog is modal and restores full opacity even if ShowDialog
        /// throws, returning null in that case.
        /// </summary>
        private bool? ShowWindowAsDialog(Window window)
        {
            bool? returnValue = null;

            try
            {
                this.Opacity = 0.25;
                returnValue = window.ShowDialog();
                this.Opacity = 1.0;
            }
            catch
            {
                this.Opacity = 1.0;
            }

            return returnValue;
        }

        private void txtUID_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the length is checked here; whether the text parses is checked when OK is
            // clicked.
            if (txtUID.Text.Length == 6)
            {
                btnOK.IsEnabled = true;
                return;
            }
            else if (txtUID.Text.Length == 32)
            {
                btnOK.IsEnabled = true;
                return;
            }

            btnOK.IsEnabled = false;
        }
    }
}
