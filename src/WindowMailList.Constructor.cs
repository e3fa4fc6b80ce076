/*
 * Builds the main mail list window from configuration. Window size, position, zoom and the grid's
 * column layout come from the per-user settings when the program works per person and those
 * settings are present, otherwise from local settings, otherwise from defaults. After that it
 * creates a CommandBinding for every menu command and gives some commands keyboard gestures. It
 * then sets each menu, toolbar, filter box, grid and status bar element to match the configured
 * titles, feature switches and user rights. WindowMode is set near the end, once the column
 * information and the filter controls are ready. Any exception thrown after InitializeComponent is
 * caught and shown in an error dialog, so the window is still built.
 */
using System;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Win32;
using Postbook.Configuration;
using Postbook.Definitions;

namespace Postbook
{
	public partial class WindowMailList
	{
		#region Methoden - Konstruktor

		#region Private Felder

		/// <summary>
		/// Both flags start as true and the constructor neither reads nor changes them, so any
		/// member that checks them sees true until it is cleared there.
		/// </summary>
		private bool saveStatusOnClosed = true;
		private bool refreshOnChange = true;

		#endregion

		///  <summary>
		///  Konstruktor
		///  </summary>
		public WindowMailList()
		{
			// Version 6.1 is Windows 7. Only there, the window itself handles
			// MenuItem.SubmenuOpenedEvent, so a submenu opening anywhere below the window bubbles
			// up to BugfixingSeparators_OnSubMenuOpened. Because the handler sits on the window
			// and not on single items, it also covers menu items created later by
			// InitializeComponent.
			if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1) {
				AddHandler(MenuItem.SubmenuOpenedEvent, new RoutedEventHandler(BugfixingSeparators_OnSubMenuOpened));
			}

			// InitializeComponent creates every named element used below (menu1_*, toolBar1_*,
			// BoxFilter_*, dataGrid1*, statusBar1_*). Touching one of them before this call would
			// hit a null field. The call sits outside the try block, so a failure while loading
			// the markup goes to the caller and is not turned into an error dialog.
			InitializeComponent();

			// If any step below throws, the rest of the setup is skipped. Everything set before
			// the failure stays in place, and the window is still returned with the remaining
			// controls left as the markup defined them.
			try {	// Fehlerbehandlung
                #region Fenstergröße und -position

                // Fenstergröße und -position festlegen
                if (GlobalConfiguration.ReferToPerson && UserConfiguration.MailListWidth != null && UserConfiguration.MailListHeight != null && UserConfiguration.MailListLeft != null && UserConfiguration.MailListTop != null) {
					// The stored geometry is used only when all four values (width, height, left,
					// top) are present. If even one is null, for example the user record has a
					// width but no top, the user branch is skipped as a whole and the local values
					// are tried. WindowState is forced to Normal so the size applies to a restored
					// window. WindowStartupLocation must be Manual, or WPF would ignore Left and
					// Top when placing the window.
					WindowState           = WindowState.Normal;
					WindowStartupLocation = WindowStartupLocation.Manual;
					Width                  = UserConfiguration.MailListWidth.Value;
					Height                 = UserConfiguration.MailListHeight.Value;
					Left                  = UserConfiguration.MailListLeft.Value;
					Top                    = UserConfiguration.MailListTop.Value;

				} else if (LocalConfiguration.MailListWidth != null && LocalConfiguration.MailListHeight != null && LocalConfiguration.MailListLeft != null && LocalConfiguration.MailListTop != null) {
					// This branch also runs in per-person mode when the user's geometry is
					// incomplete. If the local values are incomplete too, neither branch runs and
					// the size and position come from the markup.
					WindowState           = WindowState.Normal;
					WindowStartupLocation = WindowStartupLocation.Manual;
                    Width                 = LocalConfiguration.MailListWidth.Value;
					Height                 = LocalConfiguration.MailListHeight.Value;
					Left                  = LocalConfiguration.MailListLeft.Value;
					Top                    = LocalConfiguration.MailListTop.Value;
				}

				#endregion
                #region Zoomstufe

                // Zoomstufe festlegen
                if (GlobalConfiguration.ReferToPerson && UserConfiguration.DefaultZoomLevel != null) {
					// The stored zoom level is a percentage and becomes a scale factor: 125 gives
					// 1.25 and 80 gives 0.8. There is no local fallback. Without a per-person
					// setting, ScaleFactor keeps whatever value it already has.
					ScaleFactor = (float) UserConfiguration.DefaultZoomLevel.Value / 100f;
				}

				#endregion

				#region Fenstertitel

				// Fenstertitel festlegen
				Title = Common.GetWindowTitle();

				#endregion

                #region Spalteninformationen

                // Spalteninformationen ermitteln
                if (GlobalConfiguration.ReferToPerson && UserConfiguration.MailListColumnInfosInbox != null) {
					// Inbox columns are chosen in order of precedence: per-user settings (only in
					// per-person mode), then local settings, then the built-in defaults for
					// WindowMailListMode.Inbox. A non-null value always wins, so an empty stored
					// list would be used as it is.
					dataGrid1_columnInfosInbox = UserConfiguration.MailListColumnInfosInbox;
				} else if (LocalConfiguration.MailListColumnInfosInbox != null) {
				    dataGrid1_columnInfosInbox = LocalConfiguration.MailListColumnInfosInbox;
				} else {
				    dataGrid1_columnInfosInbox = dataGrid1_GetDefaultColumnInfos(WindowMailListMode.Inbox);
				}

				// Sent-mail columns use the same three-step precedence as the inbox, but on their
				// own. One mode can come from user settings while the other falls back to local
				// settings or defaults.
				if (GlobalConfiguration.ReferToPerson && UserConfiguration.MailListColumnInfosSent != null) {
				    dataGrid1_columnInfosSent = UserConfiguration.MailListColumnInfosSent;
				} else if (LocalConfiguration.MailListColumnInfosSent != null) {
				    dataGrid1_columnInfosSent = LocalConfiguration.MailListColumnInfosSent;
				} else {
				    dataGrid1_columnInfosSent = dataGrid1_GetDefaultColumnInfos(WindowMailListMode.Sent);
				}

				#endregion

				#region Befehlsbindungen registrieren

				#region Menü -> Datei - Posteingang

				new CommandBinding(routedCommandFileInbox, mnuFileInbox_Executed, mnuFileInbox_CanExecute);
				routedCommandFileInbox.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control));

