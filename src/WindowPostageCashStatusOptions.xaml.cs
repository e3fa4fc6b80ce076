/*
 * Lets the user pick a date range for a postage cash status report, then opens that report in a
 * modal report window owned by the mail list window. Both date pickers feed btnOK_Init, which
 * enables OK only when both dates are set and the start is not after the end. The last-month and
 * last-year buttons fill both pickers at once. On OK, sums of postage cash charges and postage
 * before and within the range are turned into formatted strings and passed as parameters to a
 * local report. Ctrl plus mouse wheel rescales the window through ScaleFactor.
 */
using System;
using System.Data.OleDb;
using System.DirectoryServices;
using System.IO;
using System.Net.Mail;
using System.Printing;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Services.Protocols;
using System.Windows;
using Microsoft.Reporting.WinForms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Postbook.Configuration;
using Postbook.Definitions;


namespace Postbook
{  
    /// <summary>
    /// Interaktionslogik für WindowPostageCashStatusOptions.xaml
    /// </summary>
    /// 
    public partial class WindowPostageCashStatusOptions : Window
    {
        private WindowMailList parentWindow;
        /// <summary>
        /// The setter divides the current window size by the old scale and multiplies it by the new
        /// one, so the window grows with its content. For example, a width of 400 at scale 1.0
        /// becomes 480 when set to 1.2.
        /// </summary>
        private double ScaleFactor { get { return this.gridScaleTransform.ScaleX; } set { this.Width = this.Width / this.gridScaleTransform.ScaleX * value; this.Height = this.Height / this.gridScaleTransform.ScaleY * value; this.gridScaleTransform.ScaleX = value; this.gridScaleTransform.ScaleY = value; } }
        /// <summary>
        /// Caches the last seen selection so the SelectedDateChanged handlers re-evaluate the OK
        /// button only when the value actually differs.
        /// </summary>
        private DateTime? dpDateFromSelectedDate;
        private DateTime? dpDateToSelectedDate;

