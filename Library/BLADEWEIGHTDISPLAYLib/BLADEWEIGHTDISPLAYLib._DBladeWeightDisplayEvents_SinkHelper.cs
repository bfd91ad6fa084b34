using System.Runtime.InteropServices;
namespace BLADEWEIGHTDISPLAYLib
{
    /// <summary>
    /// Receives the display's key presses and forwards each one to the delegate set, if any.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DBladeWeightDisplayEvents_SinkHelper : _DBladeWeightDisplayEvents
    {
        public _DBladeWeightDisplayEvents_OnKeyPressEventHandler m_OnKeyPressDelegate;
        
        public int m_dwCookie;
        
        public void OnKeyPress(short index)
        {
            if (m_OnKeyPressDelegate != null)
            {
                m_OnKeyPressDelegate(index);
                return;
            }
        }
        
        internal _DBladeWeightDisplayEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnKeyPressDelegate = null;
        }
    }
}
