/*
 * Hosts a report viewer in a window whose content can be zoomed. The ScaleFactor property scales a
 * grid transform and resizes the window by the same ratio. The constructor applies a configured
 * default zoom, and Ctrl plus the mouse wheel steps it afterwards. DisableExportFormat hides an
 * export format of the viewer's local report by name.
 */
namespace Postbook
{
    using Microsoft.Reporting.WinForms;
    using System;
    using System.Configuration;
    using System.Windows;
    using System.Windows.Input;

    public partial class WindowReport
    {

        #region properties

        // Scale screen
        private double ScaleFactor
        {
            get
            {
                return this.gridScaleTransform.ScaleX;
            }
            // Resizes the window before storing the new scale, so the ratio uses the old scale;
            // for example, width 800 at scale 1.0 set to 1.1 becomes 880.
            set
            {
                Width = Width * value / gridScaleTransform.ScaleX;
                Height = Height * value / gridScaleTransform.ScaleY;
                this.gridScaleTransform.ScaleX = value;
                this.gridScaleTransform.ScaleY = value;
            }
        }
        #endregion  properties

        #region constructors

        public WindowReport()
        {
            this.InitializeComponent();

            try
            {
                // standard zooming
                if (Configuration.GlobalConfiguration.ReferToPerson && Configuration.UserConfiguration.DefaultZoomLevel != null)
                {
                    // A stored level of 125 becomes a factor of 1.25; without ReferToPerson or a
                    // stored level, the scale stays as loaded from the markup.
                    ScaleFactor = Configuration.UserConfiguration.DefaultZoomLevel.Value / 100f;
                }

                Title = Common.GetWindowTitle();

                // define native images for reporting, assuming that current directory is the program's root directory
                SqlServerTypes.Utilities.LoadNativeAssemblies(AppDomain.CurrentDomain.BaseDirectory);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        #endregion  constructors

        #region methods

        /// <summary>
        /// Matches names without regard to case and uses reflection to set the matching extension's
        /// non-public m_isVisible field to false, so a name that matches nothing changes nothing.
        /// </summary>
        public void DisableExportFormat(string Format)
        {
            foreach (RenderingExtension r in this.reportViewer1.LocalReport.ListRenderingExtensions())
                if (string.Equals(r.Name, Format, StringComparison.OrdinalIgnoreCase))
                    r.GetType().GetField("m_isVisible", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(r, false);
        }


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
                    // The limit is checked before the step, so a scale of 1.95 can reach 2.05; a
                    // wheel delta of zero changes nothing.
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
