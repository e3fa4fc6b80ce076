/*
 * Switches a mail list window between an inbox view and a sent view, and exposes a few window
 * settings. Setting WindowMode does all of the mode work: it updates the menus, the title label,
 * the toolbar commands, the filter-box labels, the grid headers and the context menu, then calls
 * WindowMailList_Init(null) last. Each mode-dependent control is set with the same test against
 * Inbox, so both views share one set of controls. ScaleFactor resizes the window and its scale
 * transform together.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Postbook.Configuration;

namespace Postbook {
    public partial class WindowMailList : Window {
        #region private fields
        /// <summary>
        /// Backing field for WindowMode; only the property setter rewires the controls, so
        /// assigning this field directly leaves the UI showing the old mode.
        /// </summary>
        private WindowMailListMode windowMode;
        /// <summary>
        /// Backing value for HideMessageOnClosing, false until the property is set.
        /// </summary>
        private bool hideMessageOnClosing = false;
        /// <summary>
        /// Hold the filter box's from and to entry dates; both start as null.
        /// </summary>
        private DateTime? boxFilter_dpEntryDateFromSelectedDate = null;
        private DateTime? boxFilter_dpEntryDateToSelectedDate = null;
        /// <summary>
        /// Two ColumnInfo lists for dataGrid1, one named for the inbox and one for the sent list.
        /// </summary>
        private List<ColumnInfo> dataGrid1_columnInfosInbox;
        private List<ColumnInfo> dataGrid1_columnInfosSent;
        #endregion
        #region Eigenschaften
        public WindowMailListMode WindowMode {
            get { return this.windowMode; }
            set {
                this.windowMode = value;
                // Menüeinträge Datei
                this.menu1_fileInbox.IsChecked = (value == WindowMailListMode.Inbox);
                this.menu1_fileSent.IsChecked = (value == WindowMailListMode.Sent);
                // Menüeinträge Posteingang und Postausgang
                this.menu1_inbox.IsEnabled = (value == WindowMailListMode.Inbox);
                this.menu1_sent.IsEnabled = (value == WindowMailListMode.Sent);
                // Label im Fenster
                this.lblWindowTitle.Content = (value == WindowMailListMode.Inbox ?
                    "Übersicht Posteingang" :
                    "Übersicht Postausgang");
                // Toolbar
                this.toolBar1_addExternal.Command = (value == WindowMailListMode.Inbox ? routedCommandInboxAddExternal : routedCommandSentAddExternal);
                // One set of toolbar buttons serves both lists by swapping the routed command; for
                // example, in Sent mode the edit button raises routedCommandSentEdit.
                this.toolBar1_addInternal.Command = (value == WindowMailListMode.Inbox ? routedCommandInboxAddInternal : routedCommandSentAddInternal);
                this.toolBar1_redirect.Command = (value == WindowMailListMode.Inbox ? routedCommandInboxRedirect : routedCommandSentRedirect);
                this.toolBar1_edit.Command = (value == WindowMailListMode.Inbox ? routedCommandInboxEdit : routedCommandSentEdit);
                this.toolBar1_view.Command = (value == WindowMailListMode.Inbox ? routedCommandInboxView : routedCommandSentView);
                this.toolBar1_delete.Command = (value == WindowMailListMode.Inbox ? routedCommandInboxDelete : routedCommandSentDelete);
                this.toolBar1_addDuplicate.Command = (value == WindowMailListMode.Inbox ? routedCommandInboxAddDuplicate : routedCommandSentAddDuplicate);
                this.toolBar1_addCorresponding.Command = (value == WindowMailListMode.Inbox ? routedCommandInboxAddCorresponding : routedCommandSentAddCorresponding);
                // The tooltip names the opposite list, because the corresponding entry is created
                // on the other side of the mail book.
                this.toolBar1_addCorresponding.ToolTip = (value == WindowMailListMode.Inbox ? "Bezugnehmenden Postausgang hinzufügen" : "Bezugnehmenden Posteingang hinzufügen");
                this.toolBar1_documents.Command = (value == WindowMailListMode.Inbox ? routedCommandInboxDocuments : routedCommandSentDocuments);
                this.toolBar1_notes.Command = (value == WindowMailListMode.Inbox ? routedCommandInboxNotes : routedCommandSentNotes);
                this.toolBar1_autoArchiving.Command = (value == WindowMailListMode.Inbox ? routedCommandInboxAutoArchiving : routedCommandSentAutoArchiving);
                // Filter-Box
                this.BoxFilter_radUserMode2.Content = (value == WindowMailListMode.Inbox ? "Empfänger" : "Absender");
                this.BoxFilter_lblFriendlyID.Content = (value == WindowMailListMode.Inbox ? "PE-Nr.:" : "PA-Nr.:");
                // The label is the configured entry-date title for the mode followed by " von:";
                // the next line builds the matching " bis:" label the same way.
                this.BoxFilter_lblEntryDateFrom.Content = (value == WindowMailListMode.Inbox ? GlobalConfiguration.TitleEntryDateInbox : GlobalConfiguration.TitleEntryDateSent) + " von:";
                this.BoxFilter_lblEntryDateTo.Content = (value == WindowMailListMode.Inbox ? GlobalConfiguration.TitleEntryDateInbox : GlobalConfiguration.TitleEntryDateSent) + " bis:";
                this.BoxFilter_radSort1.Content = (value == WindowMailListMode.Inbox ? "Posteingangs-Nr." : "Postausgangs-Nr.");
                this.BoxFilter_radSort2.Content = (value == WindowMailListMode.Inbox ? "Empfänger" : "Absender");
                this.BoxFilter_radSort3.Content = (value == WindowMailListMode.Inbox ? GlobalConfiguration.TitleEntryDateInbox : GlobalConfiguration.TitleEntryDateSent);
                // DataGrid: ColumnInfos festlegen, Header-Tooltips festlegen
                this.dataGrid1_SetColumnInfo();
                // Grid header text and tooltip are set together, with a short number label in the
                // text and the long form in the tooltip.
                this.dataGrid1_colFriendlyID_tbHeader.Text = (value == WindowMailListMode.Inbox ? "PE-Nr." : "PA-Nr.");
                this.dataGrid1_colFriendlyID_tbHeader.ToolTip = (value == WindowMailListMode.Inbox ? "Posteingangs-Nr." : "Postausgangs-Nr.");
                this.dataGrid1_colEntryDate_tbHeader.Text = (value == WindowMailListMode.Inbox ? GlobalConfiguration.TitleEntryDateInbox : GlobalConfiguration.TitleEntryDateSent);
                this.dataGrid1_colEntryDate_tbHeader.ToolTip = (value == WindowMailListMode.Inbox ? GlobalConfiguration.TitleEntryDateInbox : GlobalConfiguration.TitleEntryDateSent);
                this.dataGrid1_colRecipientSender_tbHeader.Text = (value == WindowMailListMode.Inbox ? "Empfänger" : "Absender");
                this.dataGrid1_colRecipientSender_tbHeader.ToolTip = (value == WindowMailListMode.Inbox ? "Empfänger" : "Absender");
                // ContextMenu
                ContextMenu contextMenu1 = (ContextMenu)this.dataGrid1.Resources["dataGrid1_contextMenu1"];
                MenuItem contextMenu1_inboxRedirect = (MenuItem)contextMenu1.Items[0];
                MenuItem contextMenu1_inboxEdit = (MenuItem)contextMenu1.Items[2];
                MenuItem contextMenu1_inboxView = (MenuItem)contextMenu1.Items[3];
                MenuItem contextMenu1_inboxDelete = (MenuItem)contextMenu1.Items[4];
                MenuItem contextMenu1_inboxAddDuplicate = (MenuItem)contextMenu1.Items[6];
                MenuItem contextMenu1_inboxAddCorresponding = (MenuItem)contextMenu1.Items[8];
                MenuItem contextMenu1_inboxDocuments = (MenuItem)contextMenu1.Items[10];
                MenuItem contextMenu1_inboxNotes = (MenuItem)contextMenu1.Items[12];
                MenuItem contextMenu1_inboxPrintReceiptLabel = (MenuItem)contextMenu1.Items[14];
                MenuItem contextMenu1_inboxPrintAddressLabel = (MenuItem)contextMenu1.Items[16];
                MenuItem contextMenu1_inboxAutoArchiving = (MenuItem)contextMenu1.Items[18];
                // The auto-archiving item holds a submenu; position 0 is the convert entry and
                // position 1 the change-postman entry.
                MenuItem contextMenu1_inboxAutoArchivingConvertToSent = (MenuItem)contextMenu1_inboxAutoArchiving.Items[0];
                MenuItem contextMenu1_inboxAutoArchivingChangePostman = (MenuItem)contextMenu1_inboxAutoArchiving.Items[1];
                // The switch has no default branch, so a value other than Inbox or Sent leaves the
                // context menu as it was.
                switch (value) {
                    case WindowMailListMode.Inbox:
                        contextMenu1_inboxRedirect.Command = routedCommandInboxRedirect;
                        contextMenu1_inboxEdit.Command = routedCommandInboxEdit;
                        contextMenu1_inboxView.Command = routedCommandInboxView;
                        contextMenu1_inboxDelete.Command = routedCommandInboxDelete;
                        contextMenu1_inboxAddDuplicate.Command = routedCommandInboxAddDuplicate;
                        contextMenu1_inboxAddCorresponding.Command = routedCommandInboxAddCorresponding;
                        contextMenu1_inboxAddCorresponding.Header = "Bezugnehmenden Postausgang hinzufügen";
                        contextMenu1_inboxDocuments.Command = routedCommandInboxDocuments;
                        contextMenu1_inboxNotes.Command = routedCommandInboxNotes;
                        // Receipt-label printing is offered only in Inbox mode, and only when
                        // EnableLabelPrinting is on; the address label below stays disabled here.
                        contextMenu1_inboxPrintReceiptLabel.IsEnabled = Postbook.Configuration.GlobalConfiguration.EnableLabelPrinting;
                        contextMenu1_inboxPrintAddressLabel.IsEnabled = false;
                        // The same menu item converts in either direction; its command and header
                        // are swapped per mode.
                        contextMenu1_inboxAutoArchivingConvertToSent.Command = routedCommandInboxConvertToSent;
                        contextMenu1_inboxAutoArchivingConvertToSent.Header = "In Postausgang konvertieren";
                        contextMenu1_inboxAutoArchivingChangePostman.Command = routedCommandInboxChangePostman;
                        break;
                    case WindowMailListMode.Sent:
                        contextMenu1_inboxRedirect.Command = routedCommandSentRedirect;
                        contextMenu1_inboxEdit.Command = routedCommandSentEdit;
                        contextMenu1_inboxView.Command = routedCommandSentView;
                        contextMenu1_inboxDelete.Command = routedCommandSentDelete;
                        contextMenu1_inboxAddDuplicate.Command = routedCommandSentAddDuplicate;
                        contextMenu1_inboxAddCorresponding.Command = routedCommandSentAddCorresponding;
                        contextMenu1_inboxAddCorresponding.Header = "Bezugnehmenden Posteingang hinzufügen";
                        contextMenu1_inboxDocuments.Command = routedCommandSentDocuments;
                        contextMenu1_inboxNotes.Command = routedCommandSentNotes;
                        contextMenu1_inboxPrintReceiptLabel.IsEnabled = false;
                        // Mirrors the inbox branch: in Sent mode only the address label can be
                        // printed, again gated by EnableLabelPrinting.
                        contextMenu1_inboxPrintAddressLabel.IsEnabled = Postbook.Configuration.GlobalConfiguration.EnableLabelPrinting;
                        contextMenu1_inboxAutoArchivingConvertToSent.Command = routedCommandSentConvertToInbox;
                        contextMenu1_inboxAutoArchivingConvertToSent.Header = "In Posteingang konvertieren";
                        contextMenu1_inboxAutoArchivingChangePostman.Command = routedCommandSentChangePostman;
                        break;
                }
                // Runs after every control above has been switched, so the initialisation sees the
                // new mode's commands and labels.
                this.WindowMailList_Init(null);
            }
        }
        /// <summary>
        /// Plain pass-through to hideMessageOnClosing with no side effects.
        /// </summary>
        public bool HideMessageOnClosing {
            get { return this.hideMessageOnClosing; }
            set { this.hideMessageOnClosing = value; }
        }
        /// <summary>
        /// Plain pass-through to saveStatusOnClosed with no side effects.
        /// </summary>
        public bool SaveStatusOnClosed {
            get { return this.saveStatusOnClosed; }
            set { this.saveStatusOnClosed = value; }
        }
        /// <summary>
        /// Reports ScaleX only, so it relies on the setter keeping ScaleX and ScaleY equal.
        /// </summary>
        private double ScaleFactor {
            get { return this.gridScaleTransform.ScaleX; }
            set {
                // Width and height are changed before the transform so they can divide by the old
                // scale to recover the unscaled size. For example, a width of 900 at scale 1.5
                // becomes 600 when ScaleFactor is set to 1.0.
                this.Width = this.Width / this.gridScaleTransform.ScaleX * value;
                this.Height = this.Height / this.gridScaleTransform.ScaleY * value;
                // Both axes get the same value, which keeps the scaling uniform and the getter
                // accurate.
                this.gridScaleTransform.ScaleX = value;
                this.gridScaleTransform.ScaleY = value;
            }
        }
        #endregion
    }
}
