/*
 * An assembly-internal Label subclass that carries a string id, condition and action fields and
 * reusable focus event arguments, and can lay itself out as a percentage of its parent's width.
 * Focus changes raise OnControlEvent with arguments refreshed from the current id, text and array
 * index.
 */
#region using Directives
using System;
using System.Windows.Forms;
using System.Drawing;
#endregion

namespace Blade
{
  class BladeLabel : Label
  {    
    #region Member Variables
    private Panel m_ParentPanel;
    private string m_sControlId;
    private ControlEventArgs m_GotFocusArgs;
    private ControlEventArgs m_LostFocusArgs;
    #endregion Member Variables
    #region Events
    public delegate void ControlEvent(object sender, ControlEventArgs btnEventArgs);
    public event ControlEvent OnControlEvent;
    #endregion Events
    #region Properties
    public int ArrayIndex
    {
      get
      {
        return m_nArrayIndex;
      }
      set
      {
        m_nArrayIndex = value;
      }
    }
    private int m_nArrayIndex = -1;
    private int m_nPercentLabelX = 0;
    private int m_nPercentX = 0;
    private int m_nPercentWidth = 0;
    #endregion

    #region Constructor

    internal BladeLabel()
    {
      // The id starts as an empty string, so the case-insensitive id comparisons in BladeForm see
      // an empty id rather than null.
      m_sControlId = "";
      GotFocus += new System.EventHandler(BladeLabel_GotFocus);
      LostFocus += new System.EventHandler(BladeLabel_LostFocus);
    }//BladeLabel
    #endregion

    #region Methods
    public void AddToPanel(Panel parentPanel)
    {
      m_ParentPanel = parentPanel;
      m_ParentPanel.Controls.Add(this);
    }//AddToPanel
    public string ControlId
    {
       get
       {
           return m_sControlId;
       }
       set
       {
           m_sControlId = value;
       }
    }//ControlId
    public ControlEventArgs GotFocusArgs
    {
       get
       {
         // The same stored object is filled in and returned on every read; it stays null if it was
         // never assigned.
         if(!(m_GotFocusArgs == null))
         {
           m_GotFocusArgs.ControlId = ControlId;
           m_GotFocusArgs.Value = Text;
           m_GotFocusArgs.ArrayIndex = ArrayIndex;   
         }
         return m_GotFocusArgs;
       }
       set
       {
           m_GotFocusArgs = value;
       }
    }//GotFocusArgs
    public ControlEventArgs LostFocusArgs
    {
       get
       {
        if(!(m_LostFocusArgs == null))
        {
          m_LostFocusArgs.ControlId = ControlId;
          m_LostFocusArgs.Value = Text;
          m_LostFocusArgs.ArrayIndex = ArrayIndex;
        }
         return m_LostFocusArgs;
       }
       set
       {
           m_LostFocusArgs = value;
       }
    }


    #endregion Methods
    #region Event Handlers
    private void BladeLabel_GotFocus(object sender, System.EventArgs e)
    {
      // Unlike BladeIPAddress, no enabled, visible or null-argument check is made, so a subscriber
      // can receive null arguments.
      if (OnControlEvent != null)
      {
        OnControlEvent(this,GotFocusArgs);
      }
    } //BladeLabel_GotFocus
    private void BladeLabel_LostFocus(object sender, System.EventArgs e)
    {
      if (OnControlEvent != null)
      {
        OnControlEvent(this,LostFocusArgs);
      }
    }    
    #endregion Event Handlers
    #region Destructor
    public void Dispose()
    {
      base.Dispose();
    }//Dispose
    #endregion Destructor
    #region Properties
    
    private string m_sCondition;
    public string Condition
    {
      get
      {
        return m_sCondition;
      }
      set
      {
        m_sCondition = value;
      }
    }//Condition

    private string m_sAction;
    public string Action
    {
      get
      {
        return m_sAction;
      }
      set
      {
        m_sAction = value;
      }
    }//Action
    

    
    public int PercentX
    {
      get
      {
        return m_nPercentX;
      }
      set
      {
        m_nPercentX = value;
      }
    }

    public int PercentWidth
    {
      get
      {
        return m_nPercentWidth;
      }
      set
      {
        m_nPercentWidth = value;
      }
    }
    #endregion
    #region ResizeControl
    /// <summary>
    /// Resizes the control
    /// </summary>
    public void ResizeControl()
    {
      // Only X and width follow the parent. With a parent 800 wide, PercentX 10 and PercentWidth
      // 30, X becomes 80 and the width 240, while Y is kept.
      Point ctrlPoint = default(Point);

      ctrlPoint.X = ((this.PercentX) * (this.Parent.Width))/100;
      ctrlPoint.Y = Location.Y;
      Location = ctrlPoint;

      Width = ((this.PercentWidth) * (this.Parent.Width))/100;
    }//end of resize method
    #endregion
  }//end of the class
}//end of namespace
