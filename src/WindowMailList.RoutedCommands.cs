/*
 * Declares the routed commands behind the main list window's menus as public static fields,
 * grouped as File, Inbox, Sent, Filter, Extras, Settings and Help. Each field is created once by
 * its static initializer when WindowMailList is first used, and that one instance is shared by
 * every window and menu item that refers to it. A RoutedCommand has no behaviour of its own.
 * Invoking it raises Executed and CanExecute events that travel the element tree until a
 * CommandBinding for that same instance handles them. Commands are matched by instance, so two
 * fields built the same way are still separate commands.
 */
using Microsoft.Reporting.WinForms;
using Microsoft.Win32;
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

namespace Postbook
{
	/// <summary>
	/// Interaktionslogik für WindowMailList.xaml
	/// </summary>
	public partial class WindowMailList : Window
	{
		// Routed commands (menus)
		public static RoutedCommand routedCommandFileInbox = new RoutedCommand();
		public static RoutedCommand routedCommandFileSent = new RoutedCommand();
		public static RoutedCommand routedCommandFilePrintExport = new RoutedCommand();
		public static RoutedCommand routedCommandFileInboxSentStatus = new RoutedCommand();
		public static RoutedCommand routedCommandFileQuit = new RoutedCommand();

		/// <summary>
		/// The Inbox group mirrors the Sent group below almost one to one. ConvertToSent pairs with
		/// ConvertToInbox, and receipt-label printing pairs with address-label printing. Only the
		/// Sent group has AddPreset and an L7163 label command.
		/// </summary>
		public static RoutedCommand routedCommandInboxAddExternal = new RoutedCommand();
		public static RoutedCommand routedCommandInboxAddInternal = new RoutedCommand();
		public static RoutedCommand routedCommandInboxRedirect = new RoutedCommand();
		public static RoutedCommand routedCommandInboxEdit = new RoutedCommand();
		public static RoutedCommand routedCommandInboxView = new RoutedCommand();
		public static RoutedCommand routedCommandInboxDelete = new RoutedCommand();
		public static RoutedCommand routedCommandInboxAddDuplicate = new RoutedCommand();
		public static RoutedCommand routedCommandInboxAddCorresponding = new RoutedCommand();
		public static RoutedCommand routedCommandInboxDocuments = new RoutedCommand();
		public static RoutedCommand routedCommandInboxNotes = new RoutedCommand();
		public static RoutedCommand routedCommandInboxPrintReceiptLabelDefaultConfiguration = new RoutedCommand();
		public static RoutedCommand routedCommandInboxPrintReceiptLabelManualConfiguration = new RoutedCommand();
		public static RoutedCommand routedCommandInboxColumnsReset = new RoutedCommand();
		public static RoutedCommand routedCommandInboxAutoArchiving = new RoutedCommand();
		public static RoutedCommand routedCommandInboxConvertToSent = new RoutedCommand();
		public static RoutedCommand routedCommandInboxChangePostman = new RoutedCommand();

		/// <summary>
		/// The Sent group follows the same pattern as Inbox, and its label printing also comes in a
		/// default configuration variant and a manual configuration variant.
		/// </summary>
		public static RoutedCommand routedCommandSentAddExternal = new RoutedCommand();
		public static RoutedCommand routedCommandSentAddInternal = new RoutedCommand();
		public static RoutedCommand routedCommandSentAddPreset = new RoutedCommand();
		public static RoutedCommand routedCommandSentRedirect = new RoutedCommand();
		public static RoutedCommand routedCommandSentEdit = new RoutedCommand();
		public static RoutedCommand routedCommandSentView = new RoutedCommand();
		public static RoutedCommand routedCommandSentDelete = new RoutedCommand();
		public static RoutedCommand routedCommandSentAddDuplicate = new RoutedCommand();
		public static RoutedCommand routedCommandSentAddCorresponding = new RoutedCommand();
		public static RoutedCommand routedCommandSentDocuments = new RoutedCommand();
		public static RoutedCommand routedCommandSentNotes = new RoutedCommand();
		public static RoutedCommand routedCommandSentPrintAddressLabelDefaultConfiguration = new RoutedCommand();
		public static RoutedCommand routedCommandSentPrintAddressLabelManualConfiguration = new RoutedCommand();
		/// <summary>
		/// An L7163 label command also exists as a separate instance in the Extras group. A
		/// CommandBinding is tied to one command instance, so each of the two is routed on its own.
		/// </summary>
		public static RoutedCommand routedCommandSentPrintAddressLabelL7163 = new RoutedCommand();
		public static RoutedCommand routedCommandSentColumnsReset = new RoutedCommand();
		public static RoutedCommand routedCommandSentAutoArchiving = new RoutedCommand();
		public static RoutedCommand routedCommandSentConvertToInbox = new RoutedCommand();
		public static RoutedCommand routedCommandSentChangePostman = new RoutedCommand();

