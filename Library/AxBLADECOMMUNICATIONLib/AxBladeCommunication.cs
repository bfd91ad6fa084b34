using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Layout;

using BLADECOMMUNICATIONLib;
using Blade;

namespace AxBLADECOMMUNICATIONLib
{
	/// <summary>
	/// The class id here and the string passed to the base constructor are the same GUID in
	/// different case, so a change to one must be made to both.
	/// </summary>
	[AxHost.Clsid("{79b6d0ae-fb7a-4ff3-b693-d702b2c820d8}")]
    	[DefaultEvent("OnComm")]
    	[DesignTimeVisible(true)]
	public class AxBladeCommunication : ActiveXStandIn.Wrapper
	{
		/// <summary>
		/// Null until AttachInterfaces succeeds (on Mono the constructor sets the stand-in). Every
		/// member below checks it first and throws InvalidActiveXStateException rather than a null
		/// reference.
		/// </summary>
		private BLADECOMMUNICATIONLib._DBladeCommunication ocx;
		/// <summary>
		/// Created in CreateSink, one per wrapper, and handed to the control as its event sink.
		/// </summary>
		private AxBladeCommunicationEventMulticaster eventMulticaster;
		private AxHost.ConnectionPointCookie cookie;
	
		/// <summary>
		/// Registers AboutBox as the host's about-box delegate. On Mono the constructor itself
		/// fills ocx and wires events; elsewhere ocx stays null until AttachInterfaces runs.
		/// </summary>
		public AxBladeCommunication() : base("79B6D0AE-FB7A-4FF3-B693-D702B2C820D8")
		{
			base.SetAboutBoxDelegate(new AxHost.AboutBoxDelegate(AboutBox));
			// No COM on Mono: the control is the stand-in from Stubs.dll.
			if (ActiveXStandIn.OnMono)
			{
				this.ocx = (BLADECOMMUNICATIONLib._DBladeCommunication)ActiveXStandIn.Create(GetType());
				// Must follow the assignment above, because the Mono branch of CreateSink casts
				// ocx to IEventSource.
				CreateSink();
			}
		}

