/*
 * Bridges COM connection-point events from the blade weight display to .NET OnKeyPress handlers.
 * The constructor keeps the connection point container, and the first added handler runs Init to
 * find the connection point and create the helper list. Each handler gets its own sink helper,
 * advised on the connection point, whose cookie is kept for Unadvise. Removing the last helper
 * releases the connection point, so a later add runs Init again.
 */
#pragma warning disable 1591

namespace BLADEWEIGHTDISPLAYLib {
    
    
   internal sealed partial class _DBladeWeightDisplayEvents_EventProvider : _DBladeWeightDisplayEvents_Event, System.IDisposable {
        /// <summary>
        /// Set by casting the constructor argument, so an object that is not a connection point
        /// container fails there.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per added handler. It is null before the first add and after the
        /// last removal.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null serves as the "not initialized" flag that add_OnKeyPress checks.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPoint m_ConnectionPoint;
        private void Init() {
            System.Runtime.InteropServices.UCOMIConnectionPoint pCP = null;
            // Interface ID of the event interface whose connection point is requested.
            System.Guid IID_DBladeWeightDisplayEvents = new System.Guid(new byte[] {
                        150,
                        100,
                        73,
                        24,
                        18,
                        0,
                        16,
                        72,
                        147,
                        232,
                        89,
                        155,
                        47,
                        17,
                        195,
                        46});
            this.m_ConnectionPointContainer.FindConnectionPoint(ref IID_DBladeWeightDisplayEvents, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.UCOMIConnectionPoint)(pCP));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        public void add_OnKeyPress(_DBladeWeightDisplayEvents_OnKeyPressEventHandler handler) {
            // Locking on the instance keeps concurrent add and remove calls from running Init
            // twice or changing the list mid-loop.
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _DBladeWeightDisplayEvents_SinkHelper sinkHelper = new _DBladeWeightDisplayEvents_SinkHelper();
                int cookie = 0;
                // The cookie from Advise is the only handle Unadvise accepts later.
                this.m_ConnectionPoint.Advise(sinkHelper, out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnKeyPressDelegate = handler;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        public void remove_OnKeyPress(_DBladeWeightDisplayEvents_OnKeyPressEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                // A null list, as after the last removal, gives a count of zero and the loop does
                // nothing.
                int helperCount = ((this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count);
                for (int i = 0; (i < helperCount); i = (i + 1)) {
                    _DBladeWeightDisplayEvents_SinkHelper sinkHelper = ((_DBladeWeightDisplayEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                    // Only the first helper whose delegate is equal to the handler is removed, so
                    // a handler added twice needs two removes.
                    if (((sinkHelper.m_OnKeyPressDelegate != null) 
                                && ((System.Delegate)(sinkHelper.m_OnKeyPressDelegate)).Equals(handler))) {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        // helperCount is the count before RemoveAt. With 2 helpers, 1 remains and
                        // the connection point is kept; with 1, the list is empty and everything
                        // is released.
                        if ((helperCount > 1)) {
                            break;
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        public _DBladeWeightDisplayEvents_EventProvider(object ConnectionPointContainer) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.UCOMIConnectionPointContainer)(ConnectionPointContainer));
        }
        
        public void Dispose() {
            this.Cleanup();
            System.GC.SuppressFinalize(this);
        }
    }
}
#pragma warning restore 1591