        public WindowPostageCashStatusOptions(WindowMailList ParentWindow)
        {
            InitializeComponent();

            this.parentWindow = ParentWindow;

            try
            {
                if (GlobalConfiguration.ReferToPerson)
                {
                    // The stored zoom level is a percentage, so 125 becomes a scale factor of
                    // 1.25.
                    if (UserConfiguration.DefaultZoomLevel.HasValue)
                        this.ScaleFactor = UserConfiguration.DefaultZoomLevel.Value / 100f;
                }

                this.Title = Common.GetWindowTitle();

                // The calendars cannot display anything before January 1 of the configured first
                // year.
                this.dpDateFrom.DisplayDateStart = new DateTime(GlobalConfiguration.FirstYear, 1, 1);
                this.dpDateTo.DisplayDateStart = new DateTime(GlobalConfiguration.FirstYear, 1, 1);

                // Enabled only if the first day of the previous month is not before January 1 of
                // the first year. In January of the first year itself, the previous month lies in
                // the year before, so the button stays disabled.
                this.btnLastMonth.IsEnabled = new DateTime(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1) >= new DateTime(GlobalConfiguration.FirstYear, 1, 1);
                // Last year must be at least the first year, so the current year has to be
                // strictly later than it.
                this.btnLastYear.IsEnabled = DateTime.Now.Year > GlobalConfiguration.FirstYear;

                this.lblError.Content = string.Empty;

                // Sets the OK button's initial state from whatever the pickers hold when the
                // window opens.
                btnOK_Init();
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

        private void btnLastMonth_Click(object sender, RoutedEventArgs e)
        {
            // Uses the year and month of the date one month back, so in January this gives
            // December 1 of the previous year.
            this.dpDateFrom.SelectedDate = new DateTime(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1);
            // The day before the first of the current month is the last day of the previous month,
            // whatever its length.
            this.dpDateTo.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddDays(-1);
        }

        private void btnLastYear_Click(object sender, RoutedEventArgs e)
        {
            // Covers the whole previous calendar year, from January 1 through December 31.
            this.dpDateFrom.SelectedDate = new DateTime(DateTime.Now.AddYears(-1).Year, 1, 1);
            this.dpDateTo.SelectedDate = new DateTime(DateTime.Now.AddYears(-1).Year, 12, 31);
        }


        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The report is built only when a report viewer can be created; otherwise only the
            // error label is filled.
            if (Common.IsInstanceableReportViewer())
            {
                WindowReport windowReport = new WindowReport();
                windowReport.Owner = this.parentWindow;
                try
                {
                    //Show or hide export button of windowReport
                    windowReport.reportViewer1.ShowExportButton = GlobalConfiguration.EnableExport;

                    //Disable export formats
                    windowReport.DisableExportFormat("Excel");
                    windowReport.DisableExportFormat("EXCELOPENXML");
                    windowReport.DisableExportFormat("Word");
                    windowReport.DisableExportFormat("WORDOPENXML");

                    //Define report file
                    windowReport.reportViewer1.LocalReport.EnableHyperlinks = true;
                    // The report template is loaded from a path relative to the application
                    // directory.
                    windowReport.reportViewer1.LocalReport.ReportPath = Path.Combine(Common.GetApplicationPath(), @"Templates\Reports\StatusberichtPortokasse.rdlc");

                    //Define report parameters
                    double PostageCashBefore = PostageCashChargeDB.GetSumPostageCashCharge(null, this.dpDateFrom.SelectedDate.Value.AddDays(-1));
                    // The opening balance uses sums with no lower bound up to the day before the
                    // start date. The .Value calls rely on OK being enabled only when both dates
                    // are set.
                    double PostageBefore = MailDB.GetSumPostage(null, this.dpDateFrom.SelectedDate.Value.AddDays(-1), MailDB.ListStatus.OnlineAndArchivedItems);
                    
                    // These are the charges and postage inside the selected range, with both ends
                    // passed as the picker values.
                    double PostageCashCharge = PostageCashChargeDB.GetSumPostageCashCharge(this.dpDateFrom.SelectedDate, this.dpDateTo.SelectedDate);
                    double Postage = MailDB.GetSumPostage(this.dpDateFrom.SelectedDate, this.dpDateTo.SelectedDate, MailDB.ListStatus.OnlineAndArchivedItems);

                    ReportParameter pDateFromString = new ReportParameter("DateFromString", this.dpDateFrom.SelectedDate.Value.ToShortDateString());
                    ReportParameter pDateToString = new ReportParameter("DateToString", this.dpDateTo.SelectedDate.Value.ToShortDateString());
                    // The end credit is the start credit plus in-period charges minus in-period
                    // postage. For example, 500 charged before and 320 spent before give a start
                    // of 180; with 100 charged and 45 spent in the period, the end is 235.
                    ReportParameter pEndCreditString = new ReportParameter("EndCreditString", ((PostageCashBefore - PostageBefore + PostageCashCharge - Postage).ToString("N2")) + " " + GlobalConfiguration.DefaultCurrencySymbol);
                    ReportParameter pPostageCashChargeInPeriodString = new ReportParameter("PostageCashChargeInPeriodString", (PostageCashCharge.ToString("N2")) + " " + GlobalConfiguration.DefaultCurrencySymbol);
                    ReportParameter pPostageCostsInPeriodString = new ReportParameter("PostageCostsInPeriodString", (Postage.ToString("N2")) + " " + GlobalConfiguration.DefaultCurrencySymbol);
                    ReportParameter pStartCreditString = new ReportParameter("StartCreditString", ((PostageCashBefore - PostageBefore).ToString("N2")) + " " + GlobalConfiguration.DefaultCurrencySymbol);
                    ReportParameter pUser = new ReportParameter("User", GlobalConfiguration.ReferToPerson ? UserConfiguration.DisplayString : string.Empty);
                    // Each parameter name must match one declared in the report template, or
                    // SetParameters fails and the catch block shows the error.
                    windowReport.reportViewer1.LocalReport.SetParameters(new ReportParameter[] { pDateFromString, pDateToString, pEndCreditString, pPostageCashChargeInPeriodString, pPostageCostsInPeriodString, pStartCreditString, pUser });

                    //Start rendering
                    windowReport.reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
                    windowReport.reportViewer1.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.Percent;
                    windowReport.reportViewer1.ZoomPercent = 100;

                    // The options window closes before the report is shown; the report stays tied
                    // to the mail list window through its Owner.
                    this.Close();

                    this.ShowWindowAsDialog(windowReport);
                }
                catch (Exception ex)
                {
                    //Close.
                    windowReport.Close();

                    // Show error message label.
                    string customError = Properties.Resources.MessageUnexpectedError;
                    // In debug mode the label shows the method name and the exception message
                    // instead of the generic text.
                    if (LocalConfiguration.DebugMode)
                    {
                        customError = "Fehler in Komponente '" + System.Reflection.MethodBase.GetCurrentMethod().Name + "()': " + ex.Message;
                    }
                    lblError.Content = customError;
                }
            }
            else
            {
                //Show error message label.
                string customError = Properties.Resources.MessageUnexpectedError;
                if (LocalConfiguration.DebugMode)
                {
                    // Here there is no exception, so the debug text repeats the generic message
                    // prefixed with the method name.
                    customError = "Fehler in Komponente '" + System.Reflection.MethodBase.GetCurrentMethod().Name + "()': " + Properties.Resources.MessageUnexpectedError;
                }
                this.lblError.Content = customError;
            }
        }


        private void btnOK_Init()
        {
            // Equal dates are allowed, which gives a one-day range; a missing date or a start
            // after the end disables OK.
            btnOK.IsEnabled = this.dpDateFrom.SelectedDate.HasValue && this.dpDateTo.SelectedDate.HasValue ? DateTime.Compare(this.dpDateFrom.SelectedDate.Value, this.dpDateTo.SelectedDate.Value) <= 0 : false;
        }

        private void dpDateFrom_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Compares against the cached previous value so that an unchanged selection does not
            // re-run the check.
            if (this.dpDateFromSelectedDate != this.dpDateFrom.SelectedDate)
                btnOK_Init();

            this.dpDateFromSelectedDate = this.dpDateFrom.SelectedDate;
        }

        private void dpDateTo_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.dpDateToSelectedDate != this.dpDateTo.SelectedDate)
                btnOK_Init();

            this.dpDateToSelectedDate = this.dpDateTo.SelectedDate;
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
                // each step, so the scale stays roughly between 0.5 and 2.0.
                if (args.Delta > 0 && this.ScaleFactor < 2.0d)
                    this.ScaleFactor += 0.1d;
                else if (args.Delta < 0 && this.ScaleFactor > 0.5d)
                    this.ScaleFactor -= 0.1d;
            }
        }

        /// <summary>
        /// Dims this window to 25% opacity while the given window runs modally, and restores full
        /// opacity afterwards, even if ShowDialog throws. In that case the exception is swallowed
        /// and null is returned.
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
    }
}
