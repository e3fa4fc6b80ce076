/*
 * One window serves several settings pages. Setting WindowMode picks a panel, shows only that
 * panel, and fills its input controls from static properties of LocalConfiguration or
 * GlobalConfiguration; each control's Tag names the property. The license-key page is filled
 * directly instead. OK first converts every input, assigns them only if all of them converted, and
 * then saves; if the save fails, the stored settings are reloaded. After a successful save the
 * window restarts the application, closes with DialogResult, or asks whether to restart, depending
 * on the mode and on whether a parent mail list exists. Panels are filled only once WindowMode is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Postbook.Configuration;

namespace Postbook
{
    /// <summary>
    /// Interaction logic for WindowSettings.xaml
    /// </summary>
    public partial class WindowSettings : Window
    {
        /// <summary>
        /// When null, the window stands in for the main window, and a successful OK restarts the
        /// application.
        /// </summary>
        private WindowMailList parentWindow;
        private WindowSettingsMode windowMode;
        /// <summary>
        /// Panel of the current mode. OK reads its inputs from this panel, and it stays null until
        /// WindowMode is set.
        /// </summary>
        private Panel activePanel;

        public WindowSettingsMode WindowMode
        {
            get { return windowMode; }
            set
            {
                windowMode = value;

                switch (value)
                {
                    case WindowSettingsMode.LocalSettings:
                        lblWindowTitle.Content = "Lokale Einstellungen";
                        activePanel = panelLocalSettings;
                        break;
                    case WindowSettingsMode.GlobalSettings:
                        lblWindowTitle.Content = "Globale Einstellungen";
                        activePanel = panelGlobalSettings;
                        break;
                    case WindowSettingsMode.GlobalSettingsProperty:
                        lblWindowTitle.Content = "Globale Einstellungen - Eigenschaften";
                        activePanel = panelGlobalSettingsProperty;
                        break;
                    case WindowSettingsMode.GlobalSettingsTitle:
                        lblWindowTitle.Content = "Globale Einstellungen - Bezeichnungen";
                        activePanel = panelGlobalSettingsTitle;
                        break;
                    case WindowSettingsMode.GlobalSettingsAdditionalResource:
                        lblWindowTitle.Content = "Globale Einstellungen - Zusatzangaben";
                        activePanel = panelGlobalSettingsAdditionalResource;
                        break;
                    case WindowSettingsMode.LicenseKey:
                        lblWindowTitle.Content = "Lizenzschlüssel ändern";
                        activePanel = panelLicenseKey;
                        break;
                }

                // Every listed panel except the active one is hidden.
                foreach (Panel panel in new Panel[] { panelLocalSettings, panelGlobalSettings, panelGlobalSettingsProperty, panelGlobalSettingsTitle, panelGlobalSettingsAdditionalResource, panelLicenseKey })
                {
                    panel.Visibility = Common.GetVisibility(panel == activePanel, true);
                }

                try
                {
                    // The license-key page has no tagged fields, so its two controls are filled
                    // directly from the local configuration.
                    if (value == WindowSettingsMode.LicenseKey)
                    {
                        lblClient.Content = "Mandant: " + LocalConfiguration.Title;
                        txtLicenseKey.Text = LocalConfiguration.LicenseKey;
                    }
                    else
                    {
                        foreach (FrameworkElement control in GetFields(activePanel))
                        {
                            // GetValue(null, null) reads a static property. A Tag that names no
                            // property gives a null PropertyInfo, so this call throws and the
                            // error dialog below reports it.
                            object fieldValue = GetProperty(control).GetValue(null, null);

                            // A CheckBox takes the value as bool. A ComboBox selects the item
                            // whose string Tag equals the value's ToString, which for an enum is
                            // its member name; nothing is selected if none matches. Any other
                            // control is taken to be a TextBox and gets the value as text, with
                            // null becoming an empty string.
                            if (control is CheckBox)
                            {
                                ((CheckBox)control).IsChecked = (bool)fieldValue;
                            }
                            else if (control is ComboBox)
                            {
                                ((ComboBox)control).SelectedItem = ((ComboBox)control).Items.Cast<ComboBoxItem>().FirstOrDefault(item => (string)item.Tag == fieldValue.ToString());
                            }
                            else
                            {
                                ((TextBox)control).Text = Convert.ToString(fieldValue);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
                }
            }
        }

        #region Windows Events
        public WindowSettings(WindowMailList ParentWindow)
        {
            InitializeComponent();

            this.parentWindow = ParentWindow;

            try
            {
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.DefaultZoomLevel != null)
                    {
                        // The zoom setting is a percentage; 80 gives a scale of 0.8.
                        this.ScaleFactor = (float)UserConfiguration.DefaultZoomLevel / 100f;
                    }
                }

                this.Title = Common.GetWindowTitle();
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves keyboard focus to the next focusable element, so typing can start in the
                // window right away.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Resizes the window by the ratio of new to old scale before the transform changes: a
        /// width of 500 at scale 1.0 becomes 550 at 1.1.
        /// </summary>
        private double ScaleFactor
        {
            get { return gridScaleTransform.ScaleX; }
            set
            {
                this.Width = this.Width / gridScaleTransform.ScaleX * value;
                this.Height = this.Height / gridScaleTransform.ScaleY * value;

                gridScaleTransform.ScaleX = value;
                gridScaleTransform.ScaleY = value;
            }
        }

        /// <summary>
        /// Eingabefelder des Panels: ihr Tag nennt die Eigenschaft in LocalConfiguration bzw. GlobalConfiguration
        /// </summary>
        private static IEnumerable<FrameworkElement> GetFields(Panel panel)
        {
            // The walk is depth-first in child order, and the returned order is also the order in
            // which OK converts the fields. A nested panel is always searched rather than
            // returned, even if it has a Tag.
            foreach (FrameworkElement element in panel.Children)
            {
                if (element is Panel)
                {
                    foreach (FrameworkElement control in GetFields((Panel)element))
                    {
                        yield return control;
                    }
                }
                else if (element.Tag is string)
                {
                    yield return element;
                }
            }
        }

        private PropertyInfo GetProperty(FrameworkElement control)
        {
            // Every mode except LocalSettings resolves names against GlobalConfiguration. The
            // lookup matches the exact public property name and returns null if there is none.
            Type configuration = (this.WindowMode == WindowSettingsMode.LocalSettings) ? typeof(LocalConfiguration) : typeof(GlobalConfiguration);
            return configuration.GetProperty((string)control.Tag);
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.Delta > 0 && this.ScaleFactor < 2)
                {
                    this.ScaleFactor += 0.1;
                }
                else if (args.Delta < 0 && this.ScaleFactor > 0.5)
                {
                    this.ScaleFactor -= 0.1;
                }
            }
        }
        #endregion

        #region Events
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // The license key is kept in the local configuration, so that page is saved and
            // restored like the local settings.
            bool isLocal = (this.WindowMode == WindowSettingsMode.LocalSettings || this.WindowMode == WindowSettingsMode.LicenseKey);

            try
            {
                if (this.WindowMode == WindowSettingsMode.LicenseKey)
                {
                    // Ein Schlüssel, den die Lizenzprüfung ablehnt, wird nicht gespeichert
                    if (!Common.IsValidLicenseKey(ApplicationInfo.LicenseLevel, this.txtLicenseKey.Text.Trim()))
                    {
                        // Returning here leaves the window open with the stored key unchanged.
                        TaskDialog.ShowError("Der eingegebene Lizenzschlüssel ist ungültig.");
                        return;
                    }

                    // The trimmed key is stored, which is the same text the check above accepted.
                    LocalConfiguration.LicenseKey = this.txtLicenseKey.Text.Trim();
                }
                else
                {
                    // Erst alle Eingaben umwandeln, dann übernehmen
                    Dictionary<PropertyInfo, object> fieldValues = new Dictionary<PropertyInfo, object>();
                    // Any failed conversion jumps to the catch before a single property is
                    // written, so one bad entry leaves the whole configuration as it was. Two
                    // controls with the same Tag also end up there, because Dictionary.Add throws
                    // on a duplicate key.
                    try
                    {
                        foreach (FrameworkElement control in GetFields(this.activePanel))
                        {
                            PropertyInfo property = GetProperty(control);

                            if (control is CheckBox)
                            {
                                // An indeterminate CheckBox, where IsChecked is null, is saved as
                                // false.
                                fieldValues.Add(property, ((CheckBox)control).IsChecked == true);
                            }
                            else if (control is ComboBox)
                            {
                                // The selected item's Tag is parsed as a member of the property's
                                // enum type. With no item selected, the cast chain throws and the
                                // input is reported as invalid.
                                fieldValues.Add(property, Enum.Parse(property.PropertyType, (string)((ComboBoxItem)((ComboBox)control).SelectedItem).Tag));
                            }
                            else
                            {
                                string text = ((TextBox)control).Text;
                                // For a nullable property, blank text stores null; otherwise the
                                // text is converted to the underlying type using the current
                                // culture. For an int? field, "" gives null, "15" gives 15, and
                                // "abc" throws and aborts. For a plain int field, blank text also
                                // aborts.
                                Type underlyingType = Nullable.GetUnderlyingType(property.PropertyType);

                                if (underlyingType != null && text.Trim() == string.Empty)
                                {
                                    fieldValues.Add(property, null);
                                }
                                else
                                {
                                    fieldValues.Add(property, Convert.ChangeType(text, underlyingType ?? property.PropertyType));
                                }
                            }
                        }
                    }
                    catch
                    {
                        TaskDialog.ShowError(Properties.Resources.MessageInputNotValid);
                        return;
                    }

                    foreach (KeyValuePair<PropertyInfo, object> fieldValue in fieldValues)
                    {
                        fieldValue.Key.SetValue(null, fieldValue.Value, null);
                    }
                }

                // Update returns false when the values cannot be stored. Which configuration is
                // saved depends on the mode.
                if (!(isLocal ? LocalConfiguration.Update() : GlobalConfiguration.Update(ApplicationInfo.LicenseLevel)))
                {
                    // Gespeicherten Stand wiederherstellen
                    if (isLocal)
                    {
                        // Reopening from the file discards the values assigned above, so the
                        // settings in memory match the stored ones again.
                        LocalConfiguration.Open(LocalConfiguration.FileName);
                    }
                    else
                    {
                        GlobalConfiguration.Open(ApplicationInfo.LicenseLevel);
                    }

                    TaskDialog.ShowError("Die Einstellungen konnten nicht gespeichert werden.", "Bitte prüfen Sie die Eingaben (Pflichtfelder und Wertebereiche).");
                    return;
                }

                if (this.parentWindow == null)
                {
                    // Das Fenster steht anstelle des Hauptfensters (Start, Lizenzierung): mit den neuen Einstellungen neu starten
                    Common.Restart();
                }
                else if (this.WindowMode == WindowSettingsMode.LicenseKey)
                {
                    // A changed key with a parent window only refreshes that window's title and
                    // closes this one, without a restart.
                    this.parentWindow.Title = Common.GetWindowTitle();
                    this.DialogResult = true;
                }
                else
                {
                    // Local settings always lead to a restart. Global ones ask first, with Yes as
                    // the default answer.
                    bool restart = (this.WindowMode == WindowSettingsMode.LocalSettings);
                    if (restart)
                    {
                        TaskDialog.ShowInformation("Die Anwendung wird neu gestartet, damit die lokalen Einstellungen wirksam werden.");
                    }
                    else
                    {
                        restart = TaskDialog.ShowQuestion("Die Änderungen werden nach einem Neustart der Anwendung vollständig wirksam. Soll die Anwendung jetzt neu gestartet werden?", string.Empty, MessageBoxResult.Yes) == MessageBoxResult.Yes;
                    }

                    if (restart)
                    {
                        // Only global pages reach this branch with isLocal false, so the mail list
                        // saves its status on close for global changes and not for local ones.
                        this.parentWindow.HideMessageOnClosing = true;
                        this.parentWindow.SaveStatusOnClosed = !isLocal;

                        Common.Restart();
                    }
                    else
                    {
                        // Setting DialogResult closes the window when it was opened with
                        // ShowDialog.
                        this.DialogResult = true;
                    }
                }
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Properties are written only in the OK handler, so closing here keeps every stored
            // setting unchanged.
            this.Close();
        }
        #endregion
    }
}
