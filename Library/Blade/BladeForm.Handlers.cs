/*
 * Holds BladeForm's handlers and passes over its control array. Each pass walks m_FormControls,
 * skips null entries, and picks a branch from the control's full runtime type name. One pass
 * reports whether the controls bound to a shared variable can take input, and another applies an
 * access level by disabling controls. A third lays out the title and control panel and then asks
 * each control to reposition itself. Two tables that map type names to case numbers are built on
 * first use, stored on Generic and reused by later calls. Private handlers pass soft-key pac
 * checks and weight-display timeouts on to the form's own callbacks.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Drawing;
using RenreVex.Windows.Forms;

namespace Blade {
  public partial class BladeForm
  {
    #region Delegates

    /// <summary>
    /// Callback signatures for form, control, local and button events raised by the form.
    /// </summary>
    public delegate void FormEventsHandler(FormEventArgs FormEvent     );
    public delegate void ControlEventsHandler(ControlEventArgs FormEvent);
    public delegate void LocalEventsHandler(ControlEventArgs FormEvent);
    public delegate void ButtonEventsHandler(ButtonEventArgs btnEvent);

    /// <summary>
    /// Signatures for showing messages and status messages, and for getting a name from a message
    /// id.
    /// </summary>
    public delegate void DisplayMessageHandler(int nMessage, int nOption);
    public delegate void DisplayStatusMessageHandler(int nMsgId);
    public delegate string GetNodeNameHandler(int nMsgId);

    public delegate void UpdateTableHandler(string sTable);

    public delegate string GetValueHandler(string sSharedVar);

    public delegate string GetAllValuesHandler(string sSharedVar);

    public delegate string GetDisplayValueHandler(string sSharedVar,bool bDisplayVal);

    public delegate StringCollection GetRangeValueHandler(string sSharedVar, int nFrom,
      int nCount);

    public delegate bool ValidateEvent(ValidateEventArgs vldEventArgs);
    public delegate bool UnloadFormHandler(string sForm);

    public delegate void CommTimeOutEvent();

    
    public delegate RefreshType ControlRefreshHandler(string sRefConditions, string sRefActions );
    public delegate bool PacLoadedHandler(string sPac);
    public delegate bool CheckVariableConditionHandler(string sCondition);
    public delegate void SendDataToDeviceHandlerWithoutFrame(string sCommand);

    #endregion Delegates

    #region Member Variables
    /// <summary>
    /// Checks whether the control is enabled and visible for the given sharedvariable
    /// </summary>
    /// <param name="sSharedVar">Current Shared variable</param>
    public bool IsControlEnableAndVisible(string sSharedVar)
    {
      // With no control array the result is false, unlike an array that holds no matching control,
      // which gives true.
      if (m_FormControls == null)
      {
        return false;
      }

      Control objCurControl;
      int i;
      BladeLabel comBladeLabel;
      BladeStaticLabel comBladeStaticLabel;
      BladeTextBox comBladeTextBox;
      BladeComboBox comBladeCombo;
      BladeWeightDisplayCtrl comBladeDisplay;
      BladeWeightCtrl comBladeControl;
      BladeListCtrl comBladeListCtrl;
      BladeButton comBladeButton;

      try
      {
        // Every control whose ControlId matches sSharedVar, ignoring case, is checked. The first
        // match that is disabled or hidden ends the search with false. Matching controls that
        // pass, and controls that do not match, let the loop continue, so the result is true when
        // no control is bound to the variable.
        for (i = 0; i < m_FormControls.Length; i++)
        {
          objCurControl = m_FormControls[i];

          if (objCurControl == null)
          {
            continue;
          }

          // The branch is chosen by exact full type name, so a type not listed here is never
          // checked, including one derived from a listed type. For example, a BladeCheckBox bound
          // to the variable does not affect the result.
          switch (objCurControl.GetType().ToString())
          {
            case "Blade.BladeLabel":
              comBladeLabel = (BladeLabel)objCurControl;
              if (string.Compare(comBladeLabel.ControlId, sSharedVar,
                  true) == 0)
              {
                if (comBladeLabel.Enabled == false
                    || comBladeLabel.Visible == false)
                {
                  return false;
                }
              }
              break;

            case "Blade.BladeStaticLabel":
              comBladeStaticLabel = (BladeStaticLabel)objCurControl;
              if (string.Compare(comBladeStaticLabel.ControlId, sSharedVar,
                  true) == 0)
              {
                if (comBladeStaticLabel.Enabled == false
                    || comBladeStaticLabel.Visible == false)
                {
                  return false;
                }
              }
              break;

            case "Blade.BladeTextBox":
              comBladeTextBox = (BladeTextBox)objCurControl;
              if (string.Compare(comBladeTextBox.ControlId, sSharedVar,
                  true) == 0)
              {
                // A text box also counts as unavailable when it is read-only, a check no other
                // control type gets here.
                if (comBladeTextBox.Enabled == false
                    || comBladeTextBox.Visible == false             || comBladeTextBox.ReadOnly == true)
                {
                  return false;
                }
              }
              break;

            case "Blade.BladeComboBox":
              comBladeCombo = (BladeComboBox)objCurControl;
              if (string.Compare(comBladeCombo.ControlId, sSharedVar,
                  true) == 0)
              {
                if (comBladeCombo.Enabled == false
                    || comBladeCombo.Visible == false)
                {
                  return false;
                }
              }
              break;

            case "Blade.BladeWeightDisplayCtrl":
              comBladeDisplay = (BladeWeightDisplayCtrl)objCurControl;
              if (string.Compare(comBladeDisplay.ControlId, sSharedVar,
                  true) == 0)
              {
                if (comBladeDisplay.Enabled == false
                    || comBladeDisplay.Visible == false)
                {
                  return false;
                }
              }
              break;

            case "Blade.BladeWeightCtrl":
              comBladeControl = (BladeWeightCtrl)objCurControl;
              if (string.Compare(comBladeControl.ControlId, sSharedVar,
                  true) == 0)
              {
                if (comBladeControl.Enabled == false
                    || comBladeControl.Visible == false)
                {
                  return false;
                }
              }
              break;

            case "Blade.BladeListCtrl":
              comBladeListCtrl = (BladeListCtrl)objCurControl;
              if (string.Compare(comBladeListCtrl.ControlId, sSharedVar,
                  true) == 0)
              {
                if (comBladeListCtrl.Enabled == false
                    || comBladeListCtrl.Visible == false)
                {
                  return false;
                }
              }
              break;

            case "Blade.BladeButton":
              comBladeButton = (BladeButton)objCurControl;
              if (string.Compare(comBladeButton.ControlId, sSharedVar,
                  true) == 0)
              {
                if (comBladeButton.Enabled == false
                    || comBladeButton.Visible == false)
                {
                  return false;
                }
              }
              break;
          }//end of switch
        }//end of for
      }
      catch(Exception ex)
      {
        // An exception is only logged, and the method then goes on to return true.
        Console.WriteLine("BladeForm IsControlEnableAndVisible " + ex.Message);
      }
      return true;
    }//end of method

    /// <summary>
    /// Invokes the search on the list control
    /// </summary>
    public void InvokeSearchOnList()
    {
      try
      {
        if (m_FormControls == null)
        {
          return;
        }

        // Only slot 0 is examined, and the search runs only when that slot holds a BladeListCtrl.
        // Otherwise the call does nothing.
        int nCount = 0;
        if (m_FormControls[nCount] == null)
        {
          return;
        }

        if (string.Compare(m_FormControls[nCount].GetType().ToString(),
            "Blade.BladeListCtrl", true) != 0)
        {
          return;
        }

        BladeListCtrl comBListCtrl = (BladeListCtrl)m_FormControls[nCount];
        comBListCtrl.InvokeSearch();
      }
      catch(Exception ex)
      {
        // Exceptions are logged and swallowed, including the IndexOutOfRangeException that an
        // empty array raises on slot 0.
        Console.WriteLine("BladeForm InvokeSearchonlist " + ex.Message);
      }
    }
    #endregion Member Variables
    #region Events

    #region CheckPacCondition
    /// <summary>
    /// Soft Key pac filter
    /// </summary>
    private bool bladeSoftKeyBox_OnCheckPacCondition(
      object sender, string sPac)
    {
      // The soft-key box accepts or rejects a pac according to what OnPacLoadCompleted returns.
      return OnPacLoadCompleted(sPac);
    }
    #endregion

    #region CommTimeOutEvent
    ///<summary>
    /// received when communication is timedout.
    ///</summary>
    private void bladeWeightDis_OnWeightTimeOutEvent(object sender)
    {
      // The form's timeout callback is raised only when something is subscribed, so a timeout with
      // no listener is ignored.
      if(OnCommTimeOutEvent != null)
      {
        OnCommTimeOutEvent();
      }
    }
    #endregion
    #endregion Events
    #region properties

    /// <summary>
    /// Write-only. ProcessAccessLimit compares the stored level against the level it is passed.
    /// </summary>
    public byte AccessLimit
    {
      set
      {
        m_byAccessLimit = value;
      }
    }

    /// <summary>
    /// Disables the form's controls for a requested access level. A requested level of 0 leaves
    /// everything as it is, and an empty control array also changes nothing.
    /// </summary>
    public void ProcessAccessLimit(byte byAccessLimit,bool bCheckApprModify)
    {
      #region Hashtable for variable

      // Built on first use and then shared through Generic. Each type name maps to the case number
      // in the switch below, so the table and the switch must change together.
      if(Generic.BladeGenericTypeConverter == null)
      {
        Hashtable HashRenreVex = new Hashtable(26, 0.5F);
        HashRenreVex.Add("Blade.BladeLabel",0);
        HashRenreVex.Add("Blade.BladeStaticLabel",1);
        HashRenreVex.Add("Blade.BladeTextBox",2);
        HashRenreVex.Add("Blade.BladeComboBox",3);
        HashRenreVex.Add("Blade.BladeWeightDisplayCtrl",4);
        HashRenreVex.Add("Blade.BladeWeightCtrl",5);
        HashRenreVex.Add("Blade.BladeButton",6);
        HashRenreVex.Add("Blade.BladeCheckBox",7);
        HashRenreVex.Add("Blade.BladePictureBox",8);
        HashRenreVex.Add("Blade.BladeIPAddress",9);
        HashRenreVex.Add("Blade.BladeDiscreteEdit",10);
        HashRenreVex.Add("Blade.BladeListCtrl",11);
        HashRenreVex.Add("Blade.BladeSoftKeyBox",12);

        Generic.BladeGenericTypeConverter = HashRenreVex;
      }
      #endregion//end of hashtable
      if(byAccessLimit == 0)
      {
        return;
      }
      // Controls stay usable only when the stored level is at least the requested one and
      // bCheckApprModify is true. Stored 3, requested 2 and check true returns here. Stored 3,
      // requested 2 and check false still disables everything, as does stored 1, requested 2.
      if(m_byAccessLimit >= byAccessLimit)
      {
        if(bCheckApprModify)
        {
          return;
        }
      }
      if(m_FormControls == null || m_FormControls.Length <= 0 )
      {
        return;
      }
      // The form is flagged as restricted before the loop, so the flag stays set even if a control
      // throws partway through.
      m_bIsRestricted = true;
      try
      {
        
        Control objCurControl;
        for(int i =0 ; i< m_FormControls.Length; i++)
        {
          objCurControl = m_FormControls[i];
          if(objCurControl == null)
          {
            continue;
          }
          // Types missing from the table give null and are left untouched.
          object objTypeIndex = Generic.BladeGenericTypeConverter[
        objCurControl.GetType().ToString()];
          if(objTypeIndex == null)
          {
            continue;
          }
          switch((int)objTypeIndex)
          {
            case 0:
              
              ((BladeLabel)objCurControl).Enabled = false;
              break;

            case 1:
              
              ((BladeStaticLabel)objCurControl).Enabled = false;
              break;

            case 2:
              
              ((BladeTextBox)objCurControl).Enabled = false;
              break;

            case 3:
              
                ((BladeComboBox)objCurControl).Enabled = false;
              break;

            case 4:
              
                ((BladeWeightDisplayCtrl)objCurControl).Enabled = false;
              break;

            case 5:
              
                ((BladeWeightCtrl)objCurControl).Enabled = false;
              break;

            case 6:
              
                ((BladeButton)objCurControl).Enabled = false;
              break;

            case 7:
              
                ((BladeCheckBox)objCurControl).Enabled = false;
              break;

            case 8:
              
                ((BladePictureBox)objCurControl).Enabled = false;
              break;

            case 9:
              
                ((BladeIPAddress)objCurControl).Enabled = false;
              break;

            case 10:
              
                ((BladeDiscreteEdit)objCurControl).Enabled = false;
              break;

            // List controls and soft-key boxes stay enabled; their operations are switched off
            // through DisableOperations instead.
            case 11:
              ((BladeListCtrl)objCurControl).DisableOperations = true;
              break;

            case 12:
                    ((BladeSoftKeyBox)objCurControl).DisableOperations = true;
              break;
          }//end of switch
        }//end of for

      }//end of try
      catch(Exception ex)
      {
        // A failure ends the loop, so controls after the failing one keep their previous state.
        Console.WriteLine("BladeForm UnLoadForm" + ex.Message);
      }
    }
    #endregion properties
    #region Methods

    #region ResizeForm
    /// <summary>
    /// Resizes the form
    /// </summary>
    public void ResizeForm()
    {
      #region Hashtable for variable

      // A separate table with the same type-to-case mapping, built lazily and read only by the
      // resize switch below.
      if(Generic.BladeResizeGenericTypeConverter == null)
      {
        Hashtable HashRenreVex = new Hashtable(26, 0.5F);
        HashRenreVex.Add("Blade.BladeLabel",0);
        HashRenreVex.Add("Blade.BladeStaticLabel",1);
        HashRenreVex.Add("Blade.BladeTextBox",2);
        HashRenreVex.Add("Blade.BladeComboBox",3);
        HashRenreVex.Add("Blade.BladeWeightDisplayCtrl",4);
        HashRenreVex.Add("Blade.BladeWeightCtrl",5);
        HashRenreVex.Add("Blade.BladeButton",6);
        HashRenreVex.Add("Blade.BladeCheckBox",7);
        HashRenreVex.Add("Blade.BladePictureBox",8);
        HashRenreVex.Add("Blade.BladeIPAddress",9);
        HashRenreVex.Add("Blade.BladeDiscreteEdit",10);
        HashRenreVex.Add("Blade.BladeListCtrl",11);
        HashRenreVex.Add("Blade.BladeSoftKeyBox",12);

        Generic.BladeResizeGenericTypeConverter = HashRenreVex;
      }
      #endregion//end of hashtable

      // The title label is stretched to the full UI panel width and keeps its height.
      m_lblFrmTitle.Size = new Size(m_pBladeUI.Width, m_lblFrmTitle.Height);

      // One eighth of the UI height is held back from the control area. With height 480 and a
      // 40-pixel title, nDivision is 60 and m_nAvailableHeight is 480 - 60 - 40 = 380. The control
      // panel then gets 376 after the 4-pixel margin.
      int nDivision = (m_pBladeUI.Height)/8;

      m_nAvailableHeight = m_pBladeUI.Height - nDivision - m_lblFrmTitle.Height;
      
      m_pControlPanel.Size = new Size(m_pBladeUI.Width,
                                m_nAvailableHeight - 4);

      // The sizes above are applied even when there are no controls, but this early return also
      // skips the DisplayForm(false) call at the end.
      if(m_FormControls == null || m_FormControls.Length <= 0 )
      {
        return;
      }

      try
      {
        
        Control objCurControl;
        for(int i =0 ; i< m_FormControls.Length; i++)
        {
          objCurControl = m_FormControls[i];
          if(objCurControl == null)
          {
            continue;
          }
          object objTypeIndex = Generic.BladeResizeGenericTypeConverter[
        objCurControl.GetType().ToString()];
          if(objTypeIndex == null)
          {
            continue;
          }
          // Each listed control repositions itself from its own percentage settings; unlisted
          // types keep their current layout.
          switch((int)objTypeIndex)
          {
            case 0:
              BladeLabel comBladeLabel = (BladeLabel)objCurControl;
              comBladeLabel.ResizeControl();
              break;

            case 1:
              BladeStaticLabel comBladeStaticLabel =
                (BladeStaticLabel)objCurControl;
              comBladeStaticLabel.ResizeControl();
              break;

            case 2:
              BladeTextBox comBladeTextBox = (
                BladeTextBox)objCurControl;
              comBladeTextBox.ResizeControl();
              break;

            case 3:
              BladeComboBox comBladeComboBox = (BladeComboBox)objCurControl;
              comBladeComboBox.ResizeControl();
              break;

            case 4:
              BladeWeightDisplayCtrl comBladeDisplay =
                (BladeWeightDisplayCtrl)objCurControl;
              comBladeDisplay.ResizeControl();
              break;

            case 5:
              BladeWeightCtrl comWeightCtrl = (BladeWeightCtrl)objCurControl;
              comWeightCtrl.ResizeControl();
              break;

            case 6:
              BladeButton comBladeButton = (BladeButton)objCurControl;
              comBladeButton.ResizeControl();
              break;

            case 7:
              BladeCheckBox comBladeCheckBox = (BladeCheckBox)objCurControl;
              comBladeCheckBox.ResizeControl();
              break;

            case 8:
              BladePictureBox comBladePictureBox =
                (BladePictureBox)objCurControl;
              comBladePictureBox.ResizeControl();
              break;

            case 9:
              BladeIPAddress comBladeIPAddress =
                (BladeIPAddress)objCurControl;
              comBladeIPAddress.ResizeControl();
              break;

            case 10:
              BladeDiscreteEdit comBladeDiscreteEdit =
                (BladeDiscreteEdit)objCurControl;
              comBladeDiscreteEdit.ResizeControl();
              break;

            case 11:
              BladeListCtrl comBladeListCtrl =
            (BladeListCtrl)objCurControl;
              comBladeListCtrl.ResizeControl();
              break;

            case 12:
              BladeSoftKeyBox comBladeSoftKeyBox =
                (BladeSoftKeyBox)objCurControl;
              comBladeSoftKeyBox.ResizeControl();
              break;
          }//end of switch
        }//end of for

      }//end of try
      catch(Exception ex)
      {
        // An exception ends the loop, so the remaining controls are not resized, but
        // DisplayForm(false) still runs afterwards.
        Console.WriteLine("BladeForm UnLoadForm" + ex.Message);
      }
      
      DisplayForm( false);
    }
    #endregion
    #endregion Methods
  }
}
