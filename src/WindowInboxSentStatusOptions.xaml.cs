/*
 * Collects a date range for an inbox and sent-mail status report and opens the report in a
 * separate viewer window. Both date pickers feed btnOK_Init, which enables OK only for a valid
 * range that has data; the quick-range buttons set the pickers and so trigger the same check
 * through the change handlers. On OK the viewer gets a local report definition, the items for the
 * range and string parameters, then this window closes and the report is shown modally.
 */
using Microsoft.Reporting.WinForms;
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using TaskDialogInterop;

namespace Postbook
{
    public partial class WindowInboxSentStatusOptions : Window
    {
        /// <summary>
        /// Owner of the report window, so the report stays tied to the mail list after this dialog
        /// closes.
        /// </summary>
        private WindowMailList parentWindow;
        /// <summary>
        /// Last dates seen by the change handlers, used to skip the database check when a picker
        /// reports no real change.
        /// </summary>
        private DateTime? dpDateFromSelectedDate = null;
        private DateTime? dpDateToSelectedDate = null;

        /// <summary>
        /// Setting the zoom resizes the window by new over old scale, e.g. width 500 at 1.0 becomes
        /// 625 at 1.25, then sets both axes.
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

        public WindowInboxSentStatusOptions(WindowMailList ParentWindow)
        {
            InitializeComponent();

            parentWindow = ParentWindow;

            try
            {
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.DefaultZoomLevel != null)
                    {
                        // A stored level of 125 percent gives a scale factor of 1.25.
                        this.ScaleFactor = (UserConfiguration.DefaultZoomLevel.Value / 100.0f);
                    }
                }

                this.Title = Common.GetWindowTitle();

                // Calendars start at January 1 of the first year; in January of that year the
                // previous month lies in the year before, so Last month is disabled, and Last year
                // stays disabled all through the first year.
                this.dpDateFrom.DisplayDateStart = new DateTime(GlobalConfiguration.FirstYear, 1, 1);
                this.dpDateTo.DisplayDateStart = new DateTime(GlobalConfiguration.FirstYear, 1, 1);
                this.btnLastMonth.IsEnabled = new DateTime(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1) >= new DateTime(GlobalConfiguration.FirstYear, 1, 1);
                this.btnLastYear.IsEnabled = DateTime.Now.Year > GlobalConfiguration.FirstYear;
                this.lblError.Content = string.Empty;
                this.btnOK_Init();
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
            // Runs from the first of the previous month to the day before the first of this month;
            // in January both ends fall in December of the previous year.
            this.dpDateFrom.SelectedDate = new DateTime(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1);
            this.dpDateTo.SelectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddDays(-1);
        }

