/*
 * Drives a single form window for creating or editing one inbox or sent mail record. The caller
 * constructs it with the list window, then sets WindowMode and whichever of MailID, OriginMailID,
 * RelatedMailID, PresetUID and Internal that mode needs, and then shows it. The constructor fills
 * the lookup lists from the configuration and the database, the WindowMode setter derives private
 * flags and toggles which groups are visible, and Window_Loaded uses those flags to prefill the
 * form. The apply handlers turn the form back into a MailItem, write it through MailDB, and then
 * add carbon copies, an editing log entry, a redirection entry and an address record as the
 * configuration requires. After a successful save the list window is told to reload, and in some
 * cases a receipt label is printed. Every step after the mail insert checks a ReturnValue, and any
 * failure surfaces as a resource message in lblError.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Printing;
using Postbook.Configuration;
using Postbook.Definitions;
using Microsoft.Reporting.WinForms;
using System.IO;
using Microsoft.Win32;

namespace Postbook
{
    public partial class WindowMailItem : Window
    {
        /// <summary>
        /// List window that owns this form; after each successful save its
        /// WindowMailList_Init(null) is called so the list shows the new or changed record. It may
        /// be null, and every use checks for that first.
        /// </summary>
        private WindowMailList parentWindow;
        /// <summary>
        /// Backing field for WindowMode. It is written only by the property setter, which also
        /// derives the flags below from it.
        /// </summary>
        private WindowMailItemMode windowMode;
        private Definitions.Internal internal_;
        private int? mailID;
        private int? originMailID;
        private Guid? presetUID;
        private int? relatedMailID;
        /// <summary>
        /// The add/edit flags below are derived from WindowMode and read by every handler instead
        /// of the mode itself. Each mode sets exactly one of addCorresponding, addDuplicate,
        /// addNormal, addPreset or edit, and inboxFlag additionally marks the inbox modes. When all
        /// four add flags are false the window is in edit mode, and the apply and license checks
        /// rely on that.
        /// </summary>
        private bool addCorrespondingFlag;
        private bool addDuplicateFlag;
        private bool addNormalFlag;
        private bool addPresetFlag;
        private bool editFlag;
        /// <summary>
        /// True for the Inbox* modes and false for the Sent* modes. It selects Mode.Inbox or
        /// Mode.Sent on insert, swaps the sender/recipient captions, hides postage for inbox
        /// records, and gates automatic receipt-label printing.
        /// </summary>
        private bool inboxFlag;
        /// <summary>
        /// Set to true just before a programmatic Close after a successful Apply, so Window_Closing
        /// skips the discard question. Cancel and the Next/New buttons leave it false, so closing
        /// from those paths still asks.
        /// </summary>
        private bool hideMessageOnClosing;
        /// <summary>
        /// Last date seen by dpResubmissionDate_SelectedDateChanged. It lets that handler react
        /// only to a real change of the picker value and not to repeated events carrying the same
        /// date.
        /// </summary>
        private DateTime? dpResubmissionDateSelectedDate;
        /// <summary>
        /// Captured once when the window is constructed, with the time part removed. Every date
        /// suggestion, the preset entry date and the resubmission default are computed from it, so
        /// a window left open past midnight keeps proposing the earlier day.
        /// </summary>
        private DateTime currentDate = DateTime.Now.Date;

        /// <summary>
        /// Setting the mode derives the flags and immediately reconfigures captions and visibility.
        /// Because the controls it touches must already exist, it has to be set after the
        /// constructor has run, and because Window_Loaded reads the flags, it has to be set before
        /// the window is shown.
        /// </summary>
        public WindowMailItemMode WindowMode
        {
            get { return windowMode; }
            set
            {
                // The flags are only ever set to true here and never cleared. Assigning a second
                // mode therefore adds its flags to the earlier ones instead of replacing them.
                windowMode = value;

                switch (value)
                {
                    case WindowMailItemMode.InboxAddCorresponding:
                        addCorrespondingFlag = true;
                        inboxFlag = true;
                        break;
                    case WindowMailItemMode.InboxAddDuplicate:
                        addDuplicateFlag = true;
                        inboxFlag = true;
                        break;
                    case WindowMailItemMode.InboxAddNormal:
                        addNormalFlag = true;
                        inboxFlag = true;
                        break;
                    case WindowMailItemMode.InboxEdit:
                        editFlag = true;
                        inboxFlag = true;
                        break;
                    case WindowMailItemMode.SentAddCorresponding:
                        addCorrespondingFlag = true;
                        break;
                    case WindowMailItemMode.SentAddDuplicate:
                        addDuplicateFlag = true;
                        break;
                    case WindowMailItemMode.SentAddNormal:
                        addNormalFlag = true;
                        break;
                    case WindowMailItemMode.SentAddPreset:
                        addPresetFlag = true;
                        break;
                    case WindowMailItemMode.SentEdit:
                        editFlag = true;
                        break;
                    default:
                        break;
                }

                // The number group is shown only when editing, because new records have no number
                // until MailDB.AddNew has run.
                grp1.Header = inboxFlag ? "Posteingangs-Nr." : "Postausgangs-Nr.";
                grp1.Visibility = Common.GetVisibility(editFlag, true);
                grp2.Header = inboxFlag ? "Bezug auf Postausgangs-Nr." : "Bezug auf Posteingangs-Nr.";
                // The reference group is hidden for normal and preset adds, which have no related
                // mail; corresponding, duplicate and edit modes can show a related number.
                grp2.Visibility = Common.GetVisibility(addNormalFlag == false && addPresetFlag == false, true);
                // The option to save the typed address to the address book is offered for normal
                // adds and sent duplicates. Inbox duplicates copy the address from the origin
                // mail, so the option is hidden for them.
                chkAddress.Visibility = Common.GetVisibility((inboxFlag == false && addDuplicateFlag == true) || addNormalFlag == true, true);
                lblEntryDate.Content = (inboxFlag ? GlobalConfiguration.TitleEntryDateInbox : GlobalConfiguration.TitleEntryDateSent) + ":";                
                grp5.Header = inboxFlag ? "Empfänger" : "Absender";
                // == binds tighter than &&, so this reads ReferToPerson && ((corresponding ||
                // normal || preset) == true). For example, in SentAddDuplicate mode with
                // ReferToPerson on, grp5 is hidden and grp6, whose condition is the negation
                // inside, is shown.
                grp5.Visibility = Common.GetVisibility(GlobalConfiguration.ReferToPerson && (addCorrespondingFlag || addNormalFlag || addPresetFlag) == true, true);
                grp6.Header = inboxFlag ? "Empfänger" : "Absender";
                grp6.Visibility = Common.GetVisibility(GlobalConfiguration.ReferToPerson && (addCorrespondingFlag || addNormalFlag || addPresetFlag) == false, true);
                // grp7 and grp8 split the same way: with ReferToPerson on, grp7 is shown for all
                // modes except duplicates and grp8 only for duplicates, whose copy recipients come
                // from the origin mail rather than the selectable checklist.
                grp7.Visibility = Common.GetVisibility(GlobalConfiguration.ReferToPerson && (addCorrespondingFlag || addNormalFlag || addPresetFlag || editFlag) == true, true);
                grp8.Visibility = Common.GetVisibility(GlobalConfiguration.ReferToPerson && (addCorrespondingFlag || addNormalFlag || addPresetFlag || editFlag) == false, true);
                chkRelatedResubmission.Content = inboxFlag ? "Wiedervorlagekennz. u. -datum Postausgang löschen, falls vorhanden" : "Wiedervorlagekennz. u. -datum Posteingang löschen, falls vorhanden";
                // Clearing the related mail's resubmission is offered only when answering a
                // related mail; btnApply_Click then acts on RelatedMailID.
                chkRelatedResubmission.Visibility = Common.GetVisibility(addCorrespondingFlag, true);
                // Postage is entered only for sent mail and only when the calculator is enabled,
                // which is the same condition Add_MailItem and the edit path use before reading
                // cboPostage.
                grp11.Visibility = Common.GetVisibility(GlobalConfiguration.EnablePostageCalculator && inboxFlag == false, true);
                // Next and New keep the window open for further entries; they are offered only for
                // normal and duplicate adds, the two cases btnApplyNextOrNew_Click handles.
                btnApplyNext.Visibility = Common.GetVisibility(addNormalFlag || addDuplicateFlag, true);
                btnApplyNew.Visibility = Common.GetVisibility(addNormalFlag || addDuplicateFlag, true);
                // The redirections report needs an existing MailID, so the button appears only in
                // edit mode; Window_Loaded later enables it only when history entries exist.
                btnRedirections.Visibility = Common.GetVisibility(editFlag, true);
            }
        }

        /// <summary>
        /// Internal/external marker copied onto new mail and address records and passed to the
        /// address selection window. Window_Loaded uses it to append " (intern)" or " (extern)" to
        /// the title of add modes.
        /// </summary>
        public Definitions.Internal Internal
        {
            get { return internal_; }
            set { internal_ = value; }
        }

        /// <summary>
        /// Identifier of the record being edited. The edit modes require it: Window_Loaded,
        /// btnApply_Click and btnRedirections_Click read it, and a null value ends in the error
        /// paths.
        /// </summary>
        public int? MailID
        {
            get { return mailID; }
            set { mailID = value; }
        }

        /// <summary>
        /// Identifier of the record a duplicate is copied from. Init_Duplicate reads it, and the
        /// duplicate save paths copy PersonID2 and the related persons from that record.
        /// </summary>
        public int? OriginMailID
        {
            get { return originMailID; }
            set { originMailID = value; }
        }

        /// <summary>
        /// Key of the preset record used in SentAddPreset mode. Init_Preset loads it, and a
        /// successful Apply deletes that preset.
        /// </summary>
        public Guid? PresetUID
        {
            get { return presetUID; }
            set { presetUID = value; }
        }

        /// <summary>
        /// Identifier of the mail the new one refers to. It is stored as the new record's
        /// RelatedMailID in every add mode. It is set by the caller for corresponding adds and
        /// overwritten by Init_Duplicate when the origin has a related mail.
        /// </summary>
        public int? RelatedMailID
        {
            get { return relatedMailID; }
            set { relatedMailID = value; }
        }

        /// <summary>
        /// Uniform zoom of the form content. The getter reads only ScaleX because the setter always
        /// keeps ScaleX and ScaleY equal.
        /// </summary>
        private double ScaleFactor
        {
            get { return gridScaleTransform.ScaleX; }
            set
            {
                // The window size is first divided by the old scale to get the unscaled size, then
                // multiplied by the new scale. For example, a width of 960 at scale 1.2 becomes
                // 960 / 1.2 * 1.0 = 800 when the scale is set to 1.0.
                this.Width = this.Width / gridScaleTransform.ScaleX * value;
                this.Height = this.Height / gridScaleTransform.ScaleY * value;
                gridScaleTransform.ScaleX = value;
                gridScaleTransform.ScaleY = value;
            }
        }

        /// <summary>
        /// Fills every lookup list and static caption once. Data-dependent prefilling waits for
        /// Window_Loaded, because WindowMode and the identifiers are assigned only after
        /// construction.
        /// </summary>
        public WindowMailItem(WindowMailList ParentWindow)
        {
            InitializeComponent();

            parentWindow = ParentWindow;

            try
            {
                // The stored zoom is a percentage, so a DefaultZoomLevel of 125 gives a
                // ScaleFactor of 1.25. It is applied only when user-specific configuration is in
                // use.
                if (GlobalConfiguration.ReferToPerson)
                {
                    if (UserConfiguration.DefaultZoomLevel != null)
                    {
                        ScaleFactor = UserConfiguration.DefaultZoomLevel.Value / 100f;
                    }
                }

                Title = Common.GetWindowTitle();
                lblRelatedFriendlyID.Content = GlobalConfiguration.NoValueString;

                // The salutation list starts with a no-selection entry whose Tag is empty. Setting
                // SelectedValue to string.Empty later selects that entry, and saves turn it into
                // an empty salutation.
                ComboBoxItem salutationItemDefault = new ComboBoxItem();
                salutationItemDefault.Content = Properties.Resources.TextNoSelection;
                salutationItemDefault.Tag = string.Empty;
                cboSalutation.Items.Add(salutationItemDefault);
                foreach (SalutationItem salutationItem_ in SalutationDB.GetItems())
                {
                    ComboBoxItem comboBoxItem_ = new ComboBoxItem();
                    comboBoxItem_.Content = salutationItem_.DisplayString;
                    comboBoxItem_.Tag = salutationItem_.DisplayString;
                    cboSalutation.Items.Add(comboBoxItem_);
                }
                cboSalutation.SelectedValue = string.Empty;

                lblRequiredFieldMarkerStreet.Visibility = Common.GetVisibility(GlobalConfiguration.EnforceStreet, false);
                lblRequiredFieldMarkerPostalCode.Visibility = Common.GetVisibility(GlobalConfiguration.EnforcePostalCode, false);
                lblRequiredFieldMarkerCity.Visibility = Common.GetVisibility(GlobalConfiguration.EnforceCity, false);

                // Countries get no empty entry; cboCountry is read through its Text, so free text
                // and an empty text both remain possible.
                foreach (IBasicItem countryItem in CountryDB.GetItems())
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = countryItem.DisplayString;
                    comboBoxItem.Tag = countryItem.DisplayString;
                    cboCountry.Items.Add(comboBoxItem);
                }

                // The "no selection" BasicItem with an empty value is put first. Saves test
                // SelectedValue.ToString() against string.Empty to store MediumID as null, and the
                // same pattern is used for persons, departments and categories.
                List<IBasicItem> mediumItems = MediumDB.GetItems();
                mediumItems.Insert(0, new BasicItem(string.Empty, Properties.Resources.TextNoSelection));
                cboMedium.ItemsSource = mediumItems;
                cboMedium.SelectedValue = string.Empty;
                lblRequiredFieldMarkerMedium.Visibility = Common.GetVisibility(GlobalConfiguration.EnforceMedium, false);

                // The picker cannot go before 1 January of FirstYear. The suggestion buttons below
                // are disabled under the same limit.
                dpEntryDate.DisplayDateStart = new DateTime(GlobalConfiguration.FirstYear, 1, 1);
                // The three entry-date buttons propose the current date and the two preceding
                // ones. With SuggestOnlyMondayToFriday they take offsets 0, 1 and 2 from
                // Common.GetMondayToFridayPastDate instead of plain day subtraction. Each button
                // shows its date as "dd.MM." and its click handler recomputes the same value.
                DateTime entryDateSuggestion1 = GlobalConfiguration.SuggestOnlyMondayToFriday ? Common.GetMondayToFridayPastDate(currentDate, 0) : currentDate;
                btnEntryDateSuggest1.Content = entryDateSuggestion1.ToString("dd.MM.");
                // A suggestion earlier than 1 January of FirstYear cannot be chosen in the picker,
                // so its button is disabled. For example, on 1 January of FirstYear only the first
                // button stays enabled.
                btnEntryDateSuggest1.IsEnabled = entryDateSuggestion1 >= new DateTime(GlobalConfiguration.FirstYear, 1, 1);
                DateTime entryDateSuggestion2 = GlobalConfiguration.SuggestOnlyMondayToFriday ? Common.GetMondayToFridayPastDate(currentDate, 1) : currentDate.AddDays(-1);
                btnEntryDateSuggest2.Content = entryDateSuggestion2.ToString("dd.MM.");
                btnEntryDateSuggest2.IsEnabled = entryDateSuggestion2 >= new DateTime(GlobalConfiguration.FirstYear, 1, 1);
                DateTime entryDateSuggestion3 = GlobalConfiguration.SuggestOnlyMondayToFriday ? Common.GetMondayToFridayPastDate(currentDate, 2) : currentDate.AddDays(-2);
                btnEntryDateSuggest3.Content = entryDateSuggestion3.ToString("dd.MM.");
                btnEntryDateSuggest3.IsEnabled = entryDateSuggestion3 >= new DateTime(GlobalConfiguration.FirstYear, 1, 1);

                // Preset subjects only fill the drop-down; cboSubject is read through Text, so any
                // typed subject is also accepted.
                foreach (IBasicItem presetSubjectItem in PresetSubjectDB.GetItems(string.Empty, false))
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = presetSubjectItem.DisplayString;
                    comboBoxItem.Tag = presetSubjectItem.DisplayString;
                    cboSubject.Items.Add(comboBoxItem);
                }

                lblInternalDate.Content = GlobalConfiguration.TitleInternalDate + ":";
                dpInternalDate.DisplayDateStart = new DateTime(GlobalConfiguration.FirstYear, 1, 1);
                DateTime internalDateSuggestion1 = GlobalConfiguration.SuggestOnlyMondayToFriday ? Common.GetMondayToFridayPastDate(currentDate, 0) : currentDate;
                btnInternalDateSuggest1.Content = internalDateSuggestion1.ToString("dd.MM.");
                btnInternalDateSuggest1.IsEnabled = internalDateSuggestion1 >= new DateTime(GlobalConfiguration.FirstYear, 1, 1);
                DateTime internalDateSuggestion2 = GlobalConfiguration.SuggestOnlyMondayToFriday ? Common.GetMondayToFridayPastDate(currentDate, 1) : currentDate.AddDays(-1);
                btnInternalDateSuggest2.Content = internalDateSuggestion2.ToString("dd.MM.");
                btnInternalDateSuggest2.IsEnabled = internalDateSuggestion2 >= new DateTime(GlobalConfiguration.FirstYear, 1, 1);
                DateTime internalDateSuggestion3 = GlobalConfiguration.SuggestOnlyMondayToFriday ? Common.GetMondayToFridayPastDate(currentDate, 2) : currentDate.AddDays(-2);
                btnInternalDateSuggest3.Content = internalDateSuggestion3.ToString("dd.MM.");
                btnInternalDateSuggest3.IsEnabled = internalDateSuggestion3 >= new DateTime(GlobalConfiguration.FirstYear, 1, 1);

                // The person, department and copy-recipient lists are loaded only when
                // ReferToPerson is on. Otherwise the related combos keep no items, and the code
                // that reads them sits behind the same check.
                if (GlobalConfiguration.ReferToPerson)
                {
                    List<IBasicItem> personItems = PersonDB.GetItems(string.Empty, false, false, PersonDB.ListStatus.OnlineItems);
                    personItems.Insert(0, new BasicItem(string.Empty, Properties.Resources.TextNoSelection));
                    cboPerson.ItemsSource = personItems;
                    cboPerson.SelectedValue = string.Empty;
                }

                radPersonID22.Content = GlobalConfiguration.TitleDepartment + ":";
                if (GlobalConfiguration.ReferToPerson)
                {
                    List<IBasicItem> departmentItems = DepartmentDB.GetItems(false);
                    departmentItems.Insert(0, new BasicItem(string.Empty, Properties.Resources.TextNoSelection));
                    cboDepartment.ItemsSource = departmentItems;
                    cboDepartment.SelectedValue = string.Empty;
                }

                lblRecipientSender.Content = GlobalConfiguration.NoValueString;
                if (GlobalConfiguration.ReferToPerson)
                {
                    // This is a separate list from the one bound to cboPerson and has no empty
                    // entry. Handlers that preselect copy recipients match records to these items
                    // by ID, because SelectedItems must contain the checklist's own instances.
                    clbCopyRecipients.ItemsSource = PersonDB.GetItems(string.Empty, false, false, PersonDB.ListStatus.OnlineItems);
                }

                // Only the lower limit is set; the date itself is filled by chkResubmission_Click
                // or from a loaded record.
                dpResubmissionDate.DisplayDateStart = new DateTime(GlobalConfiguration.FirstYear, 1, 1);

                List<IBasicItem> categoryItems = CategoryDB.GetItems();
                categoryItems.Insert(0, new BasicItem(string.Empty, Properties.Resources.TextNoSelection));
                cboCategory.ItemsSource = categoryItems;
                cboCategory.SelectedValue = string.Empty;
                lblRequiredFieldMarkerCategory.Visibility = Common.GetVisibility(GlobalConfiguration.EnforceCategory, false);

                lblFiling.Content = GlobalConfiguration.TitleFiling + ":";
                lblProcess.Content = GlobalConfiguration.TitleProcess + ":";

                // Each optional mail property gets its caption from the configuration and is
                // hidden entirely when that property is disabled.
                chkPropertyBoolean01.Content = GlobalConfiguration.TitleMailPropertyBoolean01;
                chkPropertyBoolean01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyBoolean01, true);
                chkPropertyBoolean02.Content = GlobalConfiguration.TitleMailPropertyBoolean02;
                chkPropertyBoolean02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyBoolean02, true);

                lblPropertyDate01.Content = GlobalConfiguration.TitleMailPropertyDate01 + ":";
                lblPropertyDate01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyDate01, true);
                dpPropertyDate01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyDate01, true);
                lblPropertyDate02.Content = GlobalConfiguration.TitleMailPropertyDate02 + ":";
                lblPropertyDate02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyDate02, true);
                dpPropertyDate02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyDate02, true);

                lblPropertyNumber01.Content = GlobalConfiguration.TitleMailPropertyNumber01 + ":";
                lblPropertyNumber01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyNumber01, true);
                txtPropertyNumber01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyNumber01, true);
                lblPropertyNumber02.Content = GlobalConfiguration.TitleMailPropertyNumber02 + ":";
                lblPropertyNumber02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyNumber02, true);
                txtPropertyNumber02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyNumber02, true);

                lblPropertyText01.Content = GlobalConfiguration.TitleMailPropertyText01 + ":";
                lblPropertyText01.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText01, true);
                // A text property is entered either in a free text box or in a drop-down of preset
                // values, depending on its InputMode. Only the matching control is visible, and
                // saves read only that control.
                txtPropertyText01.Visibility = Common.GetVisibility((GlobalConfiguration.EnableMailPropertyText01 && (GlobalConfiguration.InputModeMailPropertyText01 == InputMode.TextBox)), true);
                // Like the salutation list, the drop-down starts with an entry whose Tag is empty.
                // A stored value that is not among the presets is inserted later by Init_Duplicate
                // or Window_Loaded.
                ComboBoxItem propertyText01ItemDefault = new ComboBoxItem();
                propertyText01ItemDefault.Content = Properties.Resources.TextNoSelection;
                propertyText01ItemDefault.Tag = string.Empty;
                cboPropertyText01.Items.Add(propertyText01ItemDefault);
                foreach (PresetValueItem presetValueItem_ in PresetValueDB.GetItems("MailPropertyText01"))
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = presetValueItem_.StringValue;
                    comboBoxItem.Tag = presetValueItem_.StringValue;
                    cboPropertyText01.Items.Add(comboBoxItem);
                }
                cboPropertyText01.SelectedValue = string.Empty;
                cboPropertyText01.Visibility = Common.GetVisibility((GlobalConfiguration.EnableMailPropertyText01 && (GlobalConfiguration.InputModeMailPropertyText01 == InputMode.DropDownList)), true);

                lblPropertyText02.Content = GlobalConfiguration.TitleMailPropertyText02 + ":";
                lblPropertyText02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText02, true);
                txtPropertyText02.Visibility = Common.GetVisibility((GlobalConfiguration.EnableMailPropertyText02 && (GlobalConfiguration.InputModeMailPropertyText02 == InputMode.TextBox)), true);
                ComboBoxItem propertyText02ItemDefault = new ComboBoxItem();
                propertyText02ItemDefault.Content = Properties.Resources.TextNoSelection;
                propertyText02ItemDefault.Tag = string.Empty;
                cboPropertyText02.Items.Add(propertyText02ItemDefault);
                foreach (PresetValueItem presetValueItem_ in PresetValueDB.GetItems("MailPropertyText02"))
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = presetValueItem_.StringValue;
                    comboBoxItem.Tag = presetValueItem_.StringValue;
                    cboPropertyText02.Items.Add(comboBoxItem);
                }
                cboPropertyText02.SelectedValue = string.Empty;
                cboPropertyText02.Visibility = Common.GetVisibility(GlobalConfiguration.EnableMailPropertyText02 && GlobalConfiguration.InputModeMailPropertyText02 == InputMode.DropDownList, false);

                // Postage entries are text with two decimals and the currency symbol, for example
                // 0.85 becomes "0.85" followed by a space and the symbol, with the current
                // culture's decimal separator. The zero entry is added first, followed by the
                // amounts from PostageDB.GetPostages.
                ComboBoxItem postageItemZero = new ComboBoxItem();
                postageItemZero.Content = Convert.ToDouble(0).ToString("###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol);
                postageItemZero.Tag = (0).ToString("###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol);
                cboPostage.Items.Add(postageItemZero);
                foreach (double postage in PostageDB.GetPostages())
                {
                    ComboBoxItem comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Content = postage.ToString("###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol);
                    comboBoxItem.Tag = postage.ToString("###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol);
                    cboPostage.Items.Add(comboBoxItem);
                }
                // Text is set rather than a selected item because the postage box is editable;
                // saves parse this text back after removing the space and currency symbol.
                cboPostage.Text = (0).ToString("###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol);

                lblError.Content = string.Empty;
                btnRedirections.Content = GlobalConfiguration.TitleRedirections;
            }
            catch (Exception exception)
            {
                // Any failure while filling the lists is shown in an error dialog, and the window
                // is still created with whatever was loaded up to that point.
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        /// <summary>
        /// Copies the address fields of the form into a new address book record and returns
        /// AddressDB.AddNew's result. Any exception, for example a null salutation value, becomes
        /// UndefinedError.
        /// </summary>
        private ReturnValue Add_AddressItem()
        {
            try
            {
                AddressItem item = new AddressItem()
                {
                    Internal = Internal,
                    Salutation = cboSalutation.SelectedValue.ToString(),
                    LastName = txtLastName.Text,
                    FirstName = txtFirstName.Text,
                    ContactPerson = txtContactPerson.Text,
                    Street = txtStreet.Text,
                    District = txtDistrict.Text,
                    PostalCode = txtPostalCode.Text,
                    City = txtCity.Text,
                    Country = cboCountry.Text,
                };

                return AddressDB.AddNew(item);
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Adds one carbon-copy record for each checked person in clbCopyRecipients, linked to
        /// MailID_. In edit mode it is called again for an existing mail, so existing links are
        /// skipped rather than duplicated.
        /// </summary>
        private ReturnValue Add_CarbonCopyItems(int MailID_)
        {
            try
            {
                foreach (PersonItem personItemSelected in clbCopyRecipients.SelectedItems)
                {
                    // A non-null result from CarbonCopyDB.Open means this person is already linked
                    // to the mail, so nothing is inserted.
                    if (CarbonCopyDB.Open(MailID_, personItemSelected.PersonID) == null)
                    {

                        CarbonCopyItem item = new CarbonCopyItem()
                        {
                            MailID = MailID_,
                            PersonID = personItemSelected.PersonID,
                            TimeStamp = DateTime.Now,
                            StatusID = Convert.ToInt16(Status.Online)
                        };

                        // The first failed insert ends the loop through the catch and returns
                        // UndefinedError; records added by earlier iterations are not removed
                        // here.
                        if (CarbonCopyDB.AddNew(item) != ReturnValue.NoError)
                        {
                            throw new Exception();
                        }
                    }
                }

                return ReturnValue.NoError;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Writes a log entry built from the record as stored in the database, not from the form.
        /// It returns NoError without doing anything when mail editing logging is disabled.
        /// </summary>
        private ReturnValue Add_MailEditingLogItem(int MailID_)
        {
            try
            {
                ReturnValue ret = ReturnValue.NoError;

                if (GlobalConfiguration.EnableMailEditingLogging == true)
                {
                    // The mail is reopened after MailDB.AddNew or MailDB.Update, so the log
                    // captures the saved values; a missing record fails the whole step.
                    MailItem mailItem = MailDB.Open(MailID_);
                    if (mailItem == null)
                    {
                        throw new Exception();
                    }

                    // The editor is recorded only when user-specific configuration exists;
                    // otherwise the entry is written with a null editor.
                    int? EditorID = null;
                    if (GlobalConfiguration.ReferToPerson == true)
                    {
                        EditorID = UserConfiguration.PersonID;
                    }

                    ret = MailEditingLogDB.AddNewFromMailItem(mailItem, EditorID);
                }

                return ret;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Builds a new MailItem from the form and inserts it with MailDB.AddNew. The field mapping
        /// is the same as the edit path in btnApply_Click, plus the insert-only values Mode,
        /// Internal, RelatedMailID, PersonID1, PersonID2 and StatusID. Any exception, including an
        /// unparsable number, returns UndefinedError.
        /// </summary>
        private ReturnValue Add_MailItem()
        {
            try
            {
                MailItem item = new MailItem();

                // The mode is fixed at insert time from inboxFlag; the edit path never changes it.
                item.Mode = inboxFlag == true ? Mode.Inbox : Mode.Sent;
                item.Internal = Internal;
                // RelatedMailID is stored as-is for every add mode and stays null for normal and
                // preset adds unless the caller set it.
                item.RelatedMailID = RelatedMailID;
                // An empty SelectedValue means the "no selection" entry, stored as a null medium.
                if (cboMedium.SelectedValue.ToString() != string.Empty)
                {
                    item.MediumID = Convert.ToInt32(cboMedium.SelectedValue);
                }
                else
                {
                    item.MediumID = null;
                }
                // Dates are stored without the time part; an empty picker stores null.
                if (dpEntryDate.SelectedDate != null)
                {
                    item.EntryDate = dpEntryDate.SelectedDate.Value.Date;
                }
                else
                {
                    item.EntryDate = null;
                }
                item.Salutation = cboSalutation.SelectedValue.ToString();
                item.LastName = txtLastName.Text;
                item.FirstName = txtFirstName.Text;
                item.ContactPerson = txtContactPerson.Text;
                item.Street = txtStreet.Text;
                item.District = txtDistrict.Text;
                item.PostalCode = txtPostalCode.Text;
                item.City = txtCity.Text;
                item.Country = cboCountry.Text;
                item.Subject = cboSubject.Text;
                if (dpInternalDate.SelectedDate != null)
                {
                    item.InternalDate = dpInternalDate.SelectedDate.Value.Date;
                }
                else
                {
                    item.InternalDate = null;
                }
                item.Attachments = chkAttachments.IsChecked.Value;
                item.AttachmentDescription = txtAttachmentDescription.Text;
                if (cboCategory.SelectedValue.ToString() != string.Empty)
                {
                    item.CategoryID = Convert.ToInt32(cboCategory.SelectedValue);
                }
                else
                {
                    item.CategoryID = null;
                }
                item.Filing = txtFiling.Text;
                item.Process = txtProcess.Text;
                // Postage is only written under the same condition that makes the postage group
                // visible, so inbox records keep the default postage.
                if (GlobalConfiguration.EnablePostageCalculator && inboxFlag == false)
                {
                    if (cboPostage.Text != string.Empty)
                    {
                        // The text is parsed after removing the space and currency symbol. For
                        // example, "1.45" followed by the symbol parses to 1.45 in a culture with
                        // a period separator. Text that does not parse, such as a letter, throws
                        // and returns UndefinedError.
                        if (double.TryParse(cboPostage.Text.Replace(" " + GlobalConfiguration.DefaultCurrencySymbol, string.Empty), out double p))
                        {
                            item.Postage = p;
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }
                    else
                    {
                        // An empty postage box stores 0 rather than null.
                        item.Postage = 0;
                    }
                }
                item.Resubmission = chkResubmission.IsChecked.Value;
                if (dpResubmissionDate.SelectedDate != null)
                {
                    item.ResubmissionDate = dpResubmissionDate.SelectedDate.Value.Date;
                }
                else
                {
                    item.ResubmissionDate = null;
                }
                item.Remarks = txtRemarks.Text;
                item.PropertyBoolean01 = chkPropertyBoolean01.IsChecked.Value;
                item.PropertyBoolean02 = chkPropertyBoolean02.IsChecked.Value;
                item.PropertyDate01 = dpPropertyDate01.SelectedDate;
                item.PropertyDate02 = dpPropertyDate02.SelectedDate;
                if (txtPropertyNumber01.Text != string.Empty)
                {
                    item.PropertyNumber01 = Convert.ToDouble(txtPropertyNumber01.Text);
                }
                else
                {
                    item.PropertyNumber01 = null;
                }
                if (txtPropertyNumber02.Text != string.Empty)
                {
                    item.PropertyNumber02 = Convert.ToDouble(txtPropertyNumber02.Text);
                }
                else
                {
                    item.PropertyNumber02 = null;
                }
                // The text property is read from whichever control its input mode uses; for any
                // other mode the property is left unset.
                switch (GlobalConfiguration.InputModeMailPropertyText01)
                {
                    case InputMode.TextBox:
                        item.PropertyText01 = txtPropertyText01.Text;
                        break;
                    case InputMode.DropDownList:
                        item.PropertyText01 = cboPropertyText01.SelectedValue.ToString();
                        break;
                }
                switch (GlobalConfiguration.InputModeMailPropertyText02)
                {
                    case InputMode.TextBox:
                        item.PropertyText02 = txtPropertyText02.Text;
                        break;
                    case InputMode.DropDownList:
                        item.PropertyText02 = cboPropertyText02.SelectedValue.ToString();
                        break;
                }

                // PersonID1 is the acting user's agency person and is set only with user-specific
                // configuration.
                if (GlobalConfiguration.ReferToPerson == true)
                {
                    item.PersonID1 = UserConfiguration.AgencyPersonID;
                }
                else
                {
                    item.PersonID1 = null;
                }
                if (GlobalConfiguration.ReferToPerson == true)
                {
                    // The assignee comes from the person or department radio choice for every add
                    // mode except duplicates; a duplicate inherits the assignee of its origin
                    // mail.
                    if (addDuplicateFlag == false)
                    {
                        if (radPersonID21.IsChecked.Value == true)
                        {
                            if (cboPerson.SelectedValue.ToString() != string.Empty)
                            {
                                item.PersonID2 = Convert.ToInt32(cboPerson.SelectedValue);
                            }
                            else
                            {
                                item.PersonID2 = null;
                            }
                        }
                        else
                        {
                            if (cboDepartment.SelectedValue.ToString() != string.Empty)
                            {
                                // When a department is chosen, the assignee stored is the person
                                // linked to that department record rather than the department
                                // itself.
                                item.PersonID2 = DepartmentDB.Open(Convert.ToInt32(cboDepartment.SelectedValue)).PersonID;
                            }
                            else
                            {
                                item.PersonID2 = null;
                            }
                        }
                    }
                    else
                    {
                        // Requires OriginMailID to point to an existing mail; otherwise the
                        // exception returns UndefinedError.
                        item.PersonID2 = MailDB.Open(OriginMailID.Value).PersonID2;
                    }
                }
                else
                {
                    item.PersonID2 = null;
                }
                // New records are always created with the Online status.
                item.StatusID = Convert.ToInt16(Status.Online);

                return MailDB.AddNew(item);
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Records the initial assignment of a new mail as the first redirection history entry.
        /// This happens only when user-specific configuration and redirection history are both
        /// enabled; otherwise it returns NoError without writing anything.
        /// </summary>
        private ReturnValue Add_MailRedirectionItem(int MailID_)
        {
            try
            {
                ReturnValue ret = ReturnValue.NoError;

                if (GlobalConfiguration.ReferToPerson == true && GlobalConfiguration.EnableMailRedirectionHistory == true)
                {
                    int personID = 0;
                    int? departmentID = null;

                    // The target is found the same way Add_MailItem finds PersonID2, and for a
                    // department choice the department's identifier is recorded as well.
                    if (addDuplicateFlag == false)
                    {
                        if (radPersonID21.IsChecked.Value == true)
                        {
                            if (cboPerson.SelectedValue.ToString() != string.Empty)
                            {
                                personID = Convert.ToInt32(cboPerson.SelectedValue);
                            }
                        }
                        else
                        {
                            if (cboDepartment.SelectedValue.ToString() != string.Empty)
                            {
                                personID = DepartmentDB.Open(Convert.ToInt32(cboDepartment.SelectedValue)).PersonID;
                            }

                            departmentID = DepartmentDB.Open(Convert.ToInt32(cboDepartment.SelectedValue)).DepartmentID;
                        }
                    }
                    else
                    {
                        // For duplicates the target is the origin mail's assignee. A null assignee
                        // makes .Value throw, which returns UndefinedError.
                        personID = MailDB.Open(OriginMailID.Value).PersonID2.Value;
                    }

                    // A target of 0 means no person or department was chosen. With history enabled
                    // this fails the save, so in that configuration an assignee is required.
                    if (personID == 0)
                    {
                        throw new Exception();
                    }

                    // No history entry is written when the mail is assigned to the current user's
                    // own agency person; ret then stays NoError.
                    if (UserConfiguration.AgencyPersonID != personID)
                    {
                        // OrderNo comes from MailRedirectionDB.GetNewOrderNo for this mail, and
                        // FromPersonID and PersonID1 are both the current user's agency person.
                        // The "Neuanlage" remark marks the entry as the initial assignment.
                        MailRedirectionItem item = new MailRedirectionItem
                        {
                            MailID = MailID_,
                            OrderNo = MailRedirectionDB.GetNewOrderNo(MailID_),
                            PersonID1 = UserConfiguration.AgencyPersonID,
                            FromPersonID = UserConfiguration.AgencyPersonID,
                            ToPersonID = personID,
                            ToDepartmentID = departmentID,
                            RedirectionDate = DateTime.Now,
                            Remarks = "Neuanlage",
                            TimeStamp = DateTime.Now
                        };

                        ret = MailRedirectionDB.AddNew(item);
                    }
                }

                return ret;
            }
            catch
            {
                return ReturnValue.UndefinedError;
            }
        }

        /// <summary>
        /// Saves the form and closes the window on success. Add modes insert a new mail and then
        /// run the follow-up steps in a fixed order; edit mode updates the stored record. Any
        /// failed step shows a message in lblError and keeps the window open, so the user can
        /// correct the input and retry.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            lblError.Content = string.Empty;

            // Adding is allowed with a valid license or while the stored mail count is below
            // EvalMailsMax; editing is always allowed. For example, with EvalMailsMax at 100 and
            // 100 stored mails, an unlicensed add shows MessageText041 instead.
            if (Common.IsValidLicense(ApplicationInfo.LicenseLevel, LocalConfiguration.LicenseKey) == true || MailDB.GetItemsCount(MailDB.ListStatus.OnlineAndArchivedItems) < GlobalConfiguration.EvalMailsMax || (addCorrespondingFlag == false && addDuplicateFlag == false && addNormalFlag == false && addPresetFlag == false))
            {
                ReturnValue ret = ReturnValue.NoError;

                if (addCorrespondingFlag == true || addDuplicateFlag == true || addNormalFlag == true || addPresetFlag == true)
                {
                    try
                    {
                        // The mail record must exist before anything else, because every later
                        // step refers to its identifier.
                        ret = Add_MailItem();
                        if (ret != ReturnValue.NoError)
                        {
                            throw new Exception();
                        }

                        // The new identifier is read back as the latest online mail ID, since
                        // Add_MailItem returns only a status; all follow-up records in this call
                        // use it.
                        int MailID_ = MailDB.GetLatestMailID(MailDB.ListStatus.OnlineItems);

                        if (GlobalConfiguration.ReferToPerson == true)
                        {
                            if (addDuplicateFlag == false)
                            {
                                // Non-duplicate adds take carbon copies from the checklist.
                                // Duplicates instead copy the related persons of the origin mail,
                                // one CarbonCopyItem per person, and the first failed insert stops
                                // the loop.
                                ret = Add_CarbonCopyItems(MailID_);
                                if (ret != ReturnValue.NoError)
                                {
                                    throw new Exception();
                                }
                            }
                            else
                            {
                                foreach (IBasicItem iBasicItem_ in MailDB.GetRelatedPersonItems(OriginMailID.Value, PersonDB.ListStatus.OnlineItems))
                                {
                                    CarbonCopyItem item = new CarbonCopyItem()
                                    {
                                        MailID = MailID_,
                                        PersonID = ((PersonItem)iBasicItem_).PersonID,
                                        TimeStamp = DateTime.Now,
                                        StatusID = Convert.ToInt16(Status.Online)
                                    };

                                    ret = CarbonCopyDB.AddNew(item);
                                    if (ret != ReturnValue.NoError)
                                    {
                                        throw new Exception();
                                    }
                                }
                            }
                        }

                        // The log runs after the carbon copies and before later changes, so it
                        // captures the stored mail as just inserted.
                        ret = Add_MailEditingLogItem(MailID_);
                        if (ret != ReturnValue.NoError)
                        {
                            throw new Exception();
                        }

                        // With the related-resubmission option checked, the related mail's
                        // resubmission flag and date are cleared and that mail is updated. A
                        // missing RelatedMailID or related record fails the save at this point,
                        // after the new mail has already been inserted.
                        if (chkRelatedResubmission.IsChecked.Value == true)
                        {
                            if (RelatedMailID == null)
                            {
                                throw new Exception();
                            }

                            MailItem relatedMailItem = MailDB.Open(RelatedMailID.Value);
                            if (relatedMailItem == null)
                            {
                                throw new Exception();
                            }
                            relatedMailItem.Resubmission = false;
                            relatedMailItem.ResubmissionDate = null;

                            ret = MailDB.Update(relatedMailItem);
                            if (ret != ReturnValue.NoError)
                            {
                                throw new Exception();
                            }
                        }

                        // The redirection history entry is written after the mail and its carbon
                        // copies exist.
                        ret = Add_MailRedirectionItem(MailID_);
                        if (ret != ReturnValue.NoError)
                        {
                            throw new Exception();
                        }

                        // A preset is consumed by saving: the preset record is deleted once the
                        // mail based on it has been stored.
                        if (addPresetFlag == true)
                        {
                            PresetMailItem presetMailItem = PresetMailDB.Open(PresetUID.Value);
                            if (presetMailItem == null)
                            {
                                throw new Exception();
                            }

                            ret = PresetMailDB.Delete(presetMailItem);
                            if (ret != ReturnValue.NoError)
                            {
                                throw new Exception();
                            }
                        }

                        // The typed address is added to the address book only when the user
                        // checked the option; a failure here still fails the save and shows the
                        // message.
                        if (chkAddress.IsChecked.Value == true)
                        {
                            ret = Add_AddressItem();
                            if (ret != ReturnValue.NoError)
                            {
                                throw new Exception();
                            }
                        }

                        // Automatic label printing applies only to inbox records.
                        // Print_ReceiptLabel handles its own errors, so a printing failure does
                        // not undo or fail the save.
                        if (inboxFlag == true && GlobalConfiguration.EnableLabelPrinting && LocalConfiguration.ReceiptLabelPrintAutomatically == true)
                        {
                            Print_ReceiptLabel(MailID_);
                        }

                        // The new number is announced either in a dedicated dialog or in a plain
                        // information dialog, depending on the local setting. Both read the
                        // display string from the freshly stored record.
                        if (LocalConfiguration.WindowMailItemShowDedicatedMessage == true)
                        {
                            WindowMailItemDedicatedMessage windowMailItemDedicatedMessage_ = new WindowMailItemDedicatedMessage();
                            windowMailItemDedicatedMessage_.Owner = this;
                            windowMailItemDedicatedMessage_.WindowTitleContent = inboxFlag == true ? "Posteingangs-Nr." : "Postausgangs-Nr.";
                            windowMailItemDedicatedMessage_.MessageText = MailDB.Open(MailID_).DisplayString;
                            ShowWindowAsDialog(windowMailItemDedicatedMessage_);
                        }
                        else
                        {
                            TaskDialog.ShowInformation(string.Format("Die Neuanlage wurde unter der Nummer '{0}' ausgeführt.", MailDB.Open(MailID_).DisplayString), string.Empty, false);
                        }

                        // The flag must be set before Close so that Window_Closing does not ask
                        // whether to discard the input.
                        hideMessageOnClosing = true;
                        Close();

                        // The parent list reloads after the window closes so that the new record
                        // appears.
                        if (parentWindow != null)
                        {
                            parentWindow.WindowMailList_Init(null);
                        }
                    }
                    catch
                    {
                        // The message resource is looked up as "Message" plus the name of the last
                        // ReturnValue, and falls back to MessageUnexpectedError when no such
                        // resource exists. When the failing step did not assign ret, the lookup
                        // uses the value left from the previous step.
                        string message = Properties.Resources.ResourceManager.GetString("Message" + ret.ToString());
                        if (string.IsNullOrEmpty(message))
                        {
                            message = Properties.Resources.MessageUnexpectedError;
                        }
                        lblError.Content = message;
                    }
                }
                else if (editFlag == true)
                {
                    try
                    {
                        // Edit mode reloads the stored record and overwrites only the form-backed
                        // fields. Mode, Internal, RelatedMailID, PersonID1 and PersonID2 keep
                        // their stored values, because the assignee is not changed here.
                        if (MailID == null)
                        {
                            throw new Exception();
                        }

                        MailItem item = MailDB.Open(MailID.Value);
                        if (item == null)
                        {
                            throw new Exception();
                        }

                        if (cboMedium.SelectedValue.ToString() != string.Empty)
                        {
                            item.MediumID = Convert.ToInt32(cboMedium.SelectedValue);
                        }
                        else
                        {
                            item.MediumID = null;
                        }
                        if (dpEntryDate.SelectedDate != null)
                        {
                            item.EntryDate = dpEntryDate.SelectedDate.Value.Date;
                        }
                        else
                        {
                            item.EntryDate = null;
                        }
                        item.Salutation = cboSalutation.SelectedValue.ToString();
                        item.LastName = txtLastName.Text;
                        item.FirstName = txtFirstName.Text;
                        item.ContactPerson = txtContactPerson.Text;
                        item.Street = txtStreet.Text;
                        item.District = txtDistrict.Text;
                        item.PostalCode = txtPostalCode.Text;
                        item.City = txtCity.Text;
                        item.Country = cboCountry.Text;
                        item.Subject = cboSubject.Text;
                        if (dpInternalDate.SelectedDate != null)
                        {
                            item.InternalDate = dpInternalDate.SelectedDate.Value.Date;
                        }
                        else
                        {
                            item.InternalDate = null;
                        }
                        item.Attachments = chkAttachments.IsChecked.Value;
                        item.AttachmentDescription = txtAttachmentDescription.Text;
                        if (cboCategory.SelectedValue.ToString() != string.Empty)
                        {
                            item.CategoryID = Convert.ToInt32(cboCategory.SelectedValue);
                        }
                        else
                        {
                            item.CategoryID = null;
                        }
                        item.Filing = txtFiling.Text;
                        item.Process = txtProcess.Text;
                        // Same postage rule as Add_MailItem, except that unparsable text sets
                        // InputNotValid first, so the catch shows the matching
                        // "MessageInputNotValid" resource when one exists.
                        if (GlobalConfiguration.EnablePostageCalculator && inboxFlag == false)
                        {
                            if (cboPostage.Text != string.Empty)
                            {
                                if (double.TryParse(cboPostage.Text.Replace(" " + GlobalConfiguration.DefaultCurrencySymbol, string.Empty), out double p))
                                {
                                    item.Postage = p;
                                }
                                else
                                {
                                    ret = ReturnValue.InputNotValid;
                                    throw new Exception();
                                }
                            }
                            else
                            {
                                item.Postage = 0;
                            }
                        }
                        item.Resubmission = chkResubmission.IsChecked.Value;
                        if (dpResubmissionDate.SelectedDate != null)
                        {
                            item.ResubmissionDate = dpResubmissionDate.SelectedDate.Value.Date;
                        }
                        else
                        {
                            item.ResubmissionDate = null;
                        }
                        item.Remarks = txtRemarks.Text;
                        item.PropertyBoolean01 = chkPropertyBoolean01.IsChecked.Value;
                        item.PropertyBoolean02 = chkPropertyBoolean02.IsChecked.Value;
                        item.PropertyDate01 = dpPropertyDate01.SelectedDate;
                        item.PropertyDate02 = dpPropertyDate02.SelectedDate;
                        if (txtPropertyNumber01.Text != string.Empty)
                        {
                            item.PropertyNumber01 = Convert.ToDouble(txtPropertyNumber01.Text);
                        }
                        else
                        {
                            item.PropertyNumber01 = null;
                        }
                        if (txtPropertyNumber02.Text != string.Empty)
                        {
                            item.PropertyNumber02 = Convert.ToDouble(txtPropertyNumber02.Text);
                        }
                        else
                        {
                            item.PropertyNumber02 = null;
                        }
                        switch (GlobalConfiguration.InputModeMailPropertyText01)
                        {
                            case InputMode.TextBox:
                                item.PropertyText01 = txtPropertyText01.Text;
                                break;
                            case InputMode.DropDownList:
                                item.PropertyText01 = cboPropertyText01.SelectedValue.ToString();
                                break;
                        }
                        switch (GlobalConfiguration.InputModeMailPropertyText02)
                        {
                            case InputMode.TextBox:
                                item.PropertyText02 = txtPropertyText02.Text;
                                break;
                            case InputMode.DropDownList:
                                item.PropertyText02 = cboPropertyText02.SelectedValue.ToString();
                                break;
                        }
                        // The timestamp is refreshed on every edit before MailDB.Update.
                        item.TimeStamp = DateTime.Now;

                        ret = MailDB.Update(item);
                        if (ret != ReturnValue.NoError)
                        {
                            throw new Exception();
                        }

                        if (GlobalConfiguration.ReferToPerson == true)
                        {
                            // Newly checked copy recipients are added; existing links are skipped
                            // inside Add_CarbonCopyItems. Unchecking a stored recipient is
                            // reverted by clbCopyRecipients_ItemSelectionChanged, so in edit mode
                            // carbon copies can only be added.
                            ret = Add_CarbonCopyItems(MailID.Value);
                            if (ret != ReturnValue.NoError)
                            {
                                throw new Exception();
                            }

                        }

                        ret = Add_MailEditingLogItem(MailID.Value);
                        if (ret != ReturnValue.NoError)
                        {
                            throw new Exception();
                        }

                        // As in the add path, the flag suppresses the closing question before
                        // Close, and the parent list reloads afterwards.
                        hideMessageOnClosing = true;
                        Close();

                        if (parentWindow != null)
                        {
                            parentWindow.WindowMailList_Init(null);
                        }
                    }
                    catch
                    {
                        string message = Properties.Resources.ResourceManager.GetString("Message" + ret.ToString());
                        if (string.IsNullOrEmpty(message))
                        {
                            message = Properties.Resources.MessageUnexpectedError;
                        }
                        lblError.Content = message;
                    }
                }
            }
            else
            {
                // Reached only for add modes once the evaluation limit is used up without a valid
                // license.
                TaskDialog.ShowInformation(Properties.Resources.MessageText041, string.Empty, false);
            }
        }

        /// <summary>
        /// Shared handler of the Next and New buttons. It saves a normal or duplicate add with the
        /// same steps as btnApply_Click, except that there is no related-resubmission or preset
        /// handling, since those belong to modes without these buttons. The window then stays open
        /// for the next entry.
        /// </summary>
        private void btnApplyNextOrNew_Click(object sender, RoutedEventArgs e)
        {
            lblError.Content = string.Empty;

            if (Common.IsValidLicense(ApplicationInfo.LicenseLevel, LocalConfiguration.LicenseKey) == true || MailDB.GetItemsCount(MailDB.ListStatus.OnlineAndArchivedItems) < GlobalConfiguration.EvalMailsMax || (addCorrespondingFlag == false && addDuplicateFlag == false && addNormalFlag == false && addPresetFlag == false))
            {
                ReturnValue ret = ReturnValue.NoError;

                // The outer check lets edit mode through, but only duplicate and normal adds do
                // anything here; in any other mode the click has no effect.
                if (addDuplicateFlag == true || addNormalFlag == true)
                {
                    try
                    {
                        ret = Add_MailItem();
                        if (ret != ReturnValue.NoError)
                        {
                            throw new Exception();
                        }

                        int MailID_ = MailDB.GetLatestMailID(MailDB.ListStatus.OnlineItems);

                        if (GlobalConfiguration.ReferToPerson == true)
                        {
                            if (addDuplicateFlag == false)
                            {
                                ret = Add_CarbonCopyItems(MailID_);
                                if (ret != ReturnValue.NoError)
                                {
                                    throw new Exception();
                                }
                            }
                            else
                            {
                                foreach (IBasicItem iBasicItem_ in MailDB.GetRelatedPersonItems(OriginMailID.Value, PersonDB.ListStatus.OnlineItems))
                                {
                                    CarbonCopyItem item = new CarbonCopyItem()
                                    {
                                        MailID = MailID_,
                                        PersonID = ((PersonItem)iBasicItem_).PersonID,
                                        TimeStamp = DateTime.Now,
                                        StatusID = Convert.ToInt16(Status.Online)
                                    };

                                    ret = CarbonCopyDB.AddNew(item);
                                    if (ret != ReturnValue.NoError)
                                    {
                                        throw new Exception();
                                    }
                                }
                            }
                        }

                        ret = Add_MailEditingLogItem(MailID_);
                        if (ret != ReturnValue.NoError)
                        {
                            throw new Exception();
                        }

                        ret = Add_MailRedirectionItem(MailID_);
                        if (ret != ReturnValue.NoError)
                        {
                            throw new Exception();
                        }

                        if (chkAddress.IsChecked.Value == true)
                        {
                            ret = Add_AddressItem();
                            if (ret != ReturnValue.NoError)
                            {
                                throw new Exception();
                            }
                        }

                        if (inboxFlag == true && GlobalConfiguration.EnableLabelPrinting && LocalConfiguration.ReceiptLabelPrintAutomatically == true)
                        {
                            Print_ReceiptLabel(MailID_);
                        }

                        if (LocalConfiguration.WindowMailItemShowDedicatedMessage == true)
                        {
                            WindowMailItemDedicatedMessage windowMailItemDedicatedMessage_ = new WindowMailItemDedicatedMessage();
                            windowMailItemDedicatedMessage_.Owner = this;
                            windowMailItemDedicatedMessage_.WindowTitleContent = inboxFlag == true ? "Posteingangs-Nr." : "Postausgangs-Nr.";
                            windowMailItemDedicatedMessage_.MessageText = MailDB.Open(MailID_).DisplayString;
                            ShowWindowAsDialog(windowMailItemDedicatedMessage_);
                        }
                        else
                        {
                            TaskDialog.ShowInformation(string.Format("Die Neuanlage wurde unter der Nummer '{0}' ausgeführt.", MailDB.Open(MailID_).DisplayString), string.Empty, false);
                        }

                        // The parent list reloads while this window stays open, so each saved
                        // entry shows up immediately.
                        if (parentWindow != null)
                        {
                            parentWindow.WindowMailList_Init(null);
                        }

                        // Next keeps every field for a similar follow-up entry and only resets the
                        // address-book option, so the same address is not offered for saving twice
                        // by accident.
                        if (sender == btnApplyNext)
                        {
                            chkAddress.IsChecked = false;
                            chkAddress.Visibility = Common.GetVisibility((inboxFlag == false && addDuplicateFlag == true) || addNormalFlag == true, true);
                        }
                        else if (sender == btnApplyNew)
                        {
                            // New restarts the form: a duplicate is reloaded from its origin mail,
                            // and a normal add is cleared to the same defaults Window_Loaded
                            // applies.
                            if (addDuplicateFlag == true)
                            {
                                Init_Duplicate();
                            }
                            else if (addNormalFlag == true)
                            {
                                // Reset for the next normal entry. Postal code, city and entry
                                // date get the user's presets when user-specific configuration is
                                // on, mirroring Window_Loaded.
                                cboSalutation.SelectedValue = string.Empty;
                                txtLastName.Text = string.Empty;
                                txtFirstName.Text = string.Empty;
                                txtContactPerson.Text = string.Empty;
                                txtStreet.Text = string.Empty;
                                txtDistrict.Text = string.Empty;
                                if (GlobalConfiguration.ReferToPerson)
                                {
                                    txtPostalCode.Text = UserConfiguration.PresetValuePostalCode;
                                }
                                else
                                {
                                    txtPostalCode.Text = string.Empty;
                                }
                                if (GlobalConfiguration.ReferToPerson)
                                {
                                    txtCity.Text = UserConfiguration.PresetValueCity;
                                }
                                else
                                {
                                    txtCity.Text = string.Empty;
                                }
                                cboCountry.Text = string.Empty;
                                chkAddress.IsChecked = false;
                                chkAddress.Visibility = Common.GetVisibility(true, true);
                                cboMedium.SelectedValue = string.Empty;
                                if (GlobalConfiguration.ReferToPerson && UserConfiguration.PresetEntryDate)
                                {
                                    dpEntryDate.SelectedDate = currentDate;
                                }
                                else
                                {
                                    dpEntryDate.SelectedDate = null;
                                }
                                cboSubject.Text = string.Empty;
                                dpInternalDate.SelectedDate = null;
                                chkAttachments.IsChecked = false;
                                txtAttachmentDescription.Text = string.Empty;
                                txtRemarks.Text = string.Empty;
                                // Checking a radio button runs its Checked handler, which enables
                                // the matching combo and resets the other to its first entry. If
                                // the default assignment mode is neither Person nor Department,
                                // the current choice is kept.
                                if (GlobalConfiguration.ReferToPerson)
                                {
                                    if (UserConfiguration.MailItemDefaultAssignmentMode == MailItemAssignmentMode.Person)
                                    {
                                        radPersonID21.IsChecked = true;
                                    }
                                    else if (UserConfiguration.MailItemDefaultAssignmentMode == MailItemAssignmentMode.Department)
                                    {
                                        radPersonID22.IsChecked = true;
                                    }
                                }
                                if (GlobalConfiguration.ReferToPerson)
                                {
                                    cboPerson.SelectedValue = string.Empty;
                                }
                                if (GlobalConfiguration.ReferToPerson)
                                {
                                    cboDepartment.SelectedValue = string.Empty;
                                }
                                if (GlobalConfiguration.ReferToPerson)
                                {
                                    clbCopyRecipients.SelectedItems.Clear();
                                }
                                chkResubmission.IsChecked = false;
                                dpResubmissionDate.SelectedDate = null;
                                cboCategory.SelectedValue = string.Empty;
                                txtFiling.Text = string.Empty;
                                txtProcess.Text = string.Empty;
                                chkPropertyBoolean01.IsChecked = false;
                                chkPropertyBoolean02.IsChecked = false;
                                dpPropertyDate01.SelectedDate = null;
                                dpPropertyDate02.SelectedDate = null;
                                txtPropertyNumber01.Text = string.Empty;
                                txtPropertyNumber02.Text = string.Empty;
                                txtPropertyText01.Text = string.Empty;
                                txtPropertyText02.Text = string.Empty;
                                // The postage text is reset to zero in the same format the
                                // constructor uses.
                                cboPostage.Text = (0).ToString("###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol);
                            }
                        }
                    }
                    catch
                    {
                        string message = Properties.Resources.ResourceManager.GetString("Message" + ret.ToString());
                        if (string.IsNullOrEmpty(message))
                        {
                            message = Properties.Resources.MessageUnexpectedError;
                        }
                        lblError.Content = message;
                    }
                }
            }
            else
            {
                TaskDialog.ShowInformation(Properties.Resources.MessageText041, string.Empty, false);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Close goes through Window_Closing, which asks for confirmation because
            // hideMessageOnClosing is still false.
            Close();
        }

        private void btnEntryDateSuggest1_Click(object sender, RoutedEventArgs e)
        {
            // The suggestion handlers recompute the dates shown on their buttons from currentDate,
            // so the chosen value always matches the button caption.
            dpEntryDate.SelectedDate = GlobalConfiguration.SuggestOnlyMondayToFriday ? Common.GetMondayToFridayPastDate(currentDate, 0) : currentDate;
        }

        private void btnEntryDateSuggest2_Click(object sender, RoutedEventArgs e)
        {
            dpEntryDate.SelectedDate = GlobalConfiguration.SuggestOnlyMondayToFriday ? Common.GetMondayToFridayPastDate(currentDate, 1) : currentDate.AddDays(-1);
        }

        private void btnEntryDateSuggest3_Click(object sender, RoutedEventArgs e)
        {
            dpEntryDate.SelectedDate = GlobalConfiguration.SuggestOnlyMondayToFriday ? Common.GetMondayToFridayPastDate(currentDate, 2) : currentDate.AddDays(-2);
        }

        private void btnInternalDateSuggest1_Click(object sender, RoutedEventArgs e)
        {
            dpInternalDate.SelectedDate = GlobalConfiguration.SuggestOnlyMondayToFriday ? Common.GetMondayToFridayPastDate(currentDate, 0) : currentDate;
        }

        private void btnInternalDateSuggest2_Click(object sender, RoutedEventArgs e)
        {
            dpInternalDate.SelectedDate = GlobalConfiguration.SuggestOnlyMondayToFriday ? Common.GetMondayToFridayPastDate(currentDate, 1) : currentDate.AddDays(-1);
        }

        private void btnInternalDateSuggest3_Click(object sender, RoutedEventArgs e)
        {
            dpInternalDate.SelectedDate = GlobalConfiguration.SuggestOnlyMondayToFriday ? Common.GetMondayToFridayPastDate(currentDate, 2) : currentDate.AddDays(-2);
        }

        /// <summary>
        /// Shows the redirection history of the edited mail as a local report. The button is
        /// visible only in edit mode, where MailID is set.
        /// </summary>
        private void btnRedirections_Click(object sender, RoutedEventArgs e)
        {
            if (Common.IsInstanceableReportViewer() == true)
            {
                WindowReport windowReport = new WindowReport();
                windowReport.Owner = this;

                try
                {
                    // Export is allowed only when enabled in the configuration, and the two Word
                    // formats are always removed from the export list.
                    windowReport.reportViewer1.ShowExportButton = GlobalConfiguration.EnableExport;
                    windowReport.DisableExportFormat("Word");
                    windowReport.DisableExportFormat("WORDOPENXML");
                    windowReport.reportViewer1.LocalReport.EnableHyperlinks = true;
                    // The report definition is loaded from Templates\Reports under the application
                    // path. The data source name "MailRedirectionItem" and the five parameter
                    // names must match what that definition declares, or SetParameters and
                    // rendering fail into the catch below.
                    windowReport.reportViewer1.LocalReport.ReportPath = Path.Combine(Common.GetApplicationPath(), "Templates" + "\\" + "Reports" + "\\" + "Weiterleitungen.rdlc");

                    List<MailRedirectionItem> mailRedirectionItems = MailRedirectionDB.GetItems(MailID.Value);
                    ReportDataSource reportDataSource = new ReportDataSource("MailRedirectionItem", mailRedirectionItems);
                    windowReport.reportViewer1.LocalReport.DataSources.Add(reportDataSource);

                    ReportParameter reportParameter1 = new ReportParameter("FriendlyID", MailDB.Open(MailID.Value).DisplayString);
                    // ItemsCount is passed as text, because ReportParameter values are strings.
                    ReportParameter reportParameter2 = new ReportParameter("ItemsCount", mailRedirectionItems.Count.ToString());
                    ReportParameter reportParameter3 = new ReportParameter("TitleDepartment", GlobalConfiguration.TitleDepartment);
                    ReportParameter reportParameter4 = new ReportParameter("TitleRedirections", GlobalConfiguration.TitleRedirections);
                    // The user name is filled only with user-specific configuration; otherwise an
                    // empty string is passed.
                    ReportParameter reportParameter5 = new ReportParameter("User", GlobalConfiguration.ReferToPerson == true ? UserConfiguration.DisplayString : string.Empty);
                    windowReport.reportViewer1.LocalReport.SetParameters(new ReportParameter[] { reportParameter1, reportParameter2, reportParameter3, reportParameter4, reportParameter5 });

                    windowReport.reportViewer1.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
                    windowReport.reportViewer1.ZoomMode = ZoomMode.Percent;
                    windowReport.reportViewer1.ZoomPercent = 100;

                    ShowWindowAsDialog(windowReport);
                }
                catch (Exception exception)
                {
                    // On failure the report window, already created and owned by this one, is
                    // closed before the error is shown.
                    windowReport.Close();
                    TaskDialog.ShowError(Properties.Resources.MessageText037, string.Empty, exception, false);
                }
            }
            else
            {
                // When no report viewer can be created, a generic unexpected-error dialog is
                // shown.
                TaskDialog.ShowError(Properties.Resources.MessageUnexpectedError, string.Empty, new Exception(Properties.Resources.MessageUnexpectedError), false);
            }
        }

        /// <summary>
        /// Opens the address selection with the current name, postal code and city as filters. The
        /// selection window receives this instance, and the public Init_Address can fill the form
        /// from a chosen address.
        /// </summary>
        private void btnSelectAddress_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowMailItemSelectAddress windowMailItemSelectAddress = new WindowMailItemSelectAddress(this);
                windowMailItemSelectAddress.Owner = this;
                windowMailItemSelectAddress.Internal = Internal;
                windowMailItemSelectAddress.FilterLastName = txtLastName.Text;
                windowMailItemSelectAddress.FilterFirstName = txtFirstName.Text;
                windowMailItemSelectAddress.FilterPostalCode = txtPostalCode.Text;
                windowMailItemSelectAddress.FilterCity = txtCity.Text;
                ShowWindowAsDialog(windowMailItemSelectAddress);
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        /// <summary>
        /// Choosing a person replaces the checked copy recipients with that person's configured
        /// default copy recipients. Before the window has loaded, programmatic selections in the
        /// constructor would otherwise clear the list, so nothing happens then.
        /// </summary>
        private void cboPerson_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                clbCopyRecipients.SelectedItems.Clear();
                if (cboPerson.SelectedValue.ToString() != string.Empty)
                {
                    // Default recipients come from PersonCopyRecipientDB as separate objects and
                    // are matched to the checklist's items by ID. The inner loop stops at the
                    // first match, and recipients missing from the checklist are skipped.
                    foreach (IBasicItem copyRecipientItem in PersonCopyRecipientDB.GetCopyRecipientItems(Convert.ToInt32(cboPerson.SelectedValue), PersonDB.ListStatus.OnlineItems))
                    {
                        foreach (PersonItem personItem_ in clbCopyRecipients.Items)
                        {
                            if (copyRecipientItem.ID == personItem_.ID)
                            {
                                clbCopyRecipients.SelectedItems.Add(personItem_);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as cboPerson_SelectionChanged, but the default copy recipients are taken from the
        /// chosen department.
        /// </summary>
        private void cboDepartment_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                clbCopyRecipients.SelectedItems.Clear();
                if (cboDepartment.SelectedValue.ToString() != string.Empty)
                {
                    foreach (IBasicItem copyRecipientItem in DepartmentCopyRecipientDB.GetCopyRecipientItems(Convert.ToInt32(cboDepartment.SelectedValue), PersonDB.ListStatus.OnlineItems))
                    {
                        foreach (PersonItem personItem_ in clbCopyRecipients.Items)
                        {
                            if (copyRecipientItem.ID == personItem_.ID)
                            {
                                clbCopyRecipients.SelectedItems.Add(personItem_);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The editable combo's text part is found through its template by the standard
        /// PART_EditableTextBox name, and its length is limited to 10 characters. The lookup only
        /// works after the template is applied, which is why it runs on Loaded.
        /// </summary>
        private void cboPostage_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            if (comboBox != null)
            {
                TextBox textBox = (TextBox)comboBox.Template.FindName("PART_EditableTextBox", comboBox);
                if (textBox != null)
                {
                    textBox.MaxLength = 10;
                }
            }
        }

        /// <summary>
        /// Limits typed country text to 255 characters through the same template lookup.
        /// </summary>
        private void cboCountry_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            if (comboBox != null)
            {
                TextBox textBox = (TextBox)comboBox.Template.FindName("PART_EditableTextBox", comboBox);
                if (textBox != null)
                {
                    textBox.MaxLength = 255;
                }
            }
        }

        /// <summary>
        /// Limits typed subject text to 255 characters through the same template lookup.
        /// </summary>
        private void cboSubject_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            if (comboBox != null)
            {
                TextBox textBox = (TextBox)comboBox.Template.FindName("PART_EditableTextBox", comboBox);
                if (textBox != null)
                {
                    textBox.MaxLength = 255;
                }
            }
        }

        /// <summary>
        /// Checking resubmission proposes currentDate plus DaysResubmission days, for example 14
        /// days ahead with a setting of 14; unchecking clears the date. Setting the date raises
        /// dpResubmissionDate_SelectedDateChanged, which leaves the checkbox consistent.
        /// </summary>
        private void chkResubmission_Click(object sender, RoutedEventArgs e)
        {
            if (chkResubmission.IsChecked.Value == true)
            {
                dpResubmissionDate.SelectedDate = currentDate.AddDays(GlobalConfiguration.DaysResubmission);
            }
            else
            {
                dpResubmissionDate.SelectedDate = null;
            }
        }

        /// <summary>
        /// In edit mode, unchecking a person who is already stored as a related person of this mail
        /// is undone immediately by re-adding the item. Only recipients added during this session
        /// can be unchecked again.
        /// </summary>
        private void clbCopyRecipients_ItemSelectionChanged(object sender, Xceed.Wpf.Toolkit.Primitives.ItemSelectionChangedEventArgs e)
        {
            if (editFlag == true)
            {
                if (e.IsSelected == false)
                {
                    PersonItem personItem = (PersonItem)e.Item;

                    // The stored related persons are queried on every deselection and matched by
                    // ID; the first match re-selects and returns.
                    foreach (IBasicItem relatedPersonItem in MailDB.GetRelatedPersonItems(MailID.Value, PersonDB.ListStatus.OnlineItems))
                    {
                        if (relatedPersonItem.ID == personItem.ID)
                        {
                            clbCopyRecipients.SelectedItems.Add(e.Item);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the checkbox consistent with the picker: any real change sets it checked when a
        /// date exists and unchecked when the date is cleared. Comparing with the cached previous
        /// value skips events that carry an unchanged date.
        /// </summary>
        private void dpResubmissionDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpResubmissionDateSelectedDate != dpResubmissionDate.SelectedDate)
            {
                chkResubmission.IsChecked = dpResubmissionDate.SelectedDate != null;
            }
            dpResubmissionDateSelectedDate = dpResubmissionDate.SelectedDate;
        }

        /// <summary>
        /// Fills the address fields from an address book record. An ID of 0 or a missing record
        /// shows an error dialog and leaves the form unchanged.
        /// </summary>
        public void Init_Address(int AddressID)
        {
            try
            {
                if (AddressID == 0)
                {
                    throw new Exception();
                }

                AddressItem addressItem = AddressDB.Open(AddressID);
                if (addressItem == null)
                {
                    throw new Exception();
                }

                if (!string.IsNullOrEmpty(addressItem.Salutation))
                {
                    cboSalutation.SelectedValue = addressItem.Salutation;
                }
                else
                {
                    cboSalutation.SelectedValue = string.Empty;
                }
                txtLastName.Text = addressItem.LastName;
                txtFirstName.Text = addressItem.FirstName;
                txtContactPerson.Text = addressItem.ContactPerson;
                txtStreet.Text = addressItem.Street;
                txtDistrict.Text = addressItem.District;
                txtPostalCode.Text = addressItem.PostalCode;
                txtCity.Text = addressItem.City;
                cboCountry.Text = addressItem.Country;

                addressItem = null;

                // The address was taken from the address book, so the option to save it there
                // again is reset and hidden.
                chkAddress.IsChecked = false;
                chkAddress.Visibility = Common.GetVisibility(false, true);
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        /// <summary>
        /// Prefills a reply to RelatedMailID: its number is shown as the reference, its address is
        /// copied, and its subject gets the reply prefix.
        /// </summary>
        private void Init_Corresponding()
        {
            try
            {
                if (RelatedMailID == null)
                {
                    throw new Exception();
                }

                MailItem mailItem = MailDB.Open(RelatedMailID.Value);
                if (mailItem == null)
                {
                    throw new Exception();
                }

                lblRelatedFriendlyID.Content = mailItem.DisplayString;
                if (!string.IsNullOrEmpty(mailItem.Salutation))
                {
                    cboSalutation.SelectedValue = mailItem.Salutation;
                }
                else
                {
                    cboSalutation.SelectedValue = string.Empty;
                }
                txtLastName.Text = mailItem.LastName;
                txtFirstName.Text = mailItem.FirstName;
                txtContactPerson.Text = mailItem.ContactPerson;
                txtStreet.Text = mailItem.Street;
                txtDistrict.Text = mailItem.District;
                txtPostalCode.Text = mailItem.PostalCode;
                txtCity.Text = mailItem.City;
                cboCountry.Text = mailItem.Country;
                // The prefix is added only once. With PrefixRe "AW", the subject "Angebot" becomes
                // "AW: Angebot", and "AW: Angebot" stays unchanged. The ordinal comparison is
                // case-sensitive, so "aw: Angebot" is prefixed again.
                if (mailItem.Subject.StartsWith(GlobalConfiguration.PrefixRe + ": ", StringComparison.Ordinal))
                {
                    cboSubject.Text = mailItem.Subject;
                }
                else
                {
                    cboSubject.Text = GlobalConfiguration.PrefixRe + ": " + mailItem.Subject;
                }

                mailItem = null;
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        /// <summary>
        /// Copies the origin mail into the form for a duplicate. It is used by Window_Loaded and
        /// again by the New button after each save. Inbox duplicates keep the origin's address,
        /// while sent duplicates start with an empty address for a new recipient. Assignee and copy
        /// recipients are shown read-only from the origin mail.
        /// </summary>
        private void Init_Duplicate()
        {
            try
            {
                // The local originMailID is reused below as a scratch nullable for the related
                // mail, medium and category identifiers; each block assigns it before testing it.
                int? originMailID = OriginMailID;
                if (originMailID == null)
                {
                    throw new Exception();
                }

                MailItem mailItem = MailDB.Open(OriginMailID.Value);
                if (mailItem == null)
                {
                    throw new Exception();
                }

                originMailID = mailItem.RelatedMailID;
                if (originMailID != null)
                {
                    // A related mail of the origin is carried over, so the duplicate refers to the
                    // same mail and Add_MailItem stores it.
                    RelatedMailID = mailItem.RelatedMailID;
                    lblRelatedFriendlyID.Content = mailItem.RelatedMail.DisplayString;
                }
                // Inbox duplicates keep the origin's address and hide the address-book option.
                // Sent duplicates clear the address, apply the user's postal code and city
                // presets, and offer the option.
                if (inboxFlag == true)
                {
                    if (!string.IsNullOrEmpty(mailItem.Salutation))
                    {
                        cboSalutation.SelectedValue = mailItem.Salutation;
                    }
                    else
                    {
                        cboSalutation.SelectedValue = string.Empty;
                    }
                    txtLastName.Text = mailItem.LastName;
                    txtFirstName.Text = mailItem.FirstName;
                    txtContactPerson.Text = mailItem.ContactPerson;
                    txtStreet.Text = mailItem.Street;
                    txtDistrict.Text = mailItem.District;
                    txtPostalCode.Text = mailItem.PostalCode;
                    txtCity.Text = mailItem.City;
                    cboCountry.Text = mailItem.Country;
                    chkAddress.Visibility = Common.GetVisibility(false, true);
                }
                else
                {
                    cboSalutation.SelectedValue = string.Empty;
                    txtLastName.Text = string.Empty;
                    txtFirstName.Text = string.Empty;
                    txtContactPerson.Text = string.Empty;
                    txtStreet.Text = string.Empty;
                    txtDistrict.Text = string.Empty;
                    if (GlobalConfiguration.ReferToPerson)
                    {
                        txtPostalCode.Text = UserConfiguration.PresetValuePostalCode;
                    }
                    else
                    {
                        txtPostalCode.Text = string.Empty;
                    }
                    if (GlobalConfiguration.ReferToPerson)
                    {
                        txtCity.Text = UserConfiguration.PresetValueCity;
                    }
                    else
                    {
                        txtCity.Text = string.Empty;
                    }
                    cboCountry.Text = string.Empty;
                    chkAddress.Visibility = Common.GetVisibility(true, true);
                }
                chkAddress.IsChecked = false;

                originMailID = mailItem.MediumID;
                if (originMailID != null)
                {
                    cboMedium.SelectedValue = mailItem.MediumID.Value;
                }
                else
                {
                    cboMedium.SelectedValue = string.Empty;
                }

                dpEntryDate.SelectedDate = mailItem.EntryDate;
                cboSubject.Text = mailItem.Subject;
                dpInternalDate.SelectedDate = mailItem.InternalDate;
                chkAttachments.IsChecked = mailItem.Attachments;
                txtAttachmentDescription.Text = mailItem.AttachmentDescription;
                txtRemarks.Text = mailItem.Remarks;
                // The sender or recipient is shown as text only; the duplicate save paths take
                // PersonID2 from the origin mail rather than from the form.
                lblRecipientSender.Content = mailItem.RecipientSenderDisplayString;
                if (GlobalConfiguration.ReferToPerson == true)
                {
                    // The read-only copy-recipient list shows the origin's related persons, which
                    // the duplicate save paths copy as carbon copies.
                    lstCopyRecipients_Init(OriginMailID);
                }
                chkResubmission.IsChecked = mailItem.Resubmission;
                dpResubmissionDate.SelectedDate = mailItem.ResubmissionDate;

                originMailID = mailItem.CategoryID;
                if (originMailID != null)
                {
                    cboCategory.SelectedValue = mailItem.CategoryID.Value;
                }
                else
                {
                    cboCategory.SelectedValue = string.Empty;
                }

                txtFiling.Text = mailItem.Filing;
                txtProcess.Text = mailItem.Process;
                chkPropertyBoolean01.IsChecked = mailItem.PropertyBoolean01;
                chkPropertyBoolean02.IsChecked = mailItem.PropertyBoolean02;
                dpPropertyDate01.SelectedDate = mailItem.PropertyDate01;
                dpPropertyDate02.SelectedDate = mailItem.PropertyDate02;
                if (mailItem.PropertyNumber01 != null)
                {
                    txtPropertyNumber01.Text = mailItem.PropertyNumber01.Value.ToString();
                }
                else
                {
                    txtPropertyNumber01.Text = string.Empty;
                }
                if (mailItem.PropertyNumber02 != null)
                {
                    txtPropertyNumber02.Text = mailItem.PropertyNumber02.Value.ToString();
                }
                else
                {
                    txtPropertyNumber02.Text = string.Empty;
                }
                txtPropertyText01.Text = mailItem.PropertyText01;
                // A stored drop-down value that is no longer among the preset values is inserted
                // so it can still be selected. The free text box is filled with the same value
                // regardless of input mode.
                if (!string.IsNullOrEmpty(mailItem.PropertyText01))
                {
                    bool isListed = false;
                    foreach (object item in cboPropertyText01.Items)
                    {
                        if (((ComboBoxItem)item).Tag.ToString() == mailItem.PropertyText01)
                        {
                            isListed = true;
                            break;
                        }
                    }
                    if (isListed == false)
                    {
                        ComboBoxItem listedItem = null;
                        // The insert position is the first item whose Tag compares greater than
                        // the value, or the end of the list when none does. For example, with
                        // items "", "A", "C" and value "B", the loop stops at "C", so index_ is 2
                        // and the list becomes "", "A", "B", "C".
                        int index_ = 0;
                        foreach (object item in cboPropertyText01.Items)
                        {
                            listedItem = (ComboBoxItem)item;
                            if (string.Compare(listedItem.Tag.ToString(), mailItem.PropertyText01, false) == 1)
                            {
                                break;
                            }
                            index_++;
                        }
                        ComboBoxItem comboBoxItem = new ComboBoxItem();
                        comboBoxItem.Content = mailItem.PropertyText01;
                        comboBoxItem.Tag = mailItem.PropertyText01;
                        cboPropertyText01.Items.Insert(index_, comboBoxItem);
                    }
                    cboPropertyText01.SelectedValue = mailItem.PropertyText01;
                }
                else
                {
                    cboPropertyText01.SelectedValue = string.Empty;
                }
                txtPropertyText02.Text = mailItem.PropertyText02;
                if (!string.IsNullOrEmpty(mailItem.PropertyText02))
                {
                    bool isListed = false;
                    foreach (object item in cboPropertyText02.Items)
                    {
                        if (((ComboBoxItem)item).Tag.ToString() == mailItem.PropertyText02)
                        {
                            isListed = true;
                            break;
                        }
                    }
                    if (isListed == false)
                    {
                        ComboBoxItem listedItem = null;
                        int index_ = 0;
                        foreach (object item in cboPropertyText02.Items)
                        {
                            listedItem = (ComboBoxItem)item;
                            if (string.Compare(listedItem.Tag.ToString(), mailItem.PropertyText02, false) == 1)
                            {
                                break;
                            }
                            index_++;
                        }
                        ComboBoxItem comboBoxItem = new ComboBoxItem();
                        comboBoxItem.Content = mailItem.PropertyText02;
                        comboBoxItem.Tag = mailItem.PropertyText02;
                        cboPropertyText02.Items.Insert(index_, comboBoxItem);
                    }
                    cboPropertyText02.SelectedValue = mailItem.PropertyText02;
                }
                else
                {
                    cboPropertyText02.SelectedValue = string.Empty;
                }
                // A stored null postage is shown as zero in the same format the constructor uses.
                if (mailItem.Postage != null)
                {
                    cboPostage.Text = mailItem.Postage.Value.ToString("###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol);
                }
                else
                {
                    cboPostage.Text = (0).ToString("###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol);
                }

                mailItem = null;
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        /// <summary>
        /// Prefills address, subject and internal date from the preset record identified by
        /// PresetUID; a missing UID or record shows an error dialog.
        /// </summary>
        private void Init_Preset()
        {
            try
            {
                if (PresetUID == null)
                {
                    throw new Exception();
                }

                PresetMailItem presetMailItem = PresetMailDB.Open(PresetUID.Value);
                if (presetMailItem == null)
                {
                    throw new Exception();
                }

                if (!string.IsNullOrEmpty(presetMailItem.Salutation))
                {
                    cboSalutation.SelectedValue = presetMailItem.Salutation;
                }
                else
                {
                    cboSalutation.SelectedValue = string.Empty;
                }
                txtLastName.Text = presetMailItem.LastName;
                txtFirstName.Text = presetMailItem.FirstName;
                txtContactPerson.Text = presetMailItem.ContactPerson;
                txtStreet.Text = presetMailItem.Street;
                txtDistrict.Text = presetMailItem.District;
                txtPostalCode.Text = presetMailItem.PostalCode;
                txtCity.Text = presetMailItem.City;
                cboCountry.Text = presetMailItem.Country;
                cboSubject.Text = presetMailItem.Subject;
                dpInternalDate.SelectedDate = presetMailItem.InternalDate;

                presetMailItem = null;
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        /// <summary>
        /// Binds the read-only copy-recipient list to the related persons of the mail OID. A null
        /// OID shows an error dialog and leaves the list unchanged.
        /// </summary>
        private void lstCopyRecipients_Init(int? OID)
        {
            try
            {
                if (OID == null)
                {
                    throw new Exception();
                }

                lstCopyRecipients.ItemsSource = MailDB.GetRelatedPersonItems(OID.Value, PersonDB.ListStatus.OnlineItems);
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }

        /// <summary>
        /// Ctrl+mouse wheel zooms the form in steps of 0.1 within about 0.5 to 2. The limit is
        /// tested before the step, so a factor that starts just inside, such as 1.95, can end one
        /// step beyond it at 2.05.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.Delta > 0 && ScaleFactor < 2)
                {
                    ScaleFactor += 0.1;
                }
                else if (args.Delta < 0 && ScaleFactor > 0.5)
                {
                    ScaleFactor -= 0.1;
                }
            }
        }

        /// <summary>
        /// Prints a receipt label for an inbox mail, showing its number and entry date in two
        /// centered lines. It is called after the mail has been saved, and every failure only shows
        /// an error dialog, so the save itself stands.
        /// </summary>
        private void Print_ReceiptLabel(int MailID)
        {
            try
            {
                string friendlyID_ = string.Empty;
                string mailDate_ = string.Empty;

                MailItem mailItem = MailDB.Open(MailID);
                if (mailItem == null)
                {
                    throw new Exception();
                }
                friendlyID_ = mailItem.DisplayString;
                // The label needs both the display number and an entry date; empty text for either
                // ends in the error dialog.
                mailDate_ = mailItem.EntryDate.Value.ToShortDateString();

                if (friendlyID_ == string.Empty || mailDate_ == string.Empty)
                {
                    throw new Exception();
                }

                // Label size and margins are configured in millimetres and converted to
                // device-independent units for the layout below.
                double pageWidth = Common.ConvertMmToDip(LocalConfiguration.ReceiptLabelDefaultWidth);
                double pageHeight = Common.ConvertMmToDip(LocalConfiguration.ReceiptLabelDefaultHeight);
                double pageMarginTop = Common.ConvertMmToDip(LocalConfiguration.ReceiptLabelDefaultMarginTop);
                double pageMarginRight = Common.ConvertMmToDip(LocalConfiguration.ReceiptLabelDefaultMarginRight);
                double pageMarginBottom = Common.ConvertMmToDip(LocalConfiguration.ReceiptLabelDefaultMarginBottom);
                double pageMarginLeft = Common.ConvertMmToDip(LocalConfiguration.ReceiptLabelDefaultMarginLeft);

                // The print job name includes the configured size with one decimal, for example
                // "62.0 mm x 29.0 mm" in a culture with a period separator.
                string documentName = "Postbuch Eingangsbeleg " + LocalConfiguration.ReceiptLabelDefaultWidth.ToString("N1") + " mm x " + LocalConfiguration.ReceiptLabelDefaultHeight.ToString("N1") + " mm";
                string printerName = string.Empty;
                // The configured label printer is used when it is set and valid; otherwise the
                // system default printer is used.
                if (!string.IsNullOrEmpty(LocalConfiguration.DefaultLabelPrinterName) && Common.IsValidPrinter(LocalConfiguration.DefaultLabelPrinterName))
                {
                    printerName = LocalConfiguration.DefaultLabelPrinterName;
                }
                else
                {
                    printerName = Common.GetDefaultPrinterName();
                }

                PrintDialog printDialog = new PrintDialog();
                printDialog.PrintQueue = new PrintQueue(new PrintServer(), printerName);
                FixedDocument fixedDocument = new FixedDocument();
                // The page size comes from the printer's printable area; the configured label
                // width and height only drive the text layout and the job name.
                fixedDocument.DocumentPaginator.PageSize = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);

                #region Create FixedPage

                FixedPage fixedPage = new FixedPage();
                fixedPage.Height = fixedDocument.DocumentPaginator.PageSize.Height;
                fixedPage.Width = fixedDocument.DocumentPaginator.PageSize.Width;

                // The line height is the font's line spacing times the size converted from points
                // to pixels, rounded up. For example, a line spacing of 1.15 at 20 px gives
                // ceiling(23.0) = 23.
                double lineHeight1 = Math.Ceiling(new FontFamily(LocalConfiguration.ReceiptLabelDefaultFont1Name).LineSpacing * Common.ConvertPointToPixel(LocalConfiguration.ReceiptLabelDefaultFont1Size));
                double textBoxWidth1 = pageWidth - pageMarginLeft - pageMarginRight;
                // The first line is limited to the usable height. It is drawn only when both width
                // and height remain positive after the margins, so oversized margins simply leave
                // it out.
                double textBoxHeight1 = Math.Min(lineHeight1, pageHeight - pageMarginTop - pageMarginBottom);
                if (textBoxWidth1 > 0 && textBoxHeight1 > 0)
                {
                    TextBlock textBlock1 = new TextBlock();
                    if (LocalConfiguration.DebugMode == true)
                    {
                        textBlock1.Background = System.Windows.Media.Brushes.LightGray;
                    }
                    textBlock1.FontFamily = new FontFamily(LocalConfiguration.ReceiptLabelDefaultFont1Name);
                    textBlock1.FontSize = Common.ConvertPointToPixel(LocalConfiguration.ReceiptLabelDefaultFont1Size);
                    textBlock1.Height = textBoxHeight1;
                    textBlock1.Margin = new Thickness(pageMarginLeft, pageMarginTop, 0, 0);
                    // The configured qualifier text is placed on both sides of the number.
                    textBlock1.Text = LocalConfiguration.ReceiptLabelDefaultFont1TextQualifier + friendlyID_ + LocalConfiguration.ReceiptLabelDefaultFont1TextQualifier;
                    textBlock1.TextAlignment = TextAlignment.Center;
                    textBlock1.Width = textBoxWidth1;
                    fixedPage.Children.Add(textBlock1);
                }

                double lineHeight2 = Math.Ceiling(new FontFamily(LocalConfiguration.ReceiptLabelDefaultFont2Name).LineSpacing * Common.ConvertPointToPixel(LocalConfiguration.ReceiptLabelDefaultFont2Size));
                double textBoxWidth2 = pageWidth - pageMarginLeft - pageMarginRight;
                // The date line starts half a font-2 line below the first line and is limited to
                // the space left under it. For example, with a usable height of 100, a first line
                // of 40 and a second line height of 30, the height is min(30, 100 - 40 - 15) = 30.
                // With a usable height of 60 it shrinks to 5 and is clipped.
                double textBoxHeight2 = Math.Min(lineHeight2, pageHeight - pageMarginTop - pageMarginBottom - textBoxHeight1 - (lineHeight2 * 0.5));
                if (textBoxWidth2 > 0 && textBoxHeight2 > 0)
                {
                    TextBlock textBlock2 = new TextBlock();
                    if (LocalConfiguration.DebugMode == true)
                    {
                        textBlock2.Background = System.Windows.Media.Brushes.LightGray;
                    }
                    textBlock2.FontFamily = new FontFamily(LocalConfiguration.ReceiptLabelDefaultFont2Name);
                    textBlock2.FontSize = Common.ConvertPointToPixel(LocalConfiguration.ReceiptLabelDefaultFont2Size);
                    textBlock2.Height = textBoxHeight2;
                    // The top margin repeats the offsets used in the height calculation, so the
                    // block starts exactly where that calculation assumed.
                    textBlock2.Margin = new Thickness(pageMarginLeft, pageMarginTop + textBoxHeight1 + (lineHeight2 * 0.5), 0, 0);
                    textBlock2.Text = mailDate_;
                    textBlock2.TextAlignment = TextAlignment.Center;
                    textBlock2.Width = textBoxWidth2;
                    fixedPage.Children.Add(textBlock2);
                }

                #endregion

                // A FixedPage must be wrapped in a PageContent through IAddChild before it can be
                // added to the FixedDocument.
                PageContent pageContent = new PageContent();
                ((System.Windows.Markup.IAddChild)pageContent).AddChild(fixedPage);
                fixedDocument.Pages.Add(pageContent);

                // The document is sent directly to the chosen queue without showing the print
                // dialog to the user.
                printDialog.PrintDocument(fixedDocument.DocumentPaginator, documentName);
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        /// <summary>
        /// Assigning by person enables the person combo and marks it required, and disables the
        /// department combo. Resetting the department to its first, empty entry matters because the
        /// saves read the combo of the checked radio button, and the reset can also clear copy
        /// recipients through the SelectionChanged handler.
        /// </summary>
        private void radPersonID21_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                cboPerson.IsEnabled = true;
                lblRequiredFieldMarkerPerson.Visibility = Common.GetVisibility(true, false);
                cboDepartment.IsEnabled = false;
                cboDepartment.SelectedIndex = 0;
                lblRequiredFieldMarkerDepartment.Visibility = Common.GetVisibility(false, false);
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        /// <summary>
        /// Mirror of radPersonID21_Checked: the department choice becomes active and required, and
        /// the person combo is reset to its empty entry.
        /// </summary>
        private void radPersonID22_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                cboPerson.IsEnabled = false;
                cboPerson.SelectedIndex = 0;
                lblRequiredFieldMarkerPerson.Visibility = Common.GetVisibility(false, false);
                cboDepartment.IsEnabled = true;
                lblRequiredFieldMarkerDepartment.Visibility = Common.GetVisibility(true, false);
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }

        /// <summary>
        /// Shows a child window modally while this window is dimmed to 25% opacity. Full opacity is
        /// restored whether the dialog returns or throws, and the result is null when ShowDialog
        /// threw.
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

        /// <summary>
        /// Asks whether to discard the input unless a successful Apply set hideMessageOnClosing.
        /// Answering No cancels the close and keeps the form open.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (hideMessageOnClosing == false)
            {
                if (TaskDialog.ShowQuestion(Properties.Resources.MessageText038, string.Empty, MessageBoxResult.Yes) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Prefills the form once the mode and identifiers are known. It sets the title, runs the
        /// matching Init_* method for corresponding, duplicate and preset adds, applies user
        /// presets, and in edit mode loads the stored record into every field.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (WindowMode)
                {
                    case WindowMailItemMode.InboxAddCorresponding:
                        lblWindowTitle.Content = "Bezugnehmenden Posteingang hinzufügen" + (Internal == Definitions.Internal.Internal ? " (intern)" : " (extern)");
                        break;
                    case WindowMailItemMode.InboxAddDuplicate:
                        lblWindowTitle.Content = "Duplikat hinzufügen" + (Internal == Definitions.Internal.Internal ? " (intern)" : " (extern)");
                        break;
                    case WindowMailItemMode.InboxAddNormal:
                        lblWindowTitle.Content = "Posteingang hinzufügen" + (Internal == Definitions.Internal.Internal ? " (intern)" : " (extern)");
                        break;
                    case WindowMailItemMode.InboxEdit:
                        lblWindowTitle.Content = "Posteingang bearbeiten";
                        break;
                    case WindowMailItemMode.SentAddCorresponding:
                        lblWindowTitle.Content = "Bezugnehmenden Postausgang hinzufügen" + (Internal == Definitions.Internal.Internal ? " (intern)" : " (extern)");
                        break;
                    case WindowMailItemMode.SentAddDuplicate:
                        lblWindowTitle.Content = "Duplikat hinzufügen" + (Internal == Definitions.Internal.Internal ? " (intern)" : " (extern)");
                        break;
                    case WindowMailItemMode.SentAddNormal:
                        lblWindowTitle.Content = "Postausgang hinzufügen" + (Internal == Definitions.Internal.Internal ? " (intern)" : " (extern)");
                        break;
                    case WindowMailItemMode.SentAddPreset:
                        lblWindowTitle.Content = "Postausgang von Vorlage hinzufügen" + (Internal == Definitions.Internal.Internal ? " (intern)" : " (extern)");
                        break;
                    case WindowMailItemMode.SentEdit:
                        lblWindowTitle.Content = "Postausgang bearbeiten";
                        break;
                    default:
                        break;
                }

                if (addCorrespondingFlag == true || addDuplicateFlag == true || addNormalFlag == true || addPresetFlag == true)
                {
                    if (addCorrespondingFlag == true)
                    {
                        Init_Corresponding();
                    }
                    else if (addDuplicateFlag == true)
                    {
                        Init_Duplicate();
                    }
                    else if (addPresetFlag == true)
                    {
                        Init_Preset();
                    }
                    // Postal code and city presets are applied after the Init_* call, so for sent
                    // duplicates and normal adds they replace whatever that call filled in;
                    // corresponding and preset adds keep the copied address.
                    if (GlobalConfiguration.ReferToPerson == true)
                    {
                        if ((inboxFlag == false && addDuplicateFlag == true) || addNormalFlag == true)
                        {
                            txtPostalCode.Text = UserConfiguration.PresetValuePostalCode;
                            txtCity.Text = UserConfiguration.PresetValueCity;
                        }
                    }
                    // Duplicates keep the origin's entry date and assignee, so the entry-date
                    // preset and the default assignment mode apply only to the other add modes.
                    if (addDuplicateFlag == false)
                    {
                        if (GlobalConfiguration.ReferToPerson == true && UserConfiguration.PresetEntryDate == true)
                        {
                            dpEntryDate.SelectedDate = currentDate;
                        }
                        if (GlobalConfiguration.ReferToPerson == true)
                        {
                            if (UserConfiguration.MailItemDefaultAssignmentMode == MailItemAssignmentMode.Person)
                            {
                                radPersonID21.IsChecked = true;
                            }
                            else if (UserConfiguration.MailItemDefaultAssignmentMode == MailItemAssignmentMode.Department)
                            {
                                radPersonID22.IsChecked = true;
                            }
                        }
                    }
                }
                else
                {
                    // Any mode without an add flag is treated as edit and needs an existing
                    // MailID; otherwise the error dialog appears and the form stays empty.
                    if (MailID == null)
                    {
                        throw new Exception();
                    }

                    MailItem mailItem = MailDB.Open(MailID.Value);
                    if (mailItem == null)
                    {
                        throw new Exception();
                    }

                    lblFriendlyID.Content = mailItem.DisplayString;
                    if (mailItem.RelatedMail != null)
                    {
                        lblRelatedFriendlyID.Content = mailItem.RelatedMail.DisplayString;
                    }
                    if (!string.IsNullOrEmpty(mailItem.Salutation))
                    {
                        cboSalutation.SelectedValue = mailItem.Salutation;
                    }
                    else
                    {
                        cboSalutation.SelectedValue = string.Empty;
                    }
                    txtLastName.Text = mailItem.LastName;
                    txtFirstName.Text = mailItem.FirstName;
                    txtContactPerson.Text = mailItem.ContactPerson;
                    txtStreet.Text = mailItem.Street;
                    txtDistrict.Text = mailItem.District;
                    txtPostalCode.Text = mailItem.PostalCode;
                    txtCity.Text = mailItem.City;
                    cboCountry.Text = mailItem.Country;
                    if (mailItem.MediumID != null)
                    {
                        cboMedium.SelectedValue = mailItem.MediumID.Value;
                    }
                    else
                    {
                        cboMedium.SelectedValue = string.Empty;
                    }
                    dpEntryDate.SelectedDate = mailItem.EntryDate;
                    cboSubject.Text = mailItem.Subject;
                    dpInternalDate.SelectedDate = mailItem.InternalDate;
                    chkAttachments.IsChecked = mailItem.Attachments;
                    txtAttachmentDescription.Text = mailItem.AttachmentDescription;
                    txtRemarks.Text = mailItem.Remarks;
                    lblRecipientSender.Content = mailItem.RecipientSenderDisplayString;
                    if (GlobalConfiguration.ReferToPerson == true)
                    {
                        // Stored related persons are checked in the copy-recipient list by
                        // matching their IDs to the checklist's items. From then on
                        // clbCopyRecipients_ItemSelectionChanged keeps them from being unchecked.
                        foreach (IBasicItem iBasicItem_1 in MailDB.GetRelatedPersonItems(MailID.Value, PersonDB.ListStatus.OnlineItems))
                        {
                            foreach (PersonItem personItem_ in clbCopyRecipients.Items)
                            {
                                if (iBasicItem_1.ID == personItem_.ID)
                                {
                                    clbCopyRecipients.SelectedItems.Add(personItem_);
                                    break;
                                }
                            }
                        }
                    }
                    chkResubmission.IsChecked = mailItem.Resubmission;
                    dpResubmissionDate.SelectedDate = mailItem.ResubmissionDate;
                    if (mailItem.CategoryID != null)
                    {
                        cboCategory.SelectedValue = mailItem.CategoryID.Value;
                    }
                    else
                    {
                        cboCategory.SelectedValue = string.Empty;
                    }
                    txtFiling.Text = mailItem.Filing;
                    txtProcess.Text = mailItem.Process;
                    chkPropertyBoolean01.IsChecked = mailItem.PropertyBoolean01;
                    chkPropertyBoolean02.IsChecked = mailItem.PropertyBoolean02;
                    dpPropertyDate01.SelectedDate = mailItem.PropertyDate01;
                    dpPropertyDate02.SelectedDate = mailItem.PropertyDate02;
                    if (mailItem.PropertyNumber01 != null)
                    {
                        txtPropertyNumber01.Text = mailItem.PropertyNumber01.Value.ToString();
                    }
                    else
                    {
                        txtPropertyNumber01.Text = string.Empty;
                    }
                    if (mailItem.PropertyNumber02 != null)
                    {
                        txtPropertyNumber02.Text = mailItem.PropertyNumber02.Value.ToString();
                    }
                    else
                    {
                        txtPropertyNumber02.Text = string.Empty;
                    }
                    txtPropertyText01.Text = mailItem.PropertyText01;
                    // Same handling as in Init_Duplicate: a stored value missing from the
                    // drop-down is inserted at its sorted position before it is selected.
                    if (!string.IsNullOrEmpty(mailItem.PropertyText01))
                    {
                        bool isListed = false;
                        foreach (object item in cboPropertyText01.Items)
                        {
                            if (((ComboBoxItem)item).Tag.ToString() == mailItem.PropertyText01)
                            {
                                isListed = true;
                                break;
                            }
                        }
                        if (isListed == false)
                        {
                            ComboBoxItem listedItem = null;
                            int index_ = 0;
                            foreach (object item in cboPropertyText01.Items)
                            {
                                listedItem = (ComboBoxItem)item;
                                if (string.Compare(listedItem.Tag.ToString(), mailItem.PropertyText01, false) == 1)
                                {
                                    break;
                                }
                                index_++;
                            }
                            ComboBoxItem comboBoxItem = new ComboBoxItem();
                            comboBoxItem.Content = mailItem.PropertyText01;
                            comboBoxItem.Tag = mailItem.PropertyText01;
                            cboPropertyText01.Items.Insert(index_, comboBoxItem);
                        }
                        cboPropertyText01.SelectedValue = mailItem.PropertyText01;
                    }
                    else
                    {
                        cboPropertyText01.SelectedValue = string.Empty;
                    }
                    txtPropertyText02.Text = mailItem.PropertyText02;
                    if (!string.IsNullOrEmpty(mailItem.PropertyText02))
                    {
                        bool isListed = false;
                        foreach (object item in cboPropertyText02.Items)
                        {
                            if (((ComboBoxItem)item).Tag.ToString() == mailItem.PropertyText02)
                            {
                                isListed = true;
                                break;
                            }
                        }
                        if (isListed == false)
                        {
                            ComboBoxItem listedItem = null;
                            int index_ = 0;
                            foreach (object item in cboPropertyText02.Items)
                            {
                                listedItem = (ComboBoxItem)item;
                                if (string.Compare(listedItem.Tag.ToString(), mailItem.PropertyText02, false) == 1)
                                {
                                    break;
                                }
                                index_++;
                            }
                            ComboBoxItem comboBoxItem1 = new ComboBoxItem();
                            comboBoxItem1.Content = mailItem.PropertyText02;
                            comboBoxItem1.Tag = mailItem.PropertyText02;
                            cboPropertyText02.Items.Insert(index_, comboBoxItem1);
                        }
                        cboPropertyText02.SelectedValue = mailItem.PropertyText02;
                    }
                    else
                    {
                        cboPropertyText02.SelectedValue = string.Empty;
                    }
                    // A stored null postage is shown as zero in the constructor's format.
                    if (mailItem.Postage != null)
                    {
                        cboPostage.Text = mailItem.Postage.Value.ToString("###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol);
                    }
                    else
                    {
                        cboPostage.Text = (0).ToString("###########0.00 " + GlobalConfiguration.DefaultCurrencySymbol);
                    }
                    // The redirections report is offered only when user-specific configuration and
                    // redirection history are on and this mail has at least one history entry.
                    btnRedirections.IsEnabled = (GlobalConfiguration.ReferToPerson == true && GlobalConfiguration.EnableMailRedirectionHistory == true && MailRedirectionDB.GetItemsCount(mailItem.MailID) > 0);

                    mailItem = null;
                }
            }
            catch (Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }
    }
}
