/*
 * Lists the documents attached to one mail and lets the user add a file, scan, open or delete a
 * document. An added file is copied under a new GUID name into the local documents folder, and its
 * database row keeps that name together with the original file name and a title. After each change
 * the grid is reloaded, any error code is shown as text, and the owning mail list, if one was
 * given, is refreshed. MailID must be set before the window loads, because loading reads the mail
 * and its documents by that ID.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Postbook.Configuration;
using Postbook.Definitions;

namespace Postbook
{
    /// <summary>
    /// Interaktionslogik für WindowMailDocument.xaml
    /// </summary>
    public partial class WindowMailDocument : Window
    {
        /// <summary>
        /// Mail list to refresh after a change; it is null when the window was opened without one.
        /// </summary>
        private WindowMailList parentWindow;

        public int MailID { get; set; }

        /// <summary>
        /// Scales the window size along with the content: a height of 300 at scale 1.0 becomes 270
        /// at 0.9.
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

        public WindowMailDocument(WindowMailList ParentWindow = null)
        {
            InitializeComponent();

            this.parentWindow = ParentWindow;

            try
            {
                // The user's default zoom is applied only when settings refer to persons.
                if (GlobalConfiguration.ReferToPerson && UserConfiguration.DefaultZoomLevel.HasValue)
                {
                    this.ScaleFactor = UserConfiguration.DefaultZoomLevel.Value / 100f;
                }

                this.Title = Common.GetWindowTitle();

                Color? backColor = Common.GetAlternatingRowsBackColor();
                if (backColor.HasValue)
                {
                    this.dataGrid1.AlternatingRowBackground = new SolidColorBrush(backColor.Value);
                }

                // Hinzufügen nur mit Berechtigung
                this.btnAddFile.IsEnabled = this.btnScan.IsEnabled = (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddDocuments);
                // Open and Delete stay off until a row is selected; the SelectionChanged handler
                // then decides them.
                this.btnOpen.IsEnabled = this.btnDelete.IsEnabled = false;
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.lblWindowTitle.Content = "Dokumente " + MailDB.Open(this.MailID).DisplayString;
                this.dataGrid1_Init();
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        private void dataGrid1_Init()
        {
            this.dataGrid1.ItemsSource = MailDocumentDB.GetItems(this.MailID);

            // Selecting the first row raises SelectionChanged, which enables the buttons. An empty
            // list leaves no selection.
            if (this.dataGrid1.HasItems)
            {
                this.dataGrid1.SelectedIndex = 0;
                this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
            }

            this.statusBarItem1.Content = "Einträge: " + this.dataGrid1.Items.Count.ToString();
        }

        // Liste und Hauptfenster (Dokumenten-Spalte) nach einer Änderung aktualisieren
        private void Documents_Changed(ReturnValue result)
        {
            // The grid is reloaded before the result is checked, so it shows what the database now
            // holds even after a failure.
            this.dataGrid1_Init();

            string message = string.Empty;
            if (result != ReturnValue.NoError)
            {
                message = Properties.Resources.ResourceManager.GetString("Message" + result.ToString());
                if (string.IsNullOrEmpty(message))
                {
                    message = Properties.Resources.MessageUnexpectedError;
                }
            }
            // On success the message is empty, which clears an error left over from an earlier
            // action.
            this.lblError.Content = message;

            if (this.parentWindow != null)
            {
                this.parentWindow.WindowMailList_Init(null);
            }
        }

        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.btnOpen.IsEnabled = (this.dataGrid1.SelectedIndex != -1);
            // Delete also needs the delete-documents right, but only when settings refer to
            // persons.
            this.btnDelete.IsEnabled = (this.dataGrid1.SelectedIndex != -1 && (!GlobalConfiguration.ReferToPerson || UserConfiguration.DeleteDocuments));
        }

        private void btnAddFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            // ShowDialog returns a nullable bool. Cancel gives false, so nothing is copied.
            if (openFileDialog.ShowDialog(this) != true)
            {
                return;
            }

            try
            {
                // Kopie der Datei unter eindeutigem Namen im Dokumentenpfad ablegen
                string fileName = Guid.NewGuid().ToString() + Path.GetExtension(openFileDialog.FileName);
                // For a picked file report.pdf, the copy is stored as a new GUID name ending in
                // .pdf; the title becomes "report" and the original name "report.pdf". File.Copy
                // without overwrite throws if the target exists.
                File.Copy(openFileDialog.FileName, Path.Combine(LocalConfiguration.PathDocuments, fileName));

                MailDocumentItem mailDocumentItem = new MailDocumentItem();
                mailDocumentItem.MailID = this.MailID;
                if (GlobalConfiguration.ReferToPerson)
                {
                    // The person is recorded only when settings refer to persons.
                    mailDocumentItem.PersonID1 = UserConfiguration.AgencyPersonID;
                }
                mailDocumentItem.Title = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                mailDocumentItem.FileName = fileName;
                mailDocumentItem.OriginalFileName = Path.GetFileName(openFileDialog.FileName);

                ReturnValue result = MailDocumentDB.AddNew(mailDocumentItem);
                if (result != ReturnValue.NoError)
                {
                    // When the database insert fails, the copied file is removed again, and the
                    // error code is passed on to Documents_Changed for display.
                    File.Delete(Path.Combine(LocalConfiguration.PathDocuments, fileName));
                }
                this.Documents_Changed(result);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError("Die Datei konnte nicht hinzugefügt werden.", string.Empty, ex, false);
            }
        }

        private void btnScan_Click(object sender, RoutedEventArgs e)
        {
            // WindowScan speichert das gescannte Dokument selbst
            WindowScan window = new WindowScan();
            window.Owner = this;
            window.MailID = this.MailID;
            window.ShowDialog();

            // The scan window saves on its own and reports nothing back, so the refresh passes
            // NoError and clears any earlier message.
            this.Documents_Changed(ReturnValue.NoError);
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process process = new Process();
                // The row holds only the GUID file name; it is joined to the documents folder and
                // opened by the shell with the program associated with its extension.
                process.StartInfo.FileName = Path.Combine(LocalConfiguration.PathDocuments, ((MailDocumentItem)this.dataGrid1.SelectedItem).FileName);
                process.StartInfo.UseShellExecute = true;
                process.Start();
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError("Das Dokument konnte nicht geöffnet werden.", string.Empty, ex, false);
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The question defaults to No, so confirming is required to delete.
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText028, string.Empty, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // SelectedItem is set here, because Delete is enabled only while a row is
                // selected. The result of the delete is shown through Documents_Changed.
                this.Documents_Changed(MailDocumentDB.Delete((MailDocumentItem)this.dataGrid1.SelectedItem));
            }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Each notch changes the scale by 0.1, within the same limits as the other
                // windows: zooming in only while below 2, zooming out only while above 0.5.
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