        private void btnLastYear_Click(object sender, RoutedEventArgs e)
        {
            this.dpDateFrom.SelectedDate = new DateTime(DateTime.Now.AddYears(-1).Year, 1, 1);
            this.dpDateTo.SelectedDate = new DateTime(DateTime.Now.AddYears(-1).Year, 12, 31);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Without a usable report viewer no report window is created and only the error text
            // is shown.
            if (Common.IsInstanceableReportViewer())
            {
                WindowReport windowReport = new WindowReport();
                windowReport.Owner = parentWindow;

                try
                {
                    windowReport.reportViewer1.ShowExportButton = GlobalConfiguration.EnableExport;
                    windowReport.DisableExportFormat("Word");
                    windowReport.DisableExportFormat("WORDOPENXML");

                    windowReport.reportViewer1.LocalReport.EnableHyperlinks = true;
                    windowReport.reportViewer1.LocalReport.ReportPath = Path.Combine(Common.GetApplicationPath(), @"Templates\Reports\StatusberichtPosteinUndAusgang.rdlc");

                    // Items are queried again rather than reused from btnOK_Init, so the report
                    // shows the data as of the click; the source name must match the dataset name
                    // in the report definition.
                    IList<InboxSentStatusItem> inboxSentStatusItems = InboxSentStatusDB.GetItems(this.dpDateFrom.SelectedDate, this.dpDateTo.SelectedDate, -1);
                    ReportDataSource reportDataSource = new ReportDataSource("InboxSentStatusItem", inboxSentStatusItems);
                    windowReport.reportViewer1.LocalReport.DataSources.Add(reportDataSource);
                    // OK is only enabled with both dates set, so Value is safe here; booleans go
                    // in as "true" or "false", and the user is empty when ReferToPerson is off.
                    ReportParameter rp0 = new ReportParameter("DateFromString", this.dpDateFrom.SelectedDate.Value.ToShortDateString());
                    ReportParameter rp1 = new ReportParameter("DateToString", this.dpDateTo.SelectedDate.Value.ToShortDateString());
                    ReportParameter rp2 = new ReportParameter("DefaultCurrencySymbol", GlobalConfiguration.DefaultCurrencySymbol);
                    ReportParameter rp3 = new ReportParameter("EnablePostageCalculator", GlobalConfiguration.EnablePostageCalculator ? "true" : "false");
                    ReportParameter rp4 = new ReportParameter("User", GlobalConfiguration.ReferToPerson ? UserConfiguration.DisplayString : string.Empty);
                    windowReport.reportViewer1.LocalReport.SetParameters(new ReportParameter[] { rp0, rp1, rp2, rp3, rp4 });
                    windowReport.reportViewer1.SetDisplayMode(DisplayMode.PrintLayout);
                    windowReport.reportViewer1.ZoomMode = ZoomMode.Percent;
                    windowReport.reportViewer1.ZoomPercent = 100;

                    // This dialog closes first; the call below blocks until the report window is
                    // closed.
                    this.Close();

                    this.ShowWindowAsDialog(windowReport);
                }
                catch (Exception ex)
                {
                    // The unused report window is closed and the error goes to the label; debug
                    // mode shows the method name and exception message instead.
                    windowReport.Close();
                    string message = Properties.Resources.MessageUnexpectedError;
                    if (LocalConfiguration.DebugMode)
                    {
                        message = "Fehler in Komponente '" + MethodBase.GetCurrentMethod().Name + "()': " + ex.Message;
                    }

                    this.lblError.Content = message;
                }
            }
            else
            {
                string message = Properties.Resources.MessageUnexpectedError;
                if (LocalConfiguration.DebugMode)
                {
                    message = "Fehler in Komponente '" + MethodBase.GetCurrentMethod().Name + "()': " + Properties.Resources.MessageUnexpectedError;
                }

                this.lblError.Content = message;
            }
        }

        private void btnOK_Init()
        {
            // Needs both dates, from on or before to, and at least one item; the && chain skips
            // the query when from is after to.
            this.btnOK.IsEnabled = (this.dpDateFrom.SelectedDate != null && this.dpDateTo.SelectedDate != null && DateTime.Compare(this.dpDateFrom.SelectedDate.Value, this.dpDateTo.SelectedDate.Value) <= 0) && InboxSentStatusDB.GetItems(this.dpDateFrom.SelectedDate, this.dpDateTo.SelectedDate, -1).Count > 0;
        }

        private void dpDateFrom_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Runs the database-backed check only on a real change, then caches the new value.
            if (this.dpDateFromSelectedDate != this.dpDateFrom.SelectedDate)
            {
                this.btnOK_Init();
            }
            this.dpDateFromSelectedDate = this.dpDateFrom.SelectedDate;
        }

        private void dpDateTo_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.dpDateToSelectedDate != this.dpDateTo.SelectedDate)
            {
                this.btnOK_Init();
            }
            this.dpDateToSelectedDate = this.dpDateTo.SelectedDate;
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

        private bool? ShowWindowAsDialog(Window window)
        {
            bool? dialogResult = null;

            try
            {
                // Dims this window to quarter opacity during the modal window and restores it
                // whether ShowDialog returns or throws; on an exception the result stays null.
                this.Opacity = 0.25;
                dialogResult = window.ShowDialog();
                this.Opacity = 1;
            }
            catch
            {
                this.Opacity = 1;
            }

            return dialogResult;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves focus to the first focusable element in tab order.
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }
    }
}
