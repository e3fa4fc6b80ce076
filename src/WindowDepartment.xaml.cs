/*
 * Maintains the department list: a grid of all departments with fields for title, default person
 * and hidden flag, plus buttons to add, save, delete and edit copy recipients. WindowMode switches
 * between two states. In Add, the grid is locked and the fields start from a new DepartmentItem.
 * In Edit, the fields follow the selected grid row through dataGrid1_SelectionChanged. After every
 * successful database change, dataGrid1_Init reloads the grid and reselects a row, which refreshes
 * the fields. With no departments stored, the window opens in Add mode and also returns to it
 * after the last delete.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Postbook;
using Postbook.Configuration;
using Postbook.Definitions;
using Postbook.Properties;


namespace Postbook
{
  public partial class WindowDepartment
  {
    #region Private Vars

    /// <summary>
    /// Backing field of WindowMode; btnApply_Click and btnCancel_Click read it to choose between
    /// inserting, updating, returning to Edit or closing.
    /// </summary>
    private WindowDepartmentMode windowMode;

    #endregion

    #region Exposed Vars

    /// <summary>
    /// Setting the mode also resets the form. The selection is cleared, the error label emptied,
    /// and Delete and Copy Recipients disabled, since both need a selected row.
    /// </summary>
    public WindowDepartmentMode WindowMode
    {
      set
      {
        windowMode = value;

        dataGrid1.SelectedIndex = -1;
        lblError.Content       = string.Empty;
        
        btnDelete.IsEnabled = false;
        btnCopyRecipients.IsEnabled = false;

        switch(value)
        {
          // Fields are filled from a fresh DepartmentItem, so its defaults decide the starting
          // title, default person and hidden flag; a PersonID of 0 maps to the empty placeholder
          // entry.
          case WindowDepartmentMode.Add:
            
            var item = new DepartmentItem();
            
            lblWindowTitle.Content = GlobalConfiguration.TitleDepartments + " - Eintrag hinzufügen";

            dataGrid1.IsEnabled = false;
            
            txtTitle.IsEnabled = true;
            txtTitle.Text      = item.Title;
            
            cboDefaultPerson.IsEnabled = true;

            if (item.PersonID != 0)
            {
              cboDefaultPerson.SelectedValue = item.PersonID;
            }
            else
            {
              cboDefaultPerson.SelectedValue = string.Empty;
            }
            
            chkHidden.IsChecked = item.Hidden;
            chkHidden.IsEnabled = true;
            
            btnNew.IsEnabled   = false;
            btnApply.IsEnabled = true;
            
            break;
          
          // Fields are cleared and locked here and unlocked only once a grid row is selected,
          // which dataGrid1_Init does whenever rows exist.
          case WindowDepartmentMode.Edit:
            
            lblWindowTitle.Content = GlobalConfiguration.TitleDepartments + " - Eintrag bearbeiten";

            dataGrid1.IsEnabled = true;
            
            txtTitle.IsEnabled         = false;
            cboDefaultPerson.IsEnabled = false;
            chkHidden.IsEnabled        = false;
            
            txtTitle.Text                  = string.Empty;
            cboDefaultPerson.SelectedValue = string.Empty;
            chkHidden.IsChecked           = false;

            btnNew.IsEnabled   = true;
            btnApply.IsEnabled = false;
            
            break;
        }
      }
      get => windowMode;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Same resize rule as the other windows: the size is divided by the old scale and multiplied
    /// by the new one before the transform changes.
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

    public WindowDepartment()
    {
      InitializeComponent();
      
      try
      {
        if (GlobalConfiguration.ReferToPerson)
        {
          if (UserConfiguration.DefaultZoomLevel.HasValue)
          {
            ScaleFactor = UserConfiguration.DefaultZoomLevel.Value / 100f;
          }
        }

        Title = Common.GetWindowTitle();
        
        var alternatingRowBackColor = Common.GetAlternatingRowsBackColor();
        
        if (alternatingRowBackColor != null)
        {
          dataGrid1.AlternatingRowBackground = new SolidColorBrush(alternatingRowBackColor.Value);
        }
        
        // Only online persons are offered. The empty placeholder at index 0 stands for no default
        // person and is saved as PersonID 0.
        var defaultPersons = PersonDB.GetItems(string.Empty, false, false, PersonDB.ListStatus.OnlineItems);

        defaultPersons.Insert(0, new BasicItem(string.Empty, Properties.Resources.TextNoSelection));
        
        cboDefaultPerson.ItemsSource = defaultPersons;

        // Ersten Eintrag erstellen?
        if (DepartmentDB.GetItemsCount() == 0)
        {
          WindowMode = WindowDepartmentMode.Add;
        }
        else
        {
          WindowMode = WindowDepartmentMode.Edit;
        }
        
        // Runs after the mode is set because the mode setter clears the selection; the reload then
        // selects the first row if any exists.
        dataGrid1_Init();
      }
      catch (Exception exc)
      {
        TaskDialog.ShowError(string.Empty, string.Empty, exc, true);
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Asks first, with Yes as the default answer, then inserts or updates depending on WindowMode.
    /// </summary>
    private void btnApply_Click(object sender, RoutedEventArgs e)
    {
      if(TaskDialog.ShowQuestion(Properties.Resources.MessageText030, string.Empty, MessageBoxResult.Yes) != MessageBoxResult.Yes)
      {
        return;
      }
      
      if(WindowMode == WindowDepartmentMode.Add)
      {
        var item = new DepartmentItem();
        
        try
        {
          item.Title    = txtTitle.Text;
          // The placeholder's empty value becomes 0; any other value is converted to an integer,
          // and a failing conversion lands in the catch below.
          item.PersonID = cboDefaultPerson.SelectedValue.ToString() != string.Empty ? Convert.ToInt32(cboDefaultPerson.SelectedValue) : 0;
          item.Hidden   = chkHidden.IsChecked.Value;
        }
        catch(Exception exc)
        {
          var exceptionText = Properties.Resources.MessageInputNotValid;

          // In debug mode the message names this method and carries the exception text instead of
          // the generic input message.
          if (LocalConfiguration.DebugMode)
            exceptionText = "Fehler in Komponente '" + System.Reflection.MethodBase.GetCurrentMethod().Name + "()': " + exc.Message;

          lblError.Content = exceptionText;
      
          return;
        }

        var retVal = DepartmentDB.AddNew(item);
          
        if(retVal == ReturnValue.NoError)
        {
          // Returns to Edit, then reloads while selecting the newest department ID so the added
          // row is shown and selected.
          WindowMode = WindowDepartmentMode.Edit;
          
          dataGrid1_Init(DepartmentDB.GetLatestDepartmentID());
        }
        else
        {
          // The resource key is built from the return value's name, e.g. a value named X looks up
          // "MessageX". When no such text exists, the generic error is shown.
          var exceptionText = Properties.Resources.ResourceManager.GetString("Message" + retVal);
    
          if(string.IsNullOrEmpty(exceptionText))
            exceptionText = Properties.Resources.MessageUnexpectedError;
    
          lblError.Content = exceptionText;
        }
      }
      else if(WindowMode == WindowDepartmentMode.Edit)
      {
        // The selected grid row object itself is edited, so it holds the new values before Update
        // runs; if Update fails, they stay on it until the grid is reloaded.
        var item = (DepartmentItem)dataGrid1.SelectedItem;
        
        try
        {
          item.Title    = txtTitle.Text;
          item.PersonID = cboDefaultPerson.SelectedValue.ToString() != string.Empty ? Convert.ToInt32(cboDefaultPerson.SelectedValue) : 0;
          item.Hidden   = chkHidden.IsChecked.Value;
        }
        catch(Exception exc)
        {
          var exceptionText = Properties.Resources.MessageInputNotValid;
          
          if (LocalConfiguration.DebugMode)
            exceptionText = "Fehler in Komponente '" + System.Reflection.MethodBase.GetCurrentMethod().Name + "()': " + exc.Message;
          
          lblError.Content = exceptionText;
        
          return;
        }
        
        var retVal = DepartmentDB.Update(item);
          
        if(retVal == ReturnValue.NoError)
        {
          // Reloads and reselects the same department by its ID.
          dataGrid1_Init(item.DepartmentID);
        }
        else
        {
          var exceptionText = Properties.Resources.ResourceManager.GetString("Message" + retVal);
    
          if(string.IsNullOrEmpty(exceptionText))
            exceptionText = Properties.Resources.MessageUnexpectedError;
    
          lblError.Content = exceptionText;
        }
      }
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      // In Add mode with existing rows, Cancel only returns to Edit. With an empty list, or in
      // Edit mode, it closes the window.
      if((WindowMode == WindowDepartmentMode.Add) && (dataGrid1.Items.Count > 0))
      {
        WindowMode = WindowDepartmentMode.Edit;
      }
      else
      {
        Close();
      }
    }

    private void btnCopyRecipients_Click(object sender, RoutedEventArgs e)
    {
      // Does nothing without a selected row. Assigning DepartmentItem fills the child window's
      // list, so it happens before the dialog is shown.
      if(dataGrid1.SelectedIndex != -1)
      {
        var windowDepartmentCopyRecipient = new WindowDepartmentCopyRecipient();
        
        windowDepartmentCopyRecipient.Owner = this;
        windowDepartmentCopyRecipient.DepartmentItem = (DepartmentItem)dataGrid1.SelectedItem;
        
        ShowWindowAsDialog(windowDepartmentCopyRecipient);
      }
    }

    private void btnDelete_Click(object sender, RoutedEventArgs e)
    {
      // Deletion is confirmed with No as the default answer.
      if(TaskDialog.ShowQuestion(Properties.Resources.MessageText028, string.Empty, MessageBoxResult.No) != MessageBoxResult.Yes)
      {
        return;
      }
      
      var retVal = DepartmentDB.Delete((DepartmentItem)dataGrid1.SelectedItem);
          
      if(retVal == ReturnValue.NoError)
      {
        // Deleting the last department switches to Add so a new one can be entered right away.
        if(DepartmentDB.GetItemsCount() == 0)
        {
          WindowMode = WindowDepartmentMode.Add;
        }
        
        dataGrid1_Init();
      }
      else
      {
        var exceptionText = Properties.Resources.ResourceManager.GetString("Message" + retVal);
    
        if(string.IsNullOrEmpty(exceptionText))
          exceptionText = Properties.Resources.MessageUnexpectedError;
    
        lblError.Content = exceptionText;
      }
    }

    private void btnNew_Click(object sender, RoutedEventArgs e)
    {
      WindowMode = WindowDepartmentMode.Add;
    }

    /// <summary>
    /// Reloads all departments and selects the row whose ID matches SelectedValue. Rows are
    /// compared through IBasicItem.ID as strings, e.g. SelectedValue 7 matches a row with ID "7".
    /// When nothing matches or no value was given, the block below picks the first row.
    /// </summary>
    private void dataGrid1_Init(int? SelectedValue = null)
    {
      try
      {
        dataGrid1.ItemsSource = DepartmentDB.GetItems();

        if(SelectedValue != null)
        {
          var indexOfSelectedItem = -1;

          for (var i = 0; i < dataGrid1.Items.Count; i++)
          {
            if (((IBasicItem)dataGrid1.Items[i]).ID == SelectedValue.ToString())
            {
              indexOfSelectedItem = i;
              
              break;
            }
          }

          // The grid's SelectedValue is set only when a matching row was found; otherwise the
          // fallback below picks row 0 if nothing is selected.
          if (indexOfSelectedItem != -1)
          {
            dataGrid1.SelectedValue = SelectedValue.Value;
            dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
          }
        }
        
        if ((dataGrid1.HasItems) && (dataGrid1.SelectedIndex == -1))
        {
          dataGrid1.SelectedIndex = 0;
          // The layout is updated before scrolling so the newly selected row can be brought into
          // view.
          dataGrid1.UpdateLayout();
          dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
        }
        
        lblError.Content         = string.Empty;
        statusBarItem1.Content = "Einträge: " + dataGrid1.Items.Count;
      }
      catch (Exception exc)
      {
        TaskDialog.ShowError(string.Empty, string.Empty, exc, true);
      }
    }

    /// <summary>
    /// Copies the selected row into the fields and unlocks them along with Apply, Delete and Copy
    /// Recipients. With no selection the fields are cleared, and Apply stays usable only in Add
    /// mode, where no row is needed.
    /// </summary>
    private void dataGrid1_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      try
      {
        if(dataGrid1.SelectedIndex != -1)
        {
          var item = (DepartmentItem)dataGrid1.SelectedItem;

          txtTitle.IsEnabled = true;
          txtTitle.Text      = item.Title;

          cboDefaultPerson.IsEnabled     = true;
          cboDefaultPerson.SelectedValue = item.PersonID;
          
          chkHidden.IsChecked = item.Hidden;
          chkHidden.IsEnabled = true;
          
          btnApply.IsEnabled             = true;
          btnDelete.IsEnabled            = true;
          btnCopyRecipients.IsEnabled    = true;
        }
        else
        {
          txtTitle.IsEnabled = false;
          txtTitle.Text      = string.Empty;

          cboDefaultPerson.IsEnabled = false;
          cboDefaultPerson.SelectedValue = string.Empty;
          
          chkHidden.IsChecked = false;
          chkHidden.IsEnabled = true;
          
          btnApply.IsEnabled          = (WindowMode == WindowDepartmentMode.Add);
          btnDelete.IsEnabled         = false;
          btnCopyRecipients.IsEnabled = false;
        }
      }
      catch (Exception exc)
      {
        TaskDialog.ShowError(string.Empty, string.Empty, exc, true);
      }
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

      // Same stepping as the other windows: 0.1 per wheel notch, tested against 2 and 0.5 before
      // stepping.
      if (args.Delta > 0)
      {
        if (ScaleFactor < 2)
          ScaleFactor += 0.1;
      }
      else if (args.Delta < 0)
      {
        if (ScaleFactor > 0.5)
          ScaleFactor -= 0.1;
      }
    }

    /// <summary>
    /// Shows a modal child while this window is faded to 25% opacity, restoring full opacity
    /// whether the dialog returns or throws. An exception yields null instead of being passed on.
    /// </summary>
    private bool? ShowWindowAsDialog(Window window)
    {
      bool? returnValue = null;
      
      try
      {
        Opacity     = 0.25; // Add Transparency to window
        returnValue = window.ShowDialog();
        Opacity     = 1; // Remove Transparency to window
      }
      catch
      {
        Opacity     = 1; // Remove Transparency to window
      }
      
      return returnValue;
    }

    #endregion

    #region Window Events

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
      }
      catch (Exception exc)
      {
        TaskDialog.ShowError(string.Empty, string.Empty, exc, true);
      }
    }

    /// <summary>
    /// Keeps the selected row visible after a resize.
    /// </summary>
    private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      if(dataGrid1.SelectedIndex != -1)
      {
        dataGrid1.ScrollIntoView(dataGrid1.SelectedItem);
      }
    }

    #endregion
  }
}
