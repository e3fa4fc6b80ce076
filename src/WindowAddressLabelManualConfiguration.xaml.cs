/*
 * Lets the user set address label size, margins and font, preview the label on a canvas, and print
 * typed text to a chosen printer. Numeric controls hold millimetres, font size is in points, and
 * each value is converted to device-independent units before it is drawn or printed. The
 * constructor fills the controls from LocalConfiguration. The apply, import and reset buttons move
 * the same eight values between the controls and either LocalConfiguration or an XML ini file.
 * Every value-changed handler keeps margins and label size consistent and calls InvalidateVisual,
 * so OnRender redraws the preview from the current control values.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using Postbook.Configuration;

using PrintQueue = System.Printing.PrintQueue;
using Size = System.Windows.Size;

namespace Postbook
{
	public partial class WindowAddressLabelManualConfiguration
	{

		#region " Other "

		/// <summary>
		/// Exposes the label text box so callers can fill the text before the window is shown or
		/// read it afterwards.
		/// </summary>
		public string LabelText
		{
			get { return txtLabelText.Text; }
			set { txtLabelText.Text = value; }
		}

		/// <summary>
		/// Reads the current zoom from the grid's horizontal scale; the setter keeps both axes
		/// equal.
		/// </summary>
		private double ScaleFactor
		{
			get { return gridScaleTransform.ScaleX; }
			set
			{

				// Adjust size ...
				this.Width = this.Width/gridScaleTransform.ScaleX*value;
				this.Height = this.Height/gridScaleTransform.ScaleY*value;

				// Adjust zoom ...
				gridScaleTransform.ScaleX = value;
				gridScaleTransform.ScaleY = value;

			}
		}

		#endregion

		#region " Constructor "

		/// <summary>
		/// Each step runs inside one try block, so a failure part way through leaves the remaining
		/// controls at their XAML defaults and reports the exception through TaskDialog.
		/// </summary>
		public WindowAddressLabelManualConfiguration()
		{

			InitializeComponent();

			try
			{

				// Set personal default window zoom factor ...
				if (GlobalConfiguration.ReferToPerson == true && UserConfiguration.DefaultZoomLevel.HasValue == true) { ScaleFactor = UserConfiguration.DefaultZoomLevel.Value/100f; }

				Title = Common.GetWindowTitle();

				dudLabelWidth.Value = LocalConfiguration.AddressLabelDefaultWidth;
				dudLabelHeight.Value = LocalConfiguration.AddressLabelDefaultHeight;
				dudMarginTop.Value = LocalConfiguration.AddressLabelDefaultMarginTop;
				dudMarginRight.Value = LocalConfiguration.AddressLabelDefaultMarginRight;
				dudMarginBottom.Value = LocalConfiguration.AddressLabelDefaultMarginBottom;
				dudMarginLeft.Value = LocalConfiguration.AddressLabelDefaultMarginLeft;

				// Add available fonts to ComboBox ...
				ComboBoxItem _cbi_NoSelection = new ComboBoxItem();
				_cbi_NoSelection.Content = Postbook.Properties.Resources.TextNoSelection;
				_cbi_NoSelection.Tag = string.Empty;
				cboFontName.Items.Add(_cbi_NoSelection);
				foreach (System.Drawing.FontFamily _font in System.Drawing.FontFamily.Families)
				{
					// Only families with a regular style are listed, because the label text is
					// drawn in the regular style.
					if (_font.IsStyleAvailable(System.Drawing.FontStyle.Regular) == true)
					{
						ComboBoxItem _cbi_Font = new ComboBoxItem();
						_cbi_Font.Content = _font.Name;
						_cbi_Font.Tag = _font.Name;
						cboFontName.Items.Add(_cbi_Font);
					}
				}
				cboFontName.SelectedValue = LocalConfiguration.AddressLabelDefaultFontName;
				iudFontSize.Value = LocalConfiguration.AddressLabelDefaultFontSize;

				// Import local settings from previous version button ...
				Assembly _thisAssembly = System.Reflection.Assembly.GetEntryAssembly();
				string _previousConfigFile = Path.Combine(Common.GetApplicationDataPath(new Version(_thisAssembly.GetName().Version.Major - 1, _thisAssembly.GetName().Version.Minor)), "postbook.ini");
				btnLocalSettingsImportFromPreviousVersion.Visibility = File.Exists(_previousConfigFile) == true ? Visibility.Visible : Visibility.Collapsed;

				// Load list of installed printers ...
				cboLabelPrinterName.ItemsSource = Common.GetInstalledPrinters();

				// Select default printer ...
				if (string.IsNullOrEmpty(LocalConfiguration.DefaultLabelPrinterName) == false)
				{
					if (Common.IsValidPrinter(LocalConfiguration.DefaultLabelPrinterName) == true)
					{
						cboLabelPrinterName.SelectedValue = LocalConfiguration.DefaultLabelPrinterName;
					}
					else
					{
						cboLabelPrinterName.SelectedValue = Common.GetDefaultPrinterName();
						TaskDialog.ShowError(Postbook.Properties.Resources.MessageText046);
					}
				}
				else
				{
					cboLabelPrinterName.SelectedValue = Common.GetDefaultPrinterName();
				}

				// The canvas is sized to the largest label the spinners allow, so the preview
				// rectangles always fit inside it.
				canvas1.Height = Common.ConvertMmToDip(dudLabelHeight.Maximum.Value);
				canvas1.Width = Common.ConvertMmToDip(dudLabelWidth.Maximum.Value);

			}
			catch (Exception _e)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, _e, true);
			}

		}

		#endregion

		#region " Event Handler "

		private void btnCancel_Click(object sender, RoutedEventArgs e) { Close(); }

		/// <summary>
		/// Nothing is written unless the user confirms the question.
		/// </summary>
		private void btnLocalSettingsApply_Click(object sender, RoutedEventArgs e)
		{

			if (TaskDialog.ShowQuestion(Postbook.Properties.Resources.MessageText015,"" , MessageBoxResult.Yes) == MessageBoxResult.Yes)
			{

				// Reading Value.Value on an empty spinner throws, and so does a false result from
				// Update. Both end in the same save-failed error.
				try
				{

					LocalConfiguration.AddressLabelDefaultWidth = dudLabelWidth.Value.Value;
					LocalConfiguration.AddressLabelDefaultHeight = dudLabelHeight.Value.Value;
					LocalConfiguration.AddressLabelDefaultMarginTop = dudMarginTop.Value.Value;
					LocalConfiguration.AddressLabelDefaultMarginRight = dudMarginRight.Value.Value;
					LocalConfiguration.AddressLabelDefaultMarginBottom = dudMarginBottom.Value.Value;
					LocalConfiguration.AddressLabelDefaultMarginLeft = dudMarginLeft.Value.Value;
					LocalConfiguration.AddressLabelDefaultFontName = cboFontName.SelectedValue.ToString();
					LocalConfiguration.AddressLabelDefaultFontSize = iudFontSize.Value.Value;
					if (LocalConfiguration.Update() == false) { throw new Exception(); }

				}
				catch (Exception _e)
				{
					TaskDialog.ShowError(Postbook.Properties.Resources.MessageText017, string.Empty, _e, false);
				}

			}

		}

		/// <summary>
		/// Loads the eight label settings from the previous version's ini file into the controls
		/// only; they reach LocalConfiguration only when Apply is clicked.
		/// </summary>
		private void btnLocalSettingsImportFromPreviousVersion_Click(object sender, RoutedEventArgs e)
		{

			try
			{

				Assembly _thisAssembly = System.Reflection.Assembly.GetEntryAssembly();
				string _previousConfigFile = Path.Combine(Common.GetApplicationDataPath(new Version(_thisAssembly.GetName().Version.Major - 1, _thisAssembly.GetName().Version.Minor)), "postbook.ini");

				// A missing file is thrown as an exception so it ends in the same import error as
				// a malformed file.
				if (File.Exists(_previousConfigFile) == false) { throw new Exception(); }

				XmlDocument _xmlDocument = new XmlDocument();
				_xmlDocument.Load(_previousConfigFile);

				dudLabelWidth.Value = Convert.ToDouble(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultWidth").InnerText);
				dudLabelHeight.Value = Convert.ToDouble(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultHeight").InnerText);
				dudMarginTop.Value = Convert.ToDouble(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultMarginTop").InnerText);
				dudMarginRight.Value = Convert.ToDouble(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultMarginRight").InnerText);
				dudMarginBottom.Value = Convert.ToDouble(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultMarginBottom").InnerText);
				dudMarginLeft.Value = Convert.ToDouble(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultMarginLeft").InnerText);
				cboFontName.SelectedValue = _xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultFontName").InnerText;
				iudFontSize.Value = Convert.ToInt32(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultFontSize").InnerText);

			}
			catch (Exception _e)
			{
				TaskDialog.ShowError(Postbook.Properties.Resources.MessageText100, string.Empty, _e, false);
			}

		}

		/// <summary>
		/// Works like the import, but it reads the ini file in the Defaults folder under the
		/// current application data path.
		/// </summary>
		private void btnLocalSettingsReset_Click(object sender, RoutedEventArgs e)
		{

			try
			{

				string _defaultConfigFile = Path.Combine(Common.GetApplicationDataPath(), "Defaults", "postbook.ini");

				if (File.Exists(_defaultConfigFile) == false) { throw new Exception(); }

				XmlDocument _xmlDocument = new XmlDocument();
				_xmlDocument.Load(_defaultConfigFile);

				dudLabelWidth.Value = Convert.ToDouble(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultWidth").InnerText);
				dudLabelHeight.Value = Convert.ToDouble(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultHeight").InnerText);
				dudMarginTop.Value = Convert.ToDouble(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultMarginTop").InnerText);
				dudMarginRight.Value = Convert.ToDouble(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultMarginRight").InnerText);
				dudMarginBottom.Value = Convert.ToDouble(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultMarginBottom").InnerText);
				dudMarginLeft.Value = Convert.ToDouble(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultMarginLeft").InnerText);
				cboFontName.SelectedValue = _xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultFontName").InnerText;
				iudFontSize.Value = Convert.ToInt32(_xmlDocument.DocumentElement.SelectSingleNode("/LocalConfiguration/AddressLabel_DefaultFontSize").InnerText);

			}
			catch (Exception _e)
			{
				TaskDialog.ShowError(Postbook.Properties.Resources.MessageText099, string.Empty, _e, false);
			}

		}

		/// <summary>
		/// Printing needs non-empty text of at most six lines; otherwise only an error is shown.
		/// </summary>
		private void btnPrint_Click(object sender, RoutedEventArgs e)
		{

			if (txtLabelText.Text != string.Empty && txtLabelText.LineCount <= 6)
			{

				try
				{

					// Define restrictions ...
					double _dblLabelWidth = Common.ConvertMmToDip(dudLabelWidth.Value.Value);
					double _dblLabelHeight = Common.ConvertMmToDip(dudLabelHeight.Value.Value);
					double _dblMarginTop = Common.ConvertMmToDip(dudMarginTop.Value.Value);
					double _dblMarginRight = Common.ConvertMmToDip(dudMarginRight.Value.Value);
					double _dblMarginBottom = Common.ConvertMmToDip(dudMarginBottom.Value.Value);
					double _dblMarginLeft = Common.ConvertMmToDip(dudMarginLeft.Value.Value);	
					// The job name shows the label size with one decimal, formatted for the
					// current culture.
					string _jobName = string.Format("Postbuch Adressetikett {0} mm x {1} mm", dudLabelWidth.Value.Value.ToString("N1"), dudLabelHeight.Value.Value.ToString("N1"));

					// Map XPS document on printer driver ...
					PrintDialog _printDlg = new PrintDialog();
					// The print queue is built from the printer chosen in the combo box, so the
					// dialog itself is never shown.
					_printDlg.PrintQueue = new PrintQueue(new PrintServer(), cboLabelPrinterName.SelectedValue.ToString());
					FixedDocument _document = new FixedDocument();
					// The page takes the printable area of the selected queue rather than the
					// label size; the label geometry is applied only through the text block's
					// margin and size.
					_document.DocumentPaginator.PageSize = new Size(_printDlg.PrintableAreaWidth, _printDlg.PrintableAreaHeight);
					FixedPage _firstPage = new FixedPage();
					_firstPage.Height = _document.DocumentPaginator.PageSize.Height;
					_firstPage.Width = _document.DocumentPaginator.PageSize.Width;

					// Calculate remaining label area ...
					double _remainingLabelWidth = _dblLabelWidth - _dblMarginLeft - _dblMarginRight;
					double _remainingLabelHeight = _dblLabelHeight - _dblMarginTop - _dblMarginBottom;

					// With no room left, the page is still added and printed, but it has no text
					// on it.
					if (_remainingLabelWidth > 0 && _remainingLabelHeight > 0)
					{

						TextBlock _tb1Visual = new TextBlock();
						// In debug mode a grey background shows the text block's bounds on the
						// printout.
						if (LocalConfiguration.DebugMode == true) { _tb1Visual.Background = System.Windows.Media.Brushes.LightGray; }
						_tb1Visual.FontFamily = new System.Windows.Media.FontFamily(cboFontName.SelectedValue.ToString());
						// The spinner holds points, while TextBlock.FontSize expects pixels.
						_tb1Visual.FontSize = Common.ConvertPointToPixel(iudFontSize.Value.Value);
						_tb1Visual.Height = _remainingLabelHeight;
						// Only the left and top margins are set; the right and bottom margins take
						// effect through the reduced width and height.
						_tb1Visual.Margin = new Thickness(_dblMarginLeft, _dblMarginTop, 0, 0);
						_tb1Visual.Text = txtLabelText.Text;
						_tb1Visual.Width = _remainingLabelWidth;
						_firstPage.Children.Add(_tb1Visual);
					}

					// Save PageContent ...
					PageContent _pageContent = new PageContent();
					((System.Windows.Markup.IAddChild)_pageContent).AddChild(_firstPage);
					// A FixedDocument needs each FixedPage wrapped in a PageContent before it can
					// be paginated.
					_document.Pages.Add(_pageContent);

					// Spool job at selected printer ...
					_printDlg.PrintDocument(_document.DocumentPaginator, _jobName);

				}
				catch (Exception _e)
				{
					TaskDialog.ShowError(Postbook.Properties.Resources.MessageText047, string.Empty, _e, false);
				}

			}
			else
			{
				TaskDialog.ShowError(Postbook.Properties.Resources.MessageText042);
			}

		}

		/// <summary>
		/// Each of these handlers redraws the preview after its value changes.
		/// </summary>
		private void cboFontName_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			InvalidateVisual(); }

		/// <summary>
		/// Raises the label height to at least top plus bottom margin. Example: margins 5 mm and 5
		/// mm with a height of 8 mm set the height to 10 mm. Assigning the value raises this
		/// handler again, and on that pass nothing changes.
		/// </summary>
		private void dudLabelHeight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Adjust bounds ...
			if (dudMarginTop.Value.HasValue == true) {
				if (dudMarginBottom.Value.HasValue == true) {
					double _smallestHeight = dudMarginTop.Value.Value + dudMarginBottom.Value.Value;
					if (dudLabelHeight.Value.HasValue == true && dudLabelHeight.Value.Value < _smallestHeight) { dudLabelHeight.Value = _smallestHeight; }
				}
			}
			InvalidateVisual();
		}

		/// <summary>
		/// Same rule as the height handler for the horizontal axis: the width may not be less than
		/// the left plus right margin.
		/// </summary>
		private void dudLabelWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Adjust bounds ...
			if (dudMarginLeft.Value.HasValue == true) {
				if (dudMarginRight.Value.HasValue == true) {
					double _smallestWidth = dudMarginLeft.Value.Value + dudMarginRight.Value.Value;
					if (dudLabelWidth.Value.HasValue == true && dudLabelWidth.Value.Value < _smallestWidth) { dudLabelWidth.Value = _smallestWidth; }
				}
			}
			InvalidateVisual();
		}

		/// <summary>
		/// Caps the bottom margin at label height minus top margin. Example: height 30 mm and top 5
		/// mm allow at most 25 mm. Empty spinners skip the check.
		/// </summary>
		private void dudMarginBottom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Adjust bounds ...
			if (dudLabelHeight.Value.HasValue == true) {
				if (dudMarginTop.Value.HasValue == true) {
					double _maximumMarginBottom = dudLabelHeight.Value.Value - dudMarginTop.Value.Value;
					if (dudMarginBottom.Value.HasValue == true && dudMarginBottom.Value.Value > _maximumMarginBottom) { dudMarginBottom.Value = _maximumMarginBottom; }
				}
			}
			InvalidateVisual();
		}

		/// <summary>
		/// Caps the left margin at label width minus right margin so the printable width never goes
		/// negative.
		/// </summary>
		private void dudMarginLeft_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Adjust bounds ...
			if (dudLabelWidth.Value.HasValue == true) {
				if (dudMarginRight.Value.HasValue == true) {
					double _maximumMarginLeft = dudLabelWidth.Value.Value - dudMarginRight.Value.Value;
					if (dudMarginLeft.Value.HasValue == true && dudMarginLeft.Value.Value > _maximumMarginLeft) { dudMarginLeft.Value = _maximumMarginLeft; }
				}
			}
			InvalidateVisual();
		}

		/// <summary>
		/// Caps the right margin at label width minus left margin.
		/// </summary>
		private void dudMarginRight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Adjust bounds ...
			if (dudLabelWidth.Value.HasValue == true) {
				if (dudMarginLeft.Value.HasValue == true) {
					double _maximumMarginRight = dudLabelWidth.Value.Value - dudMarginLeft.Value.Value;
					if (dudMarginRight.Value.HasValue == true && dudMarginRight.Value.Value > _maximumMarginRight) { dudMarginRight.Value = _maximumMarginRight; }
				}
			}
			InvalidateVisual();
		}

		/// <summary>
		/// Caps the top margin at label height minus bottom margin.
		/// </summary>
		private void dudMarginTop_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Adjust bounds ...
			if (dudLabelHeight.Value.HasValue == true) {
				if (dudMarginBottom.Value.HasValue == true) {
					double _maximumMarginTop = dudLabelHeight.Value.Value - dudMarginBottom.Value.Value;
					if (dudMarginTop.Value.HasValue == true && dudMarginTop.Value.Value > _maximumMarginTop) { dudMarginTop.Value = _maximumMarginTop; }
				}
			}
			InvalidateVisual();
		}

		private void iudFontSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
			InvalidateVisual(); }

		protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
		{

			base.OnPreviewMouseDown(args);

			// If CTRL is pressed ...
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				_ = args.MiddleButton;
			}

		}

		/// <summary>
		/// Ctrl plus wheel zooms in steps of 0.10. It grows only while the scale is below 2 and
		/// shrinks only while it is above 0.50, so one step can end just past either bound.
		/// </summary>
		protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
		{

			base.OnPreviewMouseWheel(args);

			// If CTRL is pressed ...
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				if (args.Delta > 0)
				{
					if (ScaleFactor < 2) { ScaleFactor = ScaleFactor + 0.10; }
				}
				else if (args.Delta < 0)
				{
					if (ScaleFactor > 0.50) { ScaleFactor = ScaleFactor - 0.10; }
				}
			}

		}

		/// <summary>
		/// Rebuilds the preview shapes from the spinners each time the window is invalidated.
		/// rectPreview1 is the whole label, and rectPreview2 and tbPreview1 are the area inside the
		/// margins, placed at the left and top margin on the canvas.
		/// </summary>
		protected override void OnRender(System.Windows.Media.DrawingContext dc)
		{

			base.OnRender(dc);

			try
			{

				// An empty spinner makes Value.Value throw, and the error is reported through
				// TaskDialog rather than ending the render.
				double _labelWidth = Common.ConvertMmToDip(dudLabelWidth.Value.Value);
				double _labelHeight = Common.ConvertMmToDip(dudLabelHeight.Value.Value);
				double _marginTop = Common.ConvertMmToDip(dudMarginTop.Value.Value);
				double _marginRight = Common.ConvertMmToDip(dudMarginRight.Value.Value);
				double _marginBottom = Common.ConvertMmToDip(dudMarginBottom.Value.Value);
				double _marginLeft = Common.ConvertMmToDip(dudMarginLeft.Value.Value);

				rectPreview1.Height = _labelHeight;
				rectPreview1.Width = _labelWidth;
				rectPreview2.Height = _labelHeight - _marginTop - _marginBottom;
				rectPreview2.Width = _labelWidth - _marginLeft - _marginRight;

				Canvas.SetLeft(rectPreview2, _marginLeft);
				Canvas.SetTop(rectPreview2, _marginTop);

				// Calculate remaining label area ...
				double _remainingLabelWidth = _labelWidth - _marginLeft - _marginRight;
				double _remainingLabelHeight = _labelHeight - _marginTop - _marginBottom;

				// These checks match the print path, so the preview hides its text exactly when a
				// print would come out blank.
				if (_remainingLabelWidth > 0 && _remainingLabelHeight > 0)
				{
					if (LocalConfiguration.DebugMode == true) { tbPreview1.Background = System.Windows.Media.Brushes.LightGray;}
					// Font name and size are converted the same way as in btnPrint_Click, so the
					// preview matches the printout.
					tbPreview1.FontFamily = new System.Windows.Media.FontFamily(cboFontName.SelectedValue.ToString());
					tbPreview1.FontSize = Common.ConvertPointToPixel(iudFontSize.Value.Value);
					tbPreview1.Height = _remainingLabelHeight;
					tbPreview1.Text = txtLabelText.Text;
					tbPreview1.Visibility = Visibility.Visible;
					tbPreview1.Width = _remainingLabelWidth;
					Canvas.SetLeft(tbPreview1, _marginLeft);
					Canvas.SetTop(tbPreview1, _marginTop);
				}
				else
				{
					tbPreview1.Visibility = Visibility.Hidden;
				}


			}
			catch (Exception _e)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, _e, true);
			}

		}

		/// <summary>
		/// Text edits also redraw, so the preview shows the current label text.
		/// </summary>
		private void txtLabelText_TextChanged(object sender, TextChangedEventArgs e) {
			InvalidateVisual(); }

		/// <summary>
		/// Once the window is loaded, focus moves to the next element in tab order so the user can
		/// type without clicking first.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{

			try
			{

				// Set input focus ...
				MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

			}
			catch (Exception _e)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, _e, true);
			}

		}

		#endregion

	}

}
