/*
 * A message window that shows one text under a title label and closes on OK. If the global
 * configuration refers to a person and the user has a default zoom level, the constructor scales
 * the layout grid by that percentage. After that, Ctrl plus the mouse wheel zooms in 0.1 steps.
 * The message font is set to twice its markup size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Postbook
{
	/// <summary>
	/// Interaktionslogik für WindowMailItemDedicatedMessage.xaml
	/// </summary>
	public partial class WindowMailItemDedicatedMessage : Window
	{
		public object WindowTitleContent {
			get { return this.lblWindowTitle.Content; }
			set { this.lblWindowTitle.Content = value; }
		}

		public string MessageText {
			get { return this.tbMessage.Text; }
			set { this.tbMessage.Text = value; }
		}

		/// <summary>
		/// The setter divides the current window size by the old scale before applying the new one,
		/// so the window keeps its proportion to the content. For example, width 400 at scale 1.0
		/// set to 1.2 becomes 480, and setting 1.0 again gives 480 / 1.2 * 1.0 = 400. The transform
		/// must be updated last because both size lines read the old scale.
		/// </summary>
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

		public WindowMailItemDedicatedMessage()
		{
			InitializeComponent();
			try
			{
				if (Configuration.GlobalConfiguration.ReferToPerson)
				{
					if (Configuration.UserConfiguration.DefaultZoomLevel.HasValue)
					{
						// The zoom level is a percentage, so 150 becomes a scale of 1.5.
						ScaleFactor = Configuration.UserConfiguration.DefaultZoomLevel.Value / 100.0F;
					}
				}
				Title = Properties.Resources.WindowTitle;

				//set message size
				tbMessage.FontSize = tbMessage.FontSize * 2;

			}
			catch (Exception ex)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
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
				// The limit is checked before stepping, so a start of 1.95 can grow to 2.05. The
				// bounds 0.5 and 2.0 are therefore approximate.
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
	}
}
