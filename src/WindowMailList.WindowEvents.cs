/*
 * Sets which item commands are available and handles the window's open, resize, close-confirmation
 * and close events. Switch_Menu2 enables or disables the main menu, toolbar and grid context-menu
 * entries. It decides this from whether items were found, the global ReferToPerson flag, which
 * BoxFilter user-mode radio button is checked, and the current user's permission flags. On close,
 * the window size, position and grid column settings are saved to the user's person record or to
 * the local configuration, depending on the same ReferToPerson flag.
 */
using Microsoft.Win32;
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.Properties;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Postbook
{
   public partial class WindowMailList : Window
   {
      /// <summary>
      /// When ReferToPerson is false, every command that needs items depends only on ItemsFound,
      /// apart from the documents and label flags. For example, with ReferToPerson true, mode 3
      /// checked and items found, edit is disabled because mode 3 has no edit rule. In the same
      /// case, delete follows UserConfiguration.DeleteItems.
      /// </summary>
      private void Switch_Menu2(bool ItemsFound)
      {
         menu1_filePrintExport.IsEnabled = ItemsFound;
         // The whole && chain is the condition of the ?: operator. RedirectItems decides only when
         // ReferToPerson is on, items exist and mode 1, 2 or 5 is checked; every other case yields
         // false.
         menu1_inboxRedirect.IsEnabled = (GlobalConfiguration.ReferToPerson && ItemsFound && (BoxFilter_radUserMode1.IsChecked == true || BoxFilter_radUserMode2.IsChecked == true || BoxFilter_radUserMode5.IsChecked == true) ? UserConfiguration.RedirectItems : false);
         // Mode 2 checks the own-item permission EditItems, while modes 1, 4 and 5 check
         // EditForeignItems.
         menu1_inboxEdit.IsEnabled = (ItemsFound ? (!GlobalConfiguration.ReferToPerson || (BoxFilter_radUserMode1.IsChecked == true && UserConfiguration.EditForeignItems || BoxFilter_radUserMode2.IsChecked == true && UserConfiguration.EditItems || BoxFilter_radUserMode4.IsChecked == true && UserConfiguration.EditForeignItems || BoxFilter_radUserMode5.IsChecked == true && UserConfiguration.EditForeignItems)) : false);
         menu1_inboxView.IsEnabled = ItemsFound;
         // Delete differs from edit: modes 2 and 3 both use DeleteItems, and modes 1, 4 and 5 use
         // DeleteForeignItems.
         menu1_inboxDelete.IsEnabled = (ItemsFound ? (!GlobalConfiguration.ReferToPerson || (BoxFilter_radUserMode1.IsChecked == true && UserConfiguration.DeleteForeignItems || (BoxFilter_radUserMode2.IsChecked == true || BoxFilter_radUserMode3.IsChecked == true) && UserConfiguration.DeleteItems || BoxFilter_radUserMode4.IsChecked == true && UserConfiguration.DeleteForeignItems || BoxFilter_radUserMode5.IsChecked == true && UserConfiguration.DeleteForeignItems)) : false);
         menu1_inboxAddDuplicate.IsEnabled = ItemsFound && (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
         menu1_inboxAddCorresponding.IsEnabled = ItemsFound && (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
         menu1_inboxDocuments.IsEnabled = ItemsFound && GlobalConfiguration.EnableDocumentsByCustomer && GlobalConfiguration.EnableDocumentsByLicenseLevel;
         menu1_inboxNotes.IsEnabled = ItemsFound;
         // The non-short-circuit & gives the same result as && here, because both operands are
         // plain bools.
         menu1_inboxPrintReceiptLabel.IsEnabled = GlobalConfiguration.EnableLabelPrinting & ItemsFound;
         // Auto-archiving ignores ItemsFound, so it stays available on an empty list when
         // ReferToPerson is off or mode 2 or 3 is checked.
         menu1_inboxAutoArchiving.IsEnabled = (!GlobalConfiguration.ReferToPerson || BoxFilter_radUserMode2.IsChecked == true || BoxFilter_radUserMode3.IsChecked == true);
         // With ReferToPerson on, conversion needs mode 1 or the SystemAdministration permission.
         menu1_inboxConvertToSent.IsEnabled = ItemsFound && (!GlobalConfiguration.ReferToPerson || BoxFilter_radUserMode1.IsChecked == true || UserConfiguration.SystemAdministration);
         // The ternary equals ItemsFound && ReferToPerson.
         menu1_inboxChangePostman.IsEnabled = (ItemsFound && GlobalConfiguration.ReferToPerson ? true : false);
         // The sent menu repeats the inbox rules one for one, so a changed rule has to be changed
         // in both blocks and in the toolbar block below.
         menu1_sentRedirect.IsEnabled = (GlobalConfiguration.ReferToPerson && ItemsFound && (BoxFilter_radUserMode1.IsChecked == true || BoxFilter_radUserMode2.IsChecked == true || BoxFilter_radUserMode5.IsChecked == true) ? UserConfiguration.RedirectItems : false);
         menu1_sentEdit.IsEnabled = (ItemsFound ? (!GlobalConfiguration.ReferToPerson || (BoxFilter_radUserMode1.IsChecked == true && UserConfiguration.EditForeignItems || BoxFilter_radUserMode2.IsChecked == true && UserConfiguration.EditItems || BoxFilter_radUserMode4.IsChecked == true && UserConfiguration.EditForeignItems || BoxFilter_radUserMode5.IsChecked == true && UserConfiguration.EditForeignItems)) : false);
         menu1_sentView.IsEnabled = ItemsFound;
         menu1_sentDelete.IsEnabled = (ItemsFound ? (!GlobalConfiguration.ReferToPerson || (BoxFilter_radUserMode1.IsChecked == true && UserConfiguration.DeleteForeignItems || (BoxFilter_radUserMode2.IsChecked == true || BoxFilter_radUserMode3.IsChecked == true) && UserConfiguration.DeleteItems || BoxFilter_radUserMode4.IsChecked == true && UserConfiguration.DeleteForeignItems || BoxFilter_radUserMode5.IsChecked == true && UserConfiguration.DeleteForeignItems)) : false);
         menu1_sentAddDuplicate.IsEnabled = ItemsFound && (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
         menu1_sentAddCorresponding.IsEnabled = ItemsFound && (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
         menu1_sentDocuments.IsEnabled = ItemsFound && GlobalConfiguration.EnableDocumentsByCustomer && GlobalConfiguration.EnableDocumentsByLicenseLevel;
         menu1_sentNotes.IsEnabled = ItemsFound;
         menu1_sentPrintAddressLabel.IsEnabled = GlobalConfiguration.EnableLabelPrinting & ItemsFound;
         menu1_sentAutoArchivierung.IsEnabled = (!GlobalConfiguration.ReferToPerson || BoxFilter_radUserMode2.IsChecked == true || BoxFilter_radUserMode3.IsChecked == true);
         menu1_sentConvertToInbox.IsEnabled = ItemsFound && (!GlobalConfiguration.ReferToPerson || BoxFilter_radUserMode1.IsChecked == true || UserConfiguration.SystemAdministration);
         menu1_sentChangePostman.IsEnabled = (ItemsFound && GlobalConfiguration.ReferToPerson ? true : false);
         // The toolbar uses the same rules but has no label-printing, conversion or change-postman
         // buttons.
         toolBar1_filePrintExport.IsEnabled = ItemsFound;
         toolBar1_redirect.IsEnabled = (GlobalConfiguration.ReferToPerson && ItemsFound && (BoxFilter_radUserMode1.IsChecked == true || BoxFilter_radUserMode2.IsChecked == true || BoxFilter_radUserMode5.IsChecked == true) ? UserConfiguration.RedirectItems : false);
         toolBar1_edit.IsEnabled = (ItemsFound ? (!GlobalConfiguration.ReferToPerson || (BoxFilter_radUserMode1.IsChecked == true && UserConfiguration.EditForeignItems || BoxFilter_radUserMode2.IsChecked == true && UserConfiguration.EditItems || BoxFilter_radUserMode4.IsChecked == true && UserConfiguration.EditForeignItems || BoxFilter_radUserMode5.IsChecked == true && UserConfiguration.EditForeignItems)) : false);
         toolBar1_view.IsEnabled = ItemsFound;
         toolBar1_delete.IsEnabled = (ItemsFound ? (!GlobalConfiguration.ReferToPerson || (BoxFilter_radUserMode1.IsChecked == true && UserConfiguration.DeleteForeignItems || (BoxFilter_radUserMode2.IsChecked == true || BoxFilter_radUserMode3.IsChecked == true) && UserConfiguration.DeleteItems || BoxFilter_radUserMode4.IsChecked == true && UserConfiguration.DeleteForeignItems || BoxFilter_radUserMode5.IsChecked == true && UserConfiguration.DeleteForeignItems)) : false);
         toolBar1_addDuplicate.IsEnabled = ItemsFound && (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
         toolBar1_addCorresponding.IsEnabled = ItemsFound && (!GlobalConfiguration.ReferToPerson || UserConfiguration.AddItems);
         toolBar1_documents.IsEnabled = ItemsFound && GlobalConfiguration.EnableDocumentsByCustomer && GlobalConfiguration.EnableDocumentsByLicenseLevel;
         toolBar1_notes.IsEnabled = ItemsFound;
         toolBar1_autoArchiving.IsEnabled = (!GlobalConfiguration.ReferToPerson || BoxFilter_radUserMode2.IsChecked == true || BoxFilter_radUserMode3.IsChecked == true);
         // The context menu comes from the grid's resources by key, and its entries are reached by
         // fixed positions 0, 2, 4 and 18. Reordering the menu's items would apply these rules to
         // the wrong entries. Unlike the menus above, these entries ignore ItemsFound.
         ContextMenu dataGrid1_contextMenu1 = (ContextMenu)dataGrid1.Resources["dataGrid1_contextMenu1"];
         ((MenuItem)dataGrid1_contextMenu1.Items[0]).IsEnabled = (GlobalConfiguration.ReferToPerson && (BoxFilter_radUserMode1.IsChecked == true || BoxFilter_radUserMode2.IsChecked == true || BoxFilter_radUserMode5.IsChecked == true) ? UserConfiguration.RedirectItems : false);
         ((MenuItem)dataGrid1_contextMenu1.Items[2]).IsEnabled = (!GlobalConfiguration.ReferToPerson || (BoxFilter_radUserMode1.IsChecked == true && UserConfiguration.EditForeignItems || BoxFilter_radUserMode2.IsChecked == true && UserConfiguration.EditItems || BoxFilter_radUserMode4.IsChecked == true && UserConfiguration.EditForeignItems || BoxFilter_radUserMode5.IsChecked == true && UserConfiguration.EditForeignItems));
         ((MenuItem)dataGrid1_contextMenu1.Items[4]).IsEnabled = (!GlobalConfiguration.ReferToPerson || (BoxFilter_radUserMode1.IsChecked == true && UserConfiguration.DeleteForeignItems || (BoxFilter_radUserMode2.IsChecked == true || BoxFilter_radUserMode3.IsChecked == true) && UserConfiguration.DeleteItems || BoxFilter_radUserMode4.IsChecked == true && UserConfiguration.DeleteForeignItems || BoxFilter_radUserMode5.IsChecked == true && UserConfiguration.DeleteForeignItems));
         // Entry 18 is a submenu. Its first child is always enabled when ReferToPerson is off or
         // mode 1 is checked, and otherwise only for system administrators. Its second child needs
         // ReferToPerson.
         MenuItem dataGrid1_contextMenu1_menuItem1 = (MenuItem)dataGrid1_contextMenu1.Items[18];
         ((MenuItem)dataGrid1_contextMenu1_menuItem1.Items[0]).IsEnabled = (GlobalConfiguration.ReferToPerson && BoxFilter_radUserMode1.IsChecked != true ? UserConfiguration.SystemAdministration : true);
         ((MenuItem)dataGrid1_contextMenu1_menuItem1.Items[1]).IsEnabled = GlobalConfiguration.ReferToPerson;
      }

      /// <summary>
      /// Saves the window state only when SaveStatusOnClosed is set. Any failure, including the
      /// bare exceptions thrown after a failed update, ends in one error dialog.
      /// </summary>
      private void Window_Closed(object sender, EventArgs e)
      {
         try
         {
            // Resets any application-wide cursor override so the following work and any error
            // dialog show the normal arrow.
            Mouse.OverrideCursor = Cursors.Arrow;
            if (SaveStatusOnClosed)
            {
               // These stay null unless the window is in the Normal state, so closing while
               // maximized or minimized stores nulls over earlier geometry.
               double? MailListWidth = null;
               double? MailListHeight = null;
               double? MailListLeft = null;
               double? MailListTop = null;
               if (WindowState == WindowState.Normal)
               {
                  // Size is stored unscaled. For example, a Width of 1500 with ScaleFactor 1.25
                  // stores 1200. Left and Top are only rounded.
                  MailListWidth = Math.Round(Width / ScaleFactor, 0);
                  MailListHeight = Math.Round(Height / ScaleFactor, 0);
                  MailListLeft = Math.Round(Left, 0);
                  MailListTop = Math.Round(Top, 0);
               }
               if (GlobalConfiguration.ReferToPerson)
               {
                  // Reads the current user's person record, overwrites its layout fields and
                  // writes the whole record back.
                  PersonItem personItem = PersonDB.Open(UserConfiguration.PersonID);
                  personItem.MailListWidth = MailListWidth;
                  personItem.MailListHeight = MailListHeight;
                  personItem.MailListLeft = MailListLeft;
                  personItem.MailListTop = MailListTop;
                  personItem.MailListColumnInfosInbox = dataGrid1_columnInfosInbox;
                  personItem.MailListColumnInfosSent = dataGrid1_columnInfosSent;
                  // Any result other than NoError is turned into an exception so that the catch
                  // block reports it.
                  if (PersonDB.Update(personItem) != ReturnValue.NoError)
                     throw new Exception();
                  // The local configuration is also updated in person mode, but only to remember
                  // the last user name.
                  LocalConfiguration.LastUserName = UserConfiguration.UserName;
                  if (!LocalConfiguration.Update())
                     throw new Exception();
               }
               else
               {
                  // Without person records, the layout goes into the local configuration instead,
                  // using the same fields.
                  LocalConfiguration.MailListWidth = MailListWidth;
                  LocalConfiguration.MailListHeight = MailListHeight;
                  LocalConfiguration.MailListLeft = MailListLeft;
                  LocalConfiguration.MailListTop = MailListTop;
                  LocalConfiguration.MailListColumnInfosInbox = dataGrid1_columnInfosInbox;
                  LocalConfiguration.MailListColumnInfosSent = dataGrid1_columnInfosSent;
                  if (!LocalConfiguration.Update())
                     throw new Exception();
               }
            }
         }
         catch (Exception ex)
         {
            // Errors on close are shown to the user and not rethrown, so the window still closes.
            TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
         }
      }

      private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
      {
         // Only an explicit No cancels the close. Any other dialog result lets the window close,
         // and HideMessageOnClosing skips the question entirely.
         if (!HideMessageOnClosing && TaskDialog.ShowQuestion(Properties.Resources.MessageText001, "", MessageBoxResult.Yes) == MessageBoxResult.No)
            e.Cancel = true;
      }

      private void Window_Loaded(object sender, RoutedEventArgs e)
      {
         try
         {
            // Moves keyboard focus to the last element in the window's tab order.
            MoveFocus(new TraversalRequest(FocusNavigationDirection.Last));
         }
         catch (Exception ex)
         {
            TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
         }
      }

      private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
      {
         // An index of -1 means no row is selected, so there is nothing to keep in view.
         if (dataGrid1.SelectedIndex != -1)
         {
            // Syncs the view's current item with the selection before scrolling, so the selected
            // row stays visible after the resize.
            dataGrid1.Items.MoveCurrentTo(dataGrid1.SelectedItem);
            dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
         }
      }
   }
}
