/*
 * Code-behind for a WPF address book window. A filterable grid lists addresses from AddressDB, and
 * a form beside it edits one record at a time. The WindowMode property switches between two modes.
 * In Add, the grid and filter are locked and the form shows a fresh AddressItem. In Edit, the form
 * stays disabled until a row is selected, and dataGrid1_SelectionChanged then copies that row into
 * it. btnApply_Click reads the form back into an AddressItem, saves it through AddressDB and calls
 * dataGrid1_Init to reload the grid and reselect the saved row; filter, delete, cancel and the
 * geocoding buttons also route through WindowMode and dataGrid1_Init.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Postbook.BingMaps;
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.Properties;

namespace Postbook
{
    public partial class WindowAddress : Window
    {
        #region Member Variables

        /// <summary>
        /// Backing field of WindowMode. The selection handler and the cancel button read it through
        /// the property to decide which buttons stay enabled and where Cancel leads.
        /// </summary>
        private WindowAddressMode windowMode;

        #endregion // Member Variables

        #region Properties

        /// <summary>
        /// Setting this property resets the selection, the error text and the row-dependent
        /// buttons, then enables or clears every form control for the chosen mode. It is set in the
        /// constructor, after a successful add, after a delete that leaves no matching rows, and
        /// from the New and Cancel buttons.
        /// </summary>
        public WindowAddressMode WindowMode
        {
            get { return windowMode; }
            // The new mode is stored before the grid selection is cleared. Clearing the selection
            // can raise dataGrid1_SelectionChanged, whose empty-selection branch reads WindowMode
            // to decide whether Apply stays enabled, so that handler already sees the new mode.
            // The switch below then sets every control again for the mode.
            set
            {
                // Speicherung
                windowMode = value;

                // Auswahl aufheben
                dataGrid1.SelectedIndex = -1;

                // Fehleranzeige aktualisieren
                lblError.Content = string.Empty;

                // Steuerelemente aktivieren/deaktivieren
                btnDelete.IsEnabled = false;
                // Delete, label printing and the map only make sense for a selected row.
                // dataGrid1_SelectionChanged turns them back on when a row is chosen.
                btnPrintAddressLabelManualConfiguration.IsEnabled = false;
                btnShowInMap.IsEnabled = false;

                // Steuerelemente initialisieren/setzen
                switch (value)
                {
                    // Add mode fills the form from a newly constructed AddressItem, so every
                    // default shown comes from that class. The filter and grid are disabled, so no
                    // other row can be picked while the new entry is typed.
                    case WindowAddressMode.Add: // Add
                        // Logische Objekte
                        AddressItem addressItem_Create = new AddressItem();

                        // Anzeigefelder
                        lblWindowTitle.Content = "Adressbuch - Eintrag hinzuf\x00FCgen";

                        BoxFilter_grp1.IsEnabled = false;

                        // With the grid locked, the only ways back to the list are a successful
                        // save or the Cancel button, whose handler switches back to Edit mode.
                        dataGrid1.IsEnabled = false;

                        cboInternal.IsEnabled = true;
                        // Shows the default of Internal. btnApply_Click later casts SelectedValue
                        // back to Definitions.Internal, so an empty selection there makes the cast
                        // throw and is reported as invalid input.
                        cboInternal.SelectedValue = addressItem_Create.Internal;

                        cboSalutation.IsEnabled = true;
                        // An empty or null salutation selects the no-selection entry. The
                        // constructor adds that entry first, with the empty string as its Tag.
                        cboSalutation.SelectedValue = !string.IsNullOrEmpty(addressItem_Create.Salutation) ? addressItem_Create.Salutation : string.Empty;

                        txtLastName.IsEnabled = true;
                        // The last name is filled before the match code because
                        // txtLastName_TextChanged copies the last name into the match code.
                        // Assigning MatchCode afterwards lets the item's own value win.
                        txtLastName.Text = addressItem_Create.LastName;

                        txtFirstName.IsEnabled = true;
                        txtFirstName.Text = addressItem_Create.FirstName;

                        txtContactPerson.IsEnabled = true;
                        txtContactPerson.Text = addressItem_Create.ContactPerson;

                        txtStreet.IsEnabled = true;
                        txtStreet.Text = addressItem_Create.Street;

                        // The location check is only offered when Bing Maps is switched on in the
                        // global configuration.
                        btnCheckLocation.IsEnabled = GlobalConfiguration.EnableBingMaps;

                        txtDistrict.IsEnabled = true;
                        txtDistrict.Text = addressItem_Create.District;

                        txtPostalCode.IsEnabled = true;
                        txtPostalCode.Text = addressItem_Create.PostalCode;
                        txtCity.IsEnabled = true;
                        txtCity.Text = addressItem_Create.City;

                        cboCountry.IsEnabled = true;
                        // Country is set and later read back through Text rather than a selected
                        // item, so the stored value is whatever text the combo shows.
                        cboCountry.Text = addressItem_Create.Country;

                        txtPhone1.IsEnabled = true;
                        txtPhone1.Text = addressItem_Create.Phone1;

                        txtPhone2.IsEnabled = true;
                        txtPhone2.Text = addressItem_Create.Phone2;

                        txtFax.IsEnabled = true;
                        txtFax.Text = addressItem_Create.Fax;

                        txtEMail.IsEnabled = true;
                        txtEMail.Text = addressItem_Create.Email;

                        txtMatchCode.IsEnabled = true;
                        txtMatchCode.Text = addressItem_Create.MatchCode;

                        txtRemarks.IsEnabled = true;
                        txtRemarks.Text = addressItem_Create.Remarks;

                        // AddressPropertyBoolean01
                        chkPropertyBoolean01.IsChecked = addressItem_Create.PropertyBoolean01;
                        chkPropertyBoolean01.IsEnabled = true;

                        // AddressPropertyBoolean02
                        chkPropertyBoolean02.IsChecked = addressItem_Create.PropertyBoolean02;
                        chkPropertyBoolean02.IsEnabled = true;

                        // AddressPropertyDate01
                        dpPropertyDate01.DisplayDate = (addressItem_Create.PropertyDate01 == null ? DateTime.Today : addressItem_Create.PropertyDate01.Value);
                        // The DisplayDate set just before makes the calendar open at the stored
                        // date, or at today when the date is null. SelectedDate then stays null
                        // for an empty value.
                        dpPropertyDate01.IsEnabled = true;
                        dpPropertyDate01.SelectedDate = addressItem_Create.PropertyDate01;

                        // AddressPropertyDate02
                        dpPropertyDate02.DisplayDate = (addressItem_Create.PropertyDate02 == null ? DateTime.Today : addressItem_Create.PropertyDate02.Value);
                        dpPropertyDate02.IsEnabled = true;
                        dpPropertyDate02.SelectedDate = addressItem_Create.PropertyDate02;

                        // AddressPropertyNumber01
                        txtPropertyNumber01.IsEnabled = true;
                        txtPropertyNumber01.Text = (addressItem_Create.PropertyNumber01 == null ? string.Empty : addressItem_Create.PropertyNumber01.Value.ToString());

                        // AddressPropertyNumber02
                        txtPropertyNumber02.IsEnabled = true;
                        txtPropertyNumber02.Text = (addressItem_Create.PropertyNumber02 == null ? string.Empty : addressItem_Create.PropertyNumber02.Value.ToString());

                        // AddressPropertyText01
                        // Datenfeld
                        txtPropertyText01.IsEnabled = true;
                        // Both input controls for this property are filled. The constructor shows
                        // only the one matching InputModeAddressPropertyText01, and btnApply_Click
                        // reads only that one.
                        txtPropertyText01.Text = addressItem_Create.PropertyText01;

                        // Auswahlliste
                        cboPropertyText01.IsEnabled = true;
                        // A non-empty value that is not among the preset entries is inserted into
                        // the combo so it can still be selected. An empty value selects the
                        // no-selection entry instead.
                        if (!string.IsNullOrEmpty(addressItem_Create.PropertyText01))
                        {
                            // existing entry check
                            bool isInList = false;
                            foreach (ComboBoxItem item in cboPropertyText01.Items)
                            {
                                // Matching is exact and case-sensitive on the item Tag, which
                                // holds the same text as the Content.
                                if (item.Tag.ToString() == addressItem_Create.PropertyText01)
                                {
                                    isInList = true;
                                    break;
                                }
                            }

                            // missing entry
                            if (!isInList)
                            {
                                // find insert position
                                int insertIndex = 0;
                                foreach (ComboBoxItem item in cboPropertyText01.Items)
                                {
                                    // The loop stops at the first entry whose Tag compares greater
                                    // than the value (Compare with ignoreCase false returning 1),
                                    // and the value is inserted before that entry. Example:
                                    // entries "", "Alpha", "Gamma" and value "Beta". "" and
                                    // "Alpha" compare lower, so the index reaches 2; "Gamma"
                                    // compares greater, so "Beta" lands at index 2. If no entry
                                    // compares greater, the value is appended at the end.
                                    if (string.Compare(item.Tag.ToString(), addressItem_Create.PropertyText01, false) == 1) break;
                                    insertIndex++;
                                }

                                // insert missing entry
                                ComboBoxItem newItem = new ComboBoxItem();
                                newItem.Content = addressItem_Create.PropertyText01;
                                newItem.Tag = addressItem_Create.PropertyText01;
                                // The inserted entry stays in the list until
                                // dataGrid1_SelectionChanged rebuilds the list from PresetValueDB
                                // on the next selection.
                                cboPropertyText01.Items.Insert(insertIndex, newItem);
                            }

                            // select item
                            cboPropertyText01.SelectedValue = addressItem_Create.PropertyText01;
                        }
                        else cboPropertyText01.SelectedValue = string.Empty;

                        // AddressPropertyText02
                        // Datenfeld
                        txtPropertyText02.IsEnabled = true;
                        // Same handling as PropertyText01, using InputModeAddressPropertyText02
                        // and the presets stored under AddressPropertyText02.
                        txtPropertyText02.Text = addressItem_Create.PropertyText02;

                        // Auswahlliste
                        cboPropertyText02.IsEnabled = true;
                        if (!string.IsNullOrEmpty(addressItem_Create.PropertyText02))
                        {
                            // existing entry check
                            bool isInList = false;
                            foreach (ComboBoxItem item in cboPropertyText02.Items)
                            {
                                if (item.Tag.ToString() == addressItem_Create.PropertyText02)
                                {
                                    isInList = true;
                                    break;
                                }
                            }

                            // missing entry
                            if (!isInList)
                            {
                                // find insert position
                                int insertIndex = 0;
                                foreach (ComboBoxItem item in cboPropertyText02.Items)
                                {
                                    // Same insert-position rule as for PropertyText01: the value
                                    // goes before the first entry that compares greater, or at the
                                    // end if none does.
                                    if (string.Compare(item.Tag.ToString(), addressItem_Create.PropertyText02, false) == 1) break;
                                    insertIndex++;
                                }

                                // insert missing entry
                                ComboBoxItem newItem = new ComboBoxItem();
                                newItem.Content = addressItem_Create.PropertyText02;
                                newItem.Tag = addressItem_Create.PropertyText02;
                                cboPropertyText02.Items.Insert(insertIndex, newItem);
                            }

                            // select item
                            cboPropertyText02.SelectedValue = addressItem_Create.PropertyText02;
                        }
                        else cboPropertyText02.SelectedValue = string.Empty;

                        // Schaltflächen
                        btnNew.IsEnabled = false;
                        // In Add mode, saving is done through Apply. New is disabled because the
                        // form already holds a new entry.
                        btnApply.IsEnabled = true;
                        break;

                    // Edit mode re-enables the grid and filter and clears and disables every
                    // field. The fields become editable once a row is selected, which
                    // dataGrid1_Init does after loading.
                    case WindowAddressMode.Edit: // Edit
                        // Anzeigefelder
                        lblWindowTitle.Content = "Adressbuch - Eintrag bearbeiten";

                        BoxFilter_grp1.IsEnabled = true;

                        dataGrid1.IsEnabled = true;

                        cboInternal.IsEnabled = false;
                        // SelectedIndex -1 leaves Internal without a value, matching the empty
                        // state shown until a row is chosen.
                        cboInternal.SelectedIndex = -1;

                        cboSalutation.IsEnabled = false;
                        cboSalutation.SelectedValue = string.Empty;

                        txtLastName.IsEnabled = false;
                        txtLastName.Text = string.Empty;

                        txtFirstName.IsEnabled = false;
                        txtFirstName.Text = string.Empty;

                        txtContactPerson.IsEnabled = false;
                        txtContactPerson.Text = string.Empty;

                        txtStreet.IsEnabled = false;
                        txtStreet.Text = string.Empty;

                        // Geocoding stays off until a selected row supplies street, postal code
                        // and city.
                        btnCheckLocation.IsEnabled = false;

                        txtDistrict.IsEnabled = false;
                        txtDistrict.Text = string.Empty;

                        txtPostalCode.IsEnabled = false;
                        txtPostalCode.Text = string.Empty;
                        txtCity.IsEnabled = false;
                        txtCity.Text = string.Empty;

                        cboCountry.IsEnabled = false;
                        cboCountry.Text = string.Empty;

                        txtPhone1.IsEnabled = false;
                        txtPhone1.Text = string.Empty;

                        txtPhone2.IsEnabled = false;
                        txtPhone2.Text = string.Empty;

                        txtFax.IsEnabled = false;
                        txtFax.Text = string.Empty;

                        txtEMail.IsEnabled = false;
                        txtEMail.Text = string.Empty;

                        txtMatchCode.IsEnabled = false;
                        txtMatchCode.Text = string.Empty;

                        txtRemarks.IsEnabled = false;
                        txtRemarks.Text = string.Empty;

                        // AddressPropertyBoolean01
                        chkPropertyBoolean01.IsChecked = false;
                        chkPropertyBoolean01.IsEnabled = false;

                        // AddressPropertyBoolean02
                        chkPropertyBoolean02.IsChecked = false;
                        chkPropertyBoolean02.IsEnabled = false;

                        // AddressPropertyDate01
                        dpPropertyDate01.IsEnabled = false;
                        dpPropertyDate01.SelectedDate = null;

                        // AddressPropertyDate02
                        dpPropertyDate02.IsEnabled = false;
                        dpPropertyDate02.SelectedDate = null;

                        // AddressPropertyNumber01
                        txtPropertyNumber01.IsEnabled = false;
                        txtPropertyNumber01.Text = string.Empty;

                        // AddressPropertyNumber02
                        txtPropertyNumber02.IsEnabled = false;
                        txtPropertyNumber02.Text = string.Empty;

                        // AddressPropertyText01
                        txtPropertyText01.IsEnabled = false;
                        txtPropertyText01.Text = string.Empty;
                        cboPropertyText01.IsEnabled = false;
                        cboPropertyText01.SelectedValue = string.Empty;

                        // AddressPropertyText02
                        txtPropertyText02.IsEnabled = false;
                        txtPropertyText02.Text = string.Empty;
                        cboPropertyText02.IsEnabled = false;
                        cboPropertyText02.SelectedValue = string.Empty;

                        // Schaltflächen
                        btnNew.IsEnabled = true;
                        // Apply stays off until a row is selected, because in Edit mode it writes
                        // into the selected grid item.
                        btnApply.IsEnabled = false;
                        break;
                }
            }
        }

        // The ScaleFactor property controls the zoom level in the data grid
        private double ScaleFactor
        {
            // The zoom is uniform, so ScaleX alone stands for the current factor.
            get
            {
                return gridScaleTransform.ScaleX;
            }
            set
            {
                // The window size is rescaled by the ratio of new to old factor while the
                // transform still holds the old factor. Example: width 800 at factor 1.0 set to
                // 1.1 gives 800 / 1.0 * 1.1 = 880.
                this.Width = this.Width / gridScaleTransform.ScaleX * value;
                this.Height = this.Height / gridScaleTransform.ScaleY * value;
                // The transform is updated last so that the size computation above still divides
                // by the previous factor.
                gridScaleTransform.ScaleX = value;
                gridScaleTransform.ScaleY = value;
            }
        }

        #endregion // Properties

        #region Constructor

        /// <summary>
        /// Builds the static parts of the form once: zoom, title, grid colors, the salutation,
        /// country and preset lists, and the visibility of the configurable property fields. It
        /// then picks the start mode and loads the grid.
        /// </summary>
        public WindowAddress()
        {
            // Initialisiere Komponente.
            InitializeComponent();

            // An exception during setup is shown in an error dialog, and the window stays as far
            // as it was built.
            try
            {
                // Skaliere Fenster.
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.DefaultZoomLevel != null)
                    {
                        // The stored zoom level is a percentage, so 125 becomes a factor of 1.25,
                        // and the window grows by the same ratio through the ScaleFactor setter.
                        // It only applies when ReferToPerson is set and a level is stored.
                        ScaleFactor = UserConfiguration.DefaultZoomLevel.Value / 100f;
                    }
                }

                // Setze Fenstertitel.
                this.Title = Common.GetWindowTitle();

                // Lese und setze Hintergrundfarbe der DataGrid-Items.
                Color? rowBackColor = Common.GetAlternatingRowsBackColor();
                if (rowBackColor != null)
                {
                    // The alternating row color is only set when one is configured; otherwise the
                    // grid keeps its default.
                    dataGrid1.AlternatingRowBackground = new SolidColorBrush((Color)rowBackColor);
                }

                // Liste "cboSalutation" aufbauen.
                // Standardeinträge ergänzen.
                ComboBoxItem cboItem_Null_Salutation = new ComboBoxItem();
                cboItem_Null_Salutation.Content = Properties.Resources.TextNoSelection;
                cboItem_Null_Salutation.Tag = string.Empty;
                // The no-selection entry comes first and carries an empty Tag. Empty salutations
                // in an AddressItem map to it in the WindowMode setter and the selection handler.
                cboSalutation.Items.Add(cboItem_Null_Salutation);
                // Experteneinträge ergänzen.
                foreach (SalutationItem item in SalutationDB.GetItems())
                {
                    ComboBoxItem cboItem_Salutation = new ComboBoxItem();
                    cboItem_Salutation.Content = item.DisplayString;
                    cboItem_Salutation.Tag = item.DisplayString;
                    // Each salutation uses its display string as both caption and value, so the
                    // salutation stored on save is that text.
                    cboSalutation.Items.Add(cboItem_Salutation);
                }

                // Ausfüllhilfe (1.0.0.749) - Pflichtfeldmarker anzeigen                
                lblRequiredFieldMarkerStreet.Visibility = Common.GetVisibility(GlobalConfiguration.EnforceStreet, false);
                lblRequiredFieldMarkerPostalCode.Visibility = Common.GetVisibility(GlobalConfiguration.EnforcePostalCode, false);
                // The required-field markers for street, postal code and city are shown according
                // to the matching Enforce settings.
                lblRequiredFieldMarkerCity.Visibility = Common.GetVisibility(GlobalConfiguration.EnforceCity, false);

                // Liste "cboCountry" aufbauen.
                foreach (IBasicItem item in CountryDB.GetItems())
                {
                    // Einträge ergänzen.
                    ComboBoxItem cboItem_Country = new ComboBoxItem();
                    cboItem_Country.Content = item.DisplayString;
                    cboItem_Country.Tag = item.DisplayString;
                    // Countries get no empty entry. An address without a country simply leaves the
                    // combo text empty.
                    cboCountry.Items.Add(cboItem_Country);
                }

                // AddressPropertyBoolean01
                chkPropertyBoolean01.Content = GlobalConfiguration.TitleAddressPropertyBoolean01;
                // Each optional property field takes its caption from GlobalConfiguration and its
                // visibility from the matching Enable flag. Labels get a trailing colon, while
                // check boxes show the title as their own content.
                chkPropertyBoolean01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyBoolean01, true);

                // AddressPropertyBoolean02
                chkPropertyBoolean02.Content = GlobalConfiguration.TitleAddressPropertyBoolean02;
                chkPropertyBoolean02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyBoolean02, true);

                // AddressPropertyDate01
                lblPropertyDate01.Content = GlobalConfiguration.TitleAddressPropertyDate01 + ":";
                lblPropertyDate01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyDate01, true);
                dpPropertyDate01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyDate01, true);

                // AddressPropertyDate02
                lblPropertyDate02.Content = GlobalConfiguration.TitleAddressPropertyDate02 + ":";
                lblPropertyDate02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyDate02, true);
                dpPropertyDate02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyDate02, true);

                // AddressPropertyNumber01
                lblPropertyNumber01.Content = GlobalConfiguration.TitleAddressPropertyNumber01 + ":";
                lblPropertyNumber01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyNumber01, true);
                txtPropertyNumber01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyNumber01, true);

                // AddressPropertyNumber02
                lblPropertyNumber02.Content = GlobalConfiguration.TitleAddressPropertyNumber02 + ":";
                lblPropertyNumber02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyNumber02, true);
                txtPropertyNumber02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyNumber02, true);

                // AddressPropertyText01
                lblPropertyText01.Content = GlobalConfiguration.TitleAddressPropertyText01 + ":";
                lblPropertyText01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyText01, true);
                // The text box condition is true only in TextBox input mode and the combo
                // condition further down only in DropDownList mode. The two are therefore never
                // true together, and at most one input control is shown for this property.
                txtPropertyText01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyText01 && GlobalConfiguration.InputModeAddressPropertyText01 == InputMode.TextBox, true);

                // Liste "cboPropertyText01" aufbauen.
                // Standardeinträge ergänzen.
                ComboBoxItem cboItem_Null_AddressPropertyText01 = new ComboBoxItem();
                cboItem_Null_AddressPropertyText01.Content = Properties.Resources.TextNoSelection;
                cboItem_Null_AddressPropertyText01.Tag = string.Empty;
                // The preset list is built here for the first display. dataGrid1_SelectionChanged
                // rebuilds it with the same steps on every selection change.
                cboPropertyText01.Items.Add(cboItem_Null_AddressPropertyText01);
                // Experteneinträge ergänzen.
                foreach (PresetValueItem presetValue_Item in PresetValueDB.GetItems("AddressPropertyText01"))
                {
                    ComboBoxItem cboItem_AddressPropertyText01 = new ComboBoxItem();
                    cboItem_AddressPropertyText01.Content = presetValue_Item.StringValue;
                    cboItem_AddressPropertyText01.Tag = presetValue_Item.StringValue;
                    cboPropertyText01.Items.Add(cboItem_AddressPropertyText01);
                }
                cboPropertyText01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyText01 && GlobalConfiguration.InputModeAddressPropertyText01 == InputMode.DropDownList, true);

                // AddressPropertyText02
                lblPropertyText02.Content = GlobalConfiguration.TitleAddressPropertyText02 + ":";
                lblPropertyText02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyText02, true);
                txtPropertyText02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyText02 && GlobalConfiguration.InputModeAddressPropertyText02 == InputMode.TextBox, true);

                // Liste "cboPropertyText02" aufbauen.
                // Standardeinträge ergänzen.
                ComboBoxItem cboItem_Null_AddressPropertyText02 = new ComboBoxItem();
                cboItem_Null_AddressPropertyText02.Content = Properties.Resources.TextNoSelection;
                cboItem_Null_AddressPropertyText02.Tag = string.Empty;
                cboPropertyText02.Items.Add(cboItem_Null_AddressPropertyText02);
                // Experteneinträge ergänzen.
                foreach (PresetValueItem presetValue_Item in PresetValueDB.GetItems("AddressPropertyText02"))
                {
                    ComboBoxItem cboItem_AddressPropertyText02 = new ComboBoxItem();
                    cboItem_AddressPropertyText02.Content = presetValue_Item.StringValue;
                    cboItem_AddressPropertyText02.Tag = presetValue_Item.StringValue;
                    cboPropertyText02.Items.Add(cboItem_AddressPropertyText02);
                }
                cboPropertyText02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableAddressPropertyText02 && GlobalConfiguration.InputModeAddressPropertyText02 == InputMode.DropDownList, true);
                
                // Anfangsmodus setzen.
                if (AddressDB.GetItemsCount(BoxFilter_txtQuery.Text, false) == 0)
                {
                    // The window starts in Add mode when no address matches the current filter
                    // text, so an empty address book opens straight on a new entry.
                    WindowMode = WindowAddressMode.Add;
                }
                else
                {
                    // Edit mode leaves the form disabled. The dataGrid1_Init call that follows
                    // loads the rows and selects one, which fills the form.
                    WindowMode = WindowAddressMode.Edit;
                }

                // Datengitter 1 initialisieren.
                dataGrid1_Init(null);
            }
            catch (Exception ex)
            {
                // Errors are shown without a caption or message text of their own; TaskDialog gets
                // only the exception.
                TaskDialog.ShowError(string.Empty, string.Empty, ex);
            }
        }

        #endregion // Constructor

        #region Event Handler (Window)

        /// <summary>
        /// Once the window is shown, keyboard focus moves to the first control in tab order.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cursor in das erste Steuerelement verschieben.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex);
            }
        }

        /// <summary>
        /// After a resize, the selected row is scrolled back into view. Nothing happens when no row
        /// is selected.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (dataGrid1.SelectedIndex != -1)
            {
                dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
            }
        }

        /// <summary>
        /// Only passes the event on to the base class.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }

        /// <summary>
        /// Ctrl plus the mouse wheel zooms the whole window in steps of 0.10. It zooms up only
        /// while the factor is below 2 and down only while it is above 0.5. The bound is checked
        /// before the step, so from 1.95 one step up gives 2.05, and only then do further steps
        /// stop.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            // CTRL-drücken+drehen -> Ansichtsgröße setzen
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // A positive Delta means the wheel turned away from the user, a negative one
                // toward the user; a zero Delta changes nothing.
                if (args.Delta > 0)
                {
                    if (ScaleFactor < 2)
                    {
                        ScaleFactor += 0.10;
                    }
                }
                else if (args.Delta < 0)
                {
                    if (ScaleFactor > 0.5)
                    {
                        ScaleFactor -= 0.10;
                    }
                }
            }
        }

        #endregion // Event Handler (Window)

        #region Event Handler (dataGrid1)

        /// <summary>
        /// Copies the selected AddressItem into the form and enables it, or clears and disables the
        /// form when nothing is selected. Both preset combos are rebuilt from PresetValueDB at the
        /// start of every call, so values inserted for an earlier row do not remain.
        /// </summary>
        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Aktualisiere Auswahllisten (Begriffe aus der Datenbank können seit dem Programmstart geändert worden sein).
                // cboPropertyText01 aufbauen
                cboPropertyText01.Items.Clear();
                // Standardeinträge ergänzen.
                ComboBoxItem cboItem_Null_AddressPropertyText01 = new ComboBoxItem();
                cboItem_Null_AddressPropertyText01.Content = Properties.Resources.TextNoSelection;
                cboItem_Null_AddressPropertyText01.Tag = string.Empty;
                cboPropertyText01.Items.Add(cboItem_Null_AddressPropertyText01);
                // Experteneinträge ergänzen.
                foreach (PresetValueItem presetValue_Item in PresetValueDB.GetItems("AddressPropertyText01"))
                {
                    ComboBoxItem cboItem_AddressPropertyText01 = new ComboBoxItem();
                    cboItem_AddressPropertyText01.Content = presetValue_Item.StringValue;
                    cboItem_AddressPropertyText01.Tag = presetValue_Item.StringValue;
                    cboPropertyText01.Items.Add(cboItem_AddressPropertyText01);
                }

                // cboPropertyText02 aufbauen
                cboPropertyText02.Items.Clear();
                // Standardeinträge ergänzen.
                ComboBoxItem cboItem_Null_AddressPropertyText02 = new ComboBoxItem();
                cboItem_Null_AddressPropertyText02.Content = Properties.Resources.TextNoSelection;
                cboItem_Null_AddressPropertyText02.Tag = string.Empty;
                cboPropertyText02.Items.Add(cboItem_Null_AddressPropertyText02);
                // Experteneinträge ergänzen.
                foreach (PresetValueItem presetValue_Item in PresetValueDB.GetItems("AddressPropertyText02"))
                {
                    ComboBoxItem cboItem_AddressPropertyText02 = new ComboBoxItem();
                    cboItem_AddressPropertyText02.Content = presetValue_Item.StringValue;
                    cboItem_AddressPropertyText02.Tag = presetValue_Item.StringValue;
                    cboPropertyText02.Items.Add(cboItem_AddressPropertyText02);
                }

                // An index of -1 means no row is selected. This happens after the WindowMode
                // setter clears the selection and when the loaded list is empty.
                if (dataGrid1.SelectedIndex != -1)
                {
                    // The form works on the grid's own item object. In Edit mode, btnApply_Click
                    // writes back into this same object.
                    AddressItem selectedItem = (AddressItem)dataGrid1.SelectedItem;

                    cboInternal.IsEnabled = true;
                    cboInternal.SelectedValue = selectedItem.Internal;

                    cboSalutation.IsEnabled = true;
                    cboSalutation.SelectedValue = !string.IsNullOrEmpty(selectedItem.Salutation) ? selectedItem.Salutation : string.Empty;

                    txtLastName.IsEnabled = true;
                    // As in the WindowMode setter, the last name goes in before the match code, so
                    // the stored MatchCode overrides the copy made by txtLastName_TextChanged.
                    txtLastName.Text = selectedItem.LastName;

                    txtFirstName.IsEnabled = true;
                    txtFirstName.Text = selectedItem.FirstName;

                    txtContactPerson.IsEnabled = true;
                    txtContactPerson.Text = selectedItem.ContactPerson;

                    txtStreet.IsEnabled = true;
                    txtStreet.Text = selectedItem.Street;

                    // The location check again depends on EnableBingMaps.
                    btnCheckLocation.IsEnabled = GlobalConfiguration.EnableBingMaps;

                    txtDistrict.IsEnabled = true;
                    txtDistrict.Text = selectedItem.District;

                    txtPostalCode.IsEnabled = true;
                    txtPostalCode.Text = selectedItem.PostalCode;
                    txtCity.IsEnabled = true;
                    txtCity.Text = selectedItem.City;

                    cboCountry.IsEnabled = true;
                    cboCountry.Text = selectedItem.Country;

                    txtPhone1.IsEnabled = true;
                    txtPhone1.Text = selectedItem.Phone1;

                    txtPhone2.IsEnabled = true;
                    txtPhone2.Text = selectedItem.Phone2;

                    txtFax.IsEnabled = true;
                    txtFax.Text = selectedItem.Fax;

                    txtEMail.IsEnabled = true;
                    txtEMail.Text = selectedItem.Email;

                    txtMatchCode.IsEnabled = true;
                    txtMatchCode.Text = selectedItem.MatchCode;

                    txtRemarks.IsEnabled = true;
                    txtRemarks.Text = selectedItem.Remarks;

                    // AddressPropertyBoolean01
                    chkPropertyBoolean01.IsChecked = selectedItem.PropertyBoolean01;
                    chkPropertyBoolean01.IsEnabled = true;

                    // AddressPropertyBoolean02
                    chkPropertyBoolean02.IsChecked = selectedItem.PropertyBoolean02;
                    chkPropertyBoolean02.IsEnabled = true;

                    // AddressPropertyDate01
                    dpPropertyDate01.DisplayDate = (selectedItem.PropertyDate01 == null ? DateTime.Today : selectedItem.PropertyDate01.Value);
                    dpPropertyDate01.IsEnabled = true;
                    dpPropertyDate01.SelectedDate = selectedItem.PropertyDate01;

                    // AddressPropertyDate02
                    dpPropertyDate02.DisplayDate = (selectedItem.PropertyDate02 == null ? DateTime.Today : selectedItem.PropertyDate02.Value);
                    dpPropertyDate02.IsEnabled = true;
                    dpPropertyDate02.SelectedDate = selectedItem.PropertyDate02;

                    // AddressPropertyNumber01
                    txtPropertyNumber01.IsEnabled = true;
                    txtPropertyNumber01.Text = (selectedItem.PropertyNumber01 == null ? string.Empty : selectedItem.PropertyNumber01.Value.ToString());

                    // AddressPropertyNumber02
                    txtPropertyNumber02.IsEnabled = true;
                    txtPropertyNumber02.Text = (selectedItem.PropertyNumber02 == null ? string.Empty : selectedItem.PropertyNumber02.Value.ToString());

                    // AddressPropertyText01
                    // Datenfeld
                    txtPropertyText01.IsEnabled = true;
                    txtPropertyText01.Text = selectedItem.PropertyText01;

                    // Auswahlliste
                    cboPropertyText01.IsEnabled = true;
                    // A stored value that is no longer a preset is inserted before the first entry
                    // that compares greater, then selected. Because the list was rebuilt at the
                    // top, this insert repeats each time such a row is selected.
                    if (!string.IsNullOrEmpty(selectedItem.PropertyText01))
                    {
                        // existing entry check
                        bool isInList = false;
                        foreach (ComboBoxItem item in cboPropertyText01.Items)
                        {
                            if (item.Tag.ToString() == selectedItem.PropertyText01)
                            {
                                isInList = true;
                                break;
                            }
                        }

                        // missing entry
                        if (!isInList)
                        {
                            // find insert position
                            int insertIndex = 0;
                            foreach (ComboBoxItem item in cboPropertyText01.Items)
                            {
                                // With ignoreCase false and the exact match check above, "beta"
                                // and "Beta" count as different values, so a differently cased
                                // value gets its own entry.
                                if (string.Compare(item.Tag.ToString(), selectedItem.PropertyText01, false) == 1) break;
                                insertIndex++;
                            }

                            // insert missing entry
                            ComboBoxItem newItem = new ComboBoxItem();
                            newItem.Content = selectedItem.PropertyText01;
                            newItem.Tag = selectedItem.PropertyText01;
                            cboPropertyText01.Items.Insert(insertIndex, newItem);
                        }

                        // select item
                        cboPropertyText01.SelectedValue = selectedItem.PropertyText01;
                    }
                    else cboPropertyText01.SelectedValue = string.Empty;

                    // AddressPropertyText02
                    // Datenfeld
                    txtPropertyText02.IsEnabled = true;
                    txtPropertyText02.Text = selectedItem.PropertyText02;

                    // Auswahlliste
                    cboPropertyText02.IsEnabled = true;
                    if (!string.IsNullOrEmpty(selectedItem.PropertyText02))
                    {
                        // existing entry check
                        bool isInList = false;
                        foreach (ComboBoxItem item in cboPropertyText02.Items)
                        {
                            if (item.Tag.ToString() == selectedItem.PropertyText02)
                            {
                                isInList = true;
                                break;
                            }
                        }

                        // missing entry
                        if (!isInList)
                        {
                            // find insert position
                            int insertIndex = 0;
                            foreach (ComboBoxItem item in cboPropertyText02.Items)
                            {
                                if (string.Compare(item.Tag.ToString(), selectedItem.PropertyText02, false) == 1) break;
                                insertIndex++;
                            }

                            // insert missing entry
                            ComboBoxItem newItem = new ComboBoxItem();
                            newItem.Content = selectedItem.PropertyText02;
                            newItem.Tag = selectedItem.PropertyText02;
                            cboPropertyText02.Items.Insert(insertIndex, newItem);
                        }

                        // select item
                        cboPropertyText02.SelectedValue = selectedItem.PropertyText02;
                    }
                    else cboPropertyText02.SelectedValue = string.Empty;

                    // Schaltflächen
                    btnApply.IsEnabled = true;
                    // Delete is always available for a selected row, while label printing and the
                    // map depend on EnableLabelPrinting and EnableBingMaps.
                    btnDelete.IsEnabled = true;
                    btnPrintAddressLabelManualConfiguration.IsEnabled = GlobalConfiguration.EnableLabelPrinting;
                    btnShowInMap.IsEnabled = GlobalConfiguration.EnableBingMaps;
                }
                else
                {
                    // With no row selected, the form is emptied and locked just as in the Edit
                    // branch of the WindowMode setter.
                    cboInternal.IsEnabled = false;
                    cboInternal.SelectedIndex = -1;

                    cboSalutation.IsEnabled = false;
                    cboSalutation.SelectedValue = string.Empty;

                    txtLastName.IsEnabled = false;
                    txtLastName.Text = string.Empty;

                    txtFirstName.IsEnabled = false;
                    txtFirstName.Text = string.Empty;

                    txtContactPerson.IsEnabled = false;
                    txtContactPerson.Text = string.Empty;

                    txtStreet.IsEnabled = false;
                    txtStreet.Text = string.Empty;

                    btnCheckLocation.IsEnabled = false;

                    txtDistrict.IsEnabled = false;
                    txtDistrict.Text = string.Empty;

                    txtPostalCode.IsEnabled = false;
                    txtPostalCode.Text = string.Empty;
                    txtCity.IsEnabled = false;
                    txtCity.Text = string.Empty;

                    cboCountry.IsEnabled = false;
                    cboCountry.Text = string.Empty;

                    txtPhone1.IsEnabled = false;
                    txtPhone1.Text = string.Empty;

                    txtPhone2.IsEnabled = false;
                    txtPhone2.Text = string.Empty;

                    txtFax.IsEnabled = false;
                    txtFax.Text = string.Empty;

                    txtEMail.IsEnabled = false;
                    txtEMail.Text = string.Empty;

                    txtMatchCode.IsEnabled = false;
                    txtMatchCode.Text = string.Empty;

                    txtRemarks.IsEnabled = false;
                    txtRemarks.Text = string.Empty;

                    // AddressPropertyBoolean01
                    chkPropertyBoolean01.IsChecked = false;
                    chkPropertyBoolean01.IsEnabled = false;

                    // AddressPropertyBoolean02
                    chkPropertyBoolean02.IsChecked = false;
                    chkPropertyBoolean02.IsEnabled = false;

                    // AddressPropertyDate01
                    dpPropertyDate01.IsEnabled = false;
                    dpPropertyDate01.SelectedDate = null;

                    // AddressPropertyDate02
                    dpPropertyDate02.IsEnabled = false;
                    dpPropertyDate02.SelectedDate = null;

                    // AddressPropertyNumber01
                    txtPropertyNumber01.IsEnabled = false;
                    txtPropertyNumber01.Text = string.Empty;

                    // AddressPropertyNumber02
                    txtPropertyNumber02.IsEnabled = false;
                    txtPropertyNumber02.Text = string.Empty;

                    // AddressPropertyText01
                    txtPropertyText01.IsEnabled = false;
                    txtPropertyText01.Text = string.Empty;
                    cboPropertyText01.IsEnabled = false;
                    cboPropertyText01.SelectedValue = string.Empty;

                    // AddressPropertyText02
                    txtPropertyText02.IsEnabled = false;
                    txtPropertyText02.Text = string.Empty;
                    cboPropertyText02.IsEnabled = false;
                    cboPropertyText02.SelectedValue = string.Empty;

                    // Schaltflächen
                    btnApply.IsEnabled = (WindowMode == WindowAddressMode.Add);
                    // The preceding line keeps Apply on only in Add mode, where it saves a new
                    // entry rather than a selected row. The other row buttons are turned off.
                    btnDelete.IsEnabled = false;
                    btnPrintAddressLabelManualConfiguration.IsEnabled = false;
                    btnShowInMap.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex);
            }
        }

        #endregion // Event Handler (dataGrid1)

        #region Event Handler (BoxFilter_btnReset)

        /// <summary>
        /// Clearing the text raises BoxFilter_txtQuery_TextChanged, which reloads the grid.
        /// </summary>
        private void BoxFilter_btnReset_Click(object sender, RoutedEventArgs e)
        {
            BoxFilter_txtQuery.Text = string.Empty;
        }

        #endregion // Event Handler (BoxFilter_btnReset)

        #region Event Handler (BoxFilter_txtQuery)

        /// <summary>
        /// Reloads the grid on each change of the filter text while trying to keep the current row.
        /// The row's ID goes to dataGrid1_Init, which reselects it if it is still among the results
        /// and otherwise selects the first row.
        /// </summary>
        private void BoxFilter_txtQuery_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Bestimme die AddressID des aktuell selektierten Objekts, falls ein Objekt selektiert wird.
            int? selectedAddressID = null;
            // Convert.ToInt32 turns the selected value into the address ID. With no selection, the
            // ID stays null and the reload selects the first row.
            if (dataGrid1.SelectedIndex != -1) selectedAddressID = Convert.ToInt32(dataGrid1.SelectedValue);

            // Aktualisiere das Datengitter.
            dataGrid1_Init(selectedAddressID);
        }

        #endregion // Event Handler (BoxFilter_txtQuery)

        #region Event Handler (btnApply)

        /// <summary>
        /// Saves the form after a confirmation whose default answer is Yes. In Add mode a new
        /// AddressItem is built and passed to AddressDB.AddNew; in Edit mode the selected grid item
        /// is updated and passed to AddressDB.Update. Input that fails to convert stops the save
        /// and shows a message in lblError.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            if (TaskDialog.ShowQuestion(Properties.Resources.MessageText030, "", MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                // Speicherung von Datensätzen
                if (WindowMode == WindowAddressMode.Add)
                {
                    AddressItem addressItem_Create = new AddressItem();

                    try
                    {
                        addressItem_Create.Internal = (Definitions.Internal)cboInternal.SelectedValue;
                        addressItem_Create.Salutation = cboSalutation.SelectedValue.ToString();
                        addressItem_Create.LastName = txtLastName.Text;
                        addressItem_Create.FirstName = txtFirstName.Text;
                        addressItem_Create.ContactPerson = txtContactPerson.Text;
                        addressItem_Create.Street = txtStreet.Text;
                        addressItem_Create.District = txtDistrict.Text;
                        addressItem_Create.PostalCode = txtPostalCode.Text;
                        addressItem_Create.City = txtCity.Text;
                        addressItem_Create.Country = cboCountry.Text;
                        addressItem_Create.Phone1 = txtPhone1.Text;
                        addressItem_Create.Phone2 = txtPhone2.Text;
                        addressItem_Create.Fax = txtFax.Text;
                        addressItem_Create.Email = txtEMail.Text;
                        addressItem_Create.MatchCode = txtMatchCode.Text;
                        addressItem_Create.Remarks = txtRemarks.Text;

                        // AddressPropertyBoolean01
                        addressItem_Create.PropertyBoolean01 = (chkPropertyBoolean01.IsChecked.Value);

                        // AddressPropertyBoolean02
                        addressItem_Create.PropertyBoolean02 = (chkPropertyBoolean02.IsChecked.Value);

                        // AddressPropertyDate01
                        addressItem_Create.PropertyDate01 = dpPropertyDate01.SelectedDate;

                        // AddressPropertyDate02
                        addressItem_Create.PropertyDate02 = dpPropertyDate02.SelectedDate;

                        // AddressPropertyNumber01
                        if (txtPropertyNumber01.Text != string.Empty) addressItem_Create.PropertyNumber01 = Convert.ToDouble(txtPropertyNumber01.Text);
                        else addressItem_Create.PropertyNumber01 = null;

                        // AddressPropertyNumber02
                        if (txtPropertyNumber02.Text != string.Empty) addressItem_Create.PropertyNumber02 = Convert.ToDouble(txtPropertyNumber02.Text);
                        else addressItem_Create.PropertyNumber02 = null;

                        // AddressPropertyText01
                        switch (GlobalConfiguration.InputModeAddressPropertyText01)
                        {
                            // Only the control matching the configured input mode is read. For any
                            // other mode, the property keeps the value the new AddressItem gave
                            // it.
                            case InputMode.TextBox:
                                addressItem_Create.PropertyText01 = txtPropertyText01.Text;
                                break;
                            case InputMode.DropDownList:
                                addressItem_Create.PropertyText01 = cboPropertyText01.SelectedValue.ToString();
                                break;
                        }

                        // AddressPropertyText02
                        switch (GlobalConfiguration.InputModeAddressPropertyText02)
                        {
                            case InputMode.TextBox:
                                addressItem_Create.PropertyText02 = txtPropertyText02.Text;
                                break;
                            case InputMode.DropDownList:
                                addressItem_Create.PropertyText02 = cboPropertyText02.SelectedValue.ToString();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Without DebugMode the user sees the generic invalid-input text; with it,
                        // the method name and the exception message are shown instead. Returning
                        // here skips the database call.
                        string errorMessage = Properties.Resources.MessageInputNotValid;
                        if (Configuration.LocalConfiguration.DebugMode)
                        {
                            errorMessage = "Fehler in Komponente '" + System.Reflection.MethodBase.GetCurrentMethod().Name + "()': " + ex.Message;
                        }
                        lblError.Content = errorMessage;
                        return;
                    }

                    ReturnValue returnValue_AddNewAddressStatus = AddressDB.AddNew( addressItem_Create );
                    if (returnValue_AddNewAddressStatus == ReturnValue.NoError)
                    {
                        // After a successful add, the window returns to Edit mode and reloads the
                        // grid. It selects the newest address ID, so the new entry is shown in the
                        // form.
                        WindowMode = WindowAddressMode.Edit;
                        dataGrid1_Init(AddressDB.GetLatestAddressID());
                    }
                    else
                    {
                        // The error text is looked up by name from the return value; for example,
                        // a ReturnValue member named X maps to the resource MessageX.
                        // ResourceManager.GetString returns null for a missing name, and the code
                        // then falls back to MessageUnexpectedError.
                        string errorMessage = Properties.Resources.ResourceManager.GetString("Message" + returnValue_AddNewAddressStatus.ToString());
                        if (string.IsNullOrEmpty(errorMessage)) errorMessage = Properties.Resources.MessageUnexpectedError;
                        lblError.Content = errorMessage;
                    }
                }
                else if (WindowMode == WindowAddressMode.Edit)
                {
                    // Edit mode changes the grid's own AddressItem in place, so the assignments
                    // below alter the object the grid shows before AddressDB.Update runs. A
                    // conversion that throws partway leaves the fields assigned before it changed
                    // on that object.
                    AddressItem addressItem_Update = (AddressItem)dataGrid1.SelectedItem;

                    try
                    {
                        addressItem_Update.Internal = (Definitions.Internal)cboInternal.SelectedValue;
                        addressItem_Update.Salutation = cboSalutation.SelectedValue.ToString();
                        addressItem_Update.LastName = txtLastName.Text;
                        addressItem_Update.FirstName = txtFirstName.Text;
                        addressItem_Update.ContactPerson = txtContactPerson.Text;
                        addressItem_Update.Street = txtStreet.Text;
                        addressItem_Update.District = txtDistrict.Text;
                        addressItem_Update.PostalCode = txtPostalCode.Text;
                        addressItem_Update.City = txtCity.Text;
                        addressItem_Update.Country = cboCountry.Text;
                        addressItem_Update.Phone1 = txtPhone1.Text;
                        addressItem_Update.Phone2 = txtPhone2.Text;
                        addressItem_Update.Fax = txtFax.Text;
                        addressItem_Update.Email = txtEMail.Text;
                        addressItem_Update.MatchCode = txtMatchCode.Text;
                        addressItem_Update.Remarks = txtRemarks.Text;

                        // AddressPropertyBoolean01
                        addressItem_Update.PropertyBoolean01 = (chkPropertyBoolean01.IsChecked.Value);

                        // AddressPropertyBoolean02
                        addressItem_Update.PropertyBoolean02 = (chkPropertyBoolean02.IsChecked.Value);

                        // AddressPropertyDate01
                        addressItem_Update.PropertyDate01 = dpPropertyDate01.SelectedDate;

                        // AddressPropertyDate02
                        addressItem_Update.PropertyDate02 = dpPropertyDate02.SelectedDate;

                        // AddressPropertyNumber01
                        if (txtPropertyNumber01.Text != string.Empty) addressItem_Update.PropertyNumber01 = Convert.ToDouble(txtPropertyNumber01.Text);
                        else addressItem_Update.PropertyNumber01 = null;

                        // AddressPropertyNumber02
                        if (txtPropertyNumber02.Text != string.Empty) addressItem_Update.PropertyNumber02 = Convert.ToDouble(txtPropertyNumber02.Text);
                        else addressItem_Update.PropertyNumber02 = null;

                        // AddressPropertyText01
                        switch (GlobalConfiguration.InputModeAddressPropertyText01)
                        {
                            // Same input-mode rule as in Add mode. For a mode other than these
                            // two, the existing value on the item is kept.
                            case InputMode.TextBox:
                                addressItem_Update.PropertyText01 = txtPropertyText01.Text;
                                break;
                            case InputMode.DropDownList:
                                addressItem_Update.PropertyText01 = cboPropertyText01.SelectedValue.ToString();
                                break;
                        }

                        // AddressPropertyText02
                        switch (GlobalConfiguration.InputModeAddressPropertyText02)
                        {
                            case InputMode.TextBox:
                                addressItem_Update.PropertyText02 = txtPropertyText02.Text;
                                break;
                            case InputMode.DropDownList:
                                addressItem_Update.PropertyText02 = cboPropertyText02.SelectedValue.ToString();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        string errorMessage = Properties.Resources.MessageInputNotValid;
                        if (Configuration.LocalConfiguration.DebugMode)
                        {
                            errorMessage = "Fehler in Komponente '" + System.Reflection.MethodBase.GetCurrentMethod().Name + "()': " + ex.Message;
                        }
                        lblError.Content = errorMessage;
                        return;
                    }

                    ReturnValue returnValue_UpdateAddressStatus = AddressDB.Update( addressItem_Update );
                    if (returnValue_UpdateAddressStatus == ReturnValue.NoError)
                    {
                        // The grid reloads and reselects the same address by its ID, which also
                        // clears lblError.
                        dataGrid1_Init(addressItem_Update.AddressID);
                    }
                    else
                    {
                        // Same resource lookup as for AddNew, with the same fallback message.
                        string errorMessage = Properties.Resources.ResourceManager.GetString("Message" + returnValue_UpdateAddressStatus.ToString());
                        if (string.IsNullOrEmpty(errorMessage)) errorMessage = Properties.Resources.MessageUnexpectedError;
                        lblError.Content = errorMessage;
                    }
                }
            }
        }

        #endregion // Event Handler (btnApply)

        #region Event Handler (btnCancel)

        /// <summary>
        /// Cancel steps back one level. It leaves Add mode when the grid has rows, otherwise clears
        /// a non-empty filter, and otherwise closes the window.
        /// </summary>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (WindowMode == WindowAddressMode.Add && dataGrid1.Items.Count > 0)
            {
                // Returns to Edit mode and discards what was typed for the new entry. The grid
                // keeps its loaded rows, and the form stays empty until a row is chosen.
                WindowMode = WindowAddressMode.Edit;
            }
            else if (BoxFilter_txtQuery.Text != string.Empty)
            {
                // Clearing the filter raises TextChanged, which reloads the grid, so the count
                // checked next is for the unfiltered list. With no rows at all the window closes;
                // otherwise it switches to Edit mode.
                BoxFilter_txtQuery.Text = string.Empty;
                if (dataGrid1.Items.Count == 0) Close();
                else WindowMode = WindowAddressMode.Edit;
            }
            else Close();
        }

        #endregion // Event Handler (btnCancel)

        #region Event Handler (btnCheckLocation)

        /// <summary>
        /// Geocodes the street, postal code and city as typed and compares the result with them,
        /// ignoring case. If all three match, an information message is shown; otherwise the user
        /// is asked whether to take over the returned values.
        /// </summary>
        private void btnCheckLocation_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                BingMapsInfo bingMapsInfoResult = BingMapsHelper.GetBingMapsInfoByAddress(this.txtStreet.Text, this.txtPostalCode.Text, this.txtCity.Text);

                if (string.Equals(bingMapsInfoResult.AddressLine, this.txtStreet.Text, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(bingMapsInfoResult.PostalCode, this.txtPostalCode.Text, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(bingMapsInfoResult.Locality, this.txtCity.Text, StringComparison.OrdinalIgnoreCase))
                {
                    TaskDialog.ShowInformation(Properties.Resources.MessageText115);
                }
                else if (TaskDialog.ShowQuestion(string.Format(Properties.Resources.MessageText116,
                                                               bingMapsInfoResult.AddressLine,
                                                               bingMapsInfoResult.PostalCode,
                                                               bingMapsInfoResult.Locality), "",
                                                 MessageBoxResult.Yes) == MessageBoxResult.Yes)
                {
                    // Only the three compared fields are overwritten; district and country stay as
                    // typed.
                    this.txtStreet.Text = bingMapsInfoResult.AddressLine;
                    this.txtPostalCode.Text = bingMapsInfoResult.PostalCode;
                    this.txtCity.Text = bingMapsInfoResult.Locality;
                }
            }
            catch (ArgumentException ex)
            {
                // The exception type chooses the message: ArgumentException, then
                // KeyNotFoundException, then any other exception. The general catch must stay
                // last, because C# rejects a catch clause that follows a more general one.
                TaskDialog.ShowError(Properties.Resources.MessageText111, string.Empty, ex, false);
            }
            catch (System.Collections.Generic.KeyNotFoundException ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText112, string.Empty, ex, false);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText113, Properties.Resources.MessageText114, ex, false);
            }
        }

        #endregion // Event Handler (btnCheckLocation)
    
        #region Event Handler (btnDelete)

        /// <summary>
        /// Deletes the selected address after a confirmation whose default answer is No.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = TaskDialog.ShowQuestion(Properties.Resources.MessageText028, string.Empty, MessageBoxResult.No);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                ReturnValue returnValue_DeleteAddressStatus = AddressDB.Delete((AddressItem)dataGrid1.SelectedItem);
                if (returnValue_DeleteAddressStatus == ReturnValue.NoError)
                {
                    // If no address matches the filter any more, the window switches to Add mode.
                    // Either way the grid reloads and selects the first row, if there is one.
                    if (AddressDB.GetItemsCount(BoxFilter_txtQuery.Text, false) == 0) WindowMode = WindowAddressMode.Add;
                    dataGrid1_Init(null);
                }
                else
                {
                    // Same resource-name lookup and fallback as in btnApply_Click.
                    string errorMessage = Properties.Resources.ResourceManager.GetString("Message" + returnValue_DeleteAddressStatus.ToString());
                    if (string.IsNullOrEmpty(errorMessage)) errorMessage = Properties.Resources.MessageUnexpectedError;
                    lblError.Content = errorMessage;
                }
            }
        }

        #endregion // Event Handler (btnDelete)

        #region Event Handler (btnNew)

        /// <summary>
        /// Switches the form to Add mode. The grid and filter stay locked until the entry is saved
        /// or Cancel is pressed.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            WindowMode = WindowAddressMode.Add;
        }

        #endregion // Event Handler (btnNew)

        #region Event Handler (btnPrintAddressLabelManualConfiguration)

        private void btnPrintAddressLabelManualConfiguration_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            AddressItem selectedItem = (AddressItem)dataGrid1.SelectedItem;

            // Fenster anzeigen.
            WindowAddressLabelManualConfiguration childWindow = new WindowAddressLabelManualConfiguration();
            childWindow.Owner = this;
            // The child window is prefilled with the label text that AddressDB builds for the
            // selected address ID. This window stays dimmed while the child is open.
            childWindow.LabelText = AddressDB.GetAddressLabelText(selectedItem.AddressID);
            ShowWindowAsDialog(childWindow);
        }

        #endregion // Event Handler (btnPrintAddressLabelManualConfiguration)

        #region Event Handler (btnShowInMap)

        private void btnShowInMap_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AddressItem selectedItem = (AddressItem)dataGrid1.SelectedItem;
                // Unlike the location check, the map uses the street, postal code and city stored
                // in the selected AddressItem, not the text boxes, so unsaved edits do not show on
                // the map.
                BingMapsInfo bingMapsInfo = BingMapsHelper.GetBingMapsInfoByAddress(selectedItem.Street, selectedItem.PostalCode, selectedItem.City);

                // Show WindowMap dialog
                WindowMap window = new WindowMap();
                window.Owner = this;
                window.BingMapsInfo = bingMapsInfo;
                ShowWindowAsDialog(window);
            }
            catch (ArgumentException ex)
            {
                // Same exception-to-message mapping as in btnCheckLocation_Click.
                TaskDialog.ShowError(Properties.Resources.MessageText111, string.Empty, ex, false);
            }
            catch (System.Collections.Generic.KeyNotFoundException ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText112, string.Empty, ex, false);
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Properties.Resources.MessageText113, Properties.Resources.MessageText114, ex, false);
            }
        }
        #endregion // Event Handler (btnShowInMap)
    
        #region Event Handler (cboCountry)

        /// <summary>
        /// Limits typing in the country combo to 255 characters by finding the text box part in its
        /// template. Nothing changes when the sender is not a ComboBox or the template has no such
        /// part.
        /// </summary>
        private void cboCountry_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox control = sender as ComboBox;
            if (control != null)
            {
                TextBox tb = control.Template.FindName("PART_EditableTextBox", control) as TextBox;
                if (tb != null)
                {
                    tb.MaxLength = 255;
                }
            }
        }

        #endregion // Event Handler (cboCountry)

        #region Event Handler (txtLastName)

        /// <summary>
        /// Every edit of the last name replaces the match code with it, including any change the
        /// user made to the match code before.
        /// </summary>
        private void txtLastName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            txtMatchCode.Text = txtLastName.Text;
        }

        #endregion // Event Handler (txtLastName)

        #region dataGrid1 Methods

        /// <summary>
        /// Loads up to GlobalConfiguration.ItemsMax addresses matching the filter text. It then
        /// selects the row whose ID equals SelectedValue, if given and present, or else the first
        /// row. The selection set here drives dataGrid1_SelectionChanged, which fills the form; the
        /// method also clears lblError and shows the row count in the status bar.
        /// </summary>
        private void dataGrid1_Init(int? SelectedValue)
        {
            try
            {
                // Lade Datengitter mit Adressdaten.
                dataGrid1.ItemsSource = AddressDB.GetItems(BoxFilter_txtQuery.Text, false, GlobalConfiguration.ItemsMax);

                // Setze Datengitter auf Eintrag.
                if (SelectedValue.HasValue)
                {
                    int index = -1;
                    for (int i = 0; i < dataGrid1.Items.Count; i++)
                    {
                        // IDs are compared as strings, so an ID of 42 matches the text "42"
                        // produced by SelectedValue.ToString().
                        if (((Definitions.IBasicItem)dataGrid1.Items[i]).ID == SelectedValue.ToString())
                        {
                            index = i;
                            break;
                        }
                    }
                    // If the ID is not among the loaded rows, for example because the filter or
                    // the ItemsMax limit excludes it, nothing is selected here and the fallback
                    // below picks the first row.
                    if (index != -1)
                    {
                        dataGrid1.SelectedValue = SelectedValue.Value;
                        dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
                    }
                }

                // Setze Cursor.
                if ((dataGrid1.HasItems) && (dataGrid1.SelectedIndex == -1))
                {
                    // UpdateLayout makes the grid lay out its rows before ScrollIntoView brings
                    // the first one into view.
                    dataGrid1.SelectedIndex = 0;
                    dataGrid1.UpdateLayout();
                    dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
                }

                // Setze Fehleranzeige zurück.
                lblError.Content = string.Empty;

                // Update Statusbar Content
                statusBarItem1.Content = "Einträge: " + dataGrid1.Items.Count.ToString();
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, ex);
            }
        }

        #endregion // dataGrid1 Methods

        #region Common Methods

        /// <summary>
        /// Shows a window modally while this window is dimmed to 25% opacity, then restores full
        /// opacity and returns the dialog result. If ShowDialog throws, opacity is still restored,
        /// null is returned and the exception is not passed on.
        /// </summary>
        private bool? ShowWindowAsDialog(Window window)
        {
            bool? result = null;
            try
            {
                this.Opacity = 0.25;
                result = window.ShowDialog();
                this.Opacity = 1;
            }
            catch
            {
                this.Opacity = 1;
            }
            return result;
        }

        #endregion // Common Methods
    }
}
