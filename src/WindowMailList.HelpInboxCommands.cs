/*
 * These are the window's menu command handlers for help and the inbox, written as
 * CanExecute/Executed pairs: each CanExecute sets e.CanExecute from the window mode, global flags
 * and the user's permissions, and each Executed carries out the action. Most inbox actions use the
 * same sequence. They read the mail ID from the first column of the selected grid row, reload the
 * item through MailDB.Open, open a dialog or change the database, and then call
 * WindowMailList_Init to rebuild the list. Failures are raised as plain exceptions inside a try
 * block, and the catch shows them through TaskDialog.ShowError. When ReferToPerson is on, the
 * user-mode radio buttons decide both the default filter and what Delete removes.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Data;

namespace Postbook
{
	public partial class WindowMailList : Window
	{
		/// <summary>
		/// Executed method for the Filter-Reset command.
		/// </summary>
		public void mnuFilterReset_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// refreshOnChange stays false for the whole batch of control resets below, and is set
			// back to true only before the single explicit WindowMailList_Init call.
			refreshOnChange = false;

			// User-mode radios are touched only when mail is assigned to persons; otherwise they
			// keep whatever state they had.
			if (Configuration.GlobalConfiguration.ReferToPerson)
			{
				// This maps the configured default mode onto a radio button: Postman→1,
				// CopyRecipient→3, Redirector→4, AdvancedView→5, anything else→2.
				if (Configuration.UserConfiguration.MailListDefaultUserMode == Definitions.UserMode.Postman)
				{
					this.BoxFilter_radUserMode1.IsChecked = true;
				}
				else if (Configuration.UserConfiguration.MailListDefaultUserMode == Definitions.UserMode.CopyRecipient)
				{
					this.BoxFilter_radUserMode3.IsChecked = true;
				}
				else if (Configuration.GlobalConfiguration.EnableMailRedirectionHistory && Configuration.UserConfiguration.MailListDefaultUserMode == Definitions.UserMode.Redirector)
				{
					this.BoxFilter_radUserMode4.IsChecked = true;
				}
				else if (Configuration.UserConfiguration.AdvancedView && Configuration.UserConfiguration.MailListDefaultUserMode == Definitions.UserMode.AdvancedView)
				{
					this.BoxFilter_radUserMode5.IsChecked = true;
				}
				else
				{
					this.BoxFilter_radUserMode2.IsChecked = true;
				}
			}

			// Every filter field goes back to its neutral value: first radio choices, empty combo
			// and text values, cleared dates and unchecked boxes.
			this.BoxFilter_radInternal1.IsChecked = true;
			this.BoxFilter_cboCategory.SelectedValue = string.Empty;
			this.BoxFilter_cboPriority.SelectedValue = string.Empty;
			this.BoxFilter_txtFriendlyID.Text = string.Empty;
			this.BoxFilter_txtSearchPhrase.Text = string.Empty;
			this.BoxFilter_cboPropertyBoolean01.SelectedValue = string.Empty;
			this.BoxFilter_cboPropertyBoolean02.SelectedValue = string.Empty;
			this.BoxFilter_txtPropertyText01.Text = string.Empty;
			this.BoxFilter_cboPropertyText01.SelectedValue = string.Empty;
			this.BoxFilter_txtPropertyText02.Text = string.Empty;
			this.BoxFilter_cboPropertyText02.SelectedValue = string.Empty;
			this.BoxFilter_chkExtendedSearch.IsChecked = false;
			this.BoxFilter_cboMedium.SelectedValue = string.Empty;
			// Null clears the date pickers, so the entry date range is open at both ends.
			this.BoxFilter_dpEntryDateFrom.SelectedDate = null;
			this.BoxFilter_dpEntryDateTo.SelectedDate = null;
			this.BoxFilter_chkResubmission.IsChecked = false;
			this.BoxFilter_chkAutoArchiving.IsChecked = false;
			this.BoxFilter_radSort1.IsChecked = true;
			this.BoxFilter_chkOrderDesc.IsChecked = false;

			refreshOnChange = true;

			// One rebuild of the list with all filters already reset, instead of one per changed
			// control.
			WindowMailList_Init(sender);

			// Focus goes to the checked user-mode radio, tested in order 1 to 5. If none is
			// checked, nothing is focused.
			if (Configuration.GlobalConfiguration.ReferToPerson)
			{
				if (this.BoxFilter_radUserMode1.IsChecked.Value)
				{
					this.BoxFilter_radUserMode1.Focus();
					return;
				}
				else if (this.BoxFilter_radUserMode2.IsChecked.Value)
				{
					this.BoxFilter_radUserMode2.Focus();
					return;
				}
				else if (this.BoxFilter_radUserMode3.IsChecked.Value)
				{
					this.BoxFilter_radUserMode3.Focus();
					return;
				}
				else if (this.BoxFilter_radUserMode4.IsChecked.Value)
				{
					this.BoxFilter_radUserMode4.Focus();
					return;
				}
				else if (this.BoxFilter_radUserMode5.IsChecked.Value)
				{
					this.BoxFilter_radUserMode5.Focus();
					return;
				}
			}
			else
			{
				this.BoxFilter_radInternal1.Focus();
				return;
			}
		}

		/// <summary>
		/// CanExecute method for the Help-About command.
		/// </summary>
		public void mnuHelpAbout_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// The command is enabled whenever it comes from a Control; any other source, or none,
			// disables it.
			Control targetControl = e.Source as Control;

			e.CanExecute = targetControl != null ? true : false;
		}

		/// <summary>
		/// Executed method for the Help-About command.
		/// </summary>
		public void mnuHelpAbout_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// The About window is owned by this window and shown as a dialog through the shared
			// ShowWindowAsDialog helper.
			WindowAbout window = new WindowAbout();
			window.Owner = this;

			ShowWindowAsDialog(window);
		}

		/// <summary>
		/// CanExecute method for the Help-Feedback command.
		/// </summary>
		public void mnuHelpFeedback_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			Control targetControl = e.Source as Control;

			e.CanExecute = targetControl != null ? true : false;
		}

		/// <summary>
		/// Executed method for the Help-Feedback command.
		/// </summary>
		public void mnuHelpFeedback_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// Same owner-and-dialog sequence as About, for the feedback window.
			WindowFeedback window = new WindowFeedback();
			window.Owner = this;

			ShowWindowAsDialog(window);
		}

		/// <summary>
		/// CanExecute method for the Help-LookForUpdates command.
		/// </summary>
		public void mnuHelpLookForUpdates_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			Control targetControl = e.Source as Control;

			e.CanExecute = targetControl != null ? true : false;
		}

		/// <summary>
		/// Executed method for the Help-LookForUpdates command.
		/// </summary>
		public void mnuHelpLookForUpdates_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// The running program's version is taken from the entry assembly's name.
				Version localVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;

				webServices.Postbook wsPostbook = new webServices.Postbook();
				// The web service returns the latest version as a string. The Version constructor
				// throws on a malformed string, and that is reported by the catch below like any
				// network failure.
				Version onlineVersion = new Version(wsPostbook.GetLatestVersion());

				// The service proxy is disposed straight after the one call it is needed for.
				wsPostbook.Dispose();

				// Version comparison goes component by component numerically, so a longer minor
				// number is not misordered as text would be. Only a strictly newer online version
				// counts as an update.
				if (localVersion < onlineVersion)
				{
					TaskDialog.ShowInformation(Properties.Resources.MessageText074, string.Empty, false);

					// After the update message the configured home page is launched through the
					// shell, which hands it to the system's default handler.
					System.Diagnostics.Process process = new System.Diagnostics.Process();
					process.StartInfo.FileName = Configuration.GlobalConfiguration.UrlHomePage;
					process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
					process.StartInfo.UseShellExecute = true;
					process.Start();
				}
				else
				{
					TaskDialog.ShowInformation(Properties.Resources.MessageText075, string.Empty, false);
				}
			}
			catch (Exception exc)
			{
				// Any failure, whether in the version lookup, the service call or the process
				// start, ends here with an error dialog.
				TaskDialog.ShowError(Properties.Resources.MessageText076, Properties.Resources.MessageText114, exc, false);
			}
		}

		/// <summary>
		/// CanExecute method for the Help-UserManual command.
		/// </summary>
		public void mnuHelpUserManual_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			Control targetControl = e.Source as Control;

			e.CanExecute = targetControl != null ? true : false;
		}

		/// <summary>
		/// Executed method for the Help-UserManual command.
		/// </summary>
		public void mnuHelpUserManual_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				// The manual's path is relative to the application directory. If the file is
				// missing or no PDF handler is registered, Start throws and the catch shows
				// MessageText045.
				process.StartInfo.FileName = Path.Combine(Common.GetApplicationPath(), "Help\\user_manual.pdf");
				process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
				// UseShellExecute lets the operating system pick the program associated with the
				// file type instead of running the file directly.
				process.StartInfo.UseShellExecute = true;
				process.Start();
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(Properties.Resources.MessageText045, string.Empty, exc, false);
			}
		}

		/// <summary>
		/// CanExecute method for the Help-Web command.
		/// </summary>
		public void mnuHelpWeb_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			Control targetControl = e.Source as Control;

			e.CanExecute = targetControl != null ? true : false;
		}

		/// <summary>
		/// Executed method for the Help-Web command.
		/// </summary>
		public void mnuHelpWeb_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				// The configured home page value goes straight to the shell, so it opens in
				// whatever program is registered for it.
				process.StartInfo.FileName = Configuration.GlobalConfiguration.UrlHomePage;
				process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
				process.StartInfo.UseShellExecute = true;
				process.Start();
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(Properties.Resources.MessageText045, string.Empty, exc, false);
			}
		}

		/// <summary>
		/// CanExecute method for the Inbox - AddCorresponding command.
		/// </summary>
		public void mnuInboxAddCorresponding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Adding is allowed only in inbox mode. When ReferToPerson is off, the AddItems
			// permission is not checked at all.
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox) && (!Configuration.GlobalConfiguration.ReferToPerson || Configuration.UserConfiguration.AddItems);
		}

		/// <summary>
		/// Executed method for the Inbox - AddCorresponding command.
		/// </summary>
		public void mnuInboxAddCorresponding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// With no selected row (SelectedIndex -1) the command silently does nothing.
				if (this.dataGrid1.SelectedIndex != -1)
				{
					// The first column of the bound row is taken as the mail ID. The item is
					// reloaded from the database rather than read from the grid, so the dialog
					// works on current data.
					Definitions.MailItem selectedItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

					// A mail that can no longer be opened (for example, deleted meanwhile) is
					// turned into an exception so the shared error dialog reports it.
					if (selectedItem == null)
					{
						throw new Exception();
					}

					WindowMailItem window = new WindowMailItem(this);
					window.Owner = this;
					// The new item is opened in sent mode, keeps the selected mail's
					// internal/external setting, and is linked back to it through RelatedMailID.
					window.WindowMode = WindowMailItemMode.SentAddCorresponding;
					window.Internal = selectedItem.Internal;
					window.RelatedMailID = selectedItem.MailID;

					ShowWindowAsDialog(window);
				}
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, exc);
			}
		}

		/// <summary>
		/// CanExecute method for the Inbox - AddDuplicate command.
		/// </summary>
		public void mnuInboxAddDuplicate_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox) && (!Configuration.GlobalConfiguration.ReferToPerson || Configuration.UserConfiguration.AddItems);
		}

		/// <summary>
		/// Executed method for the Inbox - AddDuplicate command.
		/// </summary>
		public void mnuInboxAddDuplicate_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				if (this.dataGrid1.SelectedIndex != -1)
				{
					Definitions.MailItem selectedItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

					if (selectedItem == null)
					{
						throw new Exception();
					}

					WindowMailItem window = new WindowMailItem(this);
					window.Owner = this;
					// Unlike the corresponding entry, a duplicate stays in the inbox and refers to
					// its source through OriginMailID instead of RelatedMailID.
					window.WindowMode = WindowMailItemMode.InboxAddDuplicate;
					window.Internal = selectedItem.Internal;
					window.OriginMailID = selectedItem.MailID;

					ShowWindowAsDialog(window);
				}
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, exc);
			}
		}

		/// <summary>
		/// CanExecute method for the Inbox - AddExternal command.
		/// </summary>
		public void mnuInboxAddExternal_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox) && (!Configuration.GlobalConfiguration.ReferToPerson || Configuration.UserConfiguration.AddItems);
		}

		/// <summary>
		/// Executed method for the Inbox - AddExternal command.
		/// </summary>
		public void mnuInboxAddExternal_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// No selection is needed: a blank inbox item is opened, preset to external.
				WindowMailItem window = new WindowMailItem(this);
				window.Owner = this;
				window.WindowMode = WindowMailItemMode.InboxAddNormal;
				window.Internal = Definitions.Internal.External;

				ShowWindowAsDialog(window);
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, exc);
			}
		}

		/// <summary>
		/// CanExecute method for the Inbox - AddInternal command.
		/// </summary>
		public void mnuInboxAddInternal_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox) && (!Configuration.GlobalConfiguration.ReferToPerson || Configuration.UserConfiguration.AddItems);
		}

		/// <summary>
		/// Executed method for the Inbox - AddInternal command.
		/// </summary>
		public void mnuInboxAddInternal_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// Same as the external case except that the new item is preset to internal.
				WindowMailItem window = new WindowMailItem(this);
				window.Owner = this;
				window.WindowMode = WindowMailItemMode.InboxAddNormal;
				window.Internal = Definitions.Internal.Internal;

				ShowWindowAsDialog(window);
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, exc);
			}
		}

		/// <summary>
		/// CanExecute method for the Inbox - AutoArchiving command.
		/// </summary>
		public void mnuInboxAutoArchiving_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox);
		}

		/// <summary>
		/// Executed method for the Inbox - AutoArchiving command.
		/// </summary>
		public void mnuInboxAutoArchiving_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// The confirmation text inserts the configured month threshold, so the user sees
				// the age limit before anything is archived.
				string messageText = "Durch die AutoArchivierung werden Ihre Posteingänge archiviert, die älter als " + Configuration.GlobalConfiguration.MonthsAutoArchiving.ToString() + " Monat(e) sind. Möchten Sie fortfahren?";

				if (TaskDialog.ShowQuestion(messageText, string.Empty, MessageBoxResult.Yes) == MessageBoxResult.Yes)
				{
					// agencyPersonID stays null unless mail is assigned to persons. In that case
					// archiving is limited to this user's mail.
					int? agencyPersonID = null;
					int archivedMailCount = 0;
					int archivedCopyCount = 0;

					if (Configuration.GlobalConfiguration.ReferToPerson)
					{
						agencyPersonID = Configuration.UserConfiguration.AgencyPersonID;
					}

					archivedMailCount = Definitions.MailDB.GetAutoArchivingResult(Definitions.Mode.Inbox, agencyPersonID);

					// A negative count is the failure signal from GetAutoArchivingResult and is
					// raised so the catch reports it.
					if (archivedMailCount < 0)
					{
						throw new Exception();
					}

					// Carbon copies are archived only in person mode. agencyPersonID.Value is
					// non-null here because the same flag set it above.
					if (Configuration.GlobalConfiguration.ReferToPerson)
					{
						archivedCopyCount = Definitions.CarbonCopyDB.GetAutoArchivingResult(Definitions.Mode.Inbox, agencyPersonID.Value);

						if (archivedCopyCount < 0)
						{
							throw new Exception();
						}
					}

					WindowMailList_Init(sender);
					// The reported total adds both counts, for example 12 mails plus 3 copies
					// shows 15. The list is rebuilt first so the archived entries are already
					// gone.
					TaskDialog.ShowInformation(string.Format("{0} {1}", Properties.Resources.MessageText039, (archivedMailCount + archivedCopyCount).ToString()), string.Empty, false);
				}
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(Properties.Resources.MessageText040, string.Empty, exc, false);
			}
		}

		/// <summary>
		/// CanExecute method for the Inbox - ChangePostman command.
		/// </summary>
		public void mnuInboxChangePostman_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Changing the postman needs inbox mode, person assignment and system-administration
			// rights, all three together.
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox && Configuration.GlobalConfiguration.ReferToPerson && Configuration.UserConfiguration.SystemAdministration);
		}

		/// <summary>
		/// Executed method for the Inbox - ChangePostman command.
		/// </summary>
		public void mnuInboxChangePostman_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				if (this.dataGrid1.SelectedIndex != -1)
				{
					Definitions.MailItem selectedItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

					if (selectedItem == null)
					{
						throw new Exception();
					}

					// The creation time is cut to its date, so only whole days count. Created must
					// have a value; if it is null, .Value throws and the catch reports it.
					DateTime createdDate = new DateTime(selectedItem.Created.Value.Year, selectedItem.Created.Value.Month, selectedItem.Created.Value.Day);

					// The editing window runs through the day that is DaysMailEditing days after
					// creation. With a limit of 7, a mail created on day D can be changed through
					// day D+7 and is refused from day D+8.
					if (DateTime.Compare(createdDate.AddDays(Configuration.GlobalConfiguration.DaysMailEditing), new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day)) >= 0)
					{
						WindowChangePostman window = new WindowChangePostman(this);
						window.Owner = this;
						window.MailID = selectedItem.MailID;

						ShowWindowAsDialog(window);
					}
					else
					{
						// Past the editing window the dialog is not opened and an information
						// message is shown instead.
						TaskDialog.ShowInformation(Properties.Resources.MessageText050, string.Empty, false);
					}
				}
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, exc);
			}
		}

		/// <summary>
		/// CanExecute method for the Inbox - ColumnsReset command.
		/// </summary>
		public void mnuInboxColumnsReset_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox);
		}

		/// <summary>
		/// Executed method for the Inbox - ColumnsReset command.
		/// </summary>
		public void mnuInboxColumnsReset_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				// The saved inbox column layout is replaced with the defaults and applied to the
				// grid before the list is reloaded.
				dataGrid1_columnInfosInbox = dataGrid1_GetDefaultColumnInfos(WindowMailListMode.Inbox);
				dataGrid1_SetColumnInfo();

				// The reload is called with a null sender, since no event source is involved here.
				WindowMailList_Init(null);
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, exc);
			}
		}

		/// <summary>
		/// CanExecute method for the Inbox - ConvertToSent command.
		/// </summary>
		public void mnuInboxConvertToSent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox);
		}

		/// <summary>
		/// Executed method for the Inbox - ConvertToSent command.
		/// </summary>
		public void mnuInboxConvertToSent_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				if (this.dataGrid1.SelectedIndex != -1)
				{
					Definitions.MailItem selectedItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

					if (selectedItem == null)
					{
						throw new Exception();
					}

					DateTime createdDate = new DateTime(selectedItem.Created.Value.Year, selectedItem.Created.Value.Month, selectedItem.Created.Value.Day);

					// The same whole-day editing window as in Edit and ChangePostman applies
					// before a mail may be converted.
					if (DateTime.Compare(createdDate.AddDays(Configuration.GlobalConfiguration.DaysMailEditing), new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day)) >= 0)
					{
						// The question text depends on whether inbox and sent numbers must be
						// unique, because that decides whether the number is kept or replaced.
						if (TaskDialog.ShowQuestion((Configuration.GlobalConfiguration.EnforceUniqueInboxSentID) ? Properties.Resources.MessageText094 : Properties.Resources.MessageText095, Properties.Resources.MessageText034, MessageBoxResult.Yes) == MessageBoxResult.Yes)
						{
							int newInboxSentID;

							if (Configuration.GlobalConfiguration.EnforceUniqueInboxSentID)
							{
								// With unique numbering enforced, the mail keeps its existing
								// number. Otherwise it gets the next number from the sent
								// sequence.
								newInboxSentID = selectedItem.InboxSentID;
							}
							else
							{
								newInboxSentID = Definitions.MailDB.GetNewInboxSentID(Definitions.Mode.Sent);
							}

							// The correction remark is built before InboxSentID is overwritten, so
							// it can still show the old inbox number next to the new sent number,
							// with user, date and time.
							string messageText = "Berichtigung: In Postausgang konvertieren von '" + Configuration.GlobalConfiguration.PrefixInboxID + selectedItem.InboxSentID.ToString(Configuration.GlobalConfiguration.InboxSentIDFormatString) + "' in '" + Configuration.GlobalConfiguration.PrefixSentID + newInboxSentID.ToString(Configuration.GlobalConfiguration.InboxSentIDFormatString) + "' durch '" + Configuration.UserConfiguration.DisplayString + "' am " + DateTime.Now.ToShortDateString() + " um " + DateTime.Now.ToShortTimeString() + " Uhr";

							selectedItem.InboxSentID = newInboxSentID;
							selectedItem.Mode = Definitions.Mode.Sent;
							// The related-mail link is cleared as the item changes to sent mode.
							selectedItem.RelatedMailID = null;

							// An empty Remarks field takes the text alone; otherwise it goes on a
							// new line. A null Remarks does not match string.Empty, so the result
							// then begins with a bare line break.
							if (selectedItem.Remarks == string.Empty)
							{
								selectedItem.Remarks = messageText;
							}
							else
							{
								selectedItem.Remarks = selectedItem.Remarks + Environment.NewLine + messageText;
							}

							selectedItem.TimeStamp = DateTime.Now;

							// Any result other than NoError aborts before the list refresh and the
							// success message.
							if (Definitions.MailDB.Update(selectedItem) != ReturnValue.NoError)
							{
								throw new Exception();
							}

							WindowMailList_Init(sender);
							TaskDialog.ShowInformation("Der Vorgang wurde unter Zuweisung der Postausgangsnummer '" + Configuration.GlobalConfiguration.PrefixSentID + newInboxSentID.ToString(Configuration.GlobalConfiguration.InboxSentIDFormatString) + "' erfolgreich beendet.", string.Empty, false);
						}
					}
					else
					{
						TaskDialog.ShowInformation(Properties.Resources.MessageText050, string.Empty, false);
					}
				}
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, exc);
			}
		}

		/// <summary>
		/// CanExecute method for the Inbox - Delete command
		/// </summary>
		public void mnuInboxDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox);
		}

		/// <summary>
		/// Executed method for the Inbox - Delete command.
		/// </summary>
		public void mnuInboxDelete_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				if (this.dataGrid1.SelectedIndex != -1)
				{
					Definitions.MailItem selectedItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

					if (selectedItem == null)
					{
						throw new Exception();
					}

					if (TaskDialog.ShowQuestion(Properties.Resources.MessageText028, string.Empty, MessageBoxResult.Yes) == MessageBoxResult.Yes)
					{
						// Without person assignment, or in user modes 1, 2, 4 or 5, the mail
						// record itself is deleted.
						if (!Configuration.GlobalConfiguration.ReferToPerson || (this.BoxFilter_radUserMode1.IsChecked.Value || this.BoxFilter_radUserMode2.IsChecked.Value || this.BoxFilter_radUserMode4.IsChecked.Value || this.BoxFilter_radUserMode5.IsChecked.Value))
						{
							if (Definitions.MailDB.Delete(selectedItem) != ReturnValue.NoError)
							{
								throw new Exception();
							}
						}
						else if (this.BoxFilter_radUserMode3.IsChecked.Value)
						{
							Definitions.CarbonCopyItem selectedCCItem = Definitions.CarbonCopyDB.Open(selectedItem.MailID, Configuration.UserConfiguration.AgencyPersonID);

							if (selectedCCItem == null)
							{
								throw new Exception();
							}

							if (Definitions.CarbonCopyDB.Delete(selectedCCItem) != ReturnValue.NoError)
							{
								throw new Exception();
							}
						}

						WindowMailList_Init(sender);
					}
				}
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(Properties.Resources.MessageText036, string.Empty, exc, false);
			}
		}

		/// <summary>
		/// CanExecute method the Inbox - Documents command.
		/// </summary>
		public void mnuInboxDocuments_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Documents need inbox mode, both document flags enabled, and, when ReferToPerson is
			// on, the ViewDocuments permission.
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox && Configuration.GlobalConfiguration.EnableDocumentsByCustomer && Configuration.GlobalConfiguration.EnableDocumentsByLicenseLevel && (!Configuration.GlobalConfiguration.ReferToPerson || Configuration.UserConfiguration.ViewDocuments));
		}

		/// <summary>
		/// Executed method for the Inbox - Documents command.
		/// </summary>
		public void mnuInboxDocuments_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				if (this.dataGrid1.SelectedIndex != -1)
				{
					Definitions.MailItem selectedItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

					if (selectedItem == null)
					{
						throw new Exception();
					}

					// The document window gets only the mail ID and loads everything else from it.
					WindowMailDocument window = new WindowMailDocument(this);
					window.Owner = this;
					window.MailID = selectedItem.MailID;

					ShowWindowAsDialog(window);
				}
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, exc);
			}
		}

		/// <summary>
		/// CanExecute method for the Inbox - Edit command.
		/// </summary>
		public void mnuInboxEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox);
		}

		/// <summary>
		/// Executed method for the Inbox - Edit command.
		/// </summary>
		public void mnuInboxEdit_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				if (this.dataGrid1.SelectedIndex != -1)
				{
					Definitions.MailItem selectedItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

					if (selectedItem == null)
					{
						throw new Exception();
					}

					DateTime createdDate = new DateTime(selectedItem.Created.Value.Year, selectedItem.Created.Value.Month, selectedItem.Created.Value.Day);

					// The same whole-day editing window again. Outside it, only the information
					// message is shown.
					if (DateTime.Compare(createdDate.AddDays(Configuration.GlobalConfiguration.DaysMailEditing), new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day)) >= 0)
					{
						WindowMailItem window = new WindowMailItem(this);
						window.Owner = this;
						// Edit mode opens the existing mail by ID instead of prefilling fields as
						// the add commands do.
						window.WindowMode = WindowMailItemMode.InboxEdit;
						window.MailID = selectedItem.MailID;

						ShowWindowAsDialog(window);
					}
					else
					{
						TaskDialog.ShowInformation(Properties.Resources.MessageText050, string.Empty, false);
					}
				}
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, exc);
			}
		}

		/// <summary>
		/// CanExecute method for the Inbox - Notes command.
		/// </summary>
		public void mnuInboxNotes_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox);
		}

		/// <summary>
		/// Executed method for the Inbox - Notes command.
		/// </summary>
		public void mnuInboxNotes_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				if (this.dataGrid1.SelectedIndex != -1)
				{
					Definitions.MailItem selectedItem = Definitions.MailDB.Open(Convert.ToInt32(((DataRowView)this.dataGrid1.SelectedItem).Row.ItemArray[0]));

					if (selectedItem == null)
					{
						throw new Exception();
					}

					// Notes are reached through the mail ID alone, with no editing-window check,
					// so older mails can still take notes.
					WindowMailNote window = new WindowMailNote(this);
					window.Owner = this;
					window.MailID = selectedItem.MailID;

					ShowWindowAsDialog(window);
				}
			}
			catch (Exception exc)
			{
				TaskDialog.ShowError(string.Empty, string.Empty, exc);
			}
		}

		/// <summary>
		/// CanExecute method for the Inbox - PrintReceiptLabel-DefaultConfiguration command.
		/// </summary>
		public void mnuInboxPrintReceiptLabelDefaultConfiguration_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Label printing is offered only in inbox mode with label printing enabled globally.
			e.CanExecute = (WindowMode == WindowMailListMode.Inbox && Configuration.GlobalConfiguration.EnableLabelPrinting);
		}
	}
}