		/// <summary>
		/// The Filter group has two commands, refresh and reset.
		/// </summary>
		public static RoutedCommand routedCommandFilterRefresh = new RoutedCommand();
		public static RoutedCommand routedCommandFilterReset = new RoutedCommand();

		public static RoutedCommand routedCommandExtrasPrintAddressLabelL7163 = new RoutedCommand();
		public static RoutedCommand routedCommandExtrasPrintAddressLabelManualConfiguration = new RoutedCommand();
		public static RoutedCommand routedCommandExtrasAutoArchiving = new RoutedCommand();
		public static RoutedCommand routedCommandExtrasAddresses = new RoutedCommand();
		public static RoutedCommand routedCommandExtrasPostageCashStatus = new RoutedCommand();
		public static RoutedCommand routedCommandExtrasPostageCashCharge = new RoutedCommand();
		/// <summary>
		/// These five numbered resource commands, 01 to 05, are distinct instances, so a shared
		/// handler can tell which one was invoked by comparing the executed command with these
		/// fields.
		/// </summary>
		public static RoutedCommand routedCommandExtrasAdditionalResource01 = new RoutedCommand();
		public static RoutedCommand routedCommandExtrasAdditionalResource02 = new RoutedCommand();
		public static RoutedCommand routedCommandExtrasAdditionalResource03 = new RoutedCommand();
		public static RoutedCommand routedCommandExtrasAdditionalResource04 = new RoutedCommand();
		public static RoutedCommand routedCommandExtrasAdditionalResource05 = new RoutedCommand();

		/// <summary>
		/// The Settings group is the largest. It covers address export and two import variants,
		/// master data lists, local and global settings with property, title and
		/// additional-resource sub-entries, clients, database tasks, license key and password.
		/// </summary>
		public static RoutedCommand routedCommandSettingsAddressesExport = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsAddressesImportIncremental = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsAddressesImportFull = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsCategories = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsMedia = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsPersons = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsDepartments = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsPostage = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsPresetsSubject = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsLocalSettings = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsGlobalSettings = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsGlobalSettingsProperty = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsGlobalSettingsTitle = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsGlobalSettingsAdditionalResource = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsClients = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsDatabaseBackup = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsDatabaseExecuteScript = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsDatabaseExportMailEditingLog = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsLicenseKeyRequestLicenseKey = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsLicenseKeyChangeLicenseKey = new RoutedCommand();
		public static RoutedCommand routedCommandSettingsChangePassword = new RoutedCommand();

		/// <summary>
		/// This is the Help group. The parameterless constructor used for every field here gives no
		/// input gestures, so none of these commands gets a keyboard shortcut from this
		/// declaration.
		/// </summary>
		public static RoutedCommand routedCommandHelpUserManual = new RoutedCommand();
		public static RoutedCommand routedCommandHelpWeb = new RoutedCommand();
		public static RoutedCommand routedCommandHelpFeedback = new RoutedCommand();
		public static RoutedCommand routedCommandHelpLookForUpdates = new RoutedCommand();
		public static RoutedCommand routedCommandHelpAbout = new RoutedCommand();
	}
}
