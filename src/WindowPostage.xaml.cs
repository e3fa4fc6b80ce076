/*
 * Shows the postage table in a grid and lets the user add, edit and delete entries in two modes,
 * Add and Edit. Setting WindowMode resets selection, error text and buttons and then enables or
 * fills the input fields for that mode. Selecting a grid row copies the entry into the title box
 * and the numeric box. Apply validates those fields and writes through PostageDB, then
 * dataGrid1_Init reloads the grid and reselects the entry by ID. Ctrl plus the mouse wheel
 * rescales the whole window content.
 */
using Postbook.Configuration;
using Postbook.Definitions;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Postbook {
    public partial class WindowPostage : Window {

        private WindowPostageMode windowMode;
		public WindowPostageMode WindowMode {
			get {
				return windowMode;
			}
			// windowMode is assigned before the selection is cleared, because clearing it can
			// raise SelectionChanged, whose handler reads WindowMode to decide whether Apply stays
			// enabled. The switch runs last so that the Add branch's enabled fields are not undone
			// by that handler.
			set {
				windowMode = value;
				dataGrid1.SelectedIndex = -1;
				lblError.Content = string.Empty;
				btnDelete.IsEnabled = false;
				switch (value) {
					case WindowPostageMode.Add:
                        // A fresh PostageItem supplies the default title and postage for the blank
                        // input form.
                        PostageItem postageItem = new PostageItem();
                        lblWindowTitle.Content = "Portotabelle - Eintrag hinzufügen";
						// The grid is disabled while adding, so clicking a row cannot overwrite
						// the new entry's input.
						dataGrid1.IsEnabled = false;
                        txtTitle.IsEnabled = true;
                        txtTitle.Text = postageItem.Title;
                        dudPostage.IsEnabled = true;
                        dudPostage.Value = postageItem.Postage;
                        btnNew.IsEnabled = false;
						btnApply.IsEnabled = true;
						break;
					case WindowPostageMode.Edit:
                        lblWindowTitle.Content = "Portotabelle - Eintrag bearbeiten";
						dataGrid1.IsEnabled = true;
                        txtTitle.IsEnabled = false;
                        txtTitle.Text = string.Empty;
                        dudPostage.IsEnabled = false;
                        dudPostage.Value = (double?)0;
                        btnNew.IsEnabled = true;
						btnApply.IsEnabled = false;
						break;
				}
			}
		}


        #region Scaling

        // Skalierungsfaktor
        private double ScaleFactor {
            set {
                // Dividing by the current scale gives the unscaled size, which is then multiplied
                // by the new scale; 600 at 1.2 is 500 unscaled, so a new scale of 1.0 gives 500.
                // This must run before ScaleX and ScaleY change.
                Width = (Width / gridScaleTransform.ScaleX) * value;
                Height = (Height / gridScaleTransform.ScaleY) * value;
                gridScaleTransform.ScaleX = value;
                gridScaleTransform.ScaleY = value;
            }
            // Only ScaleX is read, since the setter always sets both axes to the same value.
            get { return gridScaleTransform.ScaleX; }
        }
        #endregion

        #region Ereignisse
        public WindowPostage() {

            InitializeComponent();
            try {

                // Fenster-Skalierung
                if (GlobalConfiguration.ReferToPerson) {
                    if (UserConfiguration.DefaultZoomLevel.HasValue) {
                        // The stored zoom level is a percentage, so 125 becomes a factor of 1.25.
                        ScaleFactor = ((float)UserConfiguration.DefaultZoomLevel.Value) / 100f;
                    }
                }

                // Fenstertitel
                Title = Common.GetWindowTitle();

                // alternierende Zeilenfarbe
                Color? colorValue = Common.GetAlternatingRowsBackColor();
                if(colorValue != null) {
                    dataGrid1.AlternatingRowBackground = new SolidColorBrush(colorValue.Value);
                }

                // Anzeigeformat
                dudPostage.FormatString = "###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol;

                // Fenster-Modus: "hinzufügen" bei leerem Datenbestand
                if(PostageDB.GetItemsCount() == 0) {
                    WindowMode = WindowPostageMode.Add;
                }
                else {
                    WindowMode = WindowPostageMode.Edit;
                }

				// Daten ins Datagrid laden
				dataGrid1_Init();
			}
			catch(Exception ex) {
				// Errors are shown in a dialog, and the window still opens.
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

		/// <summary>
		/// Übernehme
		/// </summary>
		private void btnApply_Click(object sender, RoutedEventArgs e) {

			if(TaskDialog.ShowQuestion(Properties.Resources.MessageText030, "", MessageBoxResult.Yes) == MessageBoxResult.Yes) {

				if(WindowMode == WindowPostageMode.Add) {

					// PortoItem-Objekt erstellen
					PostageItem postageItem = new PostageItem();
					try {
						postageItem.Title = txtTitle.Text;
						// When the numeric box is empty, reading Value.Value throws; that case and
						// a postage of zero or less both end in the catch block as invalid input.
						if(dudPostage.Value.Value > 0)
							postageItem.Postage = dudPostage.Value.Value;
						else
							throw new Exception();
					}
					catch(Exception ex) {
						string errorMessage = Properties.Resources.MessageInputNotValid;
						if(LocalConfiguration.DebugMode) {
							// In debug mode, the method name and exception message replace the
							// generic input message.
							errorMessage = "Fehler in Komponente '" + MethodBase.GetCurrentMethod().Name + "()': " + ex.Message;
						}
						lblError.Content = errorMessage;
						return;
					}

					// PortoItem hinzufügen
					ReturnValue addResult = PostageDB.AddNew(postageItem);
					if(addResult == ReturnValue.NoError) {
						// The window switches to Edit before reloading, so the grid is enabled and
						// selecting the entry with the latest ID fills the fields.
						WindowMode = WindowPostageMode.Edit;
						dataGrid1_Init(PostageDB.GetLatestPostageID());
					}
					else {     // Fehler beim Hinzufügen
						// The error text is looked up by resource name, built as Message plus the
						// ReturnValue name, and falls back to the generic message if that name is
						// missing.
						string errorMessage = Properties.Resources.ResourceManager.GetString("Message" + addResult.ToString());
						if(string.IsNullOrEmpty(errorMessage)) {
							errorMessage = Properties.Resources.MessageUnexpectedError;
						}
						lblError.Content = errorMessage;
					}
				}
				else if(WindowMode == WindowPostageMode.Edit) {

					// The selected grid object itself is changed and then passed to Update.
					PostageItem postageItem = (PostageItem)dataGrid1.SelectedItem;
					try {
						postageItem.Title = txtTitle.Text;
						if(dudPostage.Value.Value > 0)
							postageItem.Postage = dudPostage.Value.Value;
						else
							throw new Exception();
					}
					catch(Exception ex) {
						string errorMessage = Properties.Resources.MessageInputNotValid;
						if(LocalConfiguration.DebugMode) {
							errorMessage = "Fehler in Komponente '" + MethodBase.GetCurrentMethod().Name + "()': " + ex.Message;
						}
						lblError.Content = errorMessage;
						return;
					}

					// PortoItem bearbeiten
					ReturnValue editResult = PostageDB.Update(postageItem);
					if(editResult == ReturnValue.NoError) {
						// Reloading by the entry's ID keeps the edited row selected.
						dataGrid1_Init(postageItem.PostageID);
					}
					else {     // Fehler beim Bearbeiten
						string errorMessage = Properties.Resources.ResourceManager.GetString("Message" + editResult.ToString());
						if(string.IsNullOrEmpty(errorMessage)) {
							errorMessage = Properties.Resources.MessageUnexpectedError;
						}
						lblError.Content = errorMessage;
					}
				}
			}
		}


		/// <summary>
		/// Schließe Fenster
		/// </summary>
		private void btnCancel_Click(object sender, RoutedEventArgs e) {

			// Cancel during Add returns to Edit when entries exist. With an empty table, it closes
			// the window.
			if(WindowMode == WindowPostageMode.Add && dataGrid1.Items.Count > 0) {
				WindowMode = WindowPostageMode.Edit;
			}
			else {
				Close();
			}
		}


		private void btnDelete_Click(object sender, RoutedEventArgs e) {

			// The delete question defaults to No.
			if(TaskDialog.ShowQuestion(Properties.Resources.MessageText028, string.Empty, MessageBoxResult.No) == MessageBoxResult.Yes) {

				ReturnValue removeResult = PostageDB.Delete((PostageItem)dataGrid1.SelectedItem);
				if(removeResult == ReturnValue.NoError) {
					// Deleting the last entry switches to Add before the reload, so the user lands
					// on an empty input form.
					if(PostageDB.GetItemsCount() == 0) {
						WindowMode = WindowPostageMode.Add;
					}
					dataGrid1_Init();
				}
				else {     // Fehler beim Löschen
					string errorMessage = Properties.Resources.ResourceManager.GetString("Message" + removeResult.ToString());
					if(string.IsNullOrEmpty(errorMessage)) {
						errorMessage = Properties.Resources.MessageUnexpectedError;
					}
					lblError.Content = errorMessage;
				}
			}
		}


		private void btnNew_Click(object sender, RoutedEventArgs e) {
            WindowMode = WindowPostageMode.Add;
		}


		/// <summary>
		/// Returns the same format used for the numeric box, so the grid column and the input show
		/// amounts alike.
		/// </summary>
		public static string dataGrid1_ColumnPostage_StringFormat {
			get { return "###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol; }
		}

		/// <summary>
		/// Daten ins Datagrid laden
		/// </summary>
		/// <param name="SelectedValue">Gibt an, welcher Eintrag aufgestellt sein soll</param>
		private void dataGrid1_Init(int? SelectedValue = null) {	// übergibt den Index aus der Datenbank

			// ItemsSource is replaced with a fresh list on every call. Any failure is reported in
			// a dialog.
			try {

				dataGrid1.ItemsSource = PostageDB.GetItems();
				
				// Den Index des Eintrags finden
				if (SelectedValue.HasValue) {		// nicht null

					// This is a linear search comparing each item's string ID with the requested
					// ID as text, so 7 matches "7". The selection is made only when a match is
					// found.
					int selIndex = -1;
					for(int i = 0; i < dataGrid1.Items.Count; i++) {
						if(((IBasicItem)dataGrid1.Items[i]).ID == SelectedValue.ToString()) {
							selIndex = i;
							break;
						}
					}
					// Eintrag in Datagrid aufstellen
					if(selIndex != -1) {
						// Selection goes through SelectedValue, which depends on the grid's
						// SelectedValuePath. SelectedItem is therefore set when ScrollIntoView
						// reads it.
						dataGrid1.SelectedValue = SelectedValue.Value;
						dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
                    }
                }
				
				// Ersten Eintrag aufstellen
				if(dataGrid1.HasItems && dataGrid1.SelectedIndex == -1) {
					dataGrid1.SelectedIndex = 0;
					// UpdateLayout makes the grid generate its rows before ScrollIntoView needs
					// them.
					dataGrid1.UpdateLayout();
					dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
				}

				// Prozessmeldung zurücksetzen
				lblError.Content = string.Empty;
                statusBarItem1.Content = "Einträge: " + dataGrid1.Items.Count.ToString();
            }
			catch(Exception ex) {
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            try {
                // Index -1 occurs after the WindowMode setter clears the selection, or when the
                // grid is empty.
                if(dataGrid1.SelectedIndex != -1) {

					PostageItem postageItem = (PostageItem)dataGrid1.SelectedItem;
                    txtTitle.IsEnabled = true;
                    txtTitle.Text = postageItem.Title;
                    dudPostage.IsEnabled = true;
                    dudPostage.Value = postageItem.Postage;
                    btnApply.IsEnabled = true;
                    btnDelete.IsEnabled = true;
                }
                else {
                    txtTitle.IsEnabled = false;
                    txtTitle.Text = string.Empty;
                    dudPostage.IsEnabled = false;
                    dudPostage.Value = (double?)0;
                    // In Add mode, Apply stays enabled with no selection, so the new entry can be
                    // saved.
                    btnApply.IsEnabled = WindowMode == WindowPostageMode.Add;
                    btnDelete.IsEnabled = false;
                }
            }
            catch(Exception ex) {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }
        #endregion

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args) {
			base.OnPreviewMouseDown(args);
		}

		protected override void OnPreviewMouseWheel(MouseWheelEventArgs args) {
			base.OnPreviewMouseWheel(args);

			// Zoom
			if((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))) {
				// Each Ctrl+wheel notch changes the scale by 0.1. The bound is checked before the
				// step, so the scale stays roughly between 0.5 and 2.
				if(args.Delta > 0 && ScaleFactor < 2) {		// bis 200 Prozent
					ScaleFactor += .1;
                }
                else if(args.Delta < 0 && ScaleFactor > 0.5) {        // bis 50 Prozent
					ScaleFactor -= .1;
				}
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			try {
				// Moves keyboard focus to the first focusable control once the window is shown.
				MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
			catch(Exception ex) {
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

		/// <summary>
		/// Wird aufgerufen, wenn sich die Fenstergröße ändert.
		/// </summary>
		private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
			// Keeps the selected row visible after a resize or a zoom step.
			if(dataGrid1.SelectedIndex != -1) {
				dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
            }
        }
	}
}
