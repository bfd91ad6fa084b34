/*
 * Wraps an ActiveX report control as a Windows Forms control, forwarding four printer settings and
 * a checkable tree (add child nodes, read check state, clear) to the ocx interface. Each
 * forwarding member first checks that ocx is set and throws InvalidActiveXStateException
 * otherwise, so calls work only once the control object exists. On Mono the constructor creates
 * ocx through Blade.ActiveXStandIn and hooks events at once; otherwise ocx arrives later through
 * AttachInterfaces. Control events flow into an AxBladeReportEventMulticaster bound to this
 * instance.
 */
namespace AxBLADEREPORTLib
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    
    
    /// <summary>
    /// The class ID here and the string passed to the base constructor are the same GUID and must
    /// stay in step.
    /// </summary>
    [DesignTimeVisibleAttribute(true)]
    [AxHost.ClsidAttribute("{07f1dc30-10cc-48e7-aa85-d8a440fb1415}")]
    public class AxBladeReport : Blade.ActiveXStandIn.Wrapper
    {
        
        /// <summary>
        /// Interface to the running control; null until created, and every forwarding member
        /// depends on it.
        /// </summary>
        private BLADEREPORTLib._DBladeReport ocx;
        
        /// <summary>
        /// Receives control events and relays them to this wrapper; created in CreateSink.
        /// </summary>
        private AxBladeReportEventMulticaster eventMulticaster;
        
        /// <summary>
        /// Connection point handle, assigned only off Mono; DetachSink disconnects through it.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie;

        public AxBladeReport() : 
                base("07f1dc30-10cc-48e7-aa85-d8a440fb1415")
        {
            // Registers AboutBox with the base; calling that delegate still throws while ocx is
            // null.
            SetAboutBoxDelegate(new AxHost.AboutBoxDelegate(AboutBox));
            // On Mono both the control object and its event link are set up here, without waiting
            // for AttachInterfaces.
            if (Blade.ActiveXStandIn.OnMono)
            {
                this.ocx = (BLADEREPORTLib._DBladeReport)Blade.ActiveXStandIn.Create(GetType());
                CreateSink();
            }
        }
        
        /// <summary>
        /// Hidden serialization stops the designer writing this value into generated code, so it
        /// has to be set at run time once ocx exists.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispIdAttribute(1)]
        public virtual string PrinterName
        {
            get
            {
                if ((ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("PrinterName", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.PrinterName;
            }
            set
            {
                if ((ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("PrinterName", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.PrinterName = value;
            }
        }
        
        /// <summary>
        /// The DispId values 1 to 4 match each property's dispatch ID on the control interface.
        /// </summary>
        [DispIdAttribute(2)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool PrintToFile
        {
            get
            {
                if ((ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("PrintToFile", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.PrintToFile;
            }
            set
            {
                if ((ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("PrintToFile", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.PrintToFile = value;
            }
        }
        
        [DispIdAttribute(3)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ManualDuplex
        {
            get
            {
                if ((ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ManualDuplex", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.ManualDuplex;
            }
            set
            {
                if ((ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("ManualDuplex", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.ManualDuplex = value;
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispIdAttribute(4)]
        public virtual bool IncludeSDPair
        {
            get
            {
                if ((ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("IncludeSDPair", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return ocx.IncludeSDPair;
            }
            set
            {
                if ((ocx == null))
                {
                    throw new AxHost.InvalidActiveXStateException("IncludeSDPair", AxHost.ActiveXInvokeKind.PropertySet);
                }
                ocx.IncludeSDPair = value;
            }
        }
        
        public virtual void AboutBox()
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.AboutBox();
        }
        
        /// <summary>
        /// Parent and node IDs and the label pass straight through; the short result comes
        /// unchanged from the control, and nodeID is the key GetCheckState later takes.
        /// </summary>
        public virtual short AddChild(short parentID, short nodeID, string szText, bool bChecked)
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("AddChild", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.AddChild(parentID, nodeID, szText, bChecked);
        }
        
        /// <summary>
        /// Looks up a node by the ID it was added under; the result is whatever the control
        /// reports.
        /// </summary>
        public virtual bool GetCheckState(short nodeID)
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("GetCheckState", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetCheckState(nodeID);
        }
        
        /// <summary>
        /// The short result is returned as the control gives it and is not interpreted here.
        /// </summary>
        public virtual short ClearTree()
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ClearTree", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.ClearTree();
        }
        
        /// <summary>
        /// Returns the control's short result unchanged; no checking of the value happens in this
        /// wrapper.
        /// </summary>
        public virtual short ShowPrintDialog()
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("ShowPrintDialog", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.ShowPrintDialog();
        }
        
        protected override void CreateSink()
        {
            // Any failure here is caught and dropped, leaving the wrapper without events instead
            // of failing construction or control creation.
            try
            {
                // Built before either branch so Mono's Advise and the COM connection point both
                // deliver to the same object.
                this.eventMulticaster = new AxBladeReportEventMulticaster(this);
                if (Blade.ActiveXStandIn.OnMono)
                    ((Blade.ActiveXStandIn.IEventSource)this.ocx).Advise(this.eventMulticaster);
                else
                    this.cookie = new AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(BLADEREPORTLib._DBladeReportEvents));
            }
            catch (System.Exception )
            {
            }
        }
        
        protected override void DetachSink()
        {
            try
            {
                // On Mono cookie is never assigned, so this call throws and the catch absorbs it;
                // off Mono it ends the connection made in CreateSink.
                this.cookie.Disconnect();
            }
            catch (System.Exception )
            {
            }
        }
        
        /// <summary>
        /// Runs once the control is created and is the only place ocx is set off Mono. If the cast fails,
        /// ocx stays null and every member below throws InvalidActiveXStateException.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                this.ocx = ((BLADEREPORTLib._DBladeReport)(this.GetOcx()));
            }
            catch (System.Exception )
            {
            }
        }
    }
}
