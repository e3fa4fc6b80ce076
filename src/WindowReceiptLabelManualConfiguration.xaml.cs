/*
 * A WPF window lets the user set the size, margins and two fonts of a receipt label, preview the
 * label on a canvas and print it for one mail record. The constructor fills the spin controls, the
 * font lists and the printer list from LocalConfiguration. The apply handler writes the values
 * back and saves them with LocalConfiguration.Update, while the import and reset handlers
 * overwrite the controls from an XML "postbook.ini" file. Every value-change handler calls
 * InvalidateVisual, so OnRender rebuilds the preview from the current control values, and
 * btnPrint_Click repeats the same layout arithmetic on a FixedPage for the chosen printer. MailID
 * must be set before printing, because both label lines are read from MailDB through it.
 */
using System;
using System.IO;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.Properties;
using TaskDialogInterop;
using Xceed.Wpf.Toolkit;

namespace Postbook
{
    public partial class WindowReceiptLabelManualConfiguration : Window
    {
        #region Constructors

        /// <summary>
        /// InitializeComponent has to run first, because every named control used below is created
        /// by it. All later steps share one try block, so a failure part way through leaves the
        /// remaining controls at their XAML values while the window still opens.
        /// </summary>
        public WindowReceiptLabelManualConfiguration()
        {
            InitializeComponent();

            try
            {
                // Anzeigeoptionen anwenden
                if (GlobalConfiguration.ReferToPerson)
                {
                    // Zoom is applied only when ReferToPerson is set and a per-user zoom level
                    // exists. The stored percentage is divided by 100, so 125 becomes 1.25, and
                    // the window is resized through the ScaleFactor setter.
                    if (UserConfiguration.DefaultZoomLevel != null)
                    {
                        ScaleFactor = (float)UserConfiguration.DefaultZoomLevel / 100;
                    }
                }

                // Fenstertitel festlegen
                Title = Common.GetWindowTitle();

                // Abweichungskorrektur
                dudLabelWidth.Value = LocalConfiguration.ReceiptLabelDefaultWidth;
                dudLabelHeight.Value = LocalConfiguration.ReceiptLabelDefaultHeight;
                dudMarginTop.Value = LocalConfiguration.ReceiptLabelDefaultMarginTop;
                dudMarginRight.Value = LocalConfiguration.ReceiptLabelDefaultMarginRight;
                dudMarginBottom.Value = LocalConfiguration.ReceiptLabelDefaultMarginBottom;
                dudMarginLeft.Value = LocalConfiguration.ReceiptLabelDefaultMarginLeft;

                // Each font list begins with an entry showing the no-selection resource text.
                // Every later entry uses the family name as both Content and Tag.
                var cbiFont1 = new ComboBoxItem();
                cbiFont1.Content = Properties.Resources.TextNoSelection;
                cbiFont1.Tag = string.Empty;
                cboFont1Name.Items.Add(cbiFont1);

                // Families are listed through System.Drawing and only when they offer a Regular
                // style, but preview and print build a WPF FontFamily from the same name string.
                foreach (var ffTemp in System.Drawing.FontFamily.Families)
                {
                    if (ffTemp.IsStyleAvailable(System.Drawing.FontStyle.Regular))
                    {
                        var cbiTemp = new ComboBoxItem();
                        cbiTemp.Content = ffTemp.Name;
                        cbiTemp.Tag = ffTemp.Name;
                        cboFont1Name.Items.Add(cbiTemp);
                    }
                }

                // The stored default family name selects the matching entry of the list just
                // built.
                cboFont1Name.SelectedValue = LocalConfiguration.ReceiptLabelDefaultFont1Name;
                iudFont1Size.Value = LocalConfiguration.ReceiptLabelDefaultFont1Size;
                txtFont1TextQualifier.Text = LocalConfiguration.ReceiptLabelDefaultFont1TextQualifier;

                // The second list is built the same way from a fresh pass over the installed
                // families, so both lists offer the same entries.
                var cbiFont2 = new ComboBoxItem();
                cbiFont2.Content = Properties.Resources.TextNoSelection;
                cbiFont2.Tag = string.Empty;
                cboFont2Name.Items.Add(cbiFont2);

                foreach (var ffTemp in System.Drawing.FontFamily.Families)
                {
                    if (ffTemp.IsStyleAvailable(System.Drawing.FontStyle.Regular))
                    {
                        var cbiTemp = new ComboBoxItem();
                        cbiTemp.Content = ffTemp.Name;
                        cbiTemp.Tag = ffTemp.Name;
                        cboFont2Name.Items.Add(cbiTemp);
                    }
                }

                cboFont2Name.SelectedValue = LocalConfiguration.ReceiptLabelDefaultFont2Name;
                iudFont2Size.Value = LocalConfiguration.ReceiptLabelDefaultFont2Size;

                // The previous version's settings path uses the major version minus one with the
                // same minor, so 5.3 looks in the 4.3 data folder. The import button is shown only
                // when postbook.ini exists there.
                var assembly = Assembly.GetEntryAssembly();
                var strPathFile = Path.Combine(Common.GetApplicationDataPath(new Version(assembly.GetName().Version.Major - 1, assembly.GetName().Version.Minor)), "postbook.ini");
                btnLocalSettingsImportFromPreviousVersion.Visibility = File.Exists(strPathFile) ? Visibility.Visible : Visibility.Collapsed;

                // Etikettendrucker
                cboLabelPrinterName.ItemsSource = Common.GetInstalledPrinters();

                // A stored printer is used only while Common.IsValidPrinter accepts it. Otherwise
                // the default printer is chosen and an error is shown, while a missing stored name
                // falls back to the default printer silently.
                if (!string.IsNullOrEmpty(LocalConfiguration.DefaultLabelPrinterName))
                {
                    if (Common.IsValidPrinter(LocalConfiguration.DefaultLabelPrinterName))
                    {
                        cboLabelPrinterName.SelectedValue = LocalConfiguration.DefaultLabelPrinterName;
                    }
                    else
                    {
                        cboLabelPrinterName.SelectedValue = Common.GetDefaultPrinterName();
                        TaskDialog.ShowError(Properties.Resources.MessageText046);
                    }
                }
                else
                {
                    cboLabelPrinterName.SelectedValue = Common.GetDefaultPrinterName();
                }

                // Vorschaukanvas für Vorschau vergrößern
                canvas1.Height = Common.ConvertMmToDip(dudLabelHeight.Maximum.Value);
                // The canvas is sized from the Maximum of the height control on the line before
                // and of the width control here, so even the largest allowed label fits inside the
                // preview.
                canvas1.Width = Common.ConvertMmToDip(dudLabelWidth.Maximum.Value);
            }
            catch (Exception ex)
            {
                // Any constructor failure is reported in a dialog instead of preventing the window
                // from opening.
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Backing field for MailID. Null means no mail is chosen, so both label lines stay empty
        /// and printing is refused.
        /// </summary>
        private int? mailID;

        public int? MailID
        {
            get { return mailID; }
            set { mailID = value; }
        }

        /// <summary>
        /// Opens the mail record on each read and returns its DisplayString, or an empty string
        /// without a MailID. OnRender and btnPrint_Click both read it, so every preview redraw
        /// opens the record again.
        /// </summary>
        private string labelLine1Text
        {
            get
            {
                var value = string.Empty;

                if (mailID != null)
                {
                    value = MailDB.Open((int)mailID).DisplayString;
                }

                return value;
            }
        }

        /// <summary>
        /// The mail's EntryDate is formatted with ToShortDateString, which follows the current
        /// culture.
        /// </summary>
        private string labelLine2Text
        {
            get
            {
                var value = string.Empty;

                if (mailID != null)
                {
                    value = MailDB.Open((int)mailID).EntryDate.Value.ToShortDateString();
                }

                return value;
            }
        }

        /// <summary>
        /// Reads the zoom from gridScaleTransform.ScaleX. The setter first rescales the window by
        /// the ratio of new to old scale and only then stores the new value, because dividing after
        /// the update would use the wrong factor. Example: Width 800 at scale 1.0 set to 1.25 gives
        /// 800 / 1.0 * 1.25 = 1000.
        /// </summary>
        private double ScaleFactor
        {
            get
            {
                return gridScaleTransform.ScaleX;
            }

            set
            {
                Width = Width / gridScaleTransform.ScaleX * value;
                Height = Height / gridScaleTransform.ScaleY * value;
                gridScaleTransform.ScaleX = value;
                gridScaleTransform.ScaleY = value;
            }
        }

        #endregion Properties

        #region Event-Procedures

        /// <summary>
        /// Closes without saving, since only the apply handler writes the controls to
        /// LocalConfiguration.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Asks for confirmation, with Yes as the default answer, then copies every control value
        /// to LocalConfiguration. An empty spin control makes its nullable cast throw, and that
        /// ends in the same error dialog as a failed save.
        /// </summary>
        private void btnLocalSettingsApply_Click(object sender, RoutedEventArgs e)
        {
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText015, string.Empty, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                try
                {
                    LocalConfiguration.ReceiptLabelDefaultWidth = (double)dudLabelWidth.Value;
                    LocalConfiguration.ReceiptLabelDefaultHeight = (double)dudLabelHeight.Value;
                    LocalConfiguration.ReceiptLabelDefaultMarginTop = (double)dudMarginTop.Value;
                    LocalConfiguration.ReceiptLabelDefaultMarginRight = (double)dudMarginRight.Value;
                    LocalConfiguration.ReceiptLabelDefaultMarginBottom = (double)dudMarginBottom.Value;
                    LocalConfiguration.ReceiptLabelDefaultMarginLeft = (double)dudMarginLeft.Value;
                    LocalConfiguration.ReceiptLabelDefaultFont1Name = cboFont1Name.SelectedValue.ToString();
                    LocalConfiguration.ReceiptLabelDefaultFont1Size = (int)iudFont1Size.Value;
                    LocalConfiguration.ReceiptLabelDefaultFont1TextQualifier = txtFont1TextQualifier.Text;
                    LocalConfiguration.ReceiptLabelDefaultFont2Name = cboFont2Name.SelectedValue.ToString();
                    LocalConfiguration.ReceiptLabelDefaultFont2Size = (int)iudFont2Size.Value;

                    // A false result from Update is turned into an exception, so both failure
                    // paths show MessageText017.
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
        /// Finds the previous version's postbook.ini the same way as the constructor and throws
        /// when it is missing, so the catch shows MessageText100. Only the controls are
        /// overwritten; nothing is saved until apply is used. A missing element throws part way
        /// through and leaves the earlier controls already changed.
        /// </summary>
        private void btnLocalSettingsImportFromPreviousVersion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var assembly = Assembly.GetEntryAssembly();
                var strPathFile = Path.Combine(Common.GetApplicationDataPath(new Version(assembly.GetName().Version.Major - 1, assembly.GetName().Version.Minor)), "postbook.ini");

                if (!File.Exists(strPathFile))
                {
                    throw new Exception();
                }

                var xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.Load(strPathFile);
                dudLabelWidth.Value = Convert.ToDouble(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultWidth").InnerText);
                dudLabelHeight.Value = Convert.ToDouble(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultHeight").InnerText);
                dudMarginTop.Value = Convert.ToDouble(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultMarginTop").InnerText);
                dudMarginRight.Value = Convert.ToDouble(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultMarginRight").InnerText);
                dudMarginBottom.Value = Convert.ToDouble(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultMarginBottom").InnerText);
                dudMarginLeft.Value = Convert.ToDouble(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultMarginLeft").InnerText);
                cboFont1Name.SelectedValue = xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultFont1Name").InnerText;
                iudFont1Size.Value = Convert.ToInt32(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultFont1Size").InnerText);
                txtFont1TextQualifier.Text = xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultFont1TextQualifier").InnerText;
                cboFont2Name.SelectedValue = xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultFont2Name").InnerText;
                iudFont2Size.Value = Convert.ToInt32(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultFont2Size").InnerText);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText100, string.Empty, ex, false);
            }
        }

        /// <summary>
        /// Reads the same element names as the import, but from postbook.ini in the Defaults folder
        /// under the current application data path. It only changes the controls; apply is still
        /// needed to save them.
        /// </summary>
        private void btnLocalSettingsReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var strPathFile = Path.Combine(Common.GetApplicationDataPath(), "Defaults", "postbook.ini");

                if (!File.Exists(strPathFile))
                {
                    throw new Exception();
                }

                var xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.Load(strPathFile);
                dudLabelWidth.Value = Convert.ToDouble(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultWidth").InnerText);
                dudLabelHeight.Value = Convert.ToDouble(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultHeight").InnerText);
                dudMarginTop.Value = Convert.ToDouble(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultMarginTop").InnerText);
                dudMarginRight.Value = Convert.ToDouble(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultMarginRight").InnerText);
                dudMarginBottom.Value = Convert.ToDouble(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultMarginBottom").InnerText);
                dudMarginLeft.Value = Convert.ToDouble(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultMarginLeft").InnerText);
                cboFont1Name.SelectedValue = xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultFont1Name").InnerText;
                iudFont1Size.Value = Convert.ToInt32(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultFont1Size").InnerText);
                txtFont1TextQualifier.Text = xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultFont1TextQualifier").InnerText;
                cboFont2Name.SelectedValue = xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultFont2Name").InnerText;
                iudFont2Size.Value = Convert.ToInt32(xmlDoc.DocumentElement.SelectSingleNode("/LocalConfiguration/ReceiptLabel_DefaultFont2Size").InnerText);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText099, string.Empty, ex, false);
            }
        }

        /// <summary>
        /// Prints only when both label lines have text, which needs a set MailID and a record that
        /// yields non-empty text.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            if (labelLine1Text != string.Empty && labelLine2Text != string.Empty)
            {
                try
                {
                    // All millimetre values from the controls are converted with
                    // Common.ConvertMmToDip before layout.
                    var dblLabelWidth = Common.ConvertMmToDip((double)dudLabelWidth.Value);
                    var dblLabelHeight = Common.ConvertMmToDip((double)dudLabelHeight.Value);
                    var dblLabelMarginTop = Common.ConvertMmToDip((double)dudMarginTop.Value);
                    var dblLabelMarginRight = Common.ConvertMmToDip((double)dudMarginRight.Value);
                    var dblLabelMarginBottom = Common.ConvertMmToDip((double)dudMarginBottom.Value);
                    var dblLabelMarginLeft = Common.ConvertMmToDip((double)dudMarginLeft.Value);
                    // The job name carries the size with one decimal in the current culture's
                    // format, for example "Postbuch Eingangsbeleg 62.0 mm x 29.0 mm" for 62 by 29.
                    var strJobDescription = "Postbuch Eingangsbeleg " + ((double)dudLabelWidth.Value).ToString("N1") + " mm x " + ((double)dudLabelHeight.Value).ToString("N1") + " mm";
                    var printDialog = new PrintDialog();
                    // The queue is built for the selected printer name on a new PrintServer and
                    // assigned to the dialog, so PrintableArea reflects that printer. The dialog
                    // itself is never shown.
                    printDialog.PrintQueue = new PrintQueue(new PrintServer(), cboLabelPrinterName.SelectedValue.ToString());
                    var fixedDoc = new FixedDocument(); // Seitengröße weit vor der Zuweisung der Inhalte festlegen, sonst dürfen sie den "weißen Rand" je nach Drucker nicht bemessen
                    // The page takes the printer's printable area, and the label is laid out from
                    // the page's top-left corner through the TextBlock margins.
                    fixedDoc.DocumentPaginator.PageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
                    var fixedPage1 = new FixedPage();
                    fixedPage1.Height = fixedDoc.DocumentPaginator.PageSize.Height;
                    fixedPage1.Width = fixedDoc.DocumentPaginator.PageSize.Width;
                    // Line height is the family's LineSpacing times the pixel font size, rounded
                    // up. For example, LineSpacing 1.15 with a converted size of 16 gives 18.4,
                    // which becomes 19.
                    var dblLabelFont1LineSpace = Math.Ceiling(new FontFamily(cboFont1Name.SelectedValue.ToString()).LineSpacing * Common.ConvertPointToPixel((int)iudFont1Size.Value));
                    var dblLabelFont1Width = dblLabelWidth - dblLabelMarginLeft - dblLabelMarginRight;
                    // The first line is limited to the inner label height between the top and
                    // bottom margins.
                    var dblLabelFont1Height = Math.Min(dblLabelFont1LineSpace, dblLabelHeight - dblLabelMarginTop - dblLabelMarginBottom);

                    // When the margins leave no width or height, the first line is skipped instead
                    // of being added with a zero or negative size.
                    if (dblLabelFont1Width > 0 && dblLabelFont1Height > 0)
                    {
                        var textBlock1 = new TextBlock();
                        if (LocalConfiguration.DebugMode) { textBlock1.Background = Brushes.LightGray; }
                        textBlock1.FontFamily = new FontFamily(cboFont1Name.SelectedValue.ToString());
                        textBlock1.FontSize = Common.ConvertPointToPixel((int)iudFont1Size.Value);
                        textBlock1.Height = dblLabelFont1Height;
                        textBlock1.Margin = new Thickness(dblLabelMarginLeft, dblLabelMarginTop, 0, 0);
                        // The qualifier is placed on both sides of the text, so "*" around "A-17"
                        // prints "*A-17*".
                        textBlock1.Text = txtFont1TextQualifier.Text + labelLine1Text + txtFont1TextQualifier.Text;
                        textBlock1.TextAlignment = TextAlignment.Center;
                        textBlock1.Width = dblLabelFont1Width;
                        fixedPage1.Children.Add(textBlock1);
                    }

                    var dblLabelFont2LineSpace = Math.Ceiling(new FontFamily(cboFont2Name.SelectedValue.ToString()).LineSpacing * Common.ConvertPointToPixel((int)iudFont2Size.Value));
                    var dblLabelFont2Width = dblLabelWidth - dblLabelMarginLeft - dblLabelMarginRight;
                    var dblLabelFont2Height = Math.Min(dblLabelFont2LineSpace, dblLabelHeight - dblLabelMarginTop - dblLabelMarginBottom - dblLabelFont1Height - dblLabelFont2LineSpace * 0.5);

                    if (dblLabelFont2Width > 0 && dblLabelFont2Height > 0)
                    {
                        var textBlock2 = new TextBlock();
                        if (LocalConfiguration.DebugMode) { textBlock2.Background = Brushes.LightGray; }
                        textBlock2.FontFamily = new FontFamily(cboFont2Name.SelectedValue.ToString());
                        textBlock2.FontSize = Common.ConvertPointToPixel((int)iudFont2Size.Value);
                        textBlock2.Height = dblLabelFont2Height;
                        textBlock2.Margin = new Thickness(dblLabelMarginLeft, dblLabelMarginTop + dblLabelFont1Height + dblLabelFont2LineSpace * 0.5, 0, 0);
                        textBlock2.Text = labelLine2Text;
                        textBlock2.TextAlignment = TextAlignment.Center;
                        textBlock2.Width = dblLabelFont2Width;
                        fixedPage1.Children.Add(textBlock2);
                    }

                    // The single page is wrapped in PageContent and sent to the queue directly
                    // with PrintDocument.
                    var pageContent = new PageContent();
                    pageContent.Child = fixedPage1;
                    fixedDoc.Pages.Add(pageContent);
                    printDialog.PrintDocument(fixedDoc.DocumentPaginator, strJobDescription);
                }
                catch (Exception ex)
                {
                    TaskDialog.ShowError(Properties.Resources.MessageText047, string.Empty, ex, false);
                }
            }
            else
            {
                // Reached when no mail is set or its text or date is empty.
                TaskDialog.ShowError(Properties.Resources.MessageText042);
            }
        }

        /// <summary>
        /// Font and size changes only request a redraw, because OnRender reads every control
        /// itself.
        /// </summary>
        private void cboFont1Name_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        private void cboFont2Name_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Keeps the height at least the sum of the top and bottom margins. With margins 3 + 3,
        /// typing 4 becomes 6. Setting the value raises this handler again, and that second pass
        /// finds nothing to clamp.
        /// </summary>
        private void dudLabelHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (dudMarginTop.Value != null)
            {
                if (dudMarginBottom.Value != null)
                {
                    var dblMargins = (double)dudMarginTop.Value + (double)dudMarginBottom.Value;

                    if (dudLabelHeight.Value != null && (double)dudLabelHeight.Value < dblMargins)
                    {
                        dudLabelHeight.Value = dblMargins;
                    }
                }
            }

            InvalidateVisual();
        }

        /// <summary>
        /// The same rule for width against the left and right margins. For example, margins 2 + 2
        /// raise a width of 3 to 4.
        /// </summary>
        private void dudLabelWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (dudMarginLeft.Value != null)
            {
                if (dudMarginRight.Value != null)
                {
                    var dblMargins = (double)dudMarginLeft.Value + (double)dudMarginRight.Value;

                    if (dudLabelWidth.Value != null && (double)dudLabelWidth.Value < dblMargins)
                    {
                        dudLabelWidth.Value = dblMargins;
                    }
                }
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Caps the bottom margin at the height minus the top margin. With height 29 and top 3, a
        /// bottom of 30 becomes 26. The clamp applies only when all three controls hold values.
        /// </summary>
        private void dudMarginBottom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (dudLabelHeight.Value != null)
            {
                if (dudMarginTop.Value != null)
                {
                    var dblDiff = (double)dudLabelHeight.Value - (double)dudMarginTop.Value;

                    if (dudMarginBottom.Value != null && (double)dudMarginBottom.Value > dblDiff)
                    {
                        dudMarginBottom.Value = dblDiff;
                    }
                }
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Caps the left margin at the width minus the right margin, so the inner width cannot go
        /// negative.
        /// </summary>
        private void dudMarginLeft_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (dudLabelWidth.Value != null)
            {
                if (dudMarginRight.Value != null)
                {
                    var dblDiff = (double)dudLabelWidth.Value - (double)dudMarginRight.Value;

                    if (dudMarginLeft.Value != null && (double)dudMarginLeft.Value > dblDiff)
                    {
                        dudMarginLeft.Value = dblDiff;
                    }
                }
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Caps the right margin at the width minus the left margin, mirroring the left-margin
        /// handler.
        /// </summary>
        private void dudMarginRight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (dudLabelWidth.Value != null)
            {
                if (dudMarginLeft.Value != null)
                {
                    var dblDiff = (double)dudLabelWidth.Value - (double)dudMarginLeft.Value;

                    if (dudMarginRight.Value != null && (double)dudMarginRight.Value > dblDiff)
                    {
                        dudMarginRight.Value = dblDiff;
                    }
                }
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Caps the top margin at the height minus the bottom margin. With height 29 and bottom 3,
        /// a top of 40 becomes 26.
        /// </summary>
        private void dudMarginTop_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (dudLabelHeight.Value != null)
            {
                if (dudMarginBottom.Value != null)
                {
                    var dblDiff = (double)dudLabelHeight.Value - (double)dudMarginBottom.Value;

                    if (dudMarginTop.Value != null && (double)dudMarginTop.Value > dblDiff)
                    {
                        dudMarginTop.Value = dblDiff;
                    }
                }
            }

            InvalidateVisual();
        }

        private void iudFont1Size_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            InvalidateVisual();
        }

        private void iudFont2Size_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }

        /// <summary>
        /// Ctrl plus the wheel changes the zoom in steps of 0.1. The bounds are checked before each
        /// step, so a starting scale of 1.95 can still step up to 2.05.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            // Leider nur näherungsweise möglich, da sich ein allgemeiner Zoomfaktor für ein- und zweigeschossige Fenster unterscheidet
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.Delta > 0 && ScaleFactor < 2) // Ctrl + Wheel up
                {
                    ScaleFactor += .1;
                }
                else if (args.Delta < 0 && ScaleFactor > 0.5) // Ctrl + Wheel down
                {
                    ScaleFactor -= .1;
                }
            }
        }

        /// <summary>
        /// Runs after each InvalidateVisual and positions the preview shapes and text from the
        /// current control values. The text layout repeats btnPrint_Click's formulas, so both must
        /// be changed together for the preview to match the printout. Any exception, such as an
        /// empty control, is shown in a dialog.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            try
            {
                // Etikettendimension
                var dblLabelWidth = Common.ConvertMmToDip((double)dudLabelWidth.Value);
                var dblLabelHeight = Common.ConvertMmToDip((double)dudLabelHeight.Value);
                var dblLabelMarginTop = Common.ConvertMmToDip((double)dudMarginTop.Value);
                var dblLabelMarginRight = Common.ConvertMmToDip((double)dudMarginRight.Value);
                var dblLabelMarginBottom = Common.ConvertMmToDip((double)dudMarginBottom.Value);
                var dblLabelMarginLeft = Common.ConvertMmToDip((double)dudMarginLeft.Value);

                // Vorschau der Dimension
                rectPreview1.Height = dblLabelHeight;
                // rectPreview1 outlines the whole label, and rectPreview2 outlines the inner area
                // placed at the left and top margins.
                rectPreview1.Width = dblLabelWidth;
                rectPreview2.Height = dblLabelHeight - dblLabelMarginTop - dblLabelMarginBottom;
                rectPreview2.Width = dblLabelWidth - dblLabelMarginLeft - dblLabelMarginRight;
                Canvas.SetLeft(rectPreview2, dblLabelMarginLeft);
                Canvas.SetTop(rectPreview2, dblLabelMarginTop);

                // Vorschau vom Text
                var dblLabelFont1LineSpace = Math.Ceiling(new FontFamily(cboFont1Name.SelectedValue.ToString()).LineSpacing * Common.ConvertPointToPixel((int)iudFont1Size.Value));
                var dblLabelFont1Width = dblLabelWidth - dblLabelMarginLeft - dblLabelMarginRight;
                var dblLabelFont1Height = Math.Min(dblLabelFont1LineSpace, dblLabelHeight - dblLabelMarginTop - dblLabelMarginBottom);

                if (dblLabelFont1Width > 0 && dblLabelFont1Height > 0)
                {
                    if (LocalConfiguration.DebugMode) { tbPreview1.Background = Brushes.LightGray; }
                    tbPreview1.FontFamily = new FontFamily(cboFont1Name.SelectedValue.ToString());
                    tbPreview1.FontSize = Common.ConvertPointToPixel((int)iudFont1Size.Value);
                    tbPreview1.Height = dblLabelFont1Height;
                    tbPreview1.Text = txtFont1TextQualifier.Text + labelLine1Text + txtFont1TextQualifier.Text;
                    tbPreview1.Visibility = Visibility.Visible;
                    tbPreview1.Width = dblLabelFont1Width;
                    Canvas.SetLeft(tbPreview1, dblLabelMarginLeft);
                    Canvas.SetTop(tbPreview1, dblLabelMarginTop);
                }
                else
                {
                    // Hidden when the margins leave no space, so text from an earlier layout does
                    // not remain visible.
                    tbPreview1.Visibility = Visibility.Hidden;
                }

                // Subtracts the first line and half of its own line spacing, as in printing.
                var dblLabelFont2LineSpace = Math.Ceiling(new FontFamily(cboFont2Name.SelectedValue.ToString()).LineSpacing * Common.ConvertPointToPixel((int)iudFont2Size.Value));
                var dblLabelFont2Width = dblLabelWidth - dblLabelMarginLeft - dblLabelMarginRight;
                var dblLabelFont2Height = Math.Min(dblLabelFont2LineSpace, dblLabelHeight - dblLabelMarginTop - dblLabelMarginBottom - dblLabelFont1Height - dblLabelFont2LineSpace * 0.5);

                if (dblLabelFont2Width > 0 && dblLabelFont2Height > 0)
                {
                    if (LocalConfiguration.DebugMode) { tbPreview2.Background = Brushes.LightGray; }
                    tbPreview2.FontFamily = new FontFamily(cboFont2Name.SelectedValue.ToString());
                    tbPreview2.FontSize = Common.ConvertPointToPixel((int)iudFont2Size.Value);
                    tbPreview2.Height = dblLabelFont2Height;
                    tbPreview2.Text = labelLine2Text;
                    tbPreview2.Visibility = Visibility.Visible;
                    tbPreview2.Width = dblLabelFont2Width;
                    Canvas.SetLeft(tbPreview2, dblLabelMarginLeft);
                    // Sits below the first line plus half of its own line spacing, the same offset
                    // the printed TextBlock uses.
                    Canvas.SetTop(tbPreview2, dblLabelMarginTop + dblLabelFont1Height + dblLabelFont2LineSpace * 0.5);
                }
                else
                {
                    tbPreview2.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        /// <summary>
        /// The qualifier is drawn around the first line, so editing it redraws the preview.
        /// </summary>
        private void txtFont1TextQualifier_TextChanged(object sender, TextChangedEventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Moves keyboard focus to the next focusable element once the window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // aktuelles Element auswählen
                MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        #endregion Event-Procedures
    }
}
