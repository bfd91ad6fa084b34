/*
 * Acts as a COM sink for the control's events, forwarding each one to a managed delegate kept in a
 * public field. Since the constructor is internal, only code in this assembly can create it and
 * assign the delegates; an event whose delegate is null is silently dropped.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
namespace BLADECOMMUNICATIONLib
{
    /// <summary>
    /// ClassInterfaceType.None makes COM see only the implemented event interface, with no
    /// generated class interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DBladeCommunicationEvents_SinkHelper : _DBladeCommunicationEvents
    {
        public _DBladeCommunicationEvents_CommErrorEventHandler m_CommErrorDelegate; 
        
        public _DBladeCommunicationEvents_OnCommEventHandler m_OnCommDelegate;
        
        public int m_dwCookie;
        
        public void CommError(int nErrorCode)
        {
            if (m_CommErrorDelegate != null)
            {
                m_CommErrorDelegate(nErrorCode);
                return;
            }
        }
        
        public void OnComm()
        {
            if (m_OnCommDelegate != null)
            {
                m_OnCommDelegate();
                return;
            }
        }
        
        internal _DBladeCommunicationEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_CommErrorDelegate = null;
            this.m_OnCommDelegate = null;
        }
    }
}
