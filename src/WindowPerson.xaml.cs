/*
 * Runs the person-management dialog: a filterable grid of persons beside an edit form with name,
 * contact, login data, permission check boxes, display defaults and preset values. The WindowMode
 * property drives the form. Add fills it from a fresh PersonItem and locks the grid. Edit empties
 * and disables it until dataGrid1_SelectionChanged copies the selected person into it.
 * btnApply_Click reads the form back into a PersonItem, saves it through PersonDB.AddNew or
 * PersonDB.Update, then reloads the grid with dataGrid1_Init, which restores the selection by ID.
 * The password lives in either a PasswordBox or a TextBox, and Ctrl plus mouse wheel rescales the
 * content and the window through ScaleFactor.
 */
using Postbook.Configuration;
using Postbook.Definitions;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Postbook
{
    /// <summary>
    /// Interaktionslogik für WindowPerson.xaml
    /// </summary>
    public partial class WindowPerson : Window
    {
        /// <summary>
        /// Owning list window, passed in by the constructor. It is only used after a successful
        /// update to reload that window's list, and it is skipped when null.
        /// </summary>
        private WindowMailList parentWindow = null;

        /// <summary>
        /// Backing field for WindowMode. It starts as Edit, but the constructor always assigns
        /// WindowMode explicitly, so the setter's side effects run once before the grid is filled.
        /// </summary>
        private WindowPersonMode windowMode
            = WindowPersonMode.Edit;

        /// <summary>
        /// Fenster-Modus des Dialogs.
        /// </summary>
        public WindowPersonMode WindowMode
        {
            get { return windowMode; }
            // Assigning the mode resets the whole form: it clears the selection and error line,
            // disables the per-person buttons, then enables or empties the fields according to the
            // new mode.
            set
            {
                // The field is stored before the grid is deselected. Setting SelectedIndex to -1
                // can raise dataGrid1_SelectionChanged, and that handler's empty-selection branch
                // enables btnApply only when WindowMode already reads Add.
                this.windowMode = value;

                // Listeneintrag deselektieren
                this.dataGrid1.SelectedIndex = -1;

                // Fehlermeldung zurücksetzen
                this.lblError.Content = string.Empty;

                // Buttons
                this.btnDelete.IsEnabled = false;
                // Copying recipients and user switching both need a selected person, so they stay
                // off until a row is selected again.
                this.btnCopyRecipients.IsEnabled = false;
                this.btnUserSwitching.IsEnabled = false;

                // Only Add and Edit are handled. Each case sets every input control's enabled
                // state and content, so the form never keeps values from the previous mode.
                switch (value)
                {
                    #region WindowMode = WindowPersonMode.Add
                    // Add mode prepares an empty form for a new person and blocks the list and
                    // filter, so no selection change can overwrite the form while the entry is
                    // being typed.
                    case WindowPersonMode.Add:
                        {
                            // Standard-Eintrag zum Initialisieren
                            PersonItem item = new PersonItem();

                            this.lblWindowTitle.Content = "Personen - Eintrag hinzufügen";

                            // Liste sperren
                            this.BoxFilter_grp1.IsEnabled = false;
                            this.dataGrid1.IsEnabled = false;

                            this.txtLastName.IsEnabled = true;
                            // Initial field values come from a new PersonItem, so whatever its
                            // constructor sets becomes the starting value of each control.
                            this.txtLastName.Text = item.LastName;
                            this.txtFirstName.IsEnabled = true;
                            this.txtFirstName.Text = item.FirstName;
                            this.txtPhone.IsEnabled = true;
                            this.txtPhone.Text = item.Phone;
                            this.txtEmail.IsEnabled = true;
                            this.txtEmail.Text = item.Email;

                            this.txtUserName.IsEnabled = true;
                            this.txtUserName.Text = item.UserName;
                            this.pwbPassword.IsEnabled = true;
                            // Both password controls get the default value here, unlike
                            // dataGrid1_SelectionChanged, which fills only the one matching the
                            // current masking state.
                            this.pwbPassword.Password = item.Password;
                            this.txtPassword.IsEnabled = true;
                            this.txtPassword.Text = item.Password;
                            this.btnPassword.IsEnabled = true;
                            this.txtWindowsUserName.Text = item.WindowsUserName;
                            this.txtWindowsSID.Text = item.WindowsSID;

                            this.chkSystemAdministration.IsChecked = item.SystemAdministration;
                            this.chkSystemAdministration.IsEnabled = true;
                            this.chkAddItems.IsChecked = item.AddItems;
                            this.chkAddItems.IsEnabled = true;
                            this.chkRedirectItems.IsChecked = item.RedirectItems;
                            this.chkRedirectItems.IsEnabled = true;
                            this.chkEditItems.IsChecked = item.EditItems;
                            this.chkEditItems.IsEnabled = true;
                            this.chkDeleteItems.IsChecked = item.DeleteItems;
                            this.chkDeleteItems.IsEnabled = true;
                            this.chkAddDocuments.IsChecked = item.AddDocuments;
                            this.chkAddDocuments.IsEnabled = true;
                            this.chkDeleteDocuments.IsChecked = item.DeleteDocuments;
                            this.chkDeleteDocuments.IsEnabled = true;
                            this.chkViewDocuments.IsChecked = item.ViewDocuments;
                            this.chkViewDocuments.IsEnabled = true;
                            this.chkAdvancedView.IsChecked = item.AdvancedView;
                            this.chkAdvancedView.IsEnabled = true;
                            this.chkEditForeignItems.IsChecked = item.EditForeignItems;
                            this.chkEditForeignItems.IsEnabled = true;
                            this.chkDeleteForeignItems.IsChecked = item.DeleteForeignItems;
                            this.chkDeleteForeignItems.IsEnabled = true;
                            this.chkHidden.IsChecked = item.Hidden;
                            this.chkHidden.IsEnabled = true;

                            this.sliDefaultZoomLevel.IsEnabled = true;
                            // A null default zoom level is shown as 100 on the slider.
                            // btnApply_Click turns 100 back into null, so the two stay consistent.
                            this.sliDefaultZoomLevel.Value = item.DefaultZoomLevel == null ? 100 : item.DefaultZoomLevel.Value;
                            this.cboMailListDefaultMode.IsEnabled = true;
                            this.cboMailListDefaultMode.SelectedValue = item.MailListDefaultMode;
                            this.cboMailListDefaultUserMode.IsEnabled = true;
                            this.cboMailListDefaultUserMode.SelectedValue = item.MailListDefaultUserMode;
                            this.cboMailItemDefaultAssignmentMode.IsEnabled = true;
                            this.cboMailItemDefaultAssignmentMode.SelectedValue = item.MailItemDefaultAssignmentMode;
                            this.chkPresetEntryDate.IsChecked = item.PresetEntrydate;
                            this.chkPresetEntryDate.IsEnabled = true;
                            this.txtPresetValuePostalCode.IsEnabled = true;
                            this.txtPresetValuePostalCode.Text = item.PresetvaluePostalCode;
                            this.txtPresetValueCity.IsEnabled = true;
                            this.txtPresetValueCity.Text = item.PresetvalueCity;

                            this.btnNew.IsEnabled = false;
                            // Windows account assignment is offered only when the global
                            // configuration enables Windows authentication.
                            this.btnADAssignment.IsEnabled = GlobalConfiguration.EnableWindowsAuthentication;
                            this.btnApply.IsEnabled = true;

                            break;
                        }
                    #endregion
                    #region WindowMode = Edit
                    // Edit mode re-enables the list and filter and empties and disables every
                    // field, since no person is selected yet. Selecting a row fills and enables
                    // them again.
                    case WindowPersonMode.Edit:
                        {
                            this.lblWindowTitle.Content = "Personen - Eintrag bearbeiten";
                            
                            // Liste aktivieren
                            this.BoxFilter_grp1.IsEnabled = true;
                            this.dataGrid1.IsEnabled = true;

                            // These resets repeat the empty-selection branch of
                            // dataGrid1_SelectionChanged and must be kept in step with it when a
                            // field is added.
                            this.txtLastName.IsEnabled = false;
                            this.txtLastName.Text = string.Empty;
                            this.txtFirstName.IsEnabled = false;
                            this.txtFirstName.Text = string.Empty;
                            this.txtPhone.IsEnabled = false;
                            this.txtPhone.Text = string.Empty;
                            this.txtEmail.IsEnabled = false;
                            this.txtEmail.Text = string.Empty;

                            this.txtUserName.IsEnabled = false;
                            this.txtUserName.Text = string.Empty;
                            this.pwbPassword.IsEnabled = false;
                            this.pwbPassword.Password = string.Empty;
                            this.txtPassword.IsEnabled = false;
                            this.txtPassword.Text = string.Empty;
                            this.btnPassword.IsEnabled = false;
                            this.txtWindowsUserName.Text = string.Empty;
                            this.txtWindowsSID.Text = string.Empty;

                            this.chkSystemAdministration.IsChecked = false;
                            this.chkSystemAdministration.IsEnabled = false;
                            this.chkAddItems.IsChecked = false;
                            this.chkAddItems.IsEnabled = false;
                            this.chkRedirectItems.IsChecked = false;
                            this.chkRedirectItems.IsEnabled = false;
                            this.chkEditItems.IsChecked = false;
                            this.chkEditItems.IsEnabled = false;
                            this.chkDeleteItems.IsChecked = false;
                            this.chkDeleteItems.IsEnabled = false;
                            this.chkAddDocuments.IsChecked = false;
                            this.chkAddDocuments.IsEnabled = false;
                            this.chkDeleteDocuments.IsChecked = false;
                            this.chkDeleteDocuments.IsEnabled = false;
                            this.chkViewDocuments.IsChecked = false;
                            this.chkViewDocuments.IsEnabled = false;
                            this.chkAdvancedView.IsChecked = false;
                            this.chkAdvancedView.IsEnabled = false;
                            this.chkEditForeignItems.IsChecked = false;
                            this.chkEditForeignItems.IsEnabled = false;
                            this.chkDeleteForeignItems.IsChecked = false;
                            this.chkDeleteForeignItems.IsEnabled = false;
                            this.chkHidden.IsChecked = false;
                            this.chkHidden.IsEnabled = false;

                            this.sliDefaultZoomLevel.IsEnabled = false;
                            // 100 is the neutral zoom value, the same value Add mode shows for a
                            // null default.
                            this.sliDefaultZoomLevel.Value = 100;
                            this.cboMailListDefaultMode.IsEnabled = false;
                            // This combo box is cleared by index, while the next two are given a
                            // selected value of -1.
                            this.cboMailListDefaultMode.SelectedIndex = -1;
                            this.cboMailListDefaultUserMode.IsEnabled = false;
                            this.cboMailListDefaultUserMode.SelectedValue = -1;
                            this.cboMailItemDefaultAssignmentMode.IsEnabled = false;
                            this.cboMailItemDefaultAssignmentMode.SelectedValue = -1;
                            this.chkPresetEntryDate.IsChecked = false;
                            this.chkPresetEntryDate.IsEnabled = false;
                            this.txtPresetValuePostalCode.IsEnabled = false;
                            this.txtPresetValuePostalCode.Text = string.Empty;
                            this.txtPresetValueCity.IsEnabled = false;
                            this.txtPresetValueCity.Text = string.Empty;

                            // Only in Edit mode can a new entry be started. Add mode turns the New
                            // button off and the Apply button on.
                            this.btnNew.IsEnabled = true;
                            this.btnADAssignment.IsEnabled = false;
                            this.btnApply.IsEnabled = false;

                            break;
                        }
                        #endregion
                }
            }
        }

        /// <summary>
        /// Reports and switches whether the password is hidden. The getter treats the password as
        /// masked whenever pwbPassword is Visible, so the visibilities set below decide what later
        /// reads return.
        /// </summary>
        private bool pwbPassword_IsMasked
        {
            get
            {
                return (this.pwbPassword.Visibility == Visibility.Visible);
            }
            set
            {
                // When masking, the text is moved from the TextBox into the PasswordBox before the
                // TextBox is emptied. Reversing these steps would lose the password.
                if (value)
                {
                    this.pwbPassword.Password = this.txtPassword.Text;
                    this.pwbPassword.Visibility = Common.GetVisibility(true, true);
                    this.txtPassword.Visibility = Common.GetVisibility(false, true);
                    // The button shows what pressing it would switch to: "abc" offers plain text,
                    // "***" offers masking.
                    this.btnPassword.Content = "abc";
                    this.btnPassword.ToolTip = "Passwort anzeigen";
                    // Only the visible control keeps the password. btnApply_Click and
                    // dataGrid1_SelectionChanged rely on this and read or write just the active
                    // control.
                    this.txtPassword.Text = string.Empty;
                }
                else
                {
                    this.pwbPassword.Visibility = Common.GetVisibility(false, true);
                    // The PasswordBox content is copied to the TextBox first and only then
                    // cleared.
                    this.txtPassword.Text = this.pwbPassword.Password; ;
                    this.txtPassword.Visibility = Common.GetVisibility(true, true);
                    this.btnPassword.Content = "***";
                    this.btnPassword.ToolTip = "Passwort verbergen";
                    this.pwbPassword.Password = string.Empty;
                }
            }
        }

        /// <summary>
        /// Skalierungsfaktor des Fensters.
        /// </summary>
        private double ScaleFactor
        {
            // ScaleX is read as the single scale, since the setter always keeps ScaleX and ScaleY
            // equal.
            get { return this.gridScaleTransform.ScaleX; }
            // The window size is first divided by the old scale and then multiplied by the new
            // one. For example, 800 wide at scale 1.0 becomes 880 at 1.1, and back to 800 at 1.0.
            set
            {
                // Fenstergröße anpassen, wenn ein Bedienelement innerhalb des Fensters vergrößert 
                // oder verkleinert wird
                this.Width = (this.Width / gridScaleTransform.ScaleX) * value;
                this.Height = (this.Height / gridScaleTransform.ScaleY) * value;

                // The transform is updated only after the size was computed, because that
                // computation divides by the old scale.
                this.gridScaleTransform.ScaleX = value;
                this.gridScaleTransform.ScaleY = value;
            }
        }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="WindowPerson"/>-Klasse und legt das 
        /// Übergeordnete Element fest.
        /// </summary>
        /// <param name="ParentWindow">Übergeordnetes Fenster.</param>
        public WindowPerson(WindowMailList ParentWindow)
        {
            // InitializeComponent must run first, since everything below touches the controls it
            // creates.
            InitializeComponent();

            this.parentWindow = ParentWindow;

            // Any failure during setup is shown in an error dialog instead of stopping the window
            // from opening.
            try
            {
                // Skalierung
                if (GlobalConfiguration.ReferToPerson)
                {
                    // ... nach Vorgabe der Benutzereinstellungen
                    if (UserConfiguration.DefaultZoomLevel != null)
                    {
                        // The user's zoom level is a percentage, so 120 gives a scale factor of
                        // 1.2. This only happens when ReferToPerson is set and a level is stored.
                        this.ScaleFactor = (UserConfiguration.DefaultZoomLevel.Value / 100f);
                    }
                }

                this.Title = Common.GetWindowTitle();

                // Abweichende Hintergrundfarbe für Zeilen festlegen
                Color? DataGridRowBackgroundColor = Common.GetAlternatingRowsBackColor();
                // Alternating row colouring is applied only when a colour is configured. Otherwise
                // the grid keeps its XAML default.
                if (DataGridRowBackgroundColor != null)
                {
                    SolidColorBrush brush = new SolidColorBrush((Color)DataGridRowBackgroundColor);
                    this.dataGrid1.AlternatingRowBackground = brush;
                }

                // Passwort-Feld
                pwbPassword_IsMasked = true;

                // Modus Situationsplan
                this.cboMailListDefaultMode.ItemsSource
                    = MailListModeDB.GetItems();
                // The combo box sources are loaded once here. WindowMode and selection changes
                // later assign only SelectedValue on them.
                this.cboMailListDefaultUserMode.ItemsSource
                    = MailListUserModeDB.GetItems();
                this.cboMailItemDefaultAssignmentMode.ItemsSource
                    = MailItemAssignmentModeDB.GetItems();

                // Bezeichnungen
                this.chkRedirectItems.Content = GlobalConfiguration.TitleRedirection + " von Postein" 
                    + "- bzw. -" + "ausgängen";
                this.chkPresetEntryDate.Content = "Vorbelegung " + GlobalConfiguration.TitleEntryDateInbox + " bzw. "
                    + GlobalConfiguration.TitleEntryDateSent;

                // Person vorhanden?
                if (PersonDB.GetItemsCount(this.BoxFilter_txtQuery.Text, false, null, PersonDB.ListStatus.OnlineItems) == 0)
                {
                    this.WindowMode = WindowPersonMode.Add;
                }
                else
                {
                    this.WindowMode = WindowPersonMode.Edit;
                }

                // Liste füllen
                dataGrid1_Init();
            }
            catch (Exception ex)
            {
                // The constructor catches everything, so the window can still open with a partly
                // set up state after an error.
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }

        #region Events
        #region dataGrid1
        /// <summary>
        /// Wenn sich eine Zelle geändert hat.
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection handler is the only place where an existing person's data enters the
            // form. It runs both for user clicks and for programmatic selection changes.
            try
            {
                // Gewählte Person anzeigen
                if (this.dataGrid1.SelectedIndex != -1)
                {
                    // Ausgewähltes Element
                    PersonItem Item = (PersonItem)this.dataGrid1.SelectedItem;

                    this.txtLastName.IsEnabled = true;
                    this.txtLastName.Text = Item.LastName;
                    this.txtFirstName.IsEnabled = true;
                    this.txtFirstName.Text = Item.FirstName;
                    this.txtPhone.IsEnabled = true;
                    this.txtPhone.Text = Item.Phone;
                    this.txtEmail.IsEnabled = true;
                    this.txtEmail.Text = Item.Email;

                    this.txtUserName.IsEnabled = true;
                    this.txtUserName.Text = Item.UserName;
                    this.pwbPassword.IsEnabled = true;
                    // The password is put only into the control that is currently visible, keeping
                    // the other one empty as pwbPassword_IsMasked expects.
                    this.pwbPassword.Password = this.pwbPassword_IsMasked 
                        ? Item.Password : string.Empty;
                    this.txtPassword.IsEnabled = true;
                    this.txtPassword.Text = this.pwbPassword_IsMasked 
                        ? string.Empty : Item.Password;
                    this.btnPassword.IsEnabled = true;
                    this.txtWindowsUserName.Text = Item.WindowsUserName;
                    this.txtWindowsSID.Text = Item.WindowsSID;

                    this.chkSystemAdministration.IsChecked = Item.SystemAdministration;
                    // The system administration box is locked on the logged-in person's own
                    // record, so the current user cannot change their own administrator flag here.
                    this.chkSystemAdministration.IsEnabled = Item.PersonID
                        != UserConfiguration.PersonID; // bin ich es nicht?
                    this.chkAddItems.IsChecked = Item.AddItems;
                    this.chkAddItems.IsEnabled = true;
                    this.chkRedirectItems.IsChecked = Item.RedirectItems;
                    this.chkRedirectItems.IsEnabled = true;
                    this.chkEditItems.IsChecked = Item.EditItems;
                    this.chkEditItems.IsEnabled = true;
                    this.chkDeleteItems.IsChecked = Item.DeleteItems;
                    this.chkDeleteItems.IsEnabled = true;
                    this.chkAddDocuments.IsChecked = Item.AddDocuments;
                    this.chkAddDocuments.IsEnabled = true;
                    this.chkDeleteDocuments.IsChecked = Item.DeleteDocuments;
                    this.chkDeleteDocuments.IsEnabled = true;
                    this.chkViewDocuments.IsChecked = Item.ViewDocuments;
                    this.chkViewDocuments.IsEnabled = true;
                    this.chkAdvancedView.IsChecked = Item.AdvancedView;
                    this.chkAdvancedView.IsEnabled = true;
                    this.chkEditForeignItems.IsChecked = Item.EditForeignItems;
                    this.chkEditForeignItems.IsEnabled = true;
                    this.chkDeleteForeignItems.IsChecked = Item.DeleteForeignItems;
                    this.chkDeleteForeignItems.IsEnabled = true;
                    this.chkHidden.IsChecked = Item.Hidden;
                    this.chkHidden.IsEnabled = true;

                    // Skalierung
                    this.sliDefaultZoomLevel.IsEnabled = true;
                    // A missing zoom level is again shown as 100, matching the conversion back in
                    // btnApply_Click.
                    this.sliDefaultZoomLevel.Value = Item.DefaultZoomLevel == null
                        ? 100 : Item.DefaultZoomLevel.Value;

                    // Situationsplan
                    this.cboMailListDefaultMode.IsEnabled = true;
                    // SelectedValue matching depends on the stored short values corresponding to
                    // the values of the combo box item sources.
                    this.cboMailListDefaultMode.SelectedValue = Item.MailListDefaultMode;
                    this.cboMailListDefaultUserMode.IsEnabled = true;
                    this.cboMailListDefaultUserMode.SelectedValue = Item.MailListDefaultUserMode;
                    this.cboMailItemDefaultAssignmentMode.IsEnabled = true;
                    this.cboMailItemDefaultAssignmentMode.SelectedValue = Item.MailItemDefaultAssignmentMode;

                    // Vorbelegung
                    this.chkPresetEntryDate.IsChecked = Item.PresetEntrydate;
                    this.chkPresetEntryDate.IsEnabled = true;
                    this.txtPresetValuePostalCode.IsEnabled = true;
                    this.txtPresetValuePostalCode.Text = Item.PresetvaluePostalCode;
                    this.txtPresetValueCity.IsEnabled = true;
                    this.txtPresetValueCity.Text = Item.PresetvalueCity;

                    // These buttons mirror the configuration switches: Windows assignment needs
                    // Windows authentication, user switching needs EnableUserSwitching.
                    this.btnADAssignment.IsEnabled = GlobalConfiguration.EnableWindowsAuthentication;
                    this.btnApply.IsEnabled = true;
                    // A person with system administration rights cannot be deleted from here. The
                    // button follows the stored flag, not the unsaved check box.
                    this.btnDelete.IsEnabled = !Item.SystemAdministration;
                    this.btnCopyRecipients.IsEnabled = true;
                    this.btnUserSwitching.IsEnabled = GlobalConfiguration.EnableUserSwitching;
                }
                else
                {
                    // The empty-selection branch clears and disables the form, matching the Edit
                    // reset in the WindowMode setter.
                    this.txtLastName.IsEnabled = false;
                    this.txtLastName.Text = string.Empty;
                    this.txtFirstName.IsEnabled = false;
                    this.txtFirstName.Text = string.Empty;
                    this.txtPhone.IsEnabled = false;
                    this.txtPhone.Text = string.Empty;
                    this.txtEmail.IsEnabled = false;
                    this.txtEmail.Text = string.Empty;

                    this.txtUserName.IsEnabled = false;
                    this.txtUserName.Text = string.Empty;
                    this.pwbPassword.IsEnabled = false;
                    this.pwbPassword.Password = string.Empty;
                    this.txtPassword.IsEnabled = false;
                    this.txtPassword.Text = string.Empty;
                    this.btnPassword.IsEnabled = false;
                    this.txtWindowsUserName.Text = string.Empty;
                    this.txtWindowsSID.Text = string.Empty;

                    this.chkSystemAdministration.IsChecked = false;
                    this.chkSystemAdministration.IsEnabled = false;
                    this.chkAddItems.IsChecked = false;
                    this.chkAddItems.IsEnabled = false;
                    this.chkRedirectItems.IsChecked = false;
                    this.chkRedirectItems.IsEnabled = false;
                    this.chkEditItems.IsChecked = false;
                    this.chkEditItems.IsEnabled = false;
                    this.chkDeleteItems.IsChecked = false;
                    this.chkDeleteItems.IsEnabled = false;
                    this.chkAddDocuments.IsChecked = false;
                    this.chkAddDocuments.IsEnabled = false;
                    this.chkDeleteDocuments.IsChecked = false;
                    this.chkDeleteDocuments.IsEnabled = false;
                    this.chkViewDocuments.IsChecked = false;
                    this.chkViewDocuments.IsEnabled = false;
                    this.chkAdvancedView.IsChecked = false;
                    this.chkAdvancedView.IsEnabled = false;
                    this.chkEditForeignItems.IsChecked = false;
                    this.chkEditForeignItems.IsEnabled = false;
                    this.chkDeleteForeignItems.IsChecked = false;
                    this.chkDeleteForeignItems.IsEnabled = false;
                    this.chkHidden.IsChecked = false;
                    this.chkHidden.IsEnabled = true;

                    this.sliDefaultZoomLevel.IsEnabled = false;
                    this.sliDefaultZoomLevel.Value = 100;
                    this.cboMailListDefaultMode.IsEnabled = false;
                    this.cboMailListDefaultMode.SelectedIndex = -1;
                    this.cboMailListDefaultUserMode.IsEnabled = false;
                    this.cboMailListDefaultUserMode.SelectedValue = -1;
                    this.cboMailItemDefaultAssignmentMode.IsEnabled = false;
                    this.cboMailItemDefaultAssignmentMode.SelectedValue = -1;
                    this.chkPresetEntryDate.IsChecked = false;
                    this.chkPresetEntryDate.IsEnabled = false;
                    this.txtPresetValuePostalCode.IsEnabled = false;
                    this.txtPresetValuePostalCode.Text = string.Empty;
                    this.txtPresetValueCity.IsEnabled = false;
                    this.txtPresetValueCity.Text = string.Empty;

                    this.btnADAssignment.IsEnabled = false;
                    // When the WindowMode setter deselects the grid while switching to Add, this
                    // branch runs with the new mode and keeps Apply usable for the new entry.
                    this.btnApply.IsEnabled = (this.WindowMode == WindowPersonMode.Add);
                    this.btnDelete.IsEnabled = false;
                    this.btnCopyRecipients.IsEnabled = false;
                    this.btnUserSwitching.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                // Errors while filling the form are shown but not rethrown, so the grid keeps
                // working.
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }
        #endregion

        #region Window
        /// <summary>
        /// Wenn die Maus gedrückt wird.
        /// Quelle: http://stackoverflow.com/questions/19917979/wpf-with-mousewheel,
        /// zuletzt abgerufen am 2017-08-17.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            // Only passes the event on to the base implementation.
            base.OnPreviewMouseDown(args);
        }

        /// <summary>
        /// Wenn das Mausrad bewegt wird.
        /// Quelle: http://stackoverflow.com/questions/19917979/wpf-with-mousewheel,
        /// zuletzt abgerufen am 2017-08-17.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            // Ctrl plus wheel zooms the whole window. Other wheel input is left to the base
            // handling and the controls.
            base.OnPreviewMouseWheel(args);
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Wheel forward enlarges in steps of 0.1 while the scale is below 2. Wheel back
                // shrinks in steps of 0.1 while above 0.5. So from 1.0, ten forward steps give
                // roughly 2.0, and further steps are ignored.
                if (args.Delta > 0
                    && this.ScaleFactor < 2)
                {
                    this.ScaleFactor += 0.1;
                }
                else
                {
                    if (args.Delta < 0
                        && this.ScaleFactor > 0.50)
                    {
                        this.ScaleFactor -= 0.1;
                    }
                }
            }
        }
        #endregion

        #region Window
        /// <summary>
        /// Wenn die Größe geändert wird.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Ausgewähltes Element nach Fenstergrößen-Änderung wieder sichtbar machen, da 
            // sonst die Liste horizontal auf den Beginn springt.
            if (dataGrid1.SelectedIndex != -1)
            {
                // Scrolling back to the selected row restores the view after the resize.
                dataGrid1.ScrollIntoView(this.dataGrid1.SelectedItem);
            }
        }

        /// <summary>
        /// Wenn das Fenster initialisiert wurde.
        /// Wird wegen Problemen im Konstruktor ausgeführt.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // siehe auch http://www.wpf-tutorial.com/tips-and-tricks/programmatically-navigating-focus/
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }
        #endregion
        #endregion

        #region Methoden
        /// <summary>
        /// Verbindet ein Fenster als Dialog mit den Eigentümerfenstern.
        /// </summary>
        /// <param name="window">Fenster.</param>
        private bool? ShowWindowAsDialog(Window window)
        {
            // Null is returned whenever showing the dialog failed, as well as when the dialog
            // itself returned null.
            bool? dialogResult = null;

            try
            {
                // This window is dimmed while the modal child is open and restored afterwards,
                // also when ShowDialog throws.
                this.Opacity = 0.25;
                dialogResult = window.ShowDialog(); // ShowDialog() kann einen Fehler erzeugen, wenn 
                // DialogResult in der Inizialisierung des Dialogs festgelegt wird ( = false ).
                this.Opacity = 1;
            }
            catch
            {
                // The exception is swallowed, so callers see only a null result.
                this.Opacity = 1;
            }

            return dialogResult;
        }
        #endregion

        #region Schaltflächen
        /// <summary>
        /// Zurücksetzen-Schaltfläche (Herkunftsart: Zuordnungsliste).
        /// </summary>
        private void BoxFilter_btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the text raises BoxFilter_txtQuery_TextChanged, which reloads the full
            // list.
            this.BoxFilter_txtQuery.Text = string.Empty;
        }

        /// <summary>
        /// Wenn der Suchbegriff geändert wurde (Herkunftsart: Zuordnungsliste).
        /// </summary>
        private void BoxFilter_txtQuery_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The current person's ID is captured before the reload, because replacing the grid's
            // item source loses the selection.
            int? SelectedValue = null;

            // Aktuelles Element bestimmen
            if (this.dataGrid1.SelectedIndex != -1)
            {
                // The selected value is converted to an int, so it has to be numeric.
                // dataGrid1_Init then reselects that ID if it still passes the new filter.
                SelectedValue = Convert.ToInt32(this.dataGrid1.SelectedValue);
            }

            // Liste neu füllen
            dataGrid1_Init(SelectedValue);
        }

        /// <summary>
        /// Active-Directory-Zuordnung-Schaltfläche.
        /// </summary>
        private void btnADAssignment_Click(object sender, RoutedEventArgs e)
        {
            // The assignment window gets this window as a constructor argument and as its owner.
            WindowPersonADAssignment window = new WindowPersonADAssignment(this);
            window.Owner = this;
            ShowWindowAsDialog(window);
        }

        /// <summary>
        /// Übernehmen-Schaltfläche.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Eine Frage, bevor die Daten gespeichert werden
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText030, ""
                , MessageBoxResult.Yes) != MessageBoxResult.Yes)
            {
                return;
            }

            // Add creates a new record. Edit writes into the grid's selected PersonItem object
            // itself.
            switch (this.WindowMode)
            {
                #region WindowMode = Add
                case WindowPersonMode.Add:
                    {
                        // A new PersonItem is built so the values not set from the form keep their
                        // constructor defaults.
                        PersonItem item = new PersonItem();

                        #region Prüfung der Benutzereingaben
                        try
                        {
                            item.LastName = this.txtLastName.Text;
                            item.FirstName = this.txtFirstName.Text;
                            item.Phone = this.txtPhone.Text;
                            item.Email = this.txtEmail.Text;

                            item.UserName = this.txtUserName.Text;
                            // The password is read from whichever control is currently visible,
                            // since only that one holds it.
                            item.Password = this.pwbPassword_IsMasked
                                ? this.pwbPassword.Password : this.txtPassword.Text;
                            item.WindowsUserName = this.txtWindowsUserName.Text;
                            item.WindowsSID = this.txtWindowsSID.Text;

                            // The casts throw if a check box is in the undetermined state. The
                            // catch below then reports invalid input without saving.
                            item.SystemAdministration = (bool)this.chkSystemAdministration.IsChecked;
                            item.AddItems = (bool)this.chkAddItems.IsChecked;
                            item.RedirectItems = (bool)this.chkRedirectItems.IsChecked;
                            item.EditItems = (bool)this.chkEditItems.IsChecked;
                            item.DeleteItems = (bool)this.chkDeleteItems.IsChecked;
                            item.AddDocuments = (bool)this.chkAddDocuments.IsChecked;
                            item.DeleteDocuments = (bool)this.chkDeleteDocuments.IsChecked;
                            item.ViewDocuments = (bool)this.chkViewDocuments.IsChecked;
                            item.AdvancedView = (bool)this.chkAdvancedView.IsChecked;
                            item.EditForeignItems = (bool)this.chkEditForeignItems.IsChecked;
                            item.DeleteForeignItems = (bool)this.chkDeleteForeignItems.IsChecked;
                            item.Hidden = (bool)this.chkHidden.IsChecked;

                            // A slider value of 100 is stored as null, meaning the default zoom.
                            // Any other value is converted to short and rounded to the nearest
                            // whole number, so 125 stays 125.
                            item.DefaultZoomLevel = this.sliDefaultZoomLevel.Value == 100
                                ? (short?)null : Convert.ToInt16(this.sliDefaultZoomLevel.Value);
                            // With no combo box selection, SelectedValue is null and
                            // Convert.ToInt16 yields 0.
                            item.MailListDefaultMode = Convert.ToInt16(this.cboMailListDefaultMode.SelectedValue);
                            item.MailListDefaultUserMode = Convert.ToInt16(this.cboMailListDefaultUserMode.SelectedValue);
                            item.MailItemDefaultAssignmentMode = Convert.ToInt16(this.cboMailItemDefaultAssignmentMode.SelectedValue);
                            item.PresetEntrydate = (bool)this.chkPresetEntryDate.IsChecked;
                            item.PresetvaluePostalCode = this.txtPresetValuePostalCode.Text;
                            item.PresetvalueCity = this.txtPresetValueCity.Text;
                        }
                        catch (Exception ex)
                        {
                            // In debug mode the generic invalid-input text is replaced by the
                            // method name and the exception message.
                            string ErrorMessage = Properties.Resources.MessageInputNotValid;
                            if (LocalConfiguration.DebugMode)
                            {
                                ErrorMessage = "Fehler in Komponente '" + MethodBase.GetCurrentMethod().Name + "()': " + ex.Message;
                            }
                            this.lblError.Content = ErrorMessage;
                            return;
                        }
                        #endregion

                        #region Speicherung in Datenbank
                        // The database result decides between refreshing the grid and showing an
                        // error text. Nothing is saved when the input checks above failed.
                        ReturnValue returnValue = PersonDB.AddNew(item);
                        if (returnValue == ReturnValue.NoError)
                        {
                            // Edit mode is set before the reload, because setting the mode clears
                            // the selection. The reverse order would deselect the new person
                            // again.
                            this.WindowMode = WindowPersonMode.Edit;
                            // The new row is selected through GetLatestPersonID, which relies on
                            // the added person having the latest ID.
                            dataGrid1_Init(PersonDB.GetLatestPersonID());
                        }
                        else
                        {
                            // The error text is looked up by naming convention, "Message" plus the
                            // ReturnValue name. If no such resource exists, the unexpected-error
                            // text is used.
                            string ErrorMessage = Properties.Resources.ResourceManager.GetString("Message" + returnValue.ToString());
                            if (string.IsNullOrEmpty(ErrorMessage))
                            {
                                ErrorMessage = Properties.Resources.MessageUnexpectedError;
                            }
                            this.lblError.Content = ErrorMessage;
                        }
                        #endregion

                        break;
                    }
                #endregion
                #region WindowMode = Edit
                case WindowPersonMode.Edit:
                    {
                        // The selected PersonItem is changed in place, so the grid row holds the
                        // form values even before PersonDB.Update is called.
                        PersonItem item = (PersonItem)this.dataGrid1.SelectedItem;

                        #region Prüfung der Benutzereingaben
                        try
                        {
                            item.LastName = this.txtLastName.Text;
                            item.FirstName = this.txtFirstName.Text;
                            item.Phone = this.txtPhone.Text;
                            item.Email = this.txtEmail.Text;

                            item.UserName = this.txtUserName.Text;
                            item.Password = this.pwbPassword_IsMasked 
                                ? this.pwbPassword.Password : this.txtPassword.Text;
                            item.WindowsUserName = this.txtWindowsUserName.Text;
                            item.WindowsSID = this.txtWindowsSID.Text;
                            
                            item.SystemAdministration = (bool)this.chkSystemAdministration.IsChecked;
                            item.AddItems = (bool)this.chkAddItems.IsChecked;
                            item.RedirectItems = (bool)this.chkRedirectItems.IsChecked;
                            item.EditItems = (bool)this.chkEditItems.IsChecked;
                            item.DeleteItems = (bool)this.chkDeleteItems.IsChecked;
                            item.AddDocuments = (bool)this.chkAddDocuments.IsChecked;
                            item.DeleteDocuments = (bool)this.chkDeleteDocuments.IsChecked;
                            item.ViewDocuments = (bool)this.chkViewDocuments.IsChecked;
                            item.AdvancedView = (bool)this.chkAdvancedView.IsChecked;
                            item.EditForeignItems = (bool)this.chkEditForeignItems.IsChecked;
                            item.DeleteForeignItems = (bool)this.chkDeleteForeignItems.IsChecked;
                            item.Hidden = (bool)this.chkHidden.IsChecked;

                            item.DefaultZoomLevel = this.sliDefaultZoomLevel.Value == 100
                                ? (short?)null : Convert.ToInt16(this.sliDefaultZoomLevel.Value);
                            item.MailListDefaultMode = Convert.ToInt16(this.cboMailListDefaultMode.SelectedValue);
                            item.MailListDefaultUserMode = Convert.ToInt16(this.cboMailListDefaultUserMode.SelectedValue);
                            item.MailItemDefaultAssignmentMode = Convert.ToInt16(this.cboMailItemDefaultAssignmentMode.SelectedValue);
                            item.PresetEntrydate = (bool)this.chkPresetEntryDate.IsChecked;
                            item.PresetvaluePostalCode = this.txtPresetValuePostalCode.Text;
                            item.PresetvalueCity = this.txtPresetValueCity.Text;
                        }
                        catch (Exception ex)
                        {
                            string ErrorMessage = Properties.Resources.MessageInputNotValid;
                            if (LocalConfiguration.DebugMode)
                            {
                                ErrorMessage = "Fehler in Komponente '" + MethodBase.GetCurrentMethod().Name + "()': " + ex.Message;
                            }
                            this.lblError.Content = ErrorMessage;
                            return;
                        }
                        #endregion

                        #region Speicherung in Datenbank
                        // The update sends the changed object as a whole. Its PersonID identifies
                        // the record.
                        ReturnValue returnValue = PersonDB.Update(item);
                        if (returnValue == ReturnValue.NoError)
                        {
                            // The grid is reloaded with the same ID, so the edited person stays
                            // selected.
                            dataGrid1_Init(item.PersonID);
                            if (this.parentWindow != null)
                            {
                                // The owning list window is refreshed so it reflects the saved
                                // change. This step is skipped when the dialog has no parent.
                                this.parentWindow.WindowMailList_Init(null);
                            }

                            // Profil geändert?
                            if (item.PersonID == UserConfiguration.PersonID)
                            {
                                TaskDialog.ShowInformation(Properties.Resources.MessageText048, string.Empty, false);
                            }
                        }
                        else
                        {
                            string ErrorMessage = Properties.Resources.ResourceManager.GetString("Message" + returnValue.ToString());
                            if (string.IsNullOrEmpty(ErrorMessage))
                            {
                                ErrorMessage = Properties.Resources.MessageUnexpectedError;
                            }
                            this.lblError.Content = ErrorMessage;
                        }
                        #endregion

                        break;
                    }
                #endregion
            }
        }

        /// <summary>
        /// Abbrechen-Schaltfläche.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel backs out step by step. It first leaves Add mode if there are rows to return
            // to, then clears an active filter, and only otherwise closes the window.
            if (this.WindowMode == WindowPersonMode.Add && this.dataGrid1.Items.Count > 0)
            {
                this.WindowMode = WindowPersonMode.Edit;
            }
            else
            {
                if (this.BoxFilter_txtQuery.Text != string.Empty)
                {
                    // Clearing the filter reloads the grid through BoxFilter_txtQuery_TextChanged,
                    // so the row count checked next already reflects the unfiltered list.
                    this.BoxFilter_txtQuery.Text = string.Empty;
                    if (this.dataGrid1.Items.Count > 0)
                    {
                        this.WindowMode = WindowPersonMode.Edit;
                    }
                    else
                    {
                        // With no persons even without a filter, there is nothing to edit, so the
                        // window closes.
                        Close();
                    }
                }
                else
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Empfängervorlage-kopieren-Schaltfläche.
        /// </summary>
        private void btnCopyRecipients_Click(object sender, RoutedEventArgs e)
        {
            // Both dialog buttons check the selection again, even though they are disabled without
            // one.
            if (this.dataGrid1.SelectedIndex != -1)
            {
                WindowPersonCopyRecipient window = new WindowPersonCopyRecipient();
                window.Owner = this;
                // The selected person is handed over after construction, so the copy dialog needs
                // PersonItem set before it is shown.
                window.PersonItem = (PersonItem)this.dataGrid1.SelectedItem;
                ShowWindowAsDialog(window);
            }
        }

        /// <summary>
        /// Löschen-Schaltfläche.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Eine Frage, bevor die Daten gelöscht werden
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText028, string.Empty
                , MessageBoxResult.No) != MessageBoxResult.Yes)
            {
                return;
            }

            #region Löschung aus Datenbank
            // The selected PersonItem is passed directly. btnDelete is enabled only with a
            // selection of a person without system administration rights.
            ReturnValue returnValue = PersonDB.Delete((PersonItem)this.dataGrid1.SelectedItem);
            if (returnValue == ReturnValue.NoError)
            {
                // If no person matching the current filter is left, the dialog switches to Add
                // mode, the same rule the constructor applies.
                if (PersonDB.GetItemsCount(this.BoxFilter_txtQuery.Text, false, null, PersonDB.ListStatus.OnlineItems) == 0)
                {
                    this.WindowMode = WindowPersonMode.Add;
                }

                // The reload runs without an ID, so after a deletion the first remaining row is
                // selected.
                dataGrid1_Init();
            }
            else
            {
                // Delete errors use the same "Message" plus ReturnValue resource lookup as saving.
                string ErrorMessage = Properties.Resources.ResourceManager.GetString("Message" + returnValue.ToString());
                if (string.IsNullOrEmpty(ErrorMessage))
                {
                    ErrorMessage = Properties.Resources.MessageUnexpectedError;
                }
                this.lblError.Content = ErrorMessage;
            }
            #endregion
        }

        /// <summary>
        /// Neu-Schaltfläche.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // Switching to Add clears the selection and prepares an empty form through the
            // WindowMode setter.
            this.WindowMode = WindowPersonMode.Add;
        }

        /// <summary>
        /// Passwort-Schaltfläche.
        /// </summary>
        private void btnPassword_Click(object sender, RoutedEventArgs e)
        {
            // Toggling moves the password between the two controls, so a typed value survives the
            // switch.
            pwbPassword_IsMasked = !pwbPassword_IsMasked;
        }

        /// <summary>
        /// Benutzerumschaltung-Schaltfläche.
        /// </summary>
        private void btnUserSwitching_Click(object sender, RoutedEventArgs e)
        {
            if (this.dataGrid1.SelectedIndex != -1)
            {
                WindowUserSwitching window = new WindowUserSwitching();
                window.Owner = this;
                // As with copying recipients, the person is set as a property before the dialog
                // opens.
                window.PersonItem = (PersonItem)this.dataGrid1.SelectedItem;
                ShowWindowAsDialog(window);
            }
        }
        #endregion

        #region dataGrid1
        /// <summary>
        /// Initialisiert das dataGrid1-Feld mit Inhalten, sodass diese angezeigt werden können.
        /// </summary>
        private void dataGrid1_Init(int? SelectedValue = null)
        {
            try
            {
                // Personen abrufen
                dataGrid1.ItemsSource = PersonDB.GetItems(BoxFilter_txtQuery.Text, false, null, PersonDB.ListStatus.OnlineItems);

                // Auszuwählendes Element bestimmen
                if (SelectedValue != null)
                {
                    // The loop only checks that the ID is present in the loaded rows. The
                    // selection itself is then set by value.
                    int index = -1;
                    for (int i = 0; i < dataGrid1.Items.Count; i++)
                    {
                        // IDs are compared as strings. For example, an item ID of "17" matches a
                        // SelectedValue of 17 because 17.ToString() gives "17".
                        if (((IBasicItem)dataGrid1.Items[i]).ID == SelectedValue.ToString())
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index != -1)
                    {
                        // If the ID was not found, index stays -1 and nothing is selected here, so
                        // the fallback below picks the first row.
                        dataGrid1.SelectedValue = SelectedValue.Value;
                        dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
                    }
                }

                // An empty grid keeps no selection, which leaves the form disabled through the
                // selection handler.
                if (this.dataGrid1.HasItems)
                {
                    if (this.dataGrid1.SelectedIndex == -1)
                    {
                        // Erste Zeile vorauswählen
                        dataGrid1.SelectedIndex = 0;
                        // The layout is updated before scrolling so that ScrollIntoView works with
                        // the newly loaded rows.
                        dataGrid1.UpdateLayout();
                        dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
                    }
                }

                // Fehlerzeile zurücksetzen
                lblError.Content = string.Empty;

                // Statusleiste
                this.statusBarItem1.Content = "Einträge: " + this.dataGrid1.Items.Count;

            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            } 
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Shows the slider value as a percentage label, for example 120 as "120 %".
        /// </summary>
        private void sliDefaultZoomLevel_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                // The label is checked for null because the handler can run before
                // lblDefaultZoomLevel has been created, when the slider value is first set during
                // InitializeComponent.
                if (lblDefaultZoomLevel != null)
                {
                    lblDefaultZoomLevel.Content = string.Format("{0} %", this.sliDefaultZoomLevel.Value);
                }
            }
            catch (Exception ex)
            {
                // Errors while updating the label are shown like the other handler errors and not
                // rethrown.
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }
        #endregion
    }
}
