/*
 * An address picker dialog. The caller sets Internal, which chooses the data set and the header
 * text, and may preset the five filter boxes. On load, the grid is filled from AddressDB.GetItems
 * using the filter texts. Later filter edits reload it through RefreshOnChange, which tries to
 * keep the current selection. OK passes the selected AddressID to the parent window's Init_Address
 * and closes. Ctrl plus the mouse wheel zooms exactly like the message window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Postbook
{
	/// <summary>
	/// Interaktionslogik für WindowMailItemSelectAddress.xaml
	/// </summary>
	public partial class WindowMailItemSelectAddress : Window
	{
		private WindowMailItem parentWindow;

		public Definitions.Internal Internal
		{
			get { return internal_; }
			set { internal_ = value; }

		}
		private Definitions.Internal internal_;

		/// <summary>
		/// Cleared while the reset button empties the boxes, so the five text changes do not each
		/// trigger a reload. The reset then reloads once.
		/// </summary>
		private bool refreshOnChange = true;

		public string FilterLastName
		{
			get { return BoxFilter_txtLastName.Text; }
			set { BoxFilter_txtLastName.Text = value; }
		}

		public string FilterFirstName
		{
			get { return BoxFilter_txtFirstName.Text; }
			set { BoxFilter_txtFirstName.Text = value; }
		}

		public string FilterPostalCode
		{
			get { return BoxFilter_txtPostalCode.Text; }
			set { BoxFilter_txtPostalCode.Text = value; }
		}

		public string FilterCity
		{
			get { return BoxFilter_txtCity.Text; }
			set { BoxFilter_txtCity.Text = value; }
		}

		public string FilterMatchCode
		{
			get { return BoxFilter_txtMatchCode.Text; }
			set { BoxFilter_txtMatchCode.Text = value; }
		}

		private double ScaleFactor
		{
			get { return this.gridScaleTransform.ScaleX; }
			set
			{
				Width = Width / this.gridScaleTransform.ScaleX * value;
				Height = Height / this.gridScaleTransform.ScaleY * value;
				this.gridScaleTransform.ScaleX = value;
				this.gridScaleTransform.ScaleY = value;
			}
		}

		/// <summary>
		/// Initialisierung
		/// </summary>
		public WindowMailItemSelectAddress(WindowMailItem ParentWindow)
		{
			InitializeComponent();

			// May be null. In that case OK only closes the window without handing back an address.
			parentWindow = ParentWindow;

			try
			{
				if (Configuration.GlobalConfiguration.ReferToPerson)
				{
					if (Configuration.UserConfiguration.DefaultZoomLevel.HasValue)
					{
						ScaleFactor = Configuration.UserConfiguration.DefaultZoomLevel.Value / 100.0F;
					}
				}

				Title = Common.GetWindowTitle();

				System.Windows.Media.Color? alternatingRowsBackColor = Common.GetAlternatingRowsBackColor();
				// The colour is optional. When it is null, the grid keeps its default alternating
				// background.
				if (alternatingRowsBackColor != null) this.dataGrid1.AlternatingRowBackground = new SolidColorBrush((System.Windows.Media.Color)alternatingRowsBackColor);

				// OK stays disabled until a row is selected. dataGrid1_SelectionChanged switches
				// it on and off.
				this.btnOK.IsEnabled = false;
			}
			catch (Exception ex)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

		private void BoxFilter_btnReset_Click(object sender, RoutedEventArgs e)
		{
			this.refreshOnChange = false;
			BoxFilter_txtLastName.Text = string.Empty;
			BoxFilter_txtFirstName.Text = string.Empty;
			BoxFilter_txtPostalCode.Text = string.Empty;
			BoxFilter_txtCity.Text = string.Empty;
			BoxFilter_txtMatchCode.Text = string.Empty;
			this.refreshOnChange = true;
			// The current selection is passed so the reloaded list reselects the same entry if it
			// still matches the now-empty filters.
			dataGrid1_Init(this.dataGrid1.SelectedIndex != -1 ? Convert.ToInt32(this.dataGrid1.SelectedValue) : (int?)null);
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The cast assumes the grid holds AddressItem objects, as filled by
				// dataGrid1_Init.
				if (this.dataGrid1.SelectedIndex != -1 && parentWindow != null)
				{
					Definitions.AddressItem addressItem = (Definitions.AddressItem)this.dataGrid1.SelectedItem;
					parentWindow.Init_Address(addressItem.AddressID);
				}

				this.Close();
			}
			catch (Exception ex)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

		/// <summary>
		/// Initialisierung, Daten füllen
		/// </summary>
		private void dataGrid1_Init(int? SelectedValue)
		{
			try
			{
				this.dataGrid1.ItemsSource = Definitions.AddressDB.GetItems(this.Internal, BoxFilter_txtLastName.Text, BoxFilter_txtFirstName.Text, BoxFilter_txtPostalCode.Text, BoxFilter_txtCity.Text, BoxFilter_txtMatchCode.Text, -1);
				// Nothing is selected here if the previous entry was filtered out. This prevents a
				// stale value from staying selected.
				if (SelectedValue != null)
				{
					int indexOfSelectedItem = -1;
					for (int i = 0; i < this.dataGrid1.Items.Count; i++)
					{
						// IDs are compared as strings, so a selected value of 42 matches an item
						// whose ID is "42".
						if (((Definitions.IBasicItem)this.dataGrid1.Items[i]).ID == SelectedValue.ToString())
						{
							indexOfSelectedItem = i;

							break;
						}
					}

					if (indexOfSelectedItem != -1)
					{
						this.dataGrid1.SelectedValue = SelectedValue.Value;
						this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
					}
				}

				// This is the fallback when there was no previous selection or it is gone. The
				// first row is chosen, and UpdateLayout runs before ScrollIntoView so the scroll
				// acts on the freshly loaded rows.
				if (this.dataGrid1.HasItems && this.dataGrid1.SelectedIndex == -1)
				{
					this.dataGrid1.SelectedIndex = 0;
					this.dataGrid1.UpdateLayout();
					this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
				}

				// The status bar shows the number of rows after filtering.
				this.statusBarItem1.Content = "Einträge: " + this.dataGrid1.Items.Count.ToString();
			}
			catch (Exception ex)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

		private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (this.dataGrid1.SelectedIndex != -1)
				{
					this.btnOK.IsEnabled = true;
				}
				else
				{
					this.btnOK.IsEnabled = false;
				}
			}
			catch (Exception ex)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

		private void dataGrid1Row_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (e.ChangedButton == MouseButton.Left)
				{
					// Only left double-clicks on a row count, and only while OK is enabled.
					// Raising the button's click event sends them through btnOK_Click, so
					// confirming and closing follow one path.
					if ((sender is System.Windows.Controls.DataGridRow) && (this.btnOK.IsEnabled))
					{
						this.btnOK.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
					}
				}
			}
			catch (Exception ex)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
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
				if (args.Delta > 0 && ScaleFactor < 2.0)
				{
					ScaleFactor += 0.1;
				}
				else if (args.Delta < 0 && ScaleFactor > 0.5)
				{
					ScaleFactor -= 0.1;
				}
			}
		}

		private void RefreshOnChange()
		{
			// Before the window is loaded, filter values set through the properties do not query.
			// Window_Loaded performs the first fill with them.
			if ((this.IsLoaded) && (this.refreshOnChange))
			{
				dataGrid1_Init(this.dataGrid1.SelectedIndex != -1 ? Convert.ToInt32(this.dataGrid1.SelectedValue) : (int?)null);
			}
		}

		private void RefreshOnChange(object sender, TextChangedEventArgs e)
		{
			RefreshOnChange();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// This is set on load rather than in the constructor because Internal is assigned
				// after construction.
				this.lblWindowTitle.Content = "Adressbuch" + (this.Internal == Definitions.Internal.Internal ? " (intern)" : " (extern)");
				dataGrid1_Init(null);

				// Moves keyboard focus to the first focusable element.
				MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
			catch (Exception ex)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Keeps the selected row visible after the window is resized.
			if (this.dataGrid1.SelectedIndex != -1)
			{
				this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
			}
		}
	}
}
