/*
 * Shows the notes of one mail in a grid and lets the user add, edit and delete them. The window is
 * always in one of two modes set through WindowMode: Add disables the grid and offers a blank
 * note, and Edit enables the grid so the selected note can be changed. The caller must set MailID
 * before the window loads, because both the mode setter and the grid reload read it. Window_Loaded
 * picks Add when the mail has no notes and Edit otherwise. Apply, Delete and Cancel then write
 * through MailNoteDB, reload the grid and switch modes.
 */
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.Properties;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Postbook
{
	/// <summary>
	/// Interaktionslogik für WindowMailNote.xaml
	/// </summary>
	public partial class WindowMailNote : Window
	{
		/// <summary>
		/// This field may be null. It is used only after a delete, to reload the parent's list.
		/// </summary>
		private WindowMailList parentWindow = null;
		/// <summary>
		/// Holds the enum's zero value until Window_Loaded assigns a mode through WindowMode.
		/// </summary>
		private WindowMailNoteMode windowMode = 0;
		private int mailID = 0;

		/// <summary>
		/// The default zoom level is applied only when ReferToPerson is set; for example, a level
		/// of 125 gives a factor of 1.25. A failure here is shown in a dialog, and the window is
		/// still created.
		/// </summary>
		public WindowMailNote(WindowMailList ParentWindow)
		{
			this.InitializeComponent();

			// Globale Instanzen setzen
			this.parentWindow = ParentWindow;

			try
			{
				if (GlobalConfiguration.ReferToPerson)
				{
					// Zoomfaktor-Einstellung ist gesetzt: Skalierung des Mainfensters anpassen
					if (UserConfiguration.DefaultZoomLevel.HasValue) this.ScaleFactor = (float)UserConfiguration.DefaultZoomLevel.Value / 100f;
				}

				// Fenstertitel mit Zusatzinformation ergänzen
				this.Title = Common.GetWindowTitle();

				// Hintergrundfarbe für abwechselnde Zeilenhintergründe ggf. ersetzen
				System.Nullable<System.Windows.Media.Color> backColor = Common.GetAlternatingRowsBackColor();
				if (backColor.HasValue) this.dataGrid1.AlternatingRowBackground = new SolidColorBrush(backColor.Value);
			}
			catch (Exception ex)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

		/// <summary>
		/// The setter stores the mode before it clears the grid selection. If clearing raises
		/// SelectionChanged, the handler therefore already sees the new mode when it decides
		/// whether Apply is enabled.
		/// </summary>
		public WindowMailNoteMode WindowMode
		{
			set
			{
				this.windowMode = value;

				this.dataGrid1.SelectedIndex = -1;
				this.lblError.Content = string.Empty;
				this.btnDelete.IsEnabled = false;
				switch (value)
				{
					case WindowMailNoteMode.Add:

						MailNoteItem mailNote = new MailNoteItem();

						// Reads the mail by MailID on every switch to Add or Edit, so MailID must
						// already be set.
						this.lblWindowTitle.Content = "Notizen " + MailDB.Open(this.MailID).DisplayString + " - Eintrag hinzufügen";
						this.dataGrid1.IsEnabled = false;
						this.txtNote.IsEnabled = true;
						this.txtNote.Text = mailNote.Note;
						this.btnNew.IsEnabled = false;
						this.btnApply.IsEnabled = true;
						break;

					case WindowMailNoteMode.Edit:
						this.lblWindowTitle.Content = "Notizen " + MailDB.Open(this.MailID).DisplayString + " - Eintrag bearbeiten";
						this.dataGrid1.IsEnabled = true;
						// In Edit the text box stays empty and disabled until SelectionChanged
						// fills it from a selected row.
						this.txtNote.IsEnabled = false;
						this.txtNote.Text = string.Empty;
						this.btnNew.IsEnabled = true;
						this.btnApply.IsEnabled = false;
						break;
				}
			}

			get
			{
				return this.windowMode;
			}
		}

		public int MailID
		{
			set
			{
				this.mailID = value;
			}

			get
			{
				return this.mailID;
			}
		}

		/// <summary>
		/// Resizes the window in step with the layout scale by dividing the current size by the old
		/// factor and multiplying by the new one. For example, width 600 at 1.0 becomes 720 at 1.2
		/// and goes back to 600 at 1.0. ScaleX and ScaleY are always set together, so the getter
		/// reads only ScaleX.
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

		/// <summary>
		/// Saves after a question whose default answer is Yes. In Add it creates a record for
		/// MailID; in Edit it changes the selected record in place and stamps it with local time.
		/// If the user declines, returnValue stays null and no error is shown.
		/// </summary>
		private void btnApply_Click(object sender, RoutedEventArgs e)
		{
			System.Nullable<ReturnValue> returnValue = null;
			string message = null;

			// Eintrag schreiben/ändern
			if (TaskDialog.ShowQuestion(Postbook.Properties.Resources.MessageText030, string.Empty, MessageBoxResult.Yes) == MessageBoxResult.Yes)
			{
				if (this.WindowMode == WindowMailNoteMode.Add)
				{
					MailNoteItem mailNoteItem = new MailNoteItem();
					mailNoteItem.MailID = this.MailID;
					// PersonID1 records the author. SelectionChanged compares it with the current
					// user to decide who may apply or delete later.
					if (GlobalConfiguration.ReferToPerson) mailNoteItem.PersonID1 = UserConfiguration.AgencyPersonID;

					// Werte aus Anzeigefeldern
					try
					{
						mailNoteItem.Note = this.txtNote.Text;
					}
					catch (Exception ex)
					{
						message = Postbook.Properties.Resources.MessageInputNotValid;
						if (LocalConfiguration.DebugMode) message = "Fehler in Komponente '" + MethodInfo.GetCurrentMethod().Name + "()': " + ex.Message;
						this.lblError.Content = message;
						return;
					}

					// Eintrag schreiben
					returnValue = MailNoteDB.AddNew(mailNoteItem);
					if (returnValue == ReturnValue.NoError)
					{
						// The mode switch comes first because the setter clears the selection.
						// dataGrid1_Init then selects the note that was just written.
						this.WindowMode = WindowMailNoteMode.Edit;					
						this.dataGrid1_Init((int)MailNoteDB.GetLatestMailNoteID());
					}
				}
				else if (this.WindowMode == WindowMailNoteMode.Edit)
				{
					// Eintrag merken
					MailNoteItem mailNoteItem = (MailNoteItem)this.dataGrid1.SelectedItem;

					// Werte aus Anzeigefeldern
					try
					{
						// In Edit, Apply is enabled only after SelectionChanged has seen a
						// selected row, and that row is the item changed here.
						mailNoteItem.Note = this.txtNote.Text;
					}
					catch (Exception ex)
					{
						message = Postbook.Properties.Resources.MessageInputNotValid;
						if (LocalConfiguration.DebugMode) message = "Fehler in Komponente '" + MethodInfo.GetCurrentMethod().Name + "()': " + ex.Message;
						this.lblError.Content = message;
						return;
					}

					// Eintrag updaten
					mailNoteItem.TimeStamp = DateTime.Now;
					returnValue = MailNoteDB.Update(mailNoteItem);
					if (returnValue == ReturnValue.NoError)
					{
						this.dataGrid1_Init(mailNoteItem.MailNoteID);
					}
				}
			}

			if (returnValue.HasValue && returnValue != ReturnValue.NoError)
			{
				// Looks up a resource named "Message" plus the enum member's name, so a value X
				// maps to MessageX. If that resource is missing, the generic error text is used
				// instead.
				message = Postbook.Properties.Resources.ResourceManager.GetString("Message" + Convert.ToString(returnValue));
				if (string.IsNullOrEmpty(message)) message = Postbook.Properties.Resources.MessageUnexpectedError;
				this.lblError.Content = message;
			}
		}

		/// <summary>
		/// In Add mode with existing notes, Cancel drops the new entry and returns to Edit. In
		/// every other case it closes the window without saving.
		/// </summary>
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			if (this.WindowMode == WindowMailNoteMode.Add && this.dataGrid1.Items.Count > 0)
			{
				// Zurück zum Bearbeiten-Modus
				this.WindowMode = WindowMailNoteMode.Edit;
				return;
			}

			// Fenster schließen, ohne zu speichern
			this.Close();
		}

		/// <summary>
		/// Deletes the selected note after a question whose default answer is No. If no notes
		/// remain, the window switches to Add before reloading. The parent list is then reloaded as
		/// well.
		/// </summary>
		private void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			System.Nullable<ReturnValue> returnValue = null;
			string message = null;

			if (TaskDialog.ShowQuestion(Postbook.Properties.Resources.MessageText028, string.Empty, MessageBoxResult.No) == MessageBoxResult.Yes)
			{
				// Eintrag löschen
				returnValue = MailNoteDB.Delete((MailNoteItem)this.dataGrid1.SelectedItem);
				if (returnValue == ReturnValue.NoError)
				{
					// Anzeige aktualisieren
					if (MailNoteDB.GetItemsCount(this.MailID) == 0)
					{
						// Keine anderen Einträge: Hinzufügen-Modus
						this.WindowMode = WindowMailNoteMode.Add;
					}

					// Anzeige aktualisieren
					this.dataGrid1_Init(null);

					// ggf. Elternfenster aktualisieren um das entsprechende Feld für den Benutzer transparent zu halten
					if (this.parentWindow != null) this.parentWindow.WindowMailList_Init(null);
				}
			}

			// Fehlermeldung
			if (returnValue.HasValue && returnValue != ReturnValue.NoError)
			{
				message = Postbook.Properties.Resources.ResourceManager.GetString("Message" + Convert.ToString(returnValue));
				if (string.IsNullOrEmpty(message)) message = Postbook.Properties.Resources.MessageUnexpectedError;
				this.lblError.Content = message;
			}
		}

		private void btnNew_Click(object sender, RoutedEventArgs e)
		{
			this.WindowMode = WindowMailNoteMode.Add;
		}

		/// <summary>
		/// Reloads the notes of MailID and selects the one whose MailNoteID equals SelectedValue.
		/// The search only confirms that the note exists, and the row is chosen through
		/// SelectedValue. If the note is not found, or SelectedValue is null, the first row is
		/// selected.
		/// </summary>
		private void dataGrid1_Init(int? SelectedValue)
		{
			try
			{
				this.dataGrid1.ItemsSource = MailNoteDB.GetItems(this.MailID);

				// Zu wählenden Eintrag finden und selektieren
				if (SelectedValue != null)
				{
					// Nach Index suchen
					int selectedIndex = -1;
					for (int i = 0; i < this.dataGrid1.Items.Count; i++)
					{
						if (((MailNoteItem)this.dataGrid1.Items[i]).MailNoteID == SelectedValue.Value)
						{
							selectedIndex = i;
							break;
						}
					}

					// Zeile wählen
					if (selectedIndex != -1)
					{
						this.dataGrid1.SelectedValue = SelectedValue.Value;
						this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
					}
				}

				if (this.dataGrid1.HasItems && this.dataGrid1.SelectedIndex == -1)
				{
					this.dataGrid1.SelectedIndex = 0;
					// UpdateLayout lets the grid build its rows before ScrollIntoView runs.
					this.dataGrid1.UpdateLayout();
					this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
				}

				// Statuszeile aktualisieren
				this.lblError.Content = string.Empty;
				this.statusBarItem1.Content = "Einträge: " + this.dataGrid1.Items.Count.ToString();
			}
			catch (Exception ex)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

		/// <summary>
		/// When ReferToPerson is set, Apply and Delete are enabled only for the note's own author;
		/// otherwise they are enabled for everyone.
		/// </summary>
		private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Anzeigefelder
			try
			{
				if (this.dataGrid1.SelectedIndex != -1)
				{
					MailNoteItem mailNoteItem = (MailNoteItem)this.dataGrid1.SelectedItem;

					// Anzeige aktualisieren
					this.txtNote.IsEnabled = true;
					this.txtNote.Text = mailNoteItem.Note;
					this.btnApply.IsEnabled = (!GlobalConfiguration.ReferToPerson || UserConfiguration.AgencyPersonID == mailNoteItem.PersonID1);
					this.btnDelete.IsEnabled = (!GlobalConfiguration.ReferToPerson || UserConfiguration.AgencyPersonID == mailNoteItem.PersonID1);
				}
				else
				{
					// Anzeige aktualisieren
					this.txtNote.IsEnabled = false;
					this.txtNote.Text = string.Empty;
					// With no row selected, Apply stays usable only in Add, where a new note needs
					// no row.
					this.btnApply.IsEnabled = (this.WindowMode == WindowMailNoteMode.Add ? true : false);
					this.btnDelete.IsEnabled = false;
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

		/// <summary>
		/// Ctrl plus the mouse wheel changes the scale in steps of 0.1. The bound is checked before
		/// each step, so the scale can end one step past it; from 1.25 the steps run 1.35 up to
		/// 1.95 and then 2.05.
		/// </summary>
		protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
		{
			base.OnPreviewMouseWheel(args);

			// Fensterskalierung per Strg + Mausrad anpassen
			if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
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

		/// <summary>
		/// Chooses the starting mode from the note count for MailID and then fills the grid.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Modus je nach Anzahl Einträgen vorbemerken
				if (MailNoteDB.GetItemsCount(this.MailID) == 0)
				{
					this.WindowMode = WindowMailNoteMode.Add;
				}
				else
				{
					this.WindowMode = WindowMailNoteMode.Edit;
				}

				// Einzutragende Liste lesen
				this.dataGrid1_Init(null);

				// Fokus setzen
				this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
			catch (Exception ex)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
			}
		}

		/// <summary>
		/// Keeps the selected row visible after a resize, and each zoom step counts as a resize
		/// because ScaleFactor changes Width and Height.
		/// </summary>
		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Selektierten Eintrag in den sichtbaren Bereich scrollen
			if (this.dataGrid1.SelectedIndex != -1) this.dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
		}
	}
}
