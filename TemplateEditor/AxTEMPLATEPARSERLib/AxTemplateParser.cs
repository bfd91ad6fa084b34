/*
 * Hosts the template parser control and gives it a typed .NET surface. Every property and method
 * forwards to ocx and throws InvalidActiveXStateException while ocx is null. On Mono, ocx is made
 * in the constructor and its events are hooked at once. Elsewhere AttachInterfaces attaches ocx,
 * and CreateSink then connects to it through a connection point. On both paths the control's
 * events reach AxTemplateParserEventMulticaster, which calls the internal RaiseOn methods here,
 * and these raise the public events.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;

using Blade;

namespace AxTEMPLATEPARSERLib
{
	/// <summary>
	/// Windows Forms host of the template parser control. On Mono the control is its stand-in
	/// from Stubs.dll, which raises its events through the same multicaster.
	/// </summary>
	[AxHost.Clsid("{c73ad95f-0882-4050-b122-2271858317fb}")]
	[DesignTimeVisible(true)]
	[DefaultEvent("GetSDElement")]
	public class AxTemplateParser : ActiveXStandIn.Wrapper
	{
		private TEMPLATEPARSERLib._DTemplateParser ocx;
		private AxTemplateParserEventMulticaster eventMulticaster;
		/// <summary>
		/// Set only off Mono; DetachSink disconnects it.
		/// </summary>
		private AxHost.ConnectionPointCookie cookie;

		public AxTemplateParser() : base("c73ad95f-0882-4050-b122-2271858317fb")
		{
			// Routes the host's about box request to AboutBox below.
			base.SetAboutBoxDelegate(new AxHost.AboutBoxDelegate(AboutBox));
			if (ActiveXStandIn.OnMono)
			{
				this.ocx = (TEMPLATEPARSERLib._DTemplateParser)ActiveXStandIn.Create(GetType());
				CreateSink();
			}
		}

		/// <summary>
		/// DispId 1 matches the control's dispatch member, and Hidden keeps the designer from
		/// saving SDValue into the form's code.
		/// </summary>
		[DispId(1)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string SDValue
		{
			get
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("SDValue", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return this.ocx.SDValue;
			}
			set
			{
				if (this.ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("SDValue", AxHost.ActiveXInvokeKind.PropertySet);
				}
				this.ocx.SDValue = value;
			}
		}

		public event _DTemplateParserEvents_GetSDElementEventHandler GetSDElement;
		public event _DTemplateParserEvents_WriteParentEventHandler WriteParent;
		public event _DTemplateParserEvents_WriteChildEventHandler WriteChild;
		public event _DTemplateParserEvents_WriteTemplateEventHandler WriteTemplate;
		public event _DTemplateParserEvents_ValidateShareDataEventHandler ValidateShareData;
		public event _DTemplateParserEvents_WriteElementEventHandler WriteElement;

		public virtual bool ProcessTemplate(short templateID, short scaleNumber, string outputFilePath)
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("ProcessTemplate", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return this.ocx.ProcessTemplate(templateID, scaleNumber, outputFilePath);
		}

		public virtual short ClearTemplates()
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("ClearTemplates", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return this.ocx.ClearTemplates();
		}

		public virtual short GetStatus()
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GetStatus", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return this.ocx.GetStatus();
		}

		public virtual short GetInvalidNestIndex()
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GetInvalidNestIndex", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return this.ocx.GetInvalidNestIndex();
		}

		public virtual void AboutBox()
		{
			if (this.ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			this.ocx.AboutBox();
		}

		protected override void CreateSink()
		{
			try
			{
				// The multicaster is made before either link, so both paths share one object that
				// calls back into this wrapper.
				this.eventMulticaster = new AxTemplateParserEventMulticaster(this);
				if (ActiveXStandIn.OnMono)
					((ActiveXStandIn.IEventSource)this.ocx).Advise(this.eventMulticaster);
				else
					this.cookie = new AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(TEMPLATEPARSERLib._DTemplateParserEvents));
			}
			catch (Exception exception)
			{
				// A failure is reported only by Debug.Fail, which does nothing in release builds,
				// and the wrapper then carries on with no events.
				Debug.Fail("Unable to create events" + exception.ToString());
			}
		}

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

		protected override void AttachInterfaces()
		{
			try
			{
				// On Windows this must run before CreateSink, since the connection point is opened
				// on ocx. A failed cast leaves ocx null, so later calls throw
				// InvalidActiveXStateException.
				this.ocx = (TEMPLATEPARSERLib._DTemplateParser)GetOcx();
			}
			catch (Exception exception)
			{
				Debug.Fail("Unable to attach to ActiveX control interfaces: " + exception.ToString());
			}
		}

		/// <summary>
		/// Called by the multicaster. With no handler attached the event is dropped, and e stays as
		/// the control passed it.
		/// </summary>
		internal void RaiseOnWriteElement(object sender, _DTemplateParserEvents_WriteElementEvent e)
		{
			if (this.WriteElement != null)
			{
				this.WriteElement(sender, e);
			}
		}

		internal void RaiseOnValidateShareData(object sender, _DTemplateParserEvents_ValidateShareDataEvent e)
		{
			if (this.ValidateShareData != null)
			{
				this.ValidateShareData(sender, e);
			}
		}

		internal void RaiseOnWriteTemplate(object sender, _DTemplateParserEvents_WriteTemplateEvent e)
		{
			if (this.WriteTemplate != null)
			{
				this.WriteTemplate(sender, e);
			}
		}

		internal void RaiseOnWriteChild(object sender, _DTemplateParserEvents_WriteChildEvent e)
		{
			if (this.WriteChild != null)
			{
				this.WriteChild(sender, e);
			}
		}

		internal void RaiseOnWriteParent(object sender, _DTemplateParserEvents_WriteParentEvent e)
		{
			if (this.WriteParent != null)
			{
				this.WriteParent(sender, e);
			}
		}

		internal void RaiseOnGetSDElement(object sender, _DTemplateParserEvents_GetSDElementEvent e)
		{
			if (this.GetSDElement != null)
			{
				this.GetSDElement(sender, e);
			}
		}
	}
}
