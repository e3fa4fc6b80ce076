/*
 * Lets the user type one label text and pick which of the 14 positions on an L7163 label sheet
 * receive it, then shows the result as a report. Clicking a position rectangle toggles it between
 * gray and white; only white positions get the text. OK checks the text, fills the report
 * parameters from the white positions, closes this window and opens the report as a modal dialog
 * owned by the parent mail list window. Ctrl plus the mouse wheel zooms the whole window through a
 * shared scale transform, starting from the user's default zoom level.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TaskDialogInterop;

namespace Postbook
{
  /// <summary>
  /// Interaktionslogik für WindowAddressLabelL7163Options.xaml
  /// </summary>
  public partial class WindowAddressLabelL7163Options : Window
  {
    /// <summary>
    /// Set in the constructor and used as the owner of the report window, since this window is
    /// already closed when the report opens.
    /// </summary>
    WindowMailList _parentWindow;

    public string LabelText
    {
      get
      {
        return txtLabelText.Text;
      }
      set
      {
        txtLabelText.Text = value;
      }
    }

    private double ScaleFactor
    {
      get
      {
        return this.gridScaleTransform.ScaleX;
      }

      // Rescales the window size together with the content: dividing by the old scale gives the
      // unscaled size, which is then multiplied by the new one. Example: width 600 at scale 1.0
      // set to 1.2 gives 720; setting 1.0 again gives 720 / 1.2 = 600. ScaleX and ScaleY are
      // always set to the same value here.
      set
      {
        Width /= gridScaleTransform.ScaleX;
        Height /= gridScaleTransform.ScaleY;

        Width *= value;
        Height *= value;

        gridScaleTransform.ScaleX = value;
        gridScaleTransform.ScaleY = value;
      }
    }

    public WindowAddressLabelL7163Options(WindowMailList ParentWindow)
    {
      InitializeComponent();

      _parentWindow = ParentWindow;

      try
      {
        // The stored zoom is applied only when ReferToPerson is on and a default zoom exists; a
        // level of 125 gives a scale of 1.25.
        if (Configuration.GlobalConfiguration.ReferToPerson)
        {
          if (Configuration.UserConfiguration.DefaultZoomLevel != null)
          {
            ScaleFactor = Configuration.UserConfiguration.DefaultZoomLevel.Value / 100f;
          }
        }

        this.Title = Common.GetWindowTitle();
        lblError.Content = string.Empty;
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
      // Both an empty text and a text longer than six lines are rejected with an error dialog, and
      // no report is built.
      if (txtLabelText.Text != string.Empty && txtLabelText.LineCount <= 6)
      {
        if (Common.IsInstanceableReportViewer())
        {
          WindowReport window = new WindowReport();
          window.Owner = _parentWindow;
          try
          {
            window.reportViewer1.ShowExportButton = Configuration.GlobalConfiguration.EnableExport;
            window.DisableExportFormat("Excel");
            window.DisableExportFormat("EXCELOPENXML");
            window.DisableExportFormat("Word");
            window.DisableExportFormat("WORDOPENXML");
            window.reportViewer1.LocalReport.EnableHyperlinks = true;

            window.reportViewer1.LocalReport.ReportPath = System.IO.Path.Combine(Common.GetApplicationPath(), "Templates\\Reports\\L7163.rdlc");

            // A position is printed only if its rectangle is filled with the shared Brushes.White
            // instance. The check compares references, which works because the click handler
            // assigns these same static brushes.
            Microsoft.Reporting.WinForms.ReportParameter parameter01 = new Microsoft.Reporting.WinForms.ReportParameter("Label01Text", rectLabelPosition01.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter02 = new Microsoft.Reporting.WinForms.ReportParameter("Label02Text", rectLabelPosition02.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter03 = new Microsoft.Reporting.WinForms.ReportParameter("Label03Text", rectLabelPosition03.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter04 = new Microsoft.Reporting.WinForms.ReportParameter("Label04Text", rectLabelPosition04.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter05 = new Microsoft.Reporting.WinForms.ReportParameter("Label05Text", rectLabelPosition05.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter06 = new Microsoft.Reporting.WinForms.ReportParameter("Label06Text", rectLabelPosition06.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter07 = new Microsoft.Reporting.WinForms.ReportParameter("Label07Text", rectLabelPosition07.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter08 = new Microsoft.Reporting.WinForms.ReportParameter("Label08Text", rectLabelPosition08.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter09 = new Microsoft.Reporting.WinForms.ReportParameter("Label09Text", rectLabelPosition09.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter10 = new Microsoft.Reporting.WinForms.ReportParameter("Label10Text", rectLabelPosition10.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter11 = new Microsoft.Reporting.WinForms.ReportParameter("Label11Text", rectLabelPosition11.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter12 = new Microsoft.Reporting.WinForms.ReportParameter("Label12Text", rectLabelPosition12.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter13 = new Microsoft.Reporting.WinForms.ReportParameter("Label13Text", rectLabelPosition13.Fill == Brushes.White ? txtLabelText.Text : string.Empty);
            Microsoft.Reporting.WinForms.ReportParameter parameter14 = new Microsoft.Reporting.WinForms.ReportParameter("Label14Text", rectLabelPosition14.Fill == Brushes.White ? txtLabelText.Text : string.Empty);

            window.reportViewer1.LocalReport.SetParameters(new Microsoft.Reporting.WinForms.ReportParameter[] { parameter01, parameter02, parameter03, parameter04, parameter05, parameter06, parameter07, parameter08, parameter09, parameter10, parameter11, parameter12, parameter13, parameter14 });
            window.reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
            window.reportViewer1.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.FullPage;
            window.reportViewer1.ZoomPercent = 100;

            // This window closes before the report is shown, so the report dialog is modal against
            // the parent window rather than this one.
            Close();
            ShowWindowAsDialog(window);
          }
          catch (Exception ex)
          {
            // On any failure while preparing the report, the report window is discarded and the
            // error is shown in the label. In debug mode the message includes the method name and
            // the exception text.
            window.Close();

            string message = Properties.Resources.MessageUnexpectedError;
            if (Configuration.LocalConfiguration.DebugMode)
            {
              message = "Fehler in Komponente '" + System.Reflection.MethodBase.GetCurrentMethod().Name + "()': " + ex.Message;
            }
            lblError.Content = message;
          }
        }
        else
        {
          // No report viewer is available, so the generic error is shown and nothing else happens.
          string message = Properties.Resources.MessageUnexpectedError;
          if (Configuration.LocalConfiguration.DebugMode)
          {
            message = "Fehler in Komponente '" + System.Reflection.MethodBase.GetCurrentMethod().Name + "()': " + Properties.Resources.MessageUnexpectedError;
          }
          lblError.Content = message;
          return;
        }
      }
      else
      {
        TaskDialog.ShowError(Properties.Resources.MessageText042);
      }
    }

    protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
    {
      base.OnPreviewMouseDown(args);
    }

    protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
    {
      base.OnPreviewMouseWheel(args);

      // Zoom applies only while a Ctrl key is held. Each wheel notch changes the scale by 0.1. The
      // limit is checked before the step, so a scale of 1.95 can still grow to 2.05. Likewise it
      // can shrink just below 0.5.
      if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
      {
        if (args.Delta > 0)
        {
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

    private void rectLabelPosition_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Any fill other than gray, including the fill a rectangle starts with, becomes gray on the
      // first click. A later click turns it white.
      if (sender is Rectangle)
      {
        Rectangle rect = (Rectangle)sender;

        if (rect.Fill == Brushes.Gray)
        {
          rect.Fill = Brushes.White;
        }
        else
        {
          rect.Fill = Brushes.Gray;
        }
      }
    }

    /// <summary>
    /// Dims this window to a quarter opacity while the modal dialog is open. Opacity is restored
    /// whether ShowDialog returns or throws. Returns the dialog result, or null if it threw.
    /// </summary>
    private bool? ShowWindowAsDialog(Window window)
    {
      bool? result = null;

      try
      {
        this.Opacity = 0.25;
        result = window.ShowDialog();
        this.Opacity = 1;
      }
      catch
      {
        this.Opacity = 1;
      }

      return result;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // Moves keyboard focus to the next focusable element, so the user can start typing without
        // clicking first.
        MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
      }
      catch (Exception ex)
      {
        TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
      }
    }
  }
}
