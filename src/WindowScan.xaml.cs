/*
 * Lets the user scan one page from a WIA scanner, preview it and attach it to a mail item as a PNG
 * document. The constructor fills the scan controls from LocalConfiguration. The settings buttons
 * write those values back, reload them from a defaults file, or import them from the previous
 * major version's settings file. The preview button picks a scanner, applies the control values,
 * transfers one image into imgPreview and enables btnSave. The change handlers below disable
 * btnSave again, so a save writes an image made with the settings currently shown. MailID is
 * copied into the new document record, so it is set before saving.
 */
using System;
using System.Windows;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Xml;
using System.Reflection;
using System.Windows.Input;
using MB = System.Windows.MessageBox;
using WIA;
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.WIA;
using Postbook.Properties;
using System.Windows.Media.Imaging;

namespace Postbook
{
    public partial class WindowScan : System.Windows.Window
    {
        #region Private member
        /// <summary>
        /// Backing value for MailID; it is stored even when no mail record is found for it.
        /// </summary>
        private int mailID;
        #endregion Private member

        #region Public properties
        public int MailID
        {
            get { return this.mailID; }
            // Besides storing the ID, the setter loads the mail record to put its display text
            // into the window heading. An ID with no record leaves the heading as it was.
            set
            {
                this.mailID = value;
                MailItem mailItem = MailDB.Open(value);

                if (mailItem != null)
                {
                    this.lblWindowTitle.Content = "Dokumente " + mailItem.DisplayString + " - Neu von Scanner ...";
                }
            }
        }
        #endregion Public properties

        #region Protected properties
        /// <summary>
        /// Zoom of the whole window content, read from the grid's ScaleTransform. ScaleX and ScaleY
        /// are always set together, so ScaleX stands for both.
        /// </summary>
        private double ScaleFactor
        {
            get
            {
                return this.gridScaleTransform.ScaleX;
            }
            set
            {
                // The window size is first divided back to scale 1 and then multiplied by the new
                // scale, so it grows with the content. For example, a width of 800 at scale 1.0
                // set to 1.1 gives 800 / 1.0 * 1.1 = 880. The transform is updated only
                // afterwards, because these lines read the old scale.
                this.Width = this.Width / this.gridScaleTransform.ScaleX * value;
                this.Height = this.Height / this.gridScaleTransform.ScaleY * value;

                this.gridScaleTransform.ScaleX = value;
                this.gridScaleTransform.ScaleY = value;
            }
        }
        #endregion Protected properties

        /// <summary>
        /// Any exception during setup is shown in a generic error dialog, but the window is still
        /// created, with whatever controls were filled before the failure.
        /// </summary>
        public WindowScan()
        {
            InitializeComponent();

            try
            {
                // The stored zoom is in percent and is applied only when ReferToPerson is set; for
                // example, 125 becomes a scale of 1.25.
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.DefaultZoomLevel.HasValue)
                    {
                        this.ScaleFactor = (float)UserConfiguration.DefaultZoomLevel.Value / 100.0f;
                    }
                }

                this.Title = Common.GetWindowTitle();

                this.txtTitle.Text = Properties.Resources.TextDocumentDefaultTitle;

                // Filling the controls can raise their ValueChanged handlers, which only disable
                // btnSave, the same state set explicitly at the end.
                this.cboColorMode.SelectedValue = LocalConfiguration.ScanColorMode;

                this.iudResolution.Value = LocalConfiguration.ScanResolution;
                this.dudHorizontalExtent.Value = LocalConfiguration.ScanHorizontalExtent;
                this.dudVerticalExtent.Value = LocalConfiguration.ScanVerticalExtent;
                this.dudHorizontalStartPosition.Value = LocalConfiguration.ScanHorizontalStartPosition;
                this.dudVerticalStartPosition.Value = LocalConfiguration.ScanVerticalStartPosition;

                this.sliBrightness.Value = (double)LocalConfiguration.ScanBrightness;
                this.sliContrast.Value = (double)LocalConfiguration.ScanContrast;

                // ================================================================================

                // current assembly
                Assembly assembly = Assembly.GetEntryAssembly();

                // The previous version keeps the minor number and lowers the major by one; for
                // example, 5.2 becomes 4.2. Its settings file lives under that version's
                // application data path.
                Version previousVersion = new Version(assembly.GetName().Version.Major - 1, assembly.GetName().Version.Minor);

