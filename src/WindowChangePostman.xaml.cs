/*
 * Lets the user reassign the postman of one mail entry. The owner sets MailID after construction.
 * On load the window reads that mail and preselects its current person in a combo box, which the
 * constructor fills with online persons. Apply opens the mail again, and only if the chosen person
 * differs does it append a dated correction remark, store the new person with a new timestamp and
 * save. It then closes and asks the parent list window to reload; a failure anywhere shows an
 * error and leaves the window open.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Postbook;
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.Properties;


namespace Postbook
{
  public partial class WindowChangePostman
  {
    #region Private Vars

    /// <summary>
    /// Mail list window passed to the constructor; after a successful apply its
    /// WindowMailList_Init(null) is called so the list shows the new person. It may be null, in
    /// which case no reload happens.
    /// </summary>
    private WindowMailList parentWindow;

    private int mailID;

    #endregion

    #region Exposed Vars

    /// <summary>
    /// Must be set before the window loads: both Window_Loaded and btnApply_Click treat 0 as unset
    /// and raise an error instead of opening a mail.
    /// </summary>
    public int MailID { get => mailID; set => mailID = value; }

    #endregion

    #region Properties

    /// <summary>
    /// Scales the grid content and the window together. The new size is computed from the old
    /// transform before that transform is replaced. For example, Width 400 at ScaleX 1.0 set to 1.2
    /// gives 400 / 1.0 * 1.2 = 480. Writing the transform first would divide by the new value and
    /// leave the size unchanged.
    /// </summary>
    private double ScaleFactor
    {
      set
      {
        Width  = Width  / gridScaleTransform.ScaleX * value;
        Height = Height / gridScaleTransform.ScaleY * value;
        
        gridScaleTransform.ScaleX = value;
        gridScaleTransform.ScaleY = value;
      }
      get => gridScaleTransform.ScaleX;
    }

    #endregion

    #region Constructors

    public WindowChangePostman(WindowMailList ParentWindow)
    {
      InitializeComponent();
      
      parentWindow = ParentWindow;
      
      try
      {
        if (GlobalConfiguration.ReferToPerson)
        {
          if (UserConfiguration.DefaultZoomLevel.HasValue)
          {
            // A stored zoom level in percent becomes a factor, e.g. 125 gives 1.25.
            ScaleFactor = UserConfiguration.DefaultZoomLevel.Value / 100f;
          }
        }

        Title = Common.GetWindowTitle();
        
        var postmen = PersonDB.GetItems(string.Empty, false, default, PersonDB.ListStatus.OnlineItems);
        
        // The empty-ID entry at the top stands for no selection; Apply sees its empty value and
        // refuses it.
        postmen.Insert(0, new BasicItem(string.Empty, Properties.Resources.TextNoSelection));
        
        cboPerson.ItemsSource = postmen;
      }
      catch (Exception exc)
      {
        TaskDialog.ShowError(string.Empty, string.Empty, exc, true);
      }
    }

    #endregion

    #region Methods

    private void btnApply_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        if (MailID == 0)
          throw new Exception();
        
        var mailItem = MailDB.Open(MailID);

        if (mailItem == null)
          throw new Exception();
        
        int postmanID, 
            lastPostmanID;

        if (!string.IsNullOrEmpty(cboPerson.SelectedValue.ToString()))
        {
          postmanID = Convert.ToInt32(cboPerson.SelectedValue);
        }
        else
          throw new Exception();
        
        lastPostmanID = mailItem.PersonID1.Value;
        
        // Picking the same person skips the database write entirely, yet the window still closes
        // and the parent still reloads.
        if (postmanID != lastPostmanID)
        {
          var postmanTextOld = PersonDB.Open(mailItem.PersonID1.Value).DisplayString;
          var postmanTextNew = PersonDB.Open(postmanID).DisplayString;
          var userText = UserConfiguration.DisplayString;
          var dateTimeText = DateTime.Now.ToShortDateString() + " um " + DateTime.Now.ToShortTimeString() + " Uhr";
          
          var remarksText = "Berichtigung: Postzusteller ändern von '" + postmanTextOld + "' in '" + postmanTextNew + "' durch '" + userText + "' am " + dateTimeText;
          
          // The note becomes the whole remark when none exists; otherwise it goes on a new line so
          // earlier notes are kept.
          if (mailItem.Remarks == string.Empty)
          {
            mailItem.Remarks = remarksText;
          }
          else
          {
            mailItem.Remarks = mailItem.Remarks + Environment.NewLine + remarksText;
          }

          mailItem.PersonID1 = postmanID;

          mailItem.TimeStamp = DateTime.Now;
          
          if(MailDB.Update(mailItem) != ReturnValue.NoError)
            throw new Exception();
        }
        
        Close();

        parentWindow?.WindowMailList_Init(null);
      }
      catch(Exception exc)
      {
        TaskDialog.ShowError(Properties.Resources.MessageText033, string.Empty, exc, false);
      }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    protected override void OnPreviewMouseDown(MouseButtonEventArgs args)
    {
      base.OnPreviewMouseDown(args);

      if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
      {
        _ = args.MiddleButton;
      }
    }

    protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
    {
      base.OnPreviewMouseWheel(args);

      if(!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
        return;

      if (args.Delta > 0)
      {
        // The bounds are tested before the 0.1 step, so zoom stays roughly between 0.5 and 2 and
        // can pass either bound by at most one step.
        if (ScaleFactor < 2)
          ScaleFactor += 0.1;
      }
      else if (args.Delta < 0)
      {
        if (ScaleFactor > 0.5)
          ScaleFactor -= 0.1;
      }
    }

    #endregion

    #region Window Events

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        if (MailID == 0)
          throw new Exception();
        
        var mailItem = MailDB.Open(MailID);

        if (mailItem == null)
          throw new Exception();
        
        lblWindowTitle.Content = mailItem.DisplayString + " - Postzusteller ändern";
        
        // Selects the combo entry whose value equals the mail's current person, so Apply can later
        // compare against it.
        cboPerson.SelectedValue = mailItem.PersonID1.Value;

        mailItem = null;
        
        this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
      }
      catch (Exception exc)
      {
        TaskDialog.ShowError(string.Empty, string.Empty, exc, true);
      }
    }

    #endregion
  }
}
