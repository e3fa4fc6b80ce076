/*
 * Shows a dialog where the user picks a date and stores it permanently as PropertyDate01 of the
 * mail redirection record whose ID the caller puts in MailRedirectionID. The constructor applies
 * the user's zoom, sets the picker's earliest date to 1 January of FirstYear, and labels three
 * suggestion buttons with today, one day back and two days back. When SuggestOnlyMondayToFriday is
 * on, these dates come from Common.GetMondayToFridayPastDate instead. Each suggestion button's
 * click handler recomputes the same date from currentDate and places it in the picker. OK asks for
 * confirmation, then loads, changes and updates the record. Ctrl plus the mouse wheel zooms the
 * window.
 */
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.Properties;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Postbook
{
    /// <summary>
    /// Interaktionslogik für WindowMailRedirectionSetPropertyDate01.xaml
    /// </summary>
    public partial class WindowMailRedirectionSetPropertyDate01 : Window
    {
        /// <summary>
        /// Starts at 0 and is read only in btnOK_Click, so the caller must set it before the user
        /// confirms.
        /// </summary>
        private int mailRedirectionID = 0;
        public int MailRedirectionID
        {
            get { return mailRedirectionID; }
            set { mailRedirectionID = value; }
        }

        /// <summary>
        /// The setter divides the size by the old scale and multiplies by the new one, so window
        /// size follows the zoom. For example, width 400 at 1.0 becomes 480 at 1.2 and returns to
        /// 400 at 1.0. The getter reads only ScaleX, and the setter keeps both axes equal.
        /// </summary>
        private double ScaleFactor
        {
            get { return gridScaleTransform.ScaleX; }
            set { this.Width = this.Width / gridScaleTransform.ScaleX * value;
                  this.Height = this.Height / gridScaleTransform.ScaleY * value;
                  gridScaleTransform.ScaleX = value;
                  gridScaleTransform.ScaleY = value; }
        }

        /// <summary>
        /// Taken once, without a time part, so the button labels and the click handlers use the
        /// same day even if the dialog stays open past midnight.
        /// </summary>
        private DateTime currentDate = DateTime.Now.Date;

        public WindowMailRedirectionSetPropertyDate01()
        {
            InitializeComponent();

            try
            {
                // A percentage such as 125 becomes the factor 1.25. This only happens when
                // ReferToPerson is set and a default zoom exists.
                if (GlobalConfiguration.ReferToPerson == true)
                {
                    if (UserConfiguration.DefaultZoomLevel.HasValue == true)
                        ScaleFactor = UserConfiguration.DefaultZoomLevel.Value / 100f;
                }

                // Fenster-Titel einstellen
                this.Title = Common.GetWindowTitle();

                // kleinstes anwählbares Datum einstellen = Beginn des ersten Jahres
                dpPropertyDate01.DisplayDateStart = new DateTime(GlobalConfiguration.FirstYear, 01, 01);

                // Reused for all three suggestions. Each value is shown with ToShortDateString and
                // then overwritten.
                DateTime dt;

                if (GlobalConfiguration.SuggestOnlyMondayToFriday == true)
                   dt = Common.GetMondayToFridayPastDate(currentDate, 0);
                else
                   dt = currentDate;

                btnPropertyDate01Suggest1.Content = dt.ToShortDateString();
                // Disables a suggestion that falls before the picker's earliest allowed date, so
                // the buttons cannot offer a date the picker would not accept.
                btnPropertyDate01Suggest1.IsEnabled = (dt >= new DateTime(GlobalConfiguration.FirstYear, 01, 01));

                if (GlobalConfiguration.SuggestOnlyMondayToFriday == true)
                    dt = Common.GetMondayToFridayPastDate(currentDate, 1);
                else
                    dt = currentDate.AddDays(-1);

                btnPropertyDate01Suggest2.Content = dt.ToShortDateString();
                btnPropertyDate01Suggest2.IsEnabled = (dt >= new DateTime(GlobalConfiguration.FirstYear, 01, 01));

                if (GlobalConfiguration.SuggestOnlyMondayToFriday == true)
                    dt = Common.GetMondayToFridayPastDate(currentDate, 2);
                else
                    dt = currentDate.AddDays(-2);

                btnPropertyDate01Suggest3.Content = dt.ToShortDateString();
                btnPropertyDate01Suggest3.IsEnabled = (dt >= new DateTime(GlobalConfiguration.FirstYear, 01, 01));

            }
            catch (Exception ex)
            {
                // Errors here are silent unless DebugMode is on. The window still opens, possibly
                // with some buttons left unlabelled.
                if (LocalConfiguration.DebugMode == true)
                    MessageBox.Show("Fehler in Komponente '" + MethodInfo.GetCurrentMethod().Name + "()': " + ex.Message, Properties.Resources.WindowTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        
        
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Das Übernahmedatum wird unwiderruflich gesetzt. Möchten Sie den Vorgang fortsetzen?", Properties.Resources.WindowTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                try
                {
                    // Every failure below, including no selected date, a missing record or a
                    // failed update, is thrown to the catch block. The user then sees
                    // MessageText033, or the method name and message in debug mode.
                    if (dpPropertyDate01.SelectedDate.HasValue == false)
                        throw new Exception();

                    MailRedirectionItem mailRedirectionItem = MailRedirectionDB.Open(MailRedirectionID);
                    if (mailRedirectionItem == null)
                        throw new Exception();
                        mailRedirectionItem.PropertyDate01 = dpPropertyDate01.SelectedDate;
                        // Close runs only after a successful update, so on failure the dialog
                        // stays open for another try.
                        if (MailRedirectionDB.Update(mailRedirectionItem) != ReturnValue.NoError)
                            throw new Exception();
                        Close();
                }
                catch (Exception ex)
                {
                    string errorMessage = Properties.Resources.MessageText033;
                    if (LocalConfiguration.DebugMode == true)
                        errorMessage = "Fehler in Komponente '" + MethodInfo.GetCurrentMethod().Name + "()': " + ex.Message;
                    MessageBox.Show(errorMessage, Properties.Resources.WindowTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }


        private void btnPropertyDate01Suggest1_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalConfiguration.SuggestOnlyMondayToFriday == true)
                dpPropertyDate01.SelectedDate = Common.GetMondayToFridayPastDate(currentDate, 0);
            else
                dpPropertyDate01.SelectedDate = currentDate;
        }


        /// <summary>
        /// Without the weekday rule, rebuilding the date from its year, month and day equals
        /// currentDate.AddDays(-1), because currentDate has no time part. The first of a month
        /// yields the last day of the previous month.
        /// </summary>
        private void btnPropertyDate01Suggest2_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalConfiguration.SuggestOnlyMondayToFriday == true)
                dpPropertyDate01.SelectedDate = Common.GetMondayToFridayPastDate(currentDate, 1);
            else
                dpPropertyDate01.SelectedDate = new DateTime(currentDate.AddDays(-1).Year, currentDate.AddDays(-1).Month, currentDate.AddDays(-1).Day);
        }


        private void btnPropertyDate01Suggest3_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalConfiguration.SuggestOnlyMondayToFriday == true)
                dpPropertyDate01.SelectedDate = Common.GetMondayToFridayPastDate(currentDate, 2);
            else
                dpPropertyDate01.SelectedDate = new DateTime(currentDate.AddDays(-2).Year, currentDate.AddDays(-2).Month, currentDate.AddDays(-2).Day);
        }


        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }


       protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);
            // The bound is checked before each step of 0.1, so from 1.0 the factor climbs to about
            // 2.0 and falls to about 0.5. A default zoom of 1.95 could step to 2.05.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (args.Delta > 0 && ScaleFactor < 2)
                    ScaleFactor += 0.1;
                else if (args.Delta < 0 && ScaleFactor > 0.5)
                    ScaleFactor -= 0.1;
            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves focus from the window to the next element in tab order, so keyboard input
                // works as soon as the dialog appears.
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception ex)
            {
                if (LocalConfiguration.DebugMode == true)
                    MessageBox.Show("Fehler in Komponente '" + MethodInfo.GetCurrentMethod().Name + "()': " + ex.Message, Properties.Resources.WindowTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
