/*
 * Lets the user choose which persons get copies of a department's mail. The owner assigns
 * DepartmentItem, whose setter fills the check list with online persons and selects the ones
 * already stored as copy recipients. Apply replaces the stored set. It deletes every copy
 * recipient of the department, then adds one record per selected person, and closes only when all
 * steps succeed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Postbook;
using Postbook.Configuration;
using Postbook.Definitions;


namespace Postbook
{
  public partial class WindowDepartmentCopyRecipient
  {
    #region Private Vars
    
    private DepartmentItem departmentItem;
    
    #endregion
    
    #region Exposed Vars

    /// <summary>
    /// Assigning loads the list: every online person except the department's default person is
    /// added, and those found among its current copy recipients are also selected. The list is not
    /// cleared first, so a second assignment adds the persons again.
    /// </summary>
    public DepartmentItem DepartmentItem
    {
      set
      {
        departmentItem = value;

        var copyRecipientItems = DepartmentCopyRecipientDB.GetCopyRecipientItems(value.DepartmentID, PersonDB.ListStatus.OnlineItems);
        var allPersons         = PersonDB.GetItems(string.Empty, false, false, PersonDB.ListStatus.OnlineItems);
        
        foreach(var item in allPersons)
        {
          var person = (PersonItem)item;
          
          if(person.PersonID != value.PersonID)
          {
            clbCopyRecipient.Items.Add(person);
            
            // Persons are matched to existing recipients by ID, and the inner loop stops at the
            // first match.
            for (var i = 0; i < copyRecipientItems.Count; i++)
            {
              if (copyRecipientItems[i].ID == item.ID)
              {
                clbCopyRecipient.SelectedItems.Add(person);
              
                break;
              }
            }
          }
        }
      }
      get => departmentItem;
    }

    #endregion

    #region Properties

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
    
    public WindowDepartmentCopyRecipient()
    {
      InitializeComponent();
      
      try
      {
        if (GlobalConfiguration.ReferToPerson)
        {
          if (UserConfiguration.DefaultZoomLevel.HasValue)
          {
            // A stored zoom level in percent becomes the scale factor, e.g. 80 gives 0.8.
            ScaleFactor = UserConfiguration.DefaultZoomLevel.Value / 100f;
          }
        }

        Title = Common.GetWindowTitle();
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
        // Removing all existing records first makes the selected persons the complete new set; an
        // unselected person is simply not added back.
        if (DepartmentCopyRecipientDB.DeleteAllCopyRecipientItems(DepartmentItem.DepartmentID) != ReturnValue.NoError)
        {
          throw new Exception();
        }
        
        // Each add is checked. On the first failure the error dialog appears and the window stays
        // open, with the deletion and any earlier adds already stored.
        foreach(PersonItem copyRecipient in clbCopyRecipient.SelectedItems)
        {
          if(DepartmentCopyRecipientDB.AddNew(new DepartmentCopyRecipientItem {DepartmentID = DepartmentItem.DepartmentID, PersonID = copyRecipient.PersonID}) != ReturnValue.NoError)
          {
            throw new Exception();
          }
        }
        
        Close();
      }
      catch(Exception exc)
      {
        TaskDialog.ShowError(Properties.Resources.MessageText032, string.Empty, exc, false);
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
        // Zoom moves in 0.1 steps and is tested against 2 and 0.5 before stepping, so it can pass
        // a bound by one step.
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
  }
}
