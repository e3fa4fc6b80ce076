/*
 * Shows the best address match on a Bing Maps control, with the formatted address as the heading
 * and a pushpin at its coordinates. The caller sets BingMapsInfo before the window loads. The
 * constructor only sets up scaling, the title and the map credentials.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Postbook
{
	/// <summary>
	/// Interaktionslogik für WindowMap.xaml
	/// </summary>
	public partial class WindowMap : Window
	{
		/// <summary>
		/// Window_Loaded reads this for the heading, the map centre and the pushpin.
		/// </summary>
		public Postbook.BingMaps.BingMapsInfo BingMapsInfo { get; set; }

		public WindowMap()
		{
			this.InitializeComponent();

			try
			{
				// The default zoom is applied only when ReferToPerson is set; for example, a level
				// of 150 gives a factor of 1.5.
				if (Configuration.GlobalConfiguration.ReferToPerson)
				{
					// Zoomfaktor-Einstellung ist gesetzt: Skalierung des Mainfensters anpassen
					if (Configuration.UserConfiguration.DefaultZoomLevel != null) this.ScaleFactor = (float)Configuration.UserConfiguration.DefaultZoomLevel.Value / 100f;
				}

				// Fenstertitel mit Zusatzinformation ergänzen
				this.Title = Common.GetWindowTitle();

				// Bing Maps API Credentials Provider
				this.map1.CredentialsProvider = new Microsoft.Maps.MapControl.WPF.ApplicationIdCredentialsProvider(Postbook.Properties.Resources.BingMapsKey);
			}
			catch (Exception ex)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

		/// <summary>
		/// Rescales the window in proportion: the size is divided by the old factor and multiplied
		/// by the new one, so 500 at 1.0 becomes 550 at 1.1.
		/// </summary>
		private double ScaleFactor
		{
			get
			{
				return this.gridScaleTransform.ScaleX;
			}

			set
			{
				this.Width = this.Width / this.gridScaleTransform.ScaleX * value;
				this.Height = this.Height / this.gridScaleTransform.ScaleY * value;

				this.gridScaleTransform.ScaleX = value;
				this.gridScaleTransform.ScaleY = value;
			}
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// Fenster schließen
			this.Close();
		}

		protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
		{
			base.OnPreviewMouseDown(args);
		}

		/// <summary>
		/// Ctrl plus the wheel zooms in steps of 0.1. The bound is checked before each step, so the
		/// scale can overshoot 2.0 or 0.5 by one step.
		/// </summary>
		protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
		{
			base.OnPreviewMouseWheel(args);

			// Fensterskalierung per Strg + Mausrad anpassen
			if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
			{
				// Nach oben (vergrößern)
				if (args.Delta > 0 && this.ScaleFactor < 2.0)
				{
					this.ScaleFactor += 0.1;
				}

				// Nach unten (verkleinern)
				else if (args.Delta < 0 && this.ScaleFactor > 0.5)
				{
					this.ScaleFactor -= 0.1;
				}
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Überschrift
				this.lblWindowTitle.Content = string.Format("Beste Übereinstimmung: {0}", BingMapsInfo.FormattedAddress);

				// Wenn eine für Postbook verwertbare Adresse in Bing Maps gefunden worden ist
				if (BingMapsInfo.Latitude.HasValue && BingMapsInfo.Longitude.HasValue)
				{
					// Kartenausschnitt und Koordinaten setzen
					Microsoft.Maps.MapControl.WPF.Location location = new Microsoft.Maps.MapControl.WPF.Location(BingMapsInfo.Latitude.Value, BingMapsInfo.Longitude.Value);
					// The map is centred and marked only when both coordinates are present.
					// Otherwise the heading still shows the address over the map's unchanged view.
					this.map1.Center = location;
					this.map1.ZoomLevel = 17d;

					// Adressmarkierung
					Microsoft.Maps.MapControl.WPF.Pushpin pushPin = new Microsoft.Maps.MapControl.WPF.Pushpin();
					pushPin.Location = location;
					pushPin.ToolTip = BingMapsInfo.FormattedAddress;
					// The pushpin's tooltip repeats the formatted address shown in the heading.
					this.map1.Children.Add(pushPin);
				}
			}
			catch (Exception ex)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}
	}
}