                string previousSettingsFileName = Path.Combine(Common.GetApplicationDataPath(previousVersion), "postbook.ini");

                // The import button is shown only if that earlier settings file exists when the
                // window opens.
                this.btnLocalSettingsImportFromPreviousVersion.Visibility = (File.Exists(previousSettingsFileName) ? Visibility.Visible : Visibility.Collapsed);

                // ================================================================================

                this.btnSave.IsEnabled = false;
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

        private void btnLocalSettingsApply_Click(object sender, RoutedEventArgs e)
        {
            // The values are written only after the user answers Yes to the confirmation.
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText015, string.Empty, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                try
                {
                    LocalConfiguration.ScanColorMode = Convert.ToInt32(this.cboColorMode.SelectedValue);
                    // Value.Value throws if an up-down control is empty; that exception is caught
                    // below and shown with the same save error as a failed Update.
                    LocalConfiguration.ScanResolution = this.iudResolution.Value.Value;
                    LocalConfiguration.ScanHorizontalExtent = this.dudHorizontalExtent.Value.Value;
                    LocalConfiguration.ScanVerticalExtent = this.dudVerticalExtent.Value.Value;
                    LocalConfiguration.ScanHorizontalStartPosition = this.dudHorizontalStartPosition.Value.Value;
                    LocalConfiguration.ScanVerticalStartPosition = this.dudVerticalStartPosition.Value.Value;
                    LocalConfiguration.ScanBrightness = Convert.ToInt32(this.sliBrightness.Value);
                    LocalConfiguration.ScanContrast = Convert.ToInt32(this.sliContrast.Value);

                    // Update reports failure by returning false; throwing turns that into the
                    // shared error dialog.
                    if (!LocalConfiguration.Update())
                    {
                        throw new Exception();
                    }
                }
                catch (Exception ex)
                {
                    TaskDialog.ShowError(Properties.Resources.MessageText017, string.Empty, ex, false);
                }
            }
        }

        /// <summary>
        /// Reads the scan settings from the previous version's XML settings file into the controls
        /// only. Nothing is persisted until Apply is used.
        /// </summary>
        private void btnLocalSettingsImportFromPreviousVersion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // current assembly
                Assembly assembly = Assembly.GetEntryAssembly();

                Version previousVersion = new Version(assembly.GetName().Version.Major - 1, assembly.GetName().Version.Minor);

                string previousSettingsFileName = Path.Combine(Common.GetApplicationDataPath(previousVersion), "postbook.ini");

                // if previous version settings file not found, pass exception...
                if (!File.Exists(previousSettingsFileName))
                {
                    // A missing file is thrown so that it reaches the same error message as a read
                    // failure.
                    throw new Exception();
                }

                XmlDocument previousSettingsDocument = new XmlDocument();
                previousSettingsDocument.Load(previousSettingsFileName);

