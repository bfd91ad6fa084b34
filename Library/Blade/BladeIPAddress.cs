/*
 * Extends BelveVik with a string id, condition and action fields, an optional buddy label and
 * reusable focus event arguments. Focus changes and the Enter key become OnControlEvent and
 * OnEnterKeyPressed calls. Those calls carry the stored arguments, which are refreshed with the
 * current id, text and array index each time they are read. ResizeControl places the buddy label
 * and the control and sets the width as percentages of the parent's width.
 */
#region Using Directives
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using RenreVex.Windows.Forms;

#endregion

namespace Blade
{
  /// <summary>
  /// Wraps the IP address control with an id, condition and action fields, focus event arguments
  /// and percent-based layout, like the other Renrevex.
  /// </summary>
  public class BladeIPAddress : BelveVik
  {
    #region Member Variables
    private Panel m_ParentPanel;
    private string m_sControlId;
    private ControlEventArgs m_GotFocusArgs = null;
    private ControlEventArgs m_LostFocusArgs = null;
    private Label m_LabelBuddy = null;
    #endregion Member Variables
    #region Events
    public delegate void ControlEvent(object sender, ControlEventArgs btnEventArgs);
    public event ControlEvent OnControlEvent;
    public event EnterKeyPressed OnEnterKeyPressed;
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
    /// <summary>
    /// Stays -1 until an index is assigned, and is copied into the focus arguments.
    /// </summary>
    private int m_nArrayIndex = -1;
    private int m_nPercentLabelX = 0;
    private int m_nPercentX = 0;
    private int m_nPercentWidth = 0;
    #endregion
    #region Constructor

    /// <summary>
    /// Hooks the control's own focus and Enter-key events so they are relayed through this class's
    /// events.
    /// </summary>
    public BladeIPAddress()
    {
      GotFocus += new System.EventHandler(BladeIPAddress_GotFocus);
      LostFocus += new System.EventHandler(BladeIPAddress_LostFocus);
      EnterKeyPressed += new RenreVex.Windows.Forms.BelveVik.OnEnterKeyPressed(BladeIPAddress_EnterKeyPressed);
    }
    
    #endregion
    #region Event Handlers

    private void BladeIPAddress_GotFocus(object sender, System.EventArgs e)
    {
      if (OnControlEvent != null)
      {
        // Nothing is raised when focus changes while the control is disabled or hidden, or when no
        // arguments are assigned.
        if (Enabled && Visible)
        {
          if (!(GotFocusArgs==null))
          {
            OnControlEvent(this, GotFocusArgs);
          }
        }
      }
    } //BladeIPAddress_GotFocus

    private void BladeIPAddress_LostFocus(object sender, System.EventArgs e)
    {
      if (OnControlEvent != null)
      {
        if (Enabled && Visible)
        {
          if (!(LostFocusArgs==null))
          {
            OnControlEvent(this, LostFocusArgs);
          }
        }
      }
    } //BladeIPAddress_LostFocus

    #endregion
    #region Destructor
    /// <summary>
    /// The buddy label is disposed along with the control.
    /// </summary>
    public void Dispose()
    {
      if (!(m_LabelBuddy==null))
      {
        m_LabelBuddy.Dispose();
      }//m_LabelBuddy

      base.Dispose();
    }//Dispose
    #endregion Destructor
    #region Properties
    public Label LabelBuddy
    {
      get
      {
        return m_LabelBuddy;
      }
      set
      {
        m_LabelBuddy = value;
      }
    } //LabelBuddy
    #endregion Properties
    #region Methods

    /// <summary>
    /// The panel is remembered, and the buddy label, when set, is added to it before the control
    /// itself.
    /// </summary>
    public void AddToPanel(Panel parentPanel)
    {
      m_ParentPanel = parentPanel;
      if (!(m_LabelBuddy==null))
      {
        m_ParentPanel.Controls.Add(m_LabelBuddy);
      }
      m_ParentPanel.Controls.Add(this);
    }//AddToPanel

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
    
    public ControlEventArgs GotFocusArgs
    {
       get
       {
        // The stored object is updated in place and returned, so every raise shares one instance
        // that holds the latest id, text and index.
        if (!(m_GotFocusArgs==null))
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
     } //GotFocusArgs
     
    public ControlEventArgs LostFocusArgs
    {
       get
       {
        if (!(m_LostFocusArgs==null))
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
    }//LostFocusArgs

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

      public new string Text
      {
        get
        {
          if (string.Compare(base.Text, "0.0.0.0") == 0)
          {
            return "";
          }
          return base.Text;
        }
        set
        {
          // Any exception from the base setter is swallowed, so assigning a value the base rejects
          // raises no error for the caller.
          try
          {
            {
              base.Text = value;
            }
          }
          catch (Exception)
          {
          }
          
        }
      }

    /// <summary>
    /// Control Event when Enter Key Pressed
    /// </summary>
    private void BladeIPAddress_EnterKeyPressed(object sender)
    {
      // Enter passes LostFocusArgs, refreshed with the current text, rather than a separate
      // argument object. Nothing is raised when there is no subscriber.
      if(OnEnterKeyPressed != null)
        OnEnterKeyPressed(this,LostFocusArgs);
    }
    #endregion Methods

    #region ResizeControl
    
    public int PercentLabelX
    {
      get
      {
        return m_nPercentLabelX;
      }
      set
      {
        m_nPercentLabelX = value;
      }
    }
    
    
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

    /// <summary>
    /// With a parent 640 wide, PercentX 25 and PercentWidth 50, the control moves to X 160 and
    /// becomes 320 wide. Integer division truncates, so 33 percent of 250 gives 82. Vertical
    /// positions are kept, and Parent must be set before the call.
    /// </summary>
    public void ResizeControl()
    {
      Point ctrlPoint = default(Point);
      if(LabelBuddy != null)
      {
        ctrlPoint.X = ((this.PercentLabelX) * (this.Parent.Width))/100;
        ctrlPoint.Y = LabelBuddy.Location.Y;
        LabelBuddy.Location = ctrlPoint;
      }

      ctrlPoint.X = ((this.PercentX) * (this.Parent.Width))/100;
      ctrlPoint.Y = Location.Y;
      Location = ctrlPoint;

      Width = ((this.PercentWidth) * (this.Parent.Width))/100;
    }//end of resize method
    #endregion      
  } //BladeIPAddress
}
