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
		#region メソッド - 生成

		#region 生成 - パウンディング

		private bool saveStatusOnClosed = true;
		private bool refreshOnChange = true;

		#endregion

		///  <summary>
		///  コンストラクター
		///  </summary>
		public WindowMailList()
		{
			if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1) {
				AddHandler(MenuItem.SubmenuOpenedEvent, new RoutedEventHandler(BugfixingSeparators_OnSubMenuOpened));
			}

			InitializeComponent();

			try {	// エラーハンドリング
                #region ウィンドウサイズ・座標設定

                // ウィンドウサイズ・座標設定
                if (GlobalConfiguration.ReferToPerson && UserConfiguration.MailListWidth != null && UserConfiguration.MailListHeight != null && UserConfiguration.MailListLeft != null && UserConfiguration.MailListTop != null) {
					WindowState           = WindowState.Normal;
					WindowStartupLocation = WindowStartupLocation.Manual;
					Width                  = UserConfiguration.MailListWidth.Value;
					Height                 = UserConfiguration.MailListHeight.Value;
					Left                  = UserConfiguration.MailListLeft.Value;
					Top                    = UserConfiguration.MailListTop.Value;

				} else if (LocalConfiguration.MailListWidth != null && LocalConfiguration.MailListHeight != null && LocalConfiguration.MailListLeft != null && LocalConfiguration.MailListTop != null) {
					WindowState           = WindowState.Normal;
					WindowStartupLocation = WindowStartupLocation.Manual;
                    Width                 = LocalConfiguration.MailListWidth.Value;
					Height                 = LocalConfiguration.MailListHeight.Value;
					Left                  = LocalConfiguration.MailListLeft.Value;
					Top                    = LocalConfiguration.MailListTop.Value;
				}

				#endregion
                #region ズームレベル設定

                // ズームレベル設定
                if (GlobalConfiguration.ReferToPerson && UserConfiguration.DefaultZoomLevel != null) {
					ScaleFactor = (float) UserConfiguration.DefaultZoomLevel.Value / 100f;
				}

				#endregion

				#region タイトル設定

				// タイトル設定
				Title = Common.GetWindowTitle();

				#endregion

                #region 列情報

                // 列情報
                if (GlobalConfiguration.ReferToPerson && UserConfiguration.MailListColumnInfosInbox != null) {
					dataGrid1_columnInfosInbox = UserConfiguration.MailListColumnInfosInbox;
				} else if (LocalConfiguration.MailListColumnInfosInbox != null) {
				    dataGrid1_columnInfosInbox = LocalConfiguration.MailListColumnInfosInbox;
				} else {
				    dataGrid1_columnInfosInbox = dataGrid1_GetDefaultColumnInfos(WindowMailListMode.Inbox);
				}

				if (GlobalConfiguration.ReferToPerson && UserConfiguration.MailListColumnInfosSent != null) {
				    dataGrid1_columnInfosSent = UserConfiguration.MailListColumnInfosSent;
				} else if (LocalConfiguration.MailListColumnInfosSent != null) {
				    dataGrid1_columnInfosSent = LocalConfiguration.MailListColumnInfosSent;
				} else {
				    dataGrid1_columnInfosSent = dataGrid1_GetDefaultColumnInfos(WindowMailListMode.Sent);
				}

				#endregion

				#region コマンド処理登録

				#region メニュー -> 操作 - 受信

				new CommandBinding(routedCommandFileInbox, mnuFileInbox_Executed, mnuFileInbox_CanExecute);
				routedCommandFileInbox.InputGestures.Add(new KeyGesture(Key.I, ModifierKeys.Control));

				#endregion

				#region メニュー -> 操作 - 発送

				new CommandBinding(routedCommandFileSent, mnuFileSent_Executed, mnuFileSent_CanExecute);
				routedCommandFileSent.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control));

				#endregion

				#region メニュー -> 操作 - 印刷・エクスポート

				new CommandBinding(routedCommandFilePrintExport, mnuFilePrintExport_Executed, mnuFilePrintExport_CanExecute);
				routedCommandFilePrintExport.InputGestures.Add(new KeyGesture(Key.P, ModifierKeys.Control));

				#endregion

				#region メニュー -> 操作 - 本日の受発信状況

				new CommandBinding(routedCommandFileInboxSentStatus, mnuFileInboxSentStatus_Executed, mnuFileInboxSentStatus_CanExecute);

				#endregion

				#region メニュー -> 操作 - 終了

				new CommandBinding(routedCommandFileQuit, mnuFileQuit_Executed, mnuFileQuit_CanExecute);
				routedCommandFileQuit.InputGestures.Add(new KeyGesture(Key.Q, ModifierKeys.Control));

				#endregion

				#region メニュー -> 受信 - 外部手紙を追加

				new CommandBinding(routedCommandInboxAddExternal, mnuInboxAddExternal_Executed, mnuInboxAddExternal_CanExecute);
				routedCommandInboxAddExternal.InputGestures.Add(new KeyGesture(Key.F7));

				#endregion

				#region メニュー -> 受信 - 内部手紙を追加

				new CommandBinding(routedCommandInboxAddInternal, mnuInboxAddInternal_Executed, mnuInboxAddInternal_CanExecute);
				routedCommandInboxAddInternal.InputGestures.Add(new KeyGesture(Key.F8));

				#endregion

				#region メニュー -> 受信 - 手紙を転送

				new CommandBinding(routedCommandInboxRedirect, mnuInboxRedirect_Executed, mnuInboxRedirect_CanExecute);

				#endregion

				#region メニュー -> 受信 - 手紙を編集

				new CommandBinding(routedCommandInboxEdit, mnuInboxEdit_Executed, mnuInboxEdit_CanExecute);

				#endregion

				#region メニュー -> 受信 - 手紙を照会

				new CommandBinding(routedCommandInboxView, mnuInboxView_Executed, mnuInboxView_CanExecute);

				#endregion

				#region メニュー -> 受信 - 手紙を削除

				new CommandBinding(routedCommandInboxDelete, mnuInboxDelete_Executed, mnuInboxDelete_CanExecute);

				#endregion

				#region メニュー -> 受信 - 複写を追加

				new CommandBinding(routedCommandInboxAddDuplicate, mnuInboxAddDuplicate_Executed, mnuInboxAddDuplicate_CanExecute);

				#endregion

				#region メニュー -> 受信 - 関連手紙を追加

				new CommandBinding(routedCommandInboxAddCorresponding, mnuInboxAddCorresponding_Executed, mnuInboxAddCorresponding_CanExecute);

				#endregion

				#region メニュー -> 受信 - 添付文書

				new CommandBinding(routedCommandInboxDocuments, mnuInboxDocuments_Executed, mnuInboxDocuments_CanExecute);

				#endregion

				#region メニュー -> 受信 - 注記

				new CommandBinding(routedCommandInboxNotes, mnuInboxNotes_Executed, mnuInboxNotes_CanExecute);

				#endregion

				#region メニュー -> 受信 - 受領証ラベルを印刷（標準設定）

				new CommandBinding(routedCommandInboxPrintReceiptLabelDefaultConfiguration, mnuInboxPrintReceiptLabelDefaultConfiguration_Executed, mnuInboxPrintReceiptLabelDefaultConfiguration_CanExecute);
				routedCommandInboxPrintReceiptLabelDefaultConfiguration.InputGestures.Add(new KeyGesture(Key.F9));

				#endregion

				#region メニュー -> 受信 - 受領証ラベルを印刷（ラベル市販用紙手動設定）

				new CommandBinding(routedCommandInboxPrintReceiptLabelManualConfiguration, mnuInboxPrintReceiptLabelManualConfiguration_Executed, mnuInboxPrintReceiptLabelManualConfiguration_CanExecute);

				#endregion

				#region メニュー -> 受信 - 表列の設定を標準に戻す

				new CommandBinding(routedCommandInboxColumnsReset, mnuInboxColumnsReset_Executed, mnuInboxColumnsReset_CanExecute);

				#endregion

				#region メニュー -> 受信 - 自動仕分け作業

				new CommandBinding(routedCommandInboxAutoArchiving, mnuInboxAutoArchiving_Executed, mnuInboxAutoArchiving_CanExecute);

				#endregion

				#region メニュー -> 受信 - 受信が発送に該当しましたので受信から発送へ移動します

				new CommandBinding(routedCommandInboxConvertToSent, mnuInboxConvertToSent_Executed, mnuInboxConvertToSent_CanExecute);

				#endregion

				#region メニュー -> 受信 - 集配担当者を変更

				new CommandBinding(routedCommandInboxChangePostman, mnuInboxChangePostman_Executed, mnuInboxChangePostman_CanExecute);

				#endregion

				#region メニュー -> 発送 - 外部手紙を追加

				new CommandBinding(routedCommandSentAddExternal, mnuSentAddExternal_Executed, mnuSentAddExternal_CanExecute);
				routedCommandSentAddExternal.InputGestures.Add(new KeyGesture(Key.F10));

				#endregion

				#region メニュー -> 発送 - 内部手紙を追加

				new CommandBinding(routedCommandSentAddInternal, mnuSentAddInternal_Executed, mnuSentAddInternal_CanExecute);
				routedCommandSentAddInternal.InputGestures.Add(new KeyGesture(Key.F11));

				#endregion

				#region メニュー -> 発送 - プリセットから手紙を追加

				new CommandBinding(routedCommandSentAddPreset, mnuSentAddPreset_Executed, mnuSentAddPreset_CanExecute);
				routedCommandSentAddPreset.InputGestures.Add(new KeyGesture(Key.F12));

				#endregion

				#region メニュー -> 発送 - 手紙を転送

				new CommandBinding(routedCommandSentRedirect, mnuSentRedirect_Executed, mnuSentRedirect_CanExecute);

				#endregion

				#region メニュー -> 発送 - 手紙を編集

				new CommandBinding(routedCommandSentEdit, mnuSentEdit_Executed, mnuSentEdit_CanExecute);

				#endregion

				#region メニュー -> 発送 - 手紙を照会

				new CommandBinding(routedCommandSentView, mnuSentView_Executed, mnuSentView_CanExecute);

				#endregion

				#region メニュー -> 発送 - 手紙を削除

				new CommandBinding(routedCommandSentDelete, mnuSentDelete_Executed, mnuSentDelete_CanExecute);

				#endregion

				#region メニュー -> 発送 - 複写を追加

				new CommandBinding(routedCommandSentAddDuplicate, mnuSentAddDuplicate_Executed, mnuSentAddDuplicate_CanExecute);

				#endregion

				#region メニュー -> 発送 - 関連手紙を追加

				new CommandBinding(routedCommandSentAddCorresponding, mnuSentAddCorresponding_Executed, mnuSentAddCorresponding_CanExecute);

				#endregion

				#region メニュー -> 発送 - 添付文書

				new CommandBinding(routedCommandSentDocuments, mnuSentDocuments_Executed, mnuSentDocuments_CanExecute);

				#endregion

				#region メニュー -> 発送 - 注記

				new CommandBinding(routedCommandSentNotes, mnuSentNotes_Executed, mnuSentNotes_CanExecute);

				#endregion

				#region メニュー -> 発送 - 郵便物ラベルを印刷（標準設定）

				new CommandBinding(routedCommandSentPrintAddressLabelDefaultConfiguration, mnuSentPrintAddressLabelDefaultConfiguration_Executed, mnuSentPrintAddressLabelDefaultConfiguration_CanExecute);

				#endregion

				#region メニュー -> 発送 - 郵便物ラベルを印刷（ラベル市販用紙手動設定）

				new CommandBinding(routedCommandSentPrintAddressLabelManualConfiguration, mnuSentPrintAddressLabelManualConfiguration_Executed, mnuSentPrintAddressLabelManualConfiguration_CanExecute);

				#endregion

				#region メニュー -> 発送 - 郵便物ラベルを印刷（Avery L7163：14面）

				new CommandBinding(routedCommandSentPrintAddressLabelL7163, mnuSentPrintAddressLabelL7163_Executed, mnuSentPrintAddressLabelL7163_CanExecute);

				#endregion

				#region メニュー -> 発送 - 表列の設定を標準に戻す

				new CommandBinding(routedCommandSentColumnsReset, mnuSentColumnsReset_Executed, mnuSentColumnsReset_CanExecute);

				#endregion

				#region メニュー -> 発送 - 自動仕分け作業

				new CommandBinding(routedCommandSentAutoArchiving, mnuSentAutoArchiving_Executed, mnuSentAutoArchiving_CanExecute);

				#endregion

				#region メニュー -> 発送 - 発送が受信に該当しましたので発送から受信へ移動します

				new CommandBinding(routedCommandSentConvertToInbox, mnuSentConvertToInbox_Executed, mnuSentConvertToInbox_CanExecute);

				#endregion

				#region メニュー -> 発送 - 集配担当者を変更

				new CommandBinding(routedCommandSentChangePostman, mnuSentChangePostman_Executed, mnuSentChangePostman_CanExecute);

				#endregion

				#region メニュー -> 表示 - 選択条件で表示を更新

				new CommandBinding(routedCommandFilterRefresh, mnuFilterRefresh_Executed, mnuFilterRefresh_CanExecute);
				routedCommandFilterRefresh.InputGestures.Add(new KeyGesture(Key.F5));

				#endregion

				#region メニュー -> 表示 - 絞込条件をリセット

				new CommandBinding(routedCommandFilterReset, mnuFilterReset_Executed, mnuFilterReset_CanExecute);
				routedCommandFilterReset.InputGestures.Add(new KeyGesture(Key.F6));

				#endregion

				#region メニュー -> 便利機能 - 郵便物ラベルを印刷（Avery L7163：14面）

				new CommandBinding(routedCommandExtrasPrintAddressLabelL7163, mnuExtrasPrintAddressLabelL7163_Executed, mnuExtrasPrintAddressLabelL7163_CanExecute);

				#endregion

				#region メニュー -> 便利機能 - 郵便物ラベルを印刷（ラベル市販用紙手動設定）

				new CommandBinding(routedCommandExtrasPrintAddressLabelManualConfiguration, mnuExtrasPrintAddressLabelManualConfiguration_Executed, mnuExtrasPrintAddressLabelManualConfiguration_CanExecute);

				#endregion

				#region メニュー -> 便利機能 - 自動仕分け作業

				new CommandBinding(routedCommandExtrasAutoArchiving, mnuExtrasAutoArchiving_Executed, mnuExtrasAutoArchiving_CanExecute);

				#endregion

				#region メニュー -> 便利機能 - 相手方アドレス帳

				new CommandBinding(routedCommandExtrasAddresses, mnuExtrasAddresses_Executed, mnuExtrasAddresses_CanExecute);
				routedCommandExtrasAddresses.InputGestures.Add(new KeyGesture(Key.F, ModifierKeys.Control));

				#endregion

				#region メニュー -> 便利機能 - 料金別累計現金表現残

				new CommandBinding(routedCommandExtrasPostageCashStatus, mnuExtrasPostageCashStatus_Executed, mnuExtrasPostageCashStatus_CanExecute);

				#endregion

				#region メニュー -> 便利機能 - 受払金を記入

				new CommandBinding(routedCommandExtrasPostageCashCharge, mnuExtrasPostageCashCharge_Executed, mnuExtrasPostageCashCharge_CanExecute);

				#endregion

				#region メニュー -> 便利機能 - 補助機能1

				new CommandBinding(routedCommandExtrasAdditionalResource01, mnuExtrasAdditionalResource01_Executed, mnuExtrasAdditionalResource01_CanExecute);

				#endregion

				#region メニュー -> 便利機能 - 補助機能2

				new CommandBinding(routedCommandExtrasAdditionalResource02, mnuExtrasAdditionalResource02_Executed, mnuExtrasAdditionalResource02_CanExecute);

				#endregion

				#region メニュー -> 便利機能 - 補助機能3

				new CommandBinding(routedCommandExtrasAdditionalResource03, mnuExtrasAdditionalResource03_Executed, mnuExtrasAdditionalResource03_CanExecute);

				#endregion

				#region メニュー -> 便利機能 - 補助機能4

				new CommandBinding(routedCommandExtrasAdditionalResource04, mnuExtrasAdditionalResource04_Executed, mnuExtrasAdditionalResource04_CanExecute);

				#endregion

				#region メニュー -> 便利機能 - 補助機能5

				new CommandBinding(routedCommandExtrasAdditionalResource05, mnuExtrasAdditionalResource05_Executed, mnuExtrasAdditionalResource05_CanExecute);

				#endregion

				#region メニュー -> 設定 - 相手方アドレスを書出し

				new CommandBinding(routedCommandSettingsAddressesExport, mnuSettingsAddressesExport_Executed, mnuSettingsAddressesExport_CanExecute);

				#endregion

				#region メニュー -> 設定 - 相手方アドレスを取込み（追加方式）

				new CommandBinding(routedCommandSettingsAddressesImportIncremental, mnuSettingsAddressesImportIncremental_Executed, mnuSettingsAddressesImportIncremental_CanExecute);

				#endregion

				#region メニュー -> 設定 - 相手方アドレスを取込み（完全置換）

				new CommandBinding(routedCommandSettingsAddressesImportFull, mnuSettingsAddressesImportFull_Executed, mnuSettingsAddressesImportFull_CanExecute);

				#endregion

				#region メニュー -> 設定 - 手紙の種類を編集

				new CommandBinding(routedCommandSettingsCategories, mnuSettingsCategories_Executed, mnuSettingsCategories_CanExecute);
				routedCommandSettingsCategories.InputGestures.Add(new KeyGesture(Key.K, ModifierKeys.Control));

				#endregion

				#region メニュー -> 設定 - 媒体の種類を編集

				new CommandBinding(routedCommandSettingsMedia, mnuSettingsMedia_Executed, mnuSettingsMedia_CanExecute);
				routedCommandSettingsMedia.InputGestures.Add(new KeyGesture(Key.M, ModifierKeys.Control));

				#endregion

				#region メニュー -> 設定 - 担当者を編集

				new CommandBinding(routedCommandSettingsPersons, mnuSettingsPersons_Executed, mnuSettingsPersons_CanExecute);
				routedCommandSettingsPersons.InputGestures.Add(new KeyGesture(Key.E, ModifierKeys.Control));

				#endregion

				#region メニュー -> 設定 - 部課室を編集

				new CommandBinding(routedCommandSettingsDepartments, mnuSettingsDepartments_Executed, mnuSettingsDepartments_CanExecute);
				routedCommandSettingsDepartments.InputGestures.Add(new KeyGesture(Key.D, ModifierKeys.Control));

				#endregion

				#region メニュー -> 設定 - 料金を登録・照会

				new CommandBinding(routedCommandSettingsPostage, mnuSettingsPostage_Executed, mnuSettingsPostage_CanExecute);

				#endregion

				#region メニュー -> 設定 - 件名プリセットを編集

				new CommandBinding(routedCommandSettingsPresetsSubject, mnuSettingsPresetsSubject_Executed, mnuSettingsPresetsSubject_CanExecute);
				routedCommandSettingsPresetsSubject.InputGestures.Add(new KeyGesture(Key.B, ModifierKeys.Control));

				#endregion

				#region メニュー -> 設定 - ローカル設定

				new CommandBinding(routedCommandSettingsLocalSettings, mnuSettingsLocalSettings_Executed, mnuSettingsLocalSettings_CanExecute);

				#endregion

				#region メニュー -> 設定 - 共通設定

				new CommandBinding(routedCommandSettingsGlobalSettings, mnuSettingsGlobalSettings_Executed, mnuSettingsGlobalSettings_CanExecute);

				#endregion

				#region メニュー -> 設定 - 共通設定 - 独自項目

				new CommandBinding(routedCommandSettingsGlobalSettingsProperty, mnuSettingsGlobalSettingsProperty_Executed, mnuSettingsGlobalSettingsProperty_CanExecute);

				#endregion

				#region メニュー -> 設定 - 共通設定 - 項目名の定義

				new CommandBinding(routedCommandSettingsGlobalSettingsTitle, mnuSettingsGlobalSettingsTitle_Executed, mnuSettingsGlobalSettingsTitle_CanExecute);

				#endregion

				#region メニュー -> 設定 - 共通設定 - 補助機能

				new CommandBinding(routedCommandSettingsGlobalSettingsAdditionalResource, mnuSettingsGlobalSettingsAdditionalResource_Executed, mnuSettingsGlobalSettingsAdditionalResource_CanExecute);

				#endregion

				#region メニュー -> 設定 - クライアント設定

				new CommandBinding(routedCommandSettingsClients, mnuSettingsClients_Executed, mnuSettingsClients_CanExecute);

				#endregion

				#region メニュー -> 設定 - データベースバックアップ

				new CommandBinding(routedCommandSettingsDatabaseBackup, mnuSettingsDatabaseBackup_Executed, mnuSettingsDatabaseBackup_CanExecute);

				#endregion

				#region メニュー -> 設定 - データベースを保守

				new CommandBinding(routedCommandSettingsDatabaseExecuteScript, mnuSettingsDatabaseExecuteScript_Executed, mnuSettingsDatabaseExecuteScript_CanExecute);

				#endregion

				#region メニュー -> 設定 - メール編集ログのCSVを書き出し

				new CommandBinding(routedCommandSettingsDatabaseExportMailEditingLog, mnuSettingsDatabaseExportMailEditingLog_Executed, mnuSettingsDatabaseExportMailEditingLog_CanExecute);

				#endregion

				#region メニュー -> 設定 - ライセンスキー - ライセンスキーを申請

				new CommandBinding(routedCommandSettingsLicenseKeyRequestLicenseKey, mnuSettingsLicenseKeyRequestLicenseKey_Executed, mnuSettingsLicenseKeyRequestLicenseKey_CanExecute);

				#endregion

				#region メニュー -> 設定 - ライセンスキー - ライセンスキーを変更

				new CommandBinding(routedCommandSettingsLicenseKeyChangeLicenseKey, mnuSettingsLicenseKeyChangeLicenseKey_Executed, mnuSettingsLicenseKeyChangeLicenseKey_CanExecute);

				#endregion

				#region メニュー -> 設定 - パスワードを変更

				new CommandBinding(routedCommandSettingsChangePassword, mnuSettingsChangePassword_Executed, mnuSettingsChangePassword_CanExecute);

				#endregion

				#region メニュー -> ヘルプ - ユーザマニュアル

				new CommandBinding(routedCommandHelpUserManual, mnuHelpUserManual_Executed, mnuHelpUserManual_CanExecute);
				routedCommandHelpUserManual.InputGestures.Add(new KeyGesture(Key.F1));

				#endregion

				#region メニュー -> ヘルプ - 郵書システム Web サイト

				new CommandBinding(routedCommandHelpWeb, mnuHelpWeb_Executed, mnuHelpWeb_CanExecute);

				#endregion

				#region メニュー -> ヘルプ - ご意見・ご要望

				new CommandBinding(routedCommandHelpFeedback, mnuHelpFeedback_Executed, mnuHelpFeedback_CanExecute);

				#endregion

				#region メニュー -> ヘルプ - 最新版を調べる

				new CommandBinding(routedCommandHelpLookForUpdates, mnuHelpLookForUpdates_Executed, mnuHelpLookForUpdates_CanExecute);

				#endregion

				#region メニュー -> ヘルプ - プログラムの説明

				new CommandBinding(routedCommandHelpAbout, mnuHelpAbout_Executed, mnuHelpAbout_CanExecute);

				#endregion

				#endregion

				#region メニュー制御

				#region メニュー -> 操作

				menu1_fileUserSwitching.IsEnabled = (GlobalConfiguration.ReferToPerson && GlobalConfiguration.EnableUserSwitching && UserSwitchingDB.GetUserAgencyItems(UserConfiguration.PersonID, PersonDB.ListStatus.OnlineItems).Count > 0);
			    menu1_fileUserSwitching_Init();

                #endregion

                #region メニュー -> 受信

                menu1_inboxAdd.IsEnabled = (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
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
				menu1_inboxCorrection.IsEnabled                = (!GlobalConfiguration.ReferToPerson || UserConfiguration.SystemAdministration);
				menu1_inboxChangePostman.IsEnabled                 = (GlobalConfiguration.ReferToPerson);

				#endregion

				#region メニュー -> 発送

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
				menu1_sentCorrection.IsEnabled                = (!GlobalConfiguration.ReferToPerson || UserConfiguration.SystemAdministration);
				menu1_sentChangePostman.IsEnabled                 = (GlobalConfiguration.ReferToPerson);

				#endregion

				#region メニュー -> 便利機能

				menu1_extrasPrintAddressLabel.IsEnabled       = (GlobalConfiguration.EnableLabelPrinting);
				menu1_extrasPostageCash.IsEnabled             = (GlobalConfiguration.EnablePostageCalculator);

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

				#region メニュー -> 設定

				menu1_settingsAddresses.IsEnabled             = (GlobalConfiguration.EnableAddressExportImport && (!GlobalConfiguration.ReferToPerson || UserConfiguration.SystemAdministration));

				menu1_settingsDepartments.Header              = GlobalConfiguration.TitleDepartments;

				menu1_settingsLicenseKey.IsEnabled            = (ApplicationInfo.LicenseLevel != LicenseLevel.Corporate);

				#endregion

				#endregion

				#region ツールバー制御

				toolBar1_addExternal.IsEnabled                = (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
				toolBar1_addInternal.IsEnabled                = (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
				toolBar1_redirect.ToolTip                     = GlobalConfiguration.TitleRedirect;

				#endregion

				#region 絞込フィルター制御

				BoxFilter_grp1.Visibility                     = Common.GetVisibility(GlobalConfiguration.ReferToPerson, true);
				BoxFilter_radUserMode4.Content                = GlobalConfiguration.TitleRedirector;
				BoxFilter_radUserMode4.Visibility             = Common.GetVisibility(GlobalConfiguration.EnableMailRedirectionHistory, true);
				BoxFilter_radUserMode5.Visibility             = Common.GetVisibility(UserConfiguration.AdvancedView, true);

				if (GlobalConfiguration.ReferToPerson) { switch (UserConfiguration.MailListDefaultUserMode) {
					case UserMode.Postman       : {BoxFilter_radUserMode1.IsChecked = true; break;}
					case UserMode.CopyRecipient : {BoxFilter_radUserMode3.IsChecked = true; break;}
					case UserMode.Redirector    : {if (GlobalConfiguration.EnableMailRedirectionHistory) BoxFilter_radUserMode4.IsChecked = true; else BoxFilter_radUserMode2.IsChecked = true; break;}
                    case UserMode.AdvancedView  : {if (UserConfiguration.AdvancedView) BoxFilter_radUserMode5.IsChecked = true; else BoxFilter_radUserMode2.IsChecked = true; break;}
					default                     : {BoxFilter_radUserMode2.IsChecked = true; break;}
				}}

				BoxFilter_radInternal1.IsChecked              = true;

				BoxFilter_cboCategory_Init();

				BoxFilter_lblPropertyBoolean01.Content        = GlobalConfiguration.TitleMailPropertyBoolean01 + ":";
				BoxFilter_lblPropertyBoolean01.Visibility     = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyBoolean01 && GlobalConfiguration.IsSearchableMailPropertyBoolean01, true);
				BoxFilter_cboPropertyBoolean01.SelectedValue  = string.Empty;
				BoxFilter_cboPropertyBoolean01.Visibility     = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyBoolean01 && GlobalConfiguration.IsSearchableMailPropertyBoolean01, true);

				BoxFilter_lblPropertyBoolean02.Content        = GlobalConfiguration.TitleMailPropertyBoolean02 + ":";
				BoxFilter_lblPropertyBoolean02.Visibility     = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyBoolean02 && GlobalConfiguration.IsSearchableMailPropertyBoolean02, true);
				BoxFilter_cboPropertyBoolean02.SelectedValue  = string.Empty;
				BoxFilter_cboPropertyBoolean02.Visibility     = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyBoolean02 && GlobalConfiguration.IsSearchableMailPropertyBoolean02, true);
				
				BoxFilter_lblPropertyText01.Content           = GlobalConfiguration.TitleMailPropertyText01 + ":";
				BoxFilter_lblPropertyText01.Visibility        = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText01 && GlobalConfiguration.IsSearchableMailPropertyText01, true);
				BoxFilter_txtPropertyText01.Visibility        = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText01 && GlobalConfiguration.InputModeMailPropertyText01 == InputMode.TextBox && GlobalConfiguration.IsSearchableMailPropertyText01, true);

				BoxFilter_cboPropertyText01_Init();
				BoxFilter_cboPropertyText01.Visibility        = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText01 && GlobalConfiguration.InputModeMailPropertyText01 == InputMode.DropDownList && GlobalConfiguration.IsSearchableMailPropertyText01, true);
				
				BoxFilter_lblPropertyText02.Content           = GlobalConfiguration.TitleMailPropertyText02 + ":";
				BoxFilter_lblPropertyText02.Visibility        = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText02 && GlobalConfiguration.IsSearchableMailPropertyText02, true);
				BoxFilter_txtPropertyText02.Visibility        = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText02 && GlobalConfiguration.InputModeMailPropertyText02 == InputMode.TextBox && GlobalConfiguration.IsSearchableMailPropertyText02, true);

				BoxFilter_cboPropertyText02_Init();
				BoxFilter_cboPropertyText02.Visibility        = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText02 && GlobalConfiguration.InputModeMailPropertyText02 == InputMode.DropDownList && GlobalConfiguration.IsSearchableMailPropertyText02, true);

				BoxFilter_cboMedium_Init();

				BoxFilter_dpEntryDateFrom.DisplayDateStart       = new DateTime(GlobalConfiguration.FirstYear, 1, 1);
				BoxFilter_dpEntryDateTo.DisplayDateStart         = new DateTime(GlobalConfiguration.FirstYear, 1, 1);

				BoxFilter_radSort1.IsChecked                  = true;
				BoxFilter_radSort2.Visibility                 = Common.GetVisibility(GlobalConfiguration.ReferToPerson, true);

				#endregion

				#region 表表示項目制御

				// 行交互の背景色
				var alternatingRowsBackColor = Common.GetAlternatingRowsBackColor();

				if (alternatingRowsBackColor != null) {
                    dataGrid1.AlternatingRowBackground = (new SolidColorBrush((System.Windows.Media.Color) alternatingRowsBackColor));
				}

				// 列標題に付属設定制御（ヘッダの文字列長に合わせて列幅は変化するので、非表示を使用すると空間が空くので・・・）
				dataGrid1_colInternalDate_tbHeader.Text            = GlobalConfiguration.TitleInternalDate;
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

				// コンテキストメニュー制御
				var dataGrid1_contextMenu1                         = (ContextMenu) dataGrid1.Resources["dataGrid1_contextMenu1"];

				dataGrid1_contextMenu1.LayoutTransform             = gridScaleTransform;
                if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1) {
                    dataGrid1_contextMenu1.AddHandler(ContextMenu.OpenedEvent, new RoutedEventHandler(BugfixingSeparators_OnContextMenuOpened));
                }
                ((MenuItem) dataGrid1_contextMenu1.Items[0]).Header  = GlobalConfiguration.TitleRedirect;
				((MenuItem) dataGrid1_contextMenu1.Items[8]).IsEnabled = (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);

                #endregion

				#region 表示モード制御

				if (GlobalConfiguration.ReferToPerson) {
					WindowMode = UserConfiguration.MailListDefaultMode;
				} else {
				    WindowMode = LocalConfiguration.MailListDefaultMode;
				}

				#endregion

				#region ステータスバー制御

				statusBar1_customerName.Content                    = GlobalConfiguration.CustomerName;

				var userInfo = string.Empty;

				if (GlobalConfiguration.ReferToPerson) {
					userInfo = UserConfiguration.DisplayString;
					if (UserConfiguration.SystemAdministration) {
						userInfo += " (Administrator)";
					}
				}

				statusBar1_separatorUser.Visibility                = Common.GetVisibility(GlobalConfiguration.ReferToPerson, true);
				statusBar1_user.Content                            = userInfo;
				statusBar1_user.Visibility                         = Common.GetVisibility(GlobalConfiguration.ReferToPerson, true);

                statusBar1_separatorUserSwitching.Visibility       = Common.GetVisibility(GlobalConfiguration.ReferToPerson, true);
                statusBar1_userSwitching.Content                   = "Benutzerumschaltung: inaktiv";
                statusBar1_userSwitching.Visibility                = Common.GetVisibility(GlobalConfiguration.ReferToPerson, true);

                #endregion
				
			} catch (Exception ex) {	// エラーハンドリング
				TaskDialog.ShowError(string.Empty, string.Empty, ex, true);	// エラーダイアログ表示
			}
		}

		#endregion
	}
}