				#endregion

				#region Menü -> Datei - Postausgang

				// Ctrl+S switches to the sent-mail view, so it is not available as a save shortcut
				// anywhere in this window.
				new CommandBinding(routedCommandFileSent, mnuFileSent_Executed, mnuFileSent_CanExecute);
				routedCommandFileSent.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control));

				#endregion

				#region Menü -> Datei - Liste drucken/exportieren

				// Ctrl+P is bound to printing and exporting the current list, whichever mode is
				// shown.
				new CommandBinding(routedCommandFilePrintExport, mnuFilePrintExport_Executed, mnuFilePrintExport_CanExecute);
				routedCommandFilePrintExport.InputGestures.Add(new KeyGesture(Key.P, ModifierKeys.Control));

				#endregion

				#region Menü -> Datei - Statusbericht Posteingang/Postausgang

				// The inbox/sent status report has no gesture and can only be reached through its
				// menu entry.
				new CommandBinding(routedCommandFileInboxSentStatus, mnuFileInboxSentStatus_Executed, mnuFileInboxSentStatus_CanExecute);

				#endregion

				#region Menü -> Datei - Beenden

				// Ctrl+Q triggers the quit command. Whether quitting is allowed depends on
				// mnuFileQuit_CanExecute.
				new CommandBinding(routedCommandFileQuit, mnuFileQuit_Executed, mnuFileQuit_CanExecute);
				routedCommandFileQuit.InputGestures.Add(new KeyGesture(Key.Q, ModifierKeys.Control));

				#endregion

				#region Menü -> Posteingang - Hinzufügen - Extern

				// F7 and F8, set just below, add external and internal inbox items. The sent-mail
				// counterparts use F10 and F11, so the two add sets do not share keys.
				new CommandBinding(routedCommandInboxAddExternal, mnuInboxAddExternal_Executed, mnuInboxAddExternal_CanExecute);
				routedCommandInboxAddExternal.InputGestures.Add(new KeyGesture(Key.F7));

				#endregion

				#region Menü -> Posteingang - Hinzufügen - Intern

				// F8 is the internal add for the inbox, next to F7 for the external add.
				new CommandBinding(routedCommandInboxAddInternal, mnuInboxAddInternal_Executed, mnuInboxAddInternal_CanExecute);
				routedCommandInboxAddInternal.InputGestures.Add(new KeyGesture(Key.F8));

				#endregion

				#region Menü -> Posteingang - Weiterleiten

				// The redirect, edit, view, delete, duplicate, corresponding, documents and notes
				// commands that follow have no gestures. Whether they can run is decided only by
				// their CanExecute handlers.
				new CommandBinding(routedCommandInboxRedirect, mnuInboxRedirect_Executed, mnuInboxRedirect_CanExecute);

				#endregion

				#region Menü -> Posteingang - Bearbeiten

				new CommandBinding(routedCommandInboxEdit, mnuInboxEdit_Executed, mnuInboxEdit_CanExecute);

				#endregion

				#region Menü -> Posteingang - Anzeigen

				new CommandBinding(routedCommandInboxView, mnuInboxView_Executed, mnuInboxView_CanExecute);

				#endregion

				#region Menü -> Posteingang - Löschen

				new CommandBinding(routedCommandInboxDelete, mnuInboxDelete_Executed, mnuInboxDelete_CanExecute);

				#endregion

				#region Menü -> Posteingang - Duplikat hinzufügen

				new CommandBinding(routedCommandInboxAddDuplicate, mnuInboxAddDuplicate_Executed, mnuInboxAddDuplicate_CanExecute);

				#endregion

				#region Menü -> Posteingang - Zugehörigen Postausgang hinzufügen

				new CommandBinding(routedCommandInboxAddCorresponding, mnuInboxAddCorresponding_Executed, mnuInboxAddCorresponding_CanExecute);

				#endregion

				#region Menü -> Posteingang - Dokumente

				new CommandBinding(routedCommandInboxDocuments, mnuInboxDocuments_Executed, mnuInboxDocuments_CanExecute);

				#endregion

				#region Menü -> Posteingang - Notizen

				new CommandBinding(routedCommandInboxNotes, mnuInboxNotes_Executed, mnuInboxNotes_CanExecute);

				#endregion

				#region Menü -> Posteingang - Eingangsetikett drucken - Mit Standardeinstellungen

				// F9 prints the receipt label with the default settings. The manual variant just
				// below has no gesture, because it needs user input.
				new CommandBinding(routedCommandInboxPrintReceiptLabelDefaultConfiguration, mnuInboxPrintReceiptLabelDefaultConfiguration_Executed, mnuInboxPrintReceiptLabelDefaultConfiguration_CanExecute);
				routedCommandInboxPrintReceiptLabelDefaultConfiguration.InputGestures.Add(new KeyGesture(Key.F9));

				#endregion

				#region Menü -> Posteingang - Eingangsetikett drucken - Manuell

				// The manual receipt label command has no shortcut and is reached only through the
				// menu.
				new CommandBinding(routedCommandInboxPrintReceiptLabelManualConfiguration, mnuInboxPrintReceiptLabelManualConfiguration_Executed, mnuInboxPrintReceiptLabelManualConfiguration_CanExecute);

				#endregion

				#region Menü -> Posteingang - Spalten - Spalten zurücksetzen

				new CommandBinding(routedCommandInboxColumnsReset, mnuInboxColumnsReset_Executed, mnuInboxColumnsReset_CanExecute);

				#endregion

				#region Menü -> Posteingang - AutoArchivierung

				// Auto-archiving has three separate commands, one each for the inbox, sent and
				// Extras menus, each with its own handlers.
				new CommandBinding(routedCommandInboxAutoArchiving, mnuInboxAutoArchiving_Executed, mnuInboxAutoArchiving_CanExecute);

				#endregion

				#region Menü -> Posteingang - Berichtigung - In Postausgang konvertieren

				new CommandBinding(routedCommandInboxConvertToSent, mnuInboxConvertToSent_Executed, mnuInboxConvertToSent_CanExecute);

				#endregion

				#region Menü -> Posteingang - Berichtigung - Postboten ändern

				new CommandBinding(routedCommandInboxChangePostman, mnuInboxChangePostman_Executed, mnuInboxChangePostman_CanExecute);

				#endregion

				#region Menü -> Postausgang - Hinzufügen - Extern

				// F10 to F12 are the three ways to add sent mail: external, internal and from a
				// preset.
				new CommandBinding(routedCommandSentAddExternal, mnuSentAddExternal_Executed, mnuSentAddExternal_CanExecute);
				routedCommandSentAddExternal.InputGestures.Add(new KeyGesture(Key.F10));

				#endregion

				#region Menü -> Postausgang - Hinzufügen - Intern

				new CommandBinding(routedCommandSentAddInternal, mnuSentAddInternal_Executed, mnuSentAddInternal_CanExecute);
				routedCommandSentAddInternal.InputGestures.Add(new KeyGesture(Key.F11));

				#endregion

				#region Menü -> Postausgang - Hinzufügen - Aus Vorlage

				// F12 adds sent mail from a preset and is the last function key used for adding.
				new CommandBinding(routedCommandSentAddPreset, mnuSentAddPreset_Executed, mnuSentAddPreset_CanExecute);
				routedCommandSentAddPreset.InputGestures.Add(new KeyGesture(Key.F12));

				#endregion

				#region Menü -> Postausgang - Weiterleiten

				new CommandBinding(routedCommandSentRedirect, mnuSentRedirect_Executed, mnuSentRedirect_CanExecute);

				#endregion

				#region Menü -> Postausgang - Bearbeiten

				new CommandBinding(routedCommandSentEdit, mnuSentEdit_Executed, mnuSentEdit_CanExecute);

				#endregion

				#region Menü -> Postausgang - Anzeigen

				new CommandBinding(routedCommandSentView, mnuSentView_Executed, mnuSentView_CanExecute);

				#endregion

				#region Menü -> Postausgang - Löschen

				new CommandBinding(routedCommandSentDelete, mnuSentDelete_Executed, mnuSentDelete_CanExecute);

				#endregion

				#region Menü -> Postausgang - Duplikat hinzufügen

				new CommandBinding(routedCommandSentAddDuplicate, mnuSentAddDuplicate_Executed, mnuSentAddDuplicate_CanExecute);

				#endregion

				#region Menü -> Postausgang - Zugehörigen Posteingang hinzufügen

				new CommandBinding(routedCommandSentAddCorresponding, mnuSentAddCorresponding_Executed, mnuSentAddCorresponding_CanExecute);

				#endregion

				#region Menü -> Postausgang - Dokumente

				new CommandBinding(routedCommandSentDocuments, mnuSentDocuments_Executed, mnuSentDocuments_CanExecute);

				#endregion

				#region Menü -> Postausgang - Notizen

				new CommandBinding(routedCommandSentNotes, mnuSentNotes_Executed, mnuSentNotes_CanExecute);

				#endregion

				#region Menü -> Postausgang - Adressetikett drucken - Mit Standardeinstellungen

				// Address labels for sent mail come in three variants: default settings, manual,
				// and the L7163 sheet. None of them has a gesture.
				new CommandBinding(routedCommandSentPrintAddressLabelDefaultConfiguration, mnuSentPrintAddressLabelDefaultConfiguration_Executed, mnuSentPrintAddressLabelDefaultConfiguration_CanExecute);

				#endregion

				#region Menü -> Postausgang - Adressetikett drucken - Manuell

				new CommandBinding(routedCommandSentPrintAddressLabelManualConfiguration, mnuSentPrintAddressLabelManualConfiguration_Executed, mnuSentPrintAddressLabelManualConfiguration_CanExecute);

				#endregion

				#region Menü -> Postausgang - Adressetikett drucken - Etikettenbogen L7163

				// The L7163 sheet command for sent mail is separate from the Extras command of the
				// same name bound further down. Each has its own pair of handlers.
				new CommandBinding(routedCommandSentPrintAddressLabelL7163, mnuSentPrintAddressLabelL7163_Executed, mnuSentPrintAddressLabelL7163_CanExecute);

				#endregion

				#region Menü -> Postausgang - Spalten - Spalten zurücksetzen

				new CommandBinding(routedCommandSentColumnsReset, mnuSentColumnsReset_Executed, mnuSentColumnsReset_CanExecute);

				#endregion

				#region Menü -> Postausgang - AutoArchivierung

				new CommandBinding(routedCommandSentAutoArchiving, mnuSentAutoArchiving_Executed, mnuSentAutoArchiving_CanExecute);

				#endregion

				#region Menü -> Postausgang - Berichtigung - In Posteingang konvertieren

				new CommandBinding(routedCommandSentConvertToInbox, mnuSentConvertToInbox_Executed, mnuSentConvertToInbox_CanExecute);

				#endregion

				#region Menü -> Postausgang - Berichtigung - Postboten ändern

				new CommandBinding(routedCommandSentChangePostman, mnuSentChangePostman_Executed, mnuSentChangePostman_CanExecute);

				#endregion

				#region Menü -> Filter - Aktualisieren

				// F5 refreshes with the current filter and F6 resets it. Together with F7 to F12,
				// almost all function keys in this window are taken.
				new CommandBinding(routedCommandFilterRefresh, mnuFilterRefresh_Executed, mnuFilterRefresh_CanExecute);
				routedCommandFilterRefresh.InputGestures.Add(new KeyGesture(Key.F5));

				#endregion

				#region Menü -> Filter - Zurücksetzen

				// F6 resets the filter. Its CanExecute handler decides whether a reset is possible
				// at any given moment.
				new CommandBinding(routedCommandFilterReset, mnuFilterReset_Executed, mnuFilterReset_CanExecute);
				routedCommandFilterReset.InputGestures.Add(new KeyGesture(Key.F6));

				#endregion

				#region Menü -> Extras - Adressetikett drucken - Etikettenbogen L7163

				// The Extras menu has its own address label commands that do not depend on the
				// selected sent-mail row, unlike the sent-menu commands above.
				new CommandBinding(routedCommandExtrasPrintAddressLabelL7163, mnuExtrasPrintAddressLabelL7163_Executed, mnuExtrasPrintAddressLabelL7163_CanExecute);

				#endregion

				#region Menü -> Extras - Adressetikett drucken - Manuell

				new CommandBinding(routedCommandExtrasPrintAddressLabelManualConfiguration, mnuExtrasPrintAddressLabelManualConfiguration_Executed, mnuExtrasPrintAddressLabelManualConfiguration_CanExecute);

				#endregion

				#region Menü -> Extras - AutoArchivierung

				new CommandBinding(routedCommandExtrasAutoArchiving, mnuExtrasAutoArchiving_Executed, mnuExtrasAutoArchiving_CanExecute);

				#endregion

				#region Menü -> Extras - Adressen

				// Ctrl+F opens the address management and not a search, so a maintainer adding a
				// find shortcut must choose another key.
				new CommandBinding(routedCommandExtrasAddresses, mnuExtrasAddresses_Executed, mnuExtrasAddresses_CanExecute);
				routedCommandExtrasAddresses.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));

				#endregion

				#region Menü -> Extras - Portokasse - Statusbericht Portokasse

				new CommandBinding(routedCommandExtrasPostageCashStatus, mnuExtrasPostageCashStatus_Executed, mnuExtrasPostageCashStatus_CanExecute);

				#endregion

				#region Menü -> Extras - Portokasse - Portokasse aufladen

				new CommandBinding(routedCommandExtrasPostageCashCharge, mnuExtrasPostageCashCharge_Executed, mnuExtrasPostageCashCharge_CanExecute);

				#endregion

				#region Menü -> Extras - Zusätzliche Ressourcen - Ressource 1

				// The five additional resource commands are bound here no matter what the
				// configuration says. Their menu entries are shown or hidden later, from the
				// EnableAdditionalResource flags.
				new CommandBinding(routedCommandExtrasAdditionalResource01, mnuExtrasAdditionalResource01_Executed, mnuExtrasAdditionalResource01_CanExecute);

				#endregion

				#region Menü -> Extras - Zusätzliche Ressourcen - Ressource 2

				new CommandBinding(routedCommandExtrasAdditionalResource02, mnuExtrasAdditionalResource02_Executed, mnuExtrasAdditionalResource02_CanExecute);

				#endregion

				#region Menü -> Extras - Zusätzliche Ressourcen - Ressource 3

				new CommandBinding(routedCommandExtrasAdditionalResource03, mnuExtrasAdditionalResource03_Executed, mnuExtrasAdditionalResource03_CanExecute);

				#endregion

				#region Menü -> Extras - Zusätzliche Ressourcen - Ressource 4

				new CommandBinding(routedCommandExtrasAdditionalResource04, mnuExtrasAdditionalResource04_Executed, mnuExtrasAdditionalResource04_CanExecute);

				#endregion

				#region Menü -> Extras - Zusätzliche Ressourcen - Ressource 5

				new CommandBinding(routedCommandExtrasAdditionalResource05, mnuExtrasAdditionalResource05_Executed, mnuExtrasAdditionalResource05_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Adressen - Exportieren

				// The address export and import commands are always bound. Access is limited
				// through the parent menu menu1_settingsAddresses further down.
				new CommandBinding(routedCommandSettingsAddressesExport, mnuSettingsAddressesExport_Executed, mnuSettingsAddressesExport_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Adressen - Importieren (ergänzend)

				new CommandBinding(routedCommandSettingsAddressesImportIncremental, mnuSettingsAddressesImportIncremental_Executed, mnuSettingsAddressesImportIncremental_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Adressen - Importieren (vollständig)

				new CommandBinding(routedCommandSettingsAddressesImportFull, mnuSettingsAddressesImportFull_Executed, mnuSettingsAddressesImportFull_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Kategorien

				// Ctrl+K, Ctrl+M, Ctrl+E, Ctrl+D and Ctrl+B, set in this and the following blocks,
				// open the categories, media, persons, departments and subject preset editors.
				new CommandBinding(routedCommandSettingsCategories, mnuSettingsCategories_Executed, mnuSettingsCategories_CanExecute);
				routedCommandSettingsCategories.InputGestures.Add(new KeyGesture(Key.K, ModifierKeys.Control));

				#endregion

				#region Menü -> Einstellungen - Medien

				new CommandBinding(routedCommandSettingsMedia, mnuSettingsMedia_Executed, mnuSettingsMedia_CanExecute);
				routedCommandSettingsMedia.InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Control));

				#endregion

				#region Menü -> Einstellungen - Personen

				new CommandBinding(routedCommandSettingsPersons, mnuSettingsPersons_Executed, mnuSettingsPersons_CanExecute);
				routedCommandSettingsPersons.InputGestures.Add(new KeyGesture(Key.E, ModifierKeys.Control));

				#endregion

				#region Menü -> Einstellungen - Abteilungen

				new CommandBinding(routedCommandSettingsDepartments, mnuSettingsDepartments_Executed, mnuSettingsDepartments_CanExecute);
				routedCommandSettingsDepartments.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control));

				#endregion

				#region Menü -> Einstellungen - Porto

				new CommandBinding(routedCommandSettingsPostage, mnuSettingsPostage_Executed, mnuSettingsPostage_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Betreffvorlagen

				new CommandBinding(routedCommandSettingsPresetsSubject, mnuSettingsPresetsSubject_Executed, mnuSettingsPresetsSubject_CanExecute);
				routedCommandSettingsPresetsSubject.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control));

				#endregion

				#region Menü -> Einstellungen - Lokale Einstellungen

				// Local and global settings each have their own command. The global settings then
				// split into properties, titles, additional resources and clients.
				new CommandBinding(routedCommandSettingsLocalSettings, mnuSettingsLocalSettings_Executed, mnuSettingsLocalSettings_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Globale Einstellungen

				new CommandBinding(routedCommandSettingsGlobalSettings, mnuSettingsGlobalSettings_Executed, mnuSettingsGlobalSettings_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Globale Einstellungen - Eigenschaften

				new CommandBinding(routedCommandSettingsGlobalSettingsProperty, mnuSettingsGlobalSettingsProperty_Executed, mnuSettingsGlobalSettingsProperty_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Globale Einstellungen - Bezeichnungen

				new CommandBinding(routedCommandSettingsGlobalSettingsTitle, mnuSettingsGlobalSettingsTitle_Executed, mnuSettingsGlobalSettingsTitle_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Globale Einstellungen - Zusätzliche Ressourcen

				new CommandBinding(routedCommandSettingsGlobalSettingsAdditionalResource, mnuSettingsGlobalSettingsAdditionalResource_Executed, mnuSettingsGlobalSettingsAdditionalResource_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Globale Einstellungen - Mandanten

				new CommandBinding(routedCommandSettingsClients, mnuSettingsClients_Executed, mnuSettingsClients_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Datenbank - Sichern

				// The database backup, script, and editing-log export commands have no gestures,
				// so none of them can be started by an accidental keypress.
				new CommandBinding(routedCommandSettingsDatabaseBackup, mnuSettingsDatabaseBackup_Executed, mnuSettingsDatabaseBackup_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Datenbank - Skript ausführen

				new CommandBinding(routedCommandSettingsDatabaseExecuteScript, mnuSettingsDatabaseExecuteScript_Executed, mnuSettingsDatabaseExecuteScript_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Datenbank - Bearbeitungsprotokoll exportieren

				new CommandBinding(routedCommandSettingsDatabaseExportMailEditingLog, mnuSettingsDatabaseExportMailEditingLog_Executed, mnuSettingsDatabaseExportMailEditingLog_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Lizenzschlüssel - Anfordern

				// The licence key commands are always bound, but their parent menu is disabled for
				// the Corporate licence level below.
				new CommandBinding(routedCommandSettingsLicenseKeyRequestLicenseKey, mnuSettingsLicenseKeyRequestLicenseKey_Executed, mnuSettingsLicenseKeyRequestLicenseKey_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Lizenzschlüssel - Ändern

				new CommandBinding(routedCommandSettingsLicenseKeyChangeLicenseKey, mnuSettingsLicenseKeyChangeLicenseKey_Executed, mnuSettingsLicenseKeyChangeLicenseKey_CanExecute);

				#endregion

				#region Menü -> Einstellungen - Kennwort ändern

				new CommandBinding(routedCommandSettingsChangePassword, mnuSettingsChangePassword_Executed, mnuSettingsChangePassword_CanExecute);

				#endregion

				#region Menü -> Hilfe - Benutzerhandbuch

				// F1 opens the user manual. The web, feedback, update-check and about commands
				// that follow are menu-only.
				new CommandBinding(routedCommandHelpUserManual, mnuHelpUserManual_Executed, mnuHelpUserManual_CanExecute);
				routedCommandHelpUserManual.InputGestures.Add(new KeyGesture(Key.F1));

				#endregion

				#region Menü -> Hilfe - Postbuch im Internet

				new CommandBinding(routedCommandHelpWeb, mnuHelpWeb_Executed, mnuHelpWeb_CanExecute);

				#endregion

				#region Menü -> Hilfe - Feedback

				new CommandBinding(routedCommandHelpFeedback, mnuHelpFeedback_Executed, mnuHelpFeedback_CanExecute);

				#endregion

				#region Menü -> Hilfe - Nach Aktualisierungen suchen

				new CommandBinding(routedCommandHelpLookForUpdates, mnuHelpLookForUpdates_Executed, mnuHelpLookForUpdates_CanExecute);

				#endregion

				#region Menü -> Hilfe - Über Postbuch

				new CommandBinding(routedCommandHelpAbout, mnuHelpAbout_Executed, mnuHelpAbout_CanExecute);

				#endregion

				#endregion

				#region Menü-Steuerung

				#region Menü -> Datei

				// User switching is enabled only when the program works per person, switching is
				// enabled globally, and the current person has at least one online agency item.
				// Because && short-circuits, UserSwitchingDB is queried only when both flags are
				// true. This matters when PersonID has no meaning outside per-person mode.
				menu1_fileUserSwitching.IsEnabled = (GlobalConfiguration.ReferToPerson && GlobalConfiguration.EnableUserSwitching && UserSwitchingDB.GetUserAgencyItems(UserConfiguration.PersonID, PersonDB.ListStatus.OnlineItems).Count > 0);
			    // The submenu is initialised even when the entry is disabled, so its contents are
			    // ready if the state changes later.
			    menu1_fileUserSwitching_Init();

                #endregion

                #region Menü -> Posteingang

                // The rule "not per-person, or the right is granted" recurs throughout. Without
                // per-person mode every action is allowed. With it, adding depends on
                // UserConfiguration.AddItems.
                menu1_inboxAdd.IsEnabled = (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
				// Menu headers for redirect, the date and filing columns and the ten custom mail
				// properties take their text from the global configuration, so the wording can be
				// changed without editing the markup.
				menu1_inboxRedirect.Header                         = GlobalConfiguration.TitleRedirect;
				menu1_inboxColumnsEntryDate.Header            = GlobalConfiguration.TitleEntryDateInbox;
				menu1_inboxColumnsInternalDate.Header              = GlobalConfiguration.TitleInternalDate;
				menu1_inboxColumnsFiling.Header                    = GlobalConfiguration.TitleFiling;
				menu1_inboxColumnsProcess.Header                   = GlobalConfiguration.TitleProcess;
				menu1_inboxColumnsPropertyBoolean01.Header         = GlobalConfiguration.TitleMailPropertyBoolean01;
				menu1_inboxColumnsPropertyBoolean02.Header         = GlobalConfiguration.TitleMailPropertyBoolean02;
				menu1_inboxColumnsPropertyDate01.Header            = GlobalConfiguration.TitleMailPropertyDate01;
				menu1_inboxColumnsPropertyDate02.Header            = GlobalConfiguration.TitleMailPropertyDate02;
				menu1_inboxColumnsPropertyNumber01.Header          = GlobalConfiguration.TitleMailPropertyNumber01;
				menu1_inboxColumnsPropertyNumber02.Header          = GlobalConfiguration.TitleMailPropertyNumber02;
				menu1_inboxColumnsPropertyText01.Header            = GlobalConfiguration.TitleMailPropertyText01;
				menu1_inboxColumnsPropertyText02.Header            = GlobalConfiguration.TitleMailPropertyText02;
				// Corrections, such as converting an item or changing the postman, are limited to
				// system administrators, but only in per-person mode.
				menu1_inboxCorrection.IsEnabled                = (!GlobalConfiguration.ReferToPerson || UserConfiguration.SystemAdministration);
				// Changing the postman needs per-person mode at all, whatever the rights, since a
				// postman is a person.
				menu1_inboxChangePostman.IsEnabled                 = (GlobalConfiguration.ReferToPerson);

				#endregion

				#region Menü -> Postausgang

				// The sent menu mirrors the inbox rules exactly. The only difference is that the
				// entry-date column uses TitleEntryDateSent instead of TitleEntryDateInbox.
				menu1_sentAdd.IsEnabled = (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
				menu1_sentRedirect.Header                         = GlobalConfiguration.TitleRedirect;
				menu1_sentColumnsEntryDate.Header            = GlobalConfiguration.TitleEntryDateSent;
				menu1_sentColumnsInternalDate.Header              = GlobalConfiguration.TitleInternalDate;
				menu1_sentColumnsFiling.Header                    = GlobalConfiguration.TitleFiling;
				menu1_sentColumnsProcess.Header                   = GlobalConfiguration.TitleProcess;
				menu1_sentColumnsPropertyBoolean01.Header         = GlobalConfiguration.TitleMailPropertyBoolean01;
				menu1_sentColumnsPropertyBoolean02.Header         = GlobalConfiguration.TitleMailPropertyBoolean02;
				menu1_sentColumnsPropertyDate01.Header            = GlobalConfiguration.TitleMailPropertyDate01;
				menu1_sentColumnsPropertyDate02.Header            = GlobalConfiguration.TitleMailPropertyDate02;
				menu1_sentColumnsPropertyNumber01.Header          = GlobalConfiguration.TitleMailPropertyNumber01;
				menu1_sentColumnsPropertyNumber02.Header          = GlobalConfiguration.TitleMailPropertyNumber02;
				menu1_sentColumnsPropertyText01.Header            = GlobalConfiguration.TitleMailPropertyText01;
				menu1_sentColumnsPropertyText02.Header            = GlobalConfiguration.TitleMailPropertyText02;
				// Same administrator-only rule for corrections as in the inbox menu.
				menu1_sentCorrection.IsEnabled                = (!GlobalConfiguration.ReferToPerson || UserConfiguration.SystemAdministration);
				menu1_sentChangePostman.IsEnabled                 = (GlobalConfiguration.ReferToPerson);

				#endregion

				#region Menü -> Extras

				// Label printing and the postage cash entries depend only on global feature
				// switches, not on user rights.
				menu1_extrasPrintAddressLabel.IsEnabled       = (GlobalConfiguration.EnableLabelPrinting);
				menu1_extrasPostageCash.IsEnabled             = (GlobalConfiguration.EnablePostageCalculator);

				// The parent entry is enabled when at least one of the five resources is enabled.
				// Each child is shown or hidden on its own flag. For example, with only resource 3
				// enabled the parent is active and shows one entry.
				menu1_extrasAdditionalResource.IsEnabled      = (GlobalConfiguration.EnableAdditionalResource01 || GlobalConfiguration.EnableAdditionalResource02 || GlobalConfiguration.EnableAdditionalResource03 || GlobalConfiguration.EnableAdditionalResource04 || GlobalConfiguration.EnableAdditionalResource05);
				menu1_extrasAdditionalResource01.Header       = GlobalConfiguration.TitleAdditionalResource01;
				menu1_extrasAdditionalResource01.Visibility   = Common.GetVisibility(GlobalConfiguration.EnableAdditionalResource01, true);
				menu1_extrasAdditionalResource02.Header       = GlobalConfiguration.TitleAdditionalResource02;
				menu1_extrasAdditionalResource02.Visibility   = Common.GetVisibility(GlobalConfiguration.EnableAdditionalResource02, true);
				menu1_extrasAdditionalResource03.Header       = GlobalConfiguration.TitleAdditionalResource03;
				menu1_extrasAdditionalResource03.Visibility   = Common.GetVisibility(GlobalConfiguration.EnableAdditionalResource03, true);
				menu1_extrasAdditionalResource04.Header       = GlobalConfiguration.TitleAdditionalResource04;
				menu1_extrasAdditionalResource04.Visibility   = Common.GetVisibility(GlobalConfiguration.EnableAdditionalResource04, true);
				menu1_extrasAdditionalResource05.Header       = GlobalConfiguration.TitleAdditionalResource05;
				menu1_extrasAdditionalResource05.Visibility   = Common.GetVisibility(GlobalConfiguration.EnableAdditionalResource05, true);

				#endregion

				#region Menü -> Einstellungen

				// Address export and import need the feature switch and, in per-person mode,
				// administrator rights. Both conditions must hold.
				menu1_settingsAddresses.IsEnabled             = (GlobalConfiguration.EnableAddressExportImport && (!GlobalConfiguration.ReferToPerson || UserConfiguration.SystemAdministration));

				menu1_settingsDepartments.Header              = GlobalConfiguration.TitleDepartments;

				// Every licence level except Corporate can request or change a licence key.
				menu1_settingsLicenseKey.IsEnabled            = (ApplicationInfo.LicenseLevel != LicenseLevel.Corporate);

				#endregion

				#endregion

				#region Toolbar-Steuerung

				// Both toolbar add buttons follow the same AddItems rule as the add menus, so the
				// toolbar and menus stay consistent.
				toolBar1_addExternal.IsEnabled                = (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
				toolBar1_addInternal.IsEnabled                = (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
				// The redirect tooltip uses the same configurable title as the redirect menu
				// entries.
				toolBar1_redirect.ToolTip                     = GlobalConfiguration.TitleRedirect;

				#endregion

				#region Filter-Box-Steuerung

				// The user-mode group is shown only in per-person mode, since every mode in it is
				// relative to the current person.
				BoxFilter_grp1.Visibility                     = Common.GetVisibility(GlobalConfiguration.ReferToPerson, true);
				BoxFilter_radUserMode4.Content                = GlobalConfiguration.TitleRedirector;
				BoxFilter_radUserMode4.Visibility             = Common.GetVisibility(GlobalConfiguration.EnableMailRedirectionHistory, true);
				// Mode 5 is shown according to AdvancedView alone, independent of ReferToPerson.
				BoxFilter_radUserMode5.Visibility             = Common.GetVisibility(UserConfiguration.AdvancedView, true);

				// The stored default user mode is applied only in per-person mode. Outside it,
				// this code checks no user-mode radio button. Redirector and AdvancedView fall
				// back to mode 2 when the matching button is hidden by the lines above, so a
				// hidden button is never left checked. Any other stored value, including Postman's
				// counterparts not listed, also selects mode 2.
				if (GlobalConfiguration.ReferToPerson) { switch (UserConfiguration.MailListDefaultUserMode) {
					case UserMode.Postman       : {BoxFilter_radUserMode1.IsChecked = true; break;}
					case UserMode.CopyRecipient : {BoxFilter_radUserMode3.IsChecked = true; break;}
					case UserMode.Redirector    : {if (GlobalConfiguration.EnableMailRedirectionHistory) BoxFilter_radUserMode4.IsChecked = true; else BoxFilter_radUserMode2.IsChecked = true; break;}
                    case UserMode.AdvancedView  : {if (UserConfiguration.AdvancedView) BoxFilter_radUserMode5.IsChecked = true; else BoxFilter_radUserMode2.IsChecked = true; break;}
					default                     : {BoxFilter_radUserMode2.IsChecked = true; break;}
				}}

				// The first internal/external option is always the starting choice, whatever is
				// stored.
				BoxFilter_radInternal1.IsChecked              = true;

				// The category combo box is filled before the custom property controls are set up.
				BoxFilter_cboCategory_Init();

				BoxFilter_lblPropertyBoolean01.Content        = GlobalConfiguration.TitleMailPropertyBoolean01 + ":";
				// A property filter appears only when the property is enabled and marked
				// searchable. Label and input share the same condition so they appear and
				// disappear together. The combo box selection starts as the empty string.
				BoxFilter_lblPropertyBoolean01.Visibility     = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyBoolean01 && GlobalConfiguration.IsSearchableMailPropertyBoolean01, true);
				BoxFilter_cboPropertyBoolean01.SelectedValue  = string.Empty;
				BoxFilter_cboPropertyBoolean01.Visibility     = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyBoolean01 && GlobalConfiguration.IsSearchableMailPropertyBoolean01, true);

				BoxFilter_lblPropertyBoolean02.Content        = GlobalConfiguration.TitleMailPropertyBoolean02 + ":";
				BoxFilter_lblPropertyBoolean02.Visibility     = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyBoolean02 && GlobalConfiguration.IsSearchableMailPropertyBoolean02, true);
				BoxFilter_cboPropertyBoolean02.SelectedValue  = string.Empty;
				BoxFilter_cboPropertyBoolean02.Visibility     = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyBoolean02 && GlobalConfiguration.IsSearchableMailPropertyBoolean02, true);
				
				BoxFilter_lblPropertyText01.Content           = GlobalConfiguration.TitleMailPropertyText01 + ":";
				BoxFilter_lblPropertyText01.Visibility        = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText01 && GlobalConfiguration.IsSearchableMailPropertyText01, true);
				// For text properties the label depends only on enabled and searchable, while
				// InputMode decides which input is shown: a text box for InputMode.TextBox or a
				// drop-down for InputMode.DropDownList.
				BoxFilter_txtPropertyText01.Visibility        = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText01 && GlobalConfiguration.InputModeMailPropertyText01 == InputMode.TextBox && GlobalConfiguration.IsSearchableMailPropertyText01, true);

				// The drop-down is filled before its visibility is set, so its items exist even
				// when it stays hidden.
				BoxFilter_cboPropertyText01_Init();
				BoxFilter_cboPropertyText01.Visibility        = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText01 && GlobalConfiguration.InputModeMailPropertyText01 == InputMode.DropDownList && GlobalConfiguration.IsSearchableMailPropertyText01, true);
				
				BoxFilter_lblPropertyText02.Content           = GlobalConfiguration.TitleMailPropertyText02 + ":";
				BoxFilter_lblPropertyText02.Visibility        = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText02 && GlobalConfiguration.IsSearchableMailPropertyText02, true);
				// The second text property follows exactly the same TextBox/DropDownList split as
				// the first.
				BoxFilter_txtPropertyText02.Visibility        = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText02 && GlobalConfiguration.InputModeMailPropertyText02 == InputMode.TextBox && GlobalConfiguration.IsSearchableMailPropertyText02, true);

				BoxFilter_cboPropertyText02_Init();
				BoxFilter_cboPropertyText02.Visibility        = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText02 && GlobalConfiguration.InputModeMailPropertyText02 == InputMode.DropDownList && GlobalConfiguration.IsSearchableMailPropertyText02, true);

				// The medium filter is filled last among the combo boxes, and its visibility is
				// not changed here.
				BoxFilter_cboMedium_Init();

				// Both date pickers start their calendar on 1 January of
				// GlobalConfiguration.FirstYear, so earlier years are not offered. If FirstYear is
				// outside 1 to 9999, the DateTime constructor throws and the catch block below
				// takes over.
				BoxFilter_dpEntryDateFrom.DisplayDateStart       = new DateTime(GlobalConfiguration.FirstYear, 1, 1);
				BoxFilter_dpEntryDateTo.DisplayDateStart         = new DateTime(GlobalConfiguration.FirstYear, 1, 1);

				// Sort option 1 is the default. Option 2 is visible only in per-person mode, so
				// outside it option 1 is the only visible choice.
				BoxFilter_radSort1.IsChecked                  = true;
				BoxFilter_radSort2.Visibility                 = Common.GetVisibility(GlobalConfiguration.ReferToPerson, true);

				#endregion

				#region Tabellen-Steuerung

				// Hintergrundfarbe für alternierende Zeilen
				var alternatingRowsBackColor = Common.GetAlternatingRowsBackColor();

				// A null colour leaves the grid's alternating row background as defined in the
				// markup. The explicit cast unwraps the nullable colour for the brush.
				if (alternatingRowsBackColor != null) {
                    dataGrid1.AlternatingRowBackground = (new SolidColorBrush((System.Windows.Media.Color) alternatingRowsBackColor));
				}

				// Spaltenüberschriften gemäß Konfiguration setzen (die Spaltenbreite richtet sich nach der Länge des Überschrifttextes, beim Ausblenden würde daher eine Lücke entstehen ...)
				dataGrid1_colInternalDate_tbHeader.Text            = GlobalConfiguration.TitleInternalDate;
				// The tooltip repeats the configured title so the full text stays available when a
				// narrow column cuts the header off.
				dataGrid1_colInternalDate_tbHeader.ToolTip         = GlobalConfiguration.TitleInternalDate;
				dataGrid1_colFiling_tbHeader.Text                  = GlobalConfiguration.TitleFiling;
				dataGrid1_colFiling_tbHeader.ToolTip               = GlobalConfiguration.TitleFiling;
				dataGrid1_colProcess_tbHeader.Text                 = GlobalConfiguration.TitleProcess;
				dataGrid1_colProcess_tbHeader.ToolTip              = GlobalConfiguration.TitleProcess;
				dataGrid1_colPropertyBoolean01_tbHeader.Text       = GlobalConfiguration.TitleMailPropertyBoolean01;
				dataGrid1_colPropertyBoolean01_tbHeader.ToolTip    = GlobalConfiguration.TitleMailPropertyBoolean01;
				dataGrid1_colPropertyBoolean02_tbHeader.Text       = GlobalConfiguration.TitleMailPropertyBoolean02;
				dataGrid1_colPropertyBoolean02_tbHeader.ToolTip    = GlobalConfiguration.TitleMailPropertyBoolean02;
				dataGrid1_colPropertyDate01_tbHeader.Text          = GlobalConfiguration.TitleMailPropertyDate01;
				dataGrid1_colPropertyDate01_tbHeader.ToolTip       = GlobalConfiguration.TitleMailPropertyDate01;
				dataGrid1_colPropertyDate02_tbHeader.Text          = GlobalConfiguration.TitleMailPropertyDate02;
				dataGrid1_colPropertyDate02_tbHeader.ToolTip       = GlobalConfiguration.TitleMailPropertyDate02;
				dataGrid1_colPropertyNumber01_tbHeader.Text        = GlobalConfiguration.TitleMailPropertyNumber01;
				dataGrid1_colPropertyNumber01_tbHeader.ToolTip     = GlobalConfiguration.TitleMailPropertyNumber01;
				dataGrid1_colPropertyNumber02_tbHeader.Text        = GlobalConfiguration.TitleMailPropertyNumber02;
				dataGrid1_colPropertyNumber02_tbHeader.ToolTip     = GlobalConfiguration.TitleMailPropertyNumber02;
				dataGrid1_colPropertyText01_tbHeader.Text          = GlobalConfiguration.TitleMailPropertyText01;
				dataGrid1_colPropertyText01_tbHeader.ToolTip       = GlobalConfiguration.TitleMailPropertyText01;
				dataGrid1_colPropertyText02_tbHeader.Text          = GlobalConfiguration.TitleMailPropertyText02;
				dataGrid1_colPropertyText02_tbHeader.ToolTip       = GlobalConfiguration.TitleMailPropertyText02;

				// Kontextmenü-Steuerung
				var dataGrid1_contextMenu1                         = (ContextMenu) dataGrid1.Resources["dataGrid1_contextMenu1"];

				// A ContextMenu is shown in its own popup and does not inherit the window's layout
				// transform. Giving it gridScaleTransform makes it scale with the grid's zoom.
				dataGrid1_contextMenu1.LayoutTransform             = gridScaleTransform;
                // The same Windows 7 check as in the constructor's first lines. A context menu's
                // Opened event does not bubble up to the window's handler, so the handler is
                // attached to the menu directly.
                if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1) {
                    dataGrid1_contextMenu1.AddHandler(ContextMenu.OpenedEvent, new RoutedEventHandler(BugfixingSeparators_OnContextMenuOpened));
                }
                ((MenuItem) dataGrid1_contextMenu1.Items[0]).Header  = GlobalConfiguration.TitleRedirect;
				((MenuItem) dataGrid1_contextMenu1.Items[8]).IsEnabled = (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);

                #endregion

				#region Anzeigemodus-Steuerung

				if (GlobalConfiguration.ReferToPerson) {
					// In per-person mode the starting view comes from the user's settings,
					// otherwise from the local settings. Unlike the geometry and columns, there is
					// no check for a missing value and no fallback between the two sources.
					WindowMode = UserConfiguration.MailListDefaultMode;
				} else {
				    WindowMode = LocalConfiguration.MailListDefaultMode;
				}

				#endregion

				#region Statusleisten-Steuerung

				// The customer name is always shown, whatever the mode.
				statusBar1_customerName.Content                    = GlobalConfiguration.CustomerName;

				// Starts empty so that, outside per-person mode, the user label shows nothing,
				// even though it is hidden there anyway.
				var userInfo = string.Empty;

				if (GlobalConfiguration.ReferToPerson) {
					userInfo = UserConfiguration.DisplayString;
					if (UserConfiguration.SystemAdministration) {
						// Administrators get the suffix after their display string. For example, a
						// display string "M. Example" becomes "M. Example (Administrator)".
						userInfo += " (Administrator)";
					}
				}

				// The user label and its separator share one visibility rule, so no separator is
				// left on its own.
				statusBar1_separatorUser.Visibility                = Common.GetVisibility(GlobalConfiguration.ReferToPerson, true);
				statusBar1_user.Content                            = userInfo;
				statusBar1_user.Visibility                         = Common.GetVisibility(GlobalConfiguration.ReferToPerson, true);

                statusBar1_separatorUserSwitching.Visibility       = Common.GetVisibility(GlobalConfiguration.ReferToPerson, true);
                // The user-switching status always starts as inactive, whatever
                // menu1_fileUserSwitching was enabled to above.
                statusBar1_userSwitching.Content                   = "Benutzerumschaltung: inaktiv";
                statusBar1_userSwitching.Visibility                = Common.GetVisibility(GlobalConfiguration.ReferToPerson, true);

                #endregion
				
			} catch (Exception ex) {	// Fehlerbehandlung
				// Any exception from the setup above is shown in an error dialog with empty title
				// texts and the exception itself, instead of being passed on to the caller.
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);	// Fehlerdialog anzeigen
			}
		}

		#endregion
	}
}