		/// <summary>
		/// DispId gives the control's dispatch id for each property, and Hidden keeps these
		/// runtime-only values out of designer-generated code; the same pattern repeats for every
		/// property below.
		/// </summary>
		[DispId(1)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool PortOpen
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("PortOpen", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.PortOpen;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("PortOpen", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.PortOpen = value;
			}
		}
	
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(2)]
		public virtual short CommPort
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("CommPort", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.CommPort;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("CommPort", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.CommPort = value;
			}
		}
	
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(3)]
		public virtual string Settings
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Settings", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.Settings;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Settings", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.Settings = value;
			}
		}
	
		[DispId(4)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short HandShake
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("HandShake", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.HandShake;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("HandShake", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.HandShake = value;
			}
		}
	
		[DispId(5)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short InputLength
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InputLength", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.InputLength;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InputLength", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.InputLength = value;
			}
		}
	
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(6)]
		public virtual short InputBufferCount
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InputBufferCount", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.InputBufferCount;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("InputBufferCount", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.InputBufferCount = value;
			}
		}
	
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(7)]
		public virtual string Input
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Input", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.Input;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Input", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.Input = value;
			}
		}
	
		[DispId(8)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string Output
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Output", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.Output;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Output", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.Output = value;
			}
		}
	
		[DispId(9)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short OutputBufferCount
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("OutputBufferCount", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.OutputBufferCount;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("OutputBufferCount", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.OutputBufferCount = value;
			}
		}
	
		[DispId(10)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual double CommEvent
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("CommEvent", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.CommEvent;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("CommEvent", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.CommEvent = value;
			}
		}
	
		/// <summary>
		/// The dispatch ids are not in source order: ErrorCode is 12 and DataMode, declared after
		/// it, is 11.
		/// </summary>
		[DispId(12)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int ErrorCode
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ErrorCode", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.ErrorCode;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ErrorCode", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.ErrorCode = value;
			}
		}
	
		[DispId(11)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual short DataMode
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("DataMode", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.DataMode;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("DataMode", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.DataMode = value;
			}
		}

		/// <summary>
		/// Its argument object carries the control's integer error code; raised only through
		/// RaiseOnCommError.
		/// </summary>
		public event _DBladeCommunicationEvents_CommErrorEventHandler CommError;

		/// <summary>
		/// Carries plain EventArgs, so handlers must read properties such as CommEvent to learn
		/// what happened.
		/// </summary>
		public event EventHandler OnComm;

		/// <summary>
		/// Also reached through the delegate registered in the constructor, so a host about-box
		/// request throws the same exception when ocx is unset.
		/// </summary>
		public virtual void AboutBox()
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			this.ocx.AboutBox();
		}
	
	    	/// <summary>
	    	/// count is passed by reference so the control can change it; the data comes back as an
	    	/// untyped object.
	    	/// </summary>
	    	public virtual Object GetBinOutput(ref short count)
	    	{
	    		if (this.ocx == null)
	    		{
	    			throw new AxHost.InvalidActiveXStateException("GetBinOutput", AxHost.ActiveXInvokeKind.MethodInvoke);
	    		}
	    		return this.ocx.GetBinOutput(ref count);
	    	}
	
	    	/// <summary>
	    	/// Passes data and count through unchanged and returns the control's short result.
	    	/// </summary>
	    	public virtual short SetBinOutput(object data, short count)
	    	{
	    		if (this.ocx == null)
	    		{
	    			throw new AxHost.InvalidActiveXStateException("SetBinOutput", AxHost.ActiveXInvokeKind.MethodInvoke);
	    		}
	    		return this.ocx.SetBinOutput(data, count);
	    	}
	
		/// <summary>
		/// If anything here throws, the failure is reported only through Debug.Fail, which is
		/// compiled out of release builds, so events then never arrive and no error reaches the
		/// caller.
		/// </summary>
		protected override void CreateSink()
		{
			try
			{
				this.eventMulticaster = new AxBladeCommunicationEventMulticaster(this);
				if (ActiveXStandIn.OnMono)
				{
					((ActiveXStandIn.IEventSource)this.ocx).Advise(this.eventMulticaster);
					// Skips the connection point, so cookie stays unset on Mono.
					return;
				}
				// Connects the multicaster to the _DBladeCommunicationEvents source interface of
				// ocx; the returned cookie is what DetachSink later disconnects.
				this.cookie = new AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(BLADECOMMUNICATIONLib._DBladeCommunicationEvents));
			}
			catch (Exception exception)
			{
				Debug.Fail("Unable to create events" + exception.ToString());
			}
		}

		/// <summary>
		/// Any exception from Disconnect is caught and reported only through Debug.Fail, as in
		/// CreateSink.
		/// </summary>
		protected override void DetachSink()
		{
			try
			{
				this.cookie.Disconnect();
			}
			catch (Exception exception)
			{
				Debug.Fail("Unable to detach from events" + exception.ToString());
			}
		}

		/// <summary>
		/// If GetOcx throws or its result does not cast, ocx keeps its earlier value, and while
		/// that is null every member of this class throws InvalidActiveXStateException.
		/// </summary>
		protected override void AttachInterfaces()
		{
			try
			{
				this.ocx = (BLADECOMMUNICATIONLib._DBladeCommunication) GetOcx();
			}
			catch (Exception exception)
			{
				Debug.Fail("Unable to attach to ActiveX control interfaces: " + exception.ToString());
			}
		}
	
		/// <summary>
		/// With no subscribers this does nothing; sender and e are passed on unchanged.
		/// </summary>
		internal void RaiseOnCommError(object sender, _DBladeCommunicationEvents_CommErrorEvent e)
		{
			if (this.CommError != null)
			{
				this.CommError(sender, e);
			}
		}

		/// <summary>
		/// With no subscribers this does nothing, as with CommError.
		/// </summary>
		internal void RaiseOnOnComm(object sender, EventArgs e)
		{
			if (this.OnComm != null)
			{
				this.OnComm(sender, e);
			}
		}

    	}
}
