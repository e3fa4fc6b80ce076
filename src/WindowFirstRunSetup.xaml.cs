/*
 * Shows a first-run information window: the constructor loads an embedded RTF text into a rich
 * text box and points a hyperlink at the configured home page, which opens in the default browser.
 * Ctrl plus mouse wheel zooms the layout through a scale transform that also resizes the window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using TaskDialogInterop;

namespace Postbook
{
    public partial class WindowFirstRunSetup : Window
    {
        /// <summary>
        /// Setting the zoom resizes the window by new over old scale, so width 400 at 1.0 becomes
        /// 440 at 1.1, then sets both transform axes.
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

        public WindowFirstRunSetup()
        {
            InitializeComponent();

            try
            {
                this.Title = Common.GetWindowTitle();

                Assembly assembly = Assembly.GetExecutingAssembly();
                // Selecting all first makes the load replace the whole document; any failure here,
                // a missing resource included, jumps to the catch and skips the link setup.
                this.richTextBox1.SelectAll();
                using (Stream stream = assembly.GetManifestResourceStream("Postbook.firstrunsetup.rtf"))
                {
                    this.richTextBox1.Selection.Load(stream, DataFormats.Rtf);
                }

                this.lnkHomePage.NavigateUri = new Uri(Configuration.GlobalConfiguration.UrlHomePage);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void lnkHomePage_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = e.Uri.AbsoluteUri;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                process.StartInfo.UseShellExecute = true;
                process.Start();
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText045, string.Empty, ex, false);
            }
            // Marked handled even when starting the browser failed, so the request is not
            // processed further.
            e.Handled = true;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Each notch steps by 0.1; the bound is checked before the step, so zoom stays
                // within about 0.5 to 2.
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
