/*
 * Turns COM event callbacks into calls on the owning AxBladeCommunication, which raises the
 * matching .NET event with itself passed as sender.
 */
#pragma warning disable 1591

namespace AxBLADECOMMUNICATIONLib
{
    using System;
    
    
    /// <summary>
    ///BladeCommunicationEventMulticaster のイベント ルーティング  
    /// </summary>
    public class AxBladeCommunicationEventMulticaster : BLADECOMMUNICATIONLib._DBladeCommunicationEvents
    {
        
        private AxBladeCommunication parent;
        
        public AxBladeCommunicationEventMulticaster(AxBladeCommunication parent)
        {
            this.parent = parent;
        }
        
        public virtual void CommError(int nErrorCode)
        {
            // The error code is wrapped in an event-args object so that OnCommError handlers
            // receive it.
            _DBladeCommunicationEvents_CommErrorEvent e = new _DBladeCommunicationEvents_CommErrorEvent(nErrorCode);
            this.parent.RaiseOnCommError(this.parent, e);
        }

        public virtual void OnComm()
        {
            // OnComm carries no data, so plain EventArgs are passed on.
            System.EventArgs e = new System.EventArgs();
            this.parent.RaiseOnOnComm(this.parent, e);
        }
    }
}

#pragma warning restore 1591
