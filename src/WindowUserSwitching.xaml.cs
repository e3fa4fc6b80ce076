/*
 * A WPF window that records which other online persons are linked to a given person for user
 * switching, with Ctrl+wheel zoom. Setting PersonItem fills the checklist with every online person
 * except that one and preselects those already linked to them. Apply deletes all existing links
 * for the person, then adds one link per selected entry with that person as the agent, and closes
 * the window. Zoom lives in the grid scale transform, and the window size is rescaled with it.
 * PersonItem must be set before Apply, because Apply reads its PersonID.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Postbook.Definitions;

namespace Postbook
{
    /// <summary>
    /// Interaction logic for WindowUserSwitching.xaml
    /// </summary>
    public partial class WindowUserSwitching : Window
    {
        public WindowUserSwitching()
        {
            this.InitializeComponent();

            try
            {
                // The stored zoom is a percentage, so 120 becomes a scale of 1.2. It is applied
                // only when ReferToPerson is set and a zoom level is stored.
                if (Configuration.GlobalConfiguration.ReferToPerson)
                    if (Configuration.UserConfiguration.DefaultZoomLevel != null)
                        this.ScaleFactor = Configuration.UserConfiguration.DefaultZoomLevel.Value / 100f;

                this.Title = Common.GetWindowTitle();
            }
            catch (Exception ex)
            {
                // Setup errors are shown rather than rethrown, so the window still opens with its
                // default scale.
                TaskDialog.ShowError(string.Empty, string.Empty, ex, true);
            }
        }


        private PersonItem personItem;

        public PersonItem PersonItem
        {
            get
            {
                return this.personItem;
            }

            set
            {
                // The value is dereferenced right below, so it must not be null.
                this.personItem = value;

                List<IBasicItem> userAgencyItems = UserSwitchingDB.GetUserAgencyItems(value.PersonID, PersonDB.ListStatus.OnlineItems);
                List<IBasicItem> personItems = PersonDB.GetItems(string.Empty, false, false, PersonDB.ListStatus.OnlineItems);

                foreach (IBasicItem basicItem in personItems)
                {
                    PersonItem personItem = (PersonItem)basicItem;

                    // The edited person is left out so they cannot be linked to themselves.
                    if (personItem.PersonID != value.PersonID)
                    {
                        clbUserAgency.Items.Add(personItem);
                        foreach (IBasicItem basicItem2 in userAgencyItems)
                        {
                            // Entries are matched by ID, so an existing link preselects the
                            // matching entry.
                            if (basicItem2.ID == basicItem.ID)
                            {
                                clbUserAgency.SelectedItems.Add(personItem);
                                break;
                            }
                        }
                    }
                }
            }
        }

        private double ScaleFactor
        {
            get
            {
                return this.gridScaleTransform.ScaleX;
            }

            set
            {
                // Dividing by the current scale recovers the unscaled size before the new scale is
                // applied. For example, 400 at 1.0 set to 1.2 gives 480, and returning to 1.0
                // gives 400.
                this.Width = (this.Width / this.gridScaleTransform.ScaleX) * value;
                this.Height = (this.Height / this.gridScaleTransform.ScaleY) * value;

                this.gridScaleTransform.ScaleX = value;
                this.gridScaleTransform.ScaleY = value;
            }
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All old links are cleared first, so unchecked entries are dropped. Any failed
                // step throws to the error dialog and leaves the window open.
                if (Postbook.Definitions.UserSwitchingDB.DeleteAllUserAgencyItems(this.PersonItem.PersonID) != ReturnValue.NoError)
                    throw new Exception();

                foreach (PersonItem personItem in this.clbUserAgency.SelectedItems)
                {
                    // save new line
                    if (UserSwitchingDB.AddNew(new UserSwitchingItem { PersonID = personItem.PersonID, AgentPersonID = this.PersonItem.PersonID }) != ReturnValue.NoError)
                        throw new Exception();
                }
                // The notice appears only when the logged-in user edits their own links.
                if (this.PersonItem.PersonID == Configuration.UserConfiguration.PersonID)
                    TaskDialog.ShowInformation(Postbook.Properties.Resources.MessageText048, "", false);

                this.Close();
            }
            catch (Exception ex)
            {
                TaskDialog.ShowError(Postbook.Properties.Resources.MessageText032, string.Empty, ex, false);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // The limits are checked before each 0.1 step, so zoom stays near the range 0.5 to
                // 2.0.
                if (args.Delta > 0)
                {
                    if (this.ScaleFactor < 2.0)
                        this.ScaleFactor += 0.1;
                }
                else if (args.Delta < 0)
                {
                    if (this.ScaleFactor > 0.5)
                        this.ScaleFactor -= 0.1;
                }
            }
        }
    }
}
