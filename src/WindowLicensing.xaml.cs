/*
 * Shows the evaluation status at startup and routes the user on: the constructor computes the
 * remaining trial days from the first-run date and shows OK or Quit accordingly. OK leads to the
 * mail list, optionally after an automatic logon by the current Windows account, or to the login
 * window; other buttons open license key entry, a license request window or the order page in the
 * default browser. Each switch makes the new window the application's main window, closes this one
 * and then shows the new one.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Postbook.Configuration;
using Postbook.Definitions;
using TaskDialogInterop;

namespace Postbook
{
    public partial class WindowLicensing : Window
    {
        /// <summary>
        /// Setting the zoom resizes the window by new over old scale, e.g. height 300 at 1.0
        /// becomes 270 at 0.9, then sets both axes.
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

        public WindowLicensing()
        {
            InitializeComponent();

            try
            {
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.DefaultZoomLevel != null)
                    {
                        this.ScaleFactor = (UserConfiguration.DefaultZoomLevel.Value / 100.0f);
                    }
                }

                this.Title = Common.GetWindowTitle();

                // Evaluation period minus whole days since the first-run date, comparing dates
                // only; 30 days with a first run 12 days ago leaves 18, and without a first-run
                // date the full period counts.
                int daysLeft = ApplicationInfo.FirstRunDateTime != null ? GlobalConfiguration.DaysEvaluation - (DateTime.Now.Date - ApplicationInfo.FirstRunDateTime.Value.Date).Days : GlobalConfiguration.DaysEvaluation;
                // Zero or negative means the period is over, so of OK and Quit only Quit is
                // offered.
                if (daysLeft > 0)
                {
                    this.tbTimeOut.Text = "Sie können die Anwendung noch " + daysLeft.ToString() + " Tag(e) testen.";
                    this.btnOK.Visibility = Visibility.Visible;
                    this.btnQuit.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.tbTimeOut.Text = "Der Testzeitraum ist abgelaufen.";
                    this.btnOK.Visibility = Visibility.Hidden;
                    this.btnQuit.Visibility = Visibility.Visible;
                }

                this.lnkHomePage.NavigateUri = new Uri(GlobalConfiguration.UrlHomePage);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        private void btnChangeLicenseKey_Click(object sender, RoutedEventArgs e)
        {
            WindowSettings windowSettings = new WindowSettings(null);
            windowSettings.WindowMode = WindowSettingsMode.LicenseKey;
            windowSettings.ShowInTaskbar = true;
            windowSettings.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Assigned before closing this window so the main window always refers to a window
            // that is still open.
            Application.Current.MainWindow = windowSettings;
            this.Close();
            windowSettings.Show();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalConfiguration.ReferToPerson)
            {
                if (GlobalConfiguration.EnableWindowsAuthentication)
                {
                    bool allowDatabaseLogon = true;
                    // Holding Escape while pressing OK and confirming the question skips the
                    // automatic logon; the question is asked only while Escape is down.
                    if (Keyboard.IsKeyDown(Key.Escape) && TaskDialog.ShowQuestion(Properties.Resources.MessageText102, string.Empty, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                    {
                        allowDatabaseLogon = false;
                    }
                    if (allowDatabaseLogon)
                    {
                        // Looks up the person by the security identifier of the current Windows
                        // account and opens the user configuration only for a person found with
                        // Online status.
                        PersonItem personItem = PersonDB.Open(WindowsIdentity.GetCurrent().User.ToString());
                        if (personItem != null && personItem.StatusID == Convert.ToInt16(Status.Online))
                        {
                            UserConfiguration.Open(personItem.PersonID);
                        }
                    }
                }

                // Whether a user configuration is open at this point decides between mail list and
                // login window.
                if (UserConfiguration.IsInitialized)
                {
                    WindowMailList windowMailList = new WindowMailList();
                    Application.Current.MainWindow = windowMailList;
                    this.Close();
                    windowMailList.Show();
                }
                else
                {
                    WindowLogin windowLogin = new WindowLogin();
                    Application.Current.MainWindow = windowLogin;
                    this.Close();
                    windowLogin.Show();
                }
            }
            else
            {
                // With ReferToPerson off no logon step runs and the mail list opens directly.
                WindowMailList windowMailList = new WindowMailList();
                Application.Current.MainWindow = windowMailList;
                this.Close();
                windowMailList.Show();
            }
        }

        private void btnOrder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = GlobalConfiguration.UrlOrderPage;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                // Shell execution opens the configured order page in the default browser; a
                // failure is reported and this window stays open.
                process.StartInfo.UseShellExecute = true;
                process.Start();
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText045, string.Empty, ex, false);
            }
        }

        private void btnQuit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnRequestLicenseKey_Click(object sender, RoutedEventArgs e)
        {
            WindowRequestLicenseKey windowRequestLicenseKey = new WindowRequestLicenseKey();
            windowRequestLicenseKey.ShowInTaskbar = true;
            windowRequestLicenseKey.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Application.Current.MainWindow = windowRequestLicenseKey;
            this.Close();
            windowRequestLicenseKey.Show();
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
            // Marked handled in both outcomes so the request is not processed further.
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
                // Zoom steps by 0.1 per notch within about 0.5 to 2, the bound being checked
                // before each step.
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
