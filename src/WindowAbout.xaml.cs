/*
 * Builds an information window that lists application, system and configuration values in a data
 * grid. The constructor applies the configured zoom, fills oDictionary and binds it to the grid.
 * The copy and export buttons turn that same dictionary into "Key: Value" lines for the clipboard
 * or a text file. Ctrl plus the mouse wheel rescales the content and window between about 50% and
 * 200%, and the home page link opens through the shell. Failures go to TaskDialog.ShowError,
 * silently outside debug mode except for export and link errors.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Postbook.Configuration;
using Postbook.Definitions;

namespace Postbook
{
    public partial class WindowAbout : Window
    {
        /// <summary>
        /// Reading uses ScaleX only, since the setter always keeps ScaleX and ScaleY equal.
        /// </summary>
        private double ScaleFactor
        {
            get => gridScaleTransform.ScaleX;
            set
            {
                // Width and height are computed before the transform changes, because they divide
                // by the old scale to get the unscaled size. A width of 600 at 1.0 set to 1.2
                // becomes 720, and going back to 1.0 gives 720 / 1.2 = 600. Updating the transform
                // first would divide by the new scale and leave the size unchanged.
                Width = Width / gridScaleTransform.ScaleX * value;
                Height = Height / gridScaleTransform.ScaleY * value;
                gridScaleTransform.ScaleX = value;
                gridScaleTransform.ScaleY = value;
            }
        }

        /// <summary>
        /// Filled in the constructor and read by both the copy and export handlers. It stays null
        /// if the constructor fails before it is created, and the handlers' catch blocks then
        /// receive the resulting exception.
        /// </summary>
        private Dictionary<string, string> oDictionary;

        public WindowAbout()
        {
            // Must run first, because gridScaleTransform, dataGrid1 and lnkHomePage are used
            // below.
            InitializeComponent();

            try
            {
                // Check whether the person reference is enabled and the zoom level has been configured
                if (GlobalConfiguration.ReferToPerson && UserConfiguration.DefaultZoomLevel.HasValue)
                {
                    // The zoom level is a percentage, so 125 gives a scale of 1.25 and enlarges
                    // the window by 25%.
                    ScaleFactor = UserConfiguration.DefaultZoomLevel.Value / 100.0f;
                }

                // Set window title
                Title = Common.GetWindowTitle();

                // Get process type
                var processType = Environment.Is64BitProcess ? "64-Bit" : "32-Bit";

                // Get system type
                var systemType = Environment.Is64BitOperatingSystem ? "64-Bit-Betriebssystem" : "32-Bit-Betriebssystem";

                // Check whether alternating row colors should be used
                var alternatingRowsColor = Common.GetAlternatingRowsBackColor();
                // Without a configured colour, the grid keeps its default alternating-row
                // background.
                if (alternatingRowsColor.HasValue)
                {
                    dataGrid1.AlternatingRowBackground = new SolidColorBrush(alternatingRowsColor.Value);
                }

                // Every key is distinct, so Add does not throw on duplicates. If any value lookup
                // throws, the catch skips the remaining entries, the ItemsSource assignment and
                // the link URI, so the grid stays empty.
                oDictionary = new Dictionary<string, string>();
                oDictionary.Add("Anwendungstitel", Common.GetProductName());
                oDictionary.Add("Version", Common.GetProductVersion());
                oDictionary.Add("Datenbank-Revision", ApplicationInfo.DatabaseRevision);
                oDictionary.Add("Lizenzstufe", ApplicationInfo.LicenseLevel.ToString());
                oDictionary.Add("Prozesstyp", processType);
                oDictionary.Add("Windows-Edition", Common.GetOSProductName());
                oDictionary.Add("Systemtyp", systemType);
                oDictionary.Add("Computername", Environment.MachineName);
                oDictionary.Add("Mandant", LocalConfiguration.Title);
                oDictionary.Add("Anwendungspfad", Common.GetApplicationPath());
                oDictionary.Add("Standard-Anwendungsdatenpfad", Common.GetApplicationDataPath());
                oDictionary.Add("Pfad Datenbankdatei (Microsoft Jet)", Common.GetMSJetDatabasePath());
                oDictionary.Add("Pfad für Dokumente", LocalConfiguration.PathDocuments);
                oDictionary.Add("Lizenzschlüssel", LocalConfiguration.LicenseKey);
                oDictionary.Add("Debug-Modus", LocalConfiguration.DebugMode ? "aktiviert" : "deaktiviert");
                oDictionary.Add("Windows-Administratorrechte", Common.IsInRoleAdministrator() ? "ja" : "nein");
                oDictionary.Add("Name Kunde", GlobalConfiguration.CustomerName);
                oDictionary.Add("Personenbezug von Postvorgängen", GlobalConfiguration.ReferToPerson ? "aktiviert" : "deaktiviert");
                // Queries the database and counts both online and archived items.
                oDictionary.Add("Anzahl Einträge", MailDB.GetItemsCount(MailDB.ListStatus.OnlineAndArchivedItems).ToString());
                oDictionary.Add("Copyright", Properties.Resources.Copyright);

                // Set data grid source
                dataGrid1.ItemsSource = oDictionary;

                // Set navigate URI
                lnkHomePage.NavigateUri = new Uri(GlobalConfiguration.UrlHomePage);
            }
            catch (Exception ex) 
            {
                // Debug-only: outside debug mode a failure here shows nothing. In debug mode the
                // title names the calling method, which for a constructor is ".ctor".
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Writes each entry as "Key: Value" followed by a newline, so the clipboard text matches
        /// the export file.
        /// </summary>
        private void btnCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            try 
            {
                // Build string
                var text = string.Empty;
                foreach (var item in oDictionary)
                {
                    text += $"{item.Key}: {item.Value}{Environment.NewLine}";
                }

                // Copy string to clipboard
                Clipboard.Clear();
                // Clipboard.Clear runs first so that only the plain-text format remains on the
                // clipboard.
                Clipboard.SetData(DataFormats.Text, text);

                TaskDialog.ShowInformation(Properties.Resources.MessageText109, Properties.Resources.MessageText110);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// Asks for a target path and writes the same "Key: Value" lines as the clipboard copy. A
        /// write failure shows MessageText055 even outside debug mode.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            try 
            {
                // Show save file dialog to specify file path
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.AddExtension = true;
                saveFileDialog.DefaultExt = "txt";
                // The suggested name and extension are preset, and the dialog starts in the user's
                // Personal (Documents) folder.
                saveFileDialog.FileName = "postbuch.txt";
                saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // ShowDialog returns a nullable bool that is true only when the user confirms, so
                // cancelling writes nothing and shows no message.
                if (saveFileDialog.ShowDialog().Value)
                {
                    // Build string
                    var text = string.Empty;
                    foreach (var item in oDictionary)
                    {
                        text += $"{item.Key}: {item.Value}{Environment.NewLine}";
                    }

                    // Write string to file
                    File.WriteAllText(saveFileDialog.FileName, text);

                    TaskDialog.ShowInformation(Properties.Resources.MessageText058);
                }
            }
            catch (Exception ex)
            {
                // Not debug-only, so users see the friendly MessageText055 text, while debug mode
                // shows the exception type and message instead.
                TaskDialog.ShowError(Properties.Resources.MessageText055, string.Empty, ex);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Close window
            Close();
        }

        /// <summary>
        /// Opens the link's absolute URI as a shell-executed process, which hands it to the
        /// system's default handler for that scheme.
        /// </summary>
        private void lnkHomePage_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                // Open URI
                var process = new Process
                {
                    StartInfo =
                    {
                        FileName = e.Uri.AbsoluteUri,
                        WindowStyle = ProcessWindowStyle.Normal,
                        UseShellExecute = true
                    }
                };
                process.Start();
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText045, string.Empty, ex);
            }

            // Set whether or not starting the process succeeded, so the navigation event is not
            // routed any further.
            e.Handled = true;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }

        /// <summary>
        /// Only acts while Ctrl is held. The limits are checked before each 0.1 step, so a scale of
        /// 1.95 still passes and becomes 2.05, and 0.55 becomes 0.45.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Check whether the user is zooming in
                if (args.Delta > 0)
                {
                    if (ScaleFactor < 2.0) // = 200%
                    {
                        ScaleFactor += 0.1;
                    }
                }
                // Check whether the user is zooming out
                else if (args.Delta < 0)
                {
                    if (ScaleFactor > 0.5) // = 50%
                    {
                        ScaleFactor -= 0.1;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the selected row visible after a resize or zoom; SelectedIndex -1 means nothing is
        /// selected.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Scroll to the selected item
            if (dataGrid1.SelectedIndex != -1)
            {
                dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
            }
        }
    }
}