                // A missing element makes SelectSingleNode return null, and the InnerText access
                // then throws. Controls set before that point keep their imported values.
                this.cboColorMode.SelectedValue = Convert.ToInt32(previousSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanColorMode").InnerText);

                this.iudResolution.Value = Convert.ToInt32(previousSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanResolution").InnerText);
                this.dudHorizontalExtent.Value = Convert.ToDouble(previousSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanHorizontalExtent").InnerText);
                this.dudVerticalExtent.Value = Convert.ToDouble(previousSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanVerticalExtent").InnerText);
                this.dudHorizontalStartPosition.Value = Convert.ToDouble(previousSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanHorizontalStartPosition").InnerText);
                this.dudVerticalStartPosition.Value = Convert.ToDouble(previousSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanVerticalStartPosition").InnerText);

                this.sliBrightness.Value = Convert.ToInt32(previousSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanBrightness").InnerText);
                this.sliContrast.Value = Convert.ToInt32(previousSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanContrast").InnerText);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText100, string.Empty, ex, false);
            }
        }

        /// <summary>
        /// Same as the import, but the values come from the Defaults copy of postbook.ini under the
        /// current application data path.
        /// </summary>
        private void btnLocalSettingsReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string defaultSettingsFileName = Path.Combine(Common.GetApplicationDataPath(), "Defaults", "postbook.ini");

                // if default settings file not found, pass exception...
                if (!File.Exists(defaultSettingsFileName))
                {
                    throw new Exception();
                }

                XmlDocument defaultSettingsDocument = new XmlDocument();
                defaultSettingsDocument.Load(defaultSettingsFileName);

                this.cboColorMode.SelectedValue = Convert.ToInt32(defaultSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanColorMode").InnerText);

                this.iudResolution.Value = Convert.ToInt32(defaultSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanResolution").InnerText);
                this.dudHorizontalExtent.Value = Convert.ToDouble(defaultSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanHorizontalExtent").InnerText);
                this.dudVerticalExtent.Value = Convert.ToDouble(defaultSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanVerticalExtent").InnerText);
                this.dudHorizontalStartPosition.Value = Convert.ToDouble(defaultSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanHorizontalStartPosition").InnerText);
                this.dudVerticalStartPosition.Value = Convert.ToDouble(defaultSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanVerticalStartPosition").InnerText);

                this.sliBrightness.Value = Convert.ToInt32(defaultSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanBrightness").InnerText);
                this.sliContrast.Value = Convert.ToInt32(defaultSettingsDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/ScanContrast").InnerText);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText099, string.Empty, ex, false);
            }
        }

        /// <summary>
        /// The WIA common dialog object is created from its CLSID, and the user chooses a scanner.
        /// The chosen device's first item receives the control settings, and the transferred image
        /// becomes the preview.
        /// </summary>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // object type
                Type commonDialogWIA2Type = Type.GetTypeFromCLSID(new Guid("850D1D11-70F3-4BE5-9A11-77AA6B2BB201"));

                // create object
                global::WIA.ICommonDialog commonDialogWIA2 = (global::WIA.CommonDialog)Activator.CreateInstance(commonDialogWIA2Type);

                // The device list is limited to scanners, and the selection dialog is requested
                // even when only one scanner is present.
                global::WIA.Device scannerObject = commonDialogWIA2.ShowSelectDevice(global::WIA.WiaDeviceType.ScannerDeviceType, false, false);

                if (scannerObject != null)
                {
                    // WIA item collections are indexed from 1, so this is the device's first item.
                    global::WIA.Item item = scannerObject.Items[1];

                    // calculated starting positions in pixels
                    int horizontalStartPositionInPixels = Convert.ToInt32(Math.Floor(this.dudHorizontalStartPosition.Value.Value * this.iudResolution.Value.Value / 25.4f));
                    // Millimetres are converted to pixels at the chosen dpi and rounded down. For
                    // example, 10 mm at 300 dpi gives 10 * 300 / 25.4 = 118.11, which becomes 118
                    // pixels.
                    int verticalStartPositionInPixels = Convert.ToInt32(Math.Floor(this.dudVerticalStartPosition.Value.Value * this.iudResolution.Value.Value / 25.4f));

                    // calculated extents in pixels
                    int horizontalExtentInPixels = Convert.ToInt32(Math.Floor(this.dudHorizontalExtent.Value.Value * this.iudResolution.Value.Value / 25.4f));
                    int verticalExtentInPixels = Convert.ToInt32(Math.Floor(this.dudVerticalExtent.Value.Value * this.iudResolution.Value.Value / 25.4f));

                    WIAScanner.AdjustScannerSettings(
                        item,
                        this.iudResolution.Value.Value,
                        horizontalStartPositionInPixels,
                        verticalStartPositionInPixels,
                        horizontalExtentInPixels,
                        verticalExtentInPixels,
                        Convert.ToInt32(this.sliBrightness.Value),
                        Convert.ToInt32(this.sliContrast.Value),
                        Convert.ToInt32(this.cboColorMode.SelectedValue)
                        );

                    // call 'Transfer' method
                    object imageFileRaw = commonDialogWIA2.ShowTransfer(item, "{B96B3CAB-0728-11D3-9D7B-0000F81EF32E}", false);
                    // If no image comes back, the preview and the save button keep their previous
                    // state.
                    if (imageFileRaw != null)
                    {
                        global::WIA.ImageFile imageFile = (global::WIA.ImageFile)imageFileRaw;

                        // The transferred file's bytes are wrapped in a memory stream, which the
                        // BitmapImage decodes during EndInit.
                        MemoryStream memoryStream = new MemoryStream((byte[])imageFile.FileData.get_BinaryData());

                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = memoryStream;
                        bitmapImage.EndInit();

                        this.imgPreview.Source = bitmapImage;

                        // Saving becomes possible only here, once an image from the current
                        // settings is shown.
                        this.btnSave.IsEnabled = true;
                    }
                }
            }
            catch (COMException ex)
            {
                // Device and transfer errors surface as COMException. Every failure path disables
                // saving, so an older preview cannot be stored after a failed scan.
                TaskDialog.ShowError(Properties.Resources.MessageText072, string.Empty, ex, false);

                this.btnSave.IsEnabled = false;
            }
            catch (ArgumentException ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText073, string.Empty, ex, false);

                this.btnSave.IsEnabled = false;
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);

                this.btnSave.IsEnabled = false;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The file name is built from the current time to the second. A second save within
                // the same second produces the same name, and FileMode.Create overwrites that
                // file.
                string fileName = "scan_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".png";

                using (FileStream fileStream = new FileStream(Path.Combine(LocalConfiguration.PathDocuments, fileName), FileMode.Create))
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    // imgPreview.Source is the BitmapImage set by a successful preview; btnSave is
                    // enabled only then.
                    encoder.Frames.Add(BitmapFrame.Create((BitmapSource)this.imgPreview.Source));
                    encoder.Save(fileStream);
                }

                MailDocumentItem mailDocumentItem = new MailDocumentItem();

                mailDocumentItem.MailID = this.MailID;

                // The agency person is recorded only when ReferToPerson is set; otherwise
                // PersonID1 keeps its default.
                if (GlobalConfiguration.ReferToPerson)
                {
                    mailDocumentItem.PersonID1 = UserConfiguration.AgencyPersonID;
                }

                mailDocumentItem.Title = this.txtTitle.Text;
                mailDocumentItem.FileName = fileName;
                mailDocumentItem.OriginalFileName = fileName;

                // Any result other than NoError becomes an exception, so the window stays open and
                // shows the error. In that case the PNG file has already been written.
                if (MailDocumentDB.AddNew(mailDocumentItem) != ReturnValue.NoError)
                {
                    throw new Exception();
                }

                // The window closes only after both the file and the database record were created.
                this.Close();
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(String.Empty, String.Empty, ex, true);
            }
        }

        private void cboColorMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each scan setting handler below disables saving, so the user has to preview again
            // before the new settings can produce a stored file.
            this.btnSave.IsEnabled = false;
        }

        private void dudHorizontalExtent_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.btnSave.IsEnabled = false;
        }

        private void dudHorizontalStartPosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.btnSave.IsEnabled = false;
        }

        private void dudVerticalExtent_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.btnSave.IsEnabled = false;
        }

        private void dudVerticalStartPosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.btnSave.IsEnabled = false;
        }

        private void iudResolution_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            this.btnSave.IsEnabled = false;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            // preview clicks
            base.OnPreviewMouseDown(args);

            // ctrl button pressed
            bool ctrl = false;

            // Either Ctrl key counts. The non-short-circuit | still gives the same result as ||.
            if ((Keyboard.IsKeyDown(Key.LeftCtrl)) |
               (Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                ctrl = true;
            }
            else
            {
                ctrl = false;
            }

            if (ctrl)
            {
                if (args.MiddleButton == MouseButtonState.Pressed)
                {
                }
            }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            // preview mouse wheel
            base.OnPreviewMouseWheel(args);

            // ctrl button pressed
            bool ctrl = false;

            // Only Ctrl plus the wheel zooms. The base handler runs first, so other wheel handling
            // is unchanged.
            if ((Keyboard.IsKeyDown(Key.LeftCtrl)) |
               (Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                ctrl = true;
            }
            else
            {
                ctrl = false;
            }

            if (ctrl)
            {
                // responde to ctrl + mouse wheel here...
                if (args.Delta > 0)
                {
                    // zoom in
                    if (this.ScaleFactor < 2.0)
                    {
                        this.ScaleFactor += 0.1;
                    }
                }

                if (args.Delta < 0)
                {
                    // zoom out
                    if (this.ScaleFactor > 0.5)
                    {
                        // Each step goes through the ScaleFactor setter, so the window size
                        // changes together with the content.
                        this.ScaleFactor -= 0.1;
                    }
                }
            }
        }

        private void sliBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.btnSave.IsEnabled = false;
        }

        private void sliContrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.btnSave.IsEnabled = false;
        }

        /// <summary>
        /// On load, keyboard focus is moved to the next focusable element so that the window
        /// heading does not hold it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // move focus away from window title
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(String.Empty, String.Empty, ex, true);
            }
        }
    }
}
