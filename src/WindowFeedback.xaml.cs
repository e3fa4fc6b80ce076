/*
 * Shows a feedback dialog with a mailto link and text for the configured feedback e-mail address,
 * and lets Ctrl with the mouse wheel zoom its content. The constructor applies the stored default
 * zoom, sets the title and builds the link. Clicking the link hands its URI to the operating
 * system's shell, and OK closes the window. All zooming goes through ScaleFactor, which keeps the
 * window size and the grid's scale transform in step.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Postbook.Configuration;

namespace Postbook
{
    /// <summary>
    ///     Interaktionslogik für WindowFeedback.xaml
    /// </summary>
    public partial class WindowFeedback : Window
    {
        public WindowFeedback()
        {
            InitializeComponent();
            try
            {
                // The stored zoom is a percentage, so a level of 125 gives a factor of 1.25. It is
                // applied only when ReferToPerson is set and a level is stored.
                if (GlobalConfiguration.ReferToPerson)
                    if (UserConfiguration.DefaultZoomLevel != null)
                        ScaleFactor = (float) UserConfiguration.DefaultZoomLevel/100;
                Title = Common.GetWindowTitle();
                lnkEMail.NavigateUri = new Uri("mailto:" + GlobalConfiguration.UrlEMail +
                                               "?subject=Postbuch Qualitätsrückmeldung");
                tbEMail.Text = GlobalConfiguration.UrlEMail;
            }
            catch (Exception Exc)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, Exc, true);
            }
        }

        private double ScaleFactor
        {
            get { return gridScaleTransform.ScaleX; }
            set
            {
                // Dividing by the old scale before multiplying by the new one resizes from the
                // unscaled size: a 400-wide window at 1.0 set to 1.2 becomes 480, and setting 1.0
                // again returns it to 400.
                Width = Width/gridScaleTransform.ScaleX*value;
                Height = Height/gridScaleTransform.ScaleY*value;

                gridScaleTransform.ScaleX = value;
                gridScaleTransform.ScaleY = value;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void lnkEMail_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Shell execution lets the system's registered mail handler open the mailto URI.
                // Any failure is shown as a message instead of propagating.
                Process browser = new Process
                {
                    StartInfo =
                    {
                        FileName = e.Uri.AbsoluteUri,
                        WindowStyle = ProcessWindowStyle.Normal,
                        UseShellExecute = true
                    }
                };
                browser.Start();
            }
            catch (Exception Exc)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText045, string.Empty, Exc, false);
            }
            // Marking the event handled stops it from travelling further up the element tree.
            e.Handled = true;
        }

        #region Basis-Tasks

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
            if ((Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl)))
                if (args.MiddleButton == MouseButtonState.Pressed)
                {
                }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);
            if ((Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                if (args.Delta > 0)
                {
                    // The bound is checked before stepping, so the factor can end one step past
                    // it: 1.95 steps up to 2.05, and 0.55 steps down to 0.45.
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

        #endregion
    }
}
