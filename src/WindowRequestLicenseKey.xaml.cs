/*
 * Collects customer details and asks a web service for a new license key. The constructor applies
 * the configured default zoom, sets the title, and fills the client label and customer name from
 * configuration. The OK handler sends the machine, product version, license level and form fields,
 * then either confirms and closes or reports an error and leaves the window open. Ctrl plus the
 * mouse wheel zooms the content in the same way as at startup.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Postbook
{
    public partial class WindowRequestLicenseKey : Window
    {
        #region properties
        /// <summary>
        /// Scale screen
        /// </summary>
        private double ScaleFactor
        {
            get
            {
                return this.gridScaleTransform.ScaleX;
            }
            // Width and height are rescaled with the old scale before the transform is updated, so
            // the window grows or shrinks with its content; for example, height 400 at 1.0 set to
            // 0.9 becomes 360.
            set
            {
                this.Width = this.Width * value / gridScaleTransform.ScaleX;
                this.Height = this.Height * value / gridScaleTransform.ScaleY;
                this.gridScaleTransform.ScaleX = value;
                this.gridScaleTransform.ScaleY = value;
            }
        }
        #endregion  properties

        #region constructors
        public WindowRequestLicenseKey()
        {
            this.InitializeComponent();

            try
            {
                // standard zooming
                if (Configuration.GlobalConfiguration.ReferToPerson && Configuration.UserConfiguration.DefaultZoomLevel != null)
                {
                    // A stored level of 80 gives 0.8; zoom is applied only when ReferToPerson is
                    // set and a level is stored.
                    ScaleFactor = Configuration.UserConfiguration.DefaultZoomLevel.Value / 100f;
                }

                Title = Common.GetWindowTitle();

                lblClient.Content = Configuration.LocalConfiguration.Title;
                txtCustomerName.Text = Configuration.GlobalConfiguration.CustomerName;

            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }
        #endregion  constructors

        #region events
        /// <summary>
        /// Closes without contacting the web service.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // request a new license key from the web server
                webServices.Postbook ws = new webServices.Postbook();
                // The license level is converted to Int16 and sent with the machine name and the
                // local title alongside the five text boxes; a failure in the conversion or the
                // service call is handled by the catch below.
                bool result = ws.RequestLicenseKey6(
                    Common.GetProductVersion(),
                    Convert.ToInt16(Postbook.Configuration.ApplicationInfo.LicenseLevel),
                    Environment.MachineName,
                    Postbook.Configuration.LocalConfiguration.Title,
                    this.txtCustomerName.Text,
                    this.txtContactPerson.Text,
                    this.txtPhone.Text,
                    this.txtEmail.Text,
                    this.txtInvoiceNumber.Text);
                ws.Dispose();            

                // On false, the window stays open so the entries can be changed and sent again.
                if (result)
                {
                    TaskDialog.ShowInformation(Postbook.Properties.Resources.MessageText077, string.Empty, false);
                    Close();
                }
                else
                {
                    // Failure while requesting the license key.
                    TaskDialog.ShowError(Postbook.Properties.Resources.MessageText078);
                }

            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Postbook.Properties.Resources.MessageText079, Postbook.Properties.Resources.MessageText114, ex, false);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves keyboard focus to the next focusable element once the window is loaded, so
                // typing can start without a click.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }
        #endregion  events

        #region methods

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.MiddleButton == MouseButtonState.Pressed)
                {
                }
            }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.Delta > 0)
                {
                    // As at startup, the bound is tested before 0.1 is added or subtracted, so
                    // 1.95 can step to 2.05 and 0.55 down to 0.45.
                    if (ScaleFactor < 2)
                    {
                        ScaleFactor += 0.1;
                    }
                }
                else if (args.Delta < 0)
                {
                    if (ScaleFactor > 0.5)
                    {
                        ScaleFactor -= 0.1;
                    }
                }
            }
        }

        #endregion  methods

    }
}
