/*
 * Connects the display's OnKeyPress .NET event to the control's connection point. The explicit
 * event accessors pass each handler to add_OnKeyPress and remove_OnKeyPress, and Cleanup
 * disconnects whatever sink helpers remain.
 */
namespace BLADEWEIGHTDISPLAYLib {
    
    /// <summary>
    /// The event of _DBladeWeightDisplayEvents_Event, carried by add_OnKeyPress and remove_OnKeyPress.
    /// </summary>
    internal sealed partial class _DBladeWeightDisplayEvents_EventProvider {
        event _DBladeWeightDisplayEvents_OnKeyPressEventHandler _DBladeWeightDisplayEvents_Event.OnKeyPress {
            add { this.add_OnKeyPress(value); }
            remove { this.remove_OnKeyPress(value); }
        }
        
        /// <summary>
        /// Unadvises every sink still connected and releases the connection point.
        /// </summary>
        private void Cleanup() {
            // Holding this object's monitor stops two cleanups from unadvising the same cookies at
            // once.
            System.Threading.Monitor.Enter(this);
            try {
                // A provider that never connected, or has already been cleaned up, has no
                // connection point, so a second call does nothing.
                if ((this.m_ConnectionPoint == null)) {
                    return;
                }
                foreach (_DBladeWeightDisplayEvents_SinkHelper sinkHelper in this.m_aEventSinkHelpers) {
                    this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                this.m_ConnectionPoint = null;
                // The list is dropped along with the point, because its cookies are no longer
                // valid.
                this.m_aEventSinkHelpers = null;
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
