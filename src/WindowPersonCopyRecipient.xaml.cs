/*
 * A dialog that chooses which other persons receive copies for one person. Assigning PersonItem
 * lists every online person except that person and preselects the current recipients. Apply
 * replaces the stored recipient set: it deletes all records for the person, then adds one record
 * per selected entry and closes. Any failed database call raises an error dialog and leaves the
 * window open. Apply reads PersonItem.PersonID, so the property must be set before the user clicks
 * Apply. Ctrl with the mouse wheel zooms the window as in the other person dialogs.
 */
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.Properties;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Postbook
{
    /// <summary>
    /// Interaktionslogik für WindowPersonCopyRecipient.xaml
    /// </summary>
    public partial class WindowPersonCopyRecipient : Window
    {
        /*
         * 
         * 
         * === === === Elementvariablen und -konstanten
         * 
         * 
         */
        private PersonItem personItem;
        /*
         * 
         * 
         * === === === Externe Benutzer (Propertys)
         * 
         * 
         */
        public PersonItem PersonItem
        {
            get
            {
                return this.personItem;
            }
            set
            {
                this.personItem = value;
                // Existing recipients are loaded once, before the loop, and then each listed
                // person is checked against them.
                List<IBasicItem> basicItems = PersonCopyRecipientDB.GetCopyRecipientItems(value.PersonID, PersonDB.ListStatus.OnlineItems);
                foreach (IBasicItem personBasicItem in PersonDB.GetItems(string.Empty, false, false, PersonDB.ListStatus.OnlineItems))
                {
                    PersonItem personItem = (PersonItem)personBasicItem;
                    // The person being edited is left out, so a person cannot be their own copy
                    // recipient.
                    if (personItem.PersonID != value.PersonID)
                    {
                        this.clbCopyRecipient.Items.Add(personItem);
                        // This nested scan costs candidates × existing recipients comparisons. The
                        // break stops at the first ID match, so each person is selected at most
                        // once.
                        foreach (IBasicItem basicItem in basicItems)
                        {
                            if (basicItem.ID == personBasicItem.ID)
                            {
                                this.clbCopyRecipient.SelectedItems.Add(personItem);
                                break;
                            }
                        }
                    }
                }
            }
        }
        /*
         * 
         * 
         * === === === Ressourcen (ScaleTransform)
         * 
         * 
         */
        private double ScaleFactor
        {
            get
            {
                // The setter keeps ScaleX and ScaleY equal, so ScaleX alone stands for the whole
                // zoom.
                return this.gridScaleTransform.ScaleX;
            }
            set
            {
                // Width and height are computed before the transform is updated, because they
                // divide by the old scale. A height of 400 at scale 1.0 set to 0.9 becomes 360.
                this.Width = this.Width / this.gridScaleTransform.ScaleX * value;
                this.Height = this.Height / this.gridScaleTransform.ScaleY * value;
                this.gridScaleTransform.ScaleX = value;
                this.gridScaleTransform.ScaleY = value;
            }
        }
        /*
         * 
         * 
         * === === === Konstruktor
         * 
         * 
         */
        public WindowPersonCopyRecipient()
        {
            this.InitializeComponent();
            try
            {
                // The stored zoom is applied only when ReferToPerson is true. It is a percentage,
                // so 80 becomes a factor of 0.8.
                if (GlobalConfiguration.ReferToPerson == true)
                {
                    if (UserConfiguration.DefaultZoomLevel != null)
                    {
                        this.ScaleFactor = System.Convert.ToDouble(UserConfiguration.DefaultZoomLevel) / 100;
                    }
                }
                this.Title = Common.GetWindowTitle();
            }
            catch (System.Exception exception)
            {
                TaskDialog.ShowError(string.Empty, string.Empty, exception, true);
            }
        }
        /*
         * 
         * 
         * === === === EventHandler (Window)
         * 
         * 
         */
        /* EventHandler (Mouse) -> */
        protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
        {
            base.OnPreviewMouseDown(args);
        }
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
        {
            base.OnPreviewMouseWheel(args);
            if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                if (args.Delta > 0)
                {
                    // The limit is checked before the 0.1 step, so the factor can end slightly
                    // beyond 2 or below 0.5.
                    if (this.ScaleFactor < 2)
                    {
                        this.ScaleFactor += 0.1;
                    }
                }
                if (args.Delta < 0)
                {
                    if (this.ScaleFactor > 0.5)
                    {
                        this.ScaleFactor -= 0.1;
                    }
                }
            }
        }
        /*
         * 
         * 
         * === === === EventHandler (Control)
         * 
         * 
         */
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The stored recipients are deleted first and then rebuilt from the current
                // selection, instead of adding and removing individual differences.
                if (PersonCopyRecipientDB.DeleteAllCopyRecipientItems(this.PersonItem.PersonID) != ReturnValue.NoError)
                {
                    // This throw carries no message and only exists to jump to the catch and its
                    // error dialog.
                    throw new System.Exception();
                }
                foreach (PersonItem personItem in this.clbCopyRecipient.SelectedItems)
                {
                    ReturnValue sQLResult = PersonCopyRecipientDB.AddNew(new PersonCopyRecipientItem
                    {
                        PersonID1 = this.PersonItem.PersonID,
                        PersonID2 = personItem.PersonID
                    });
                    // A failed insert stops the loop at that entry. Records added before it
                    // remain, and the window stays open.
                    if (sQLResult != ReturnValue.NoError)
                    {
                        throw new Exception();
                    }
                }
                this.Close();
            }
            catch (System.Exception exception)
            {
                // On failure the dialog shows resource MessageText032 and the window is not
                // closed, so the selection can be applied again.
                TaskDialog.ShowError(Properties.Resources.MessageText032, string.Empty, exception, false);
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
