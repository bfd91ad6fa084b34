/*
 * Declares the COM interop surface of a report ActiveX control: a coclass, the dispatch interface
 * it implements, and helpers for its event interface. The coclass members are extern InternalCall,
 * so the runtime forwards each call to the underlying COM object and matches members by DispId.
 * The event provider gets the control's connection point container in its constructor. Init then
 * looks up the event connection point and creates the sink helper list, so Init must run before
 * either field is used.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BLADEREPORTLib {
  #region Class Declarations

  /// <summary>
  /// The Guid is the class id used to create the COM object. ClassInterface 0 (None) means no class
  /// interface is generated, so clients reach members only through the listed interfaces. The
  /// ComSourceInterfaces string is a null-separated list naming the event interface.
  /// </summary>
  [Guid("07F1DC30-10CC-48E7-AA85-D8A440FB1415")]
  [ComImport()]
  [ClassInterface((short)0)]
  [TypeLibType((short)38)]
  [ComSourceInterfaces("BLADEREPORTLib._DBladeReportEvents\0\0")]
  public class BladeReportClass : _DBladeReport, BladeReport, _DBladeReportEvents_Event {
    /// <summary>
    /// DispId 1 here must equal the DispId in _DBladeReport. Dispatch calls are routed by these
    /// numbers, so changing one side alone breaks the call.
    /// </summary>
    [DispId(1)]
    public virtual extern string PrinterName {
      // BStr marshalling converts the managed string to and from a COM BSTR in both directions.
      [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
      [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
      [param: MarshalAs(UnmanagedType.BStr)]
      set;
    }
    [DispId(2)]
    public virtual extern bool PrintToFile {
      [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
      get;
      [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
      set;
    }
    [DispId(3)]
    public virtual extern bool ManualDuplex {
      [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
      get;
      [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
      set;
    }
    [DispId(4)]
    public virtual extern bool IncludeSDPair {
      [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
      get;
      [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
      set;
    }
    /// <summary>
    /// DispId -552 is the standard ActiveX AboutBox dispatch id, so containers can invoke it
    /// without knowing this control.
    /// </summary>
    [DispId(-552)]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    public virtual extern void AboutBox();
    [DispId(5)]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    public virtual extern short ShowPrintDialog();
    [DispId(6)]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    public virtual extern short ClearTree();
    [DispId(7)]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    public virtual extern bool GetCheckState(short NodeID);
    /// <summary>
    /// ParentID and NodeID are short, so node ids must fit in -32768..32767. szText crosses as a
    /// BSTR.
    /// </summary>
    [DispId(8)]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    public virtual extern short AddChild(
      short ParentID,
      short NodeID,
      [MarshalAs(UnmanagedType.BStr)] string szText,
      bool bChecked);

  }

  #endregion

  #region Interface Declarations

  /// <summary>
  /// InterfaceType 2 is IDispatch. Every call here goes through Invoke using the DispIds below,
  /// which must stay in step with the coclass.
  /// </summary>
  [Guid("0BC8A6BC-AACD-4966-886E-7C42D4EB1596")]
  [ComImport()]
  [TypeLibType((short)0x1010)]
  [InterfaceType((short)2)]
  public interface _DBladeReport {
    [DispId(1)]
    string PrinterName {
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
      [param: MarshalAs(UnmanagedType.BStr)]
      set;
    }

    [DispId(2)]
    bool PrintToFile { get; set; }

    [DispId(3)]
    bool ManualDuplex { get; set; }

    [DispId(4)]
    bool IncludeSDPair { get; set; }

    [DispId(-552)]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    void AboutBox();

    [DispId(5)]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    short ShowPrintDialog();

    [DispId(6)]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    short ClearTree();

    [DispId(7)]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    bool GetCheckState(short NodeID);

    [DispId(8)]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    short AddChild(
      short ParentID,
      short NodeID,
      [MarshalAs(UnmanagedType.BStr)] string szText,
      bool bChecked);
  }

  #endregion

  #region _DBladeReportEvents Support

  internal sealed partial class _DBladeReportEvents_EventProvider : _DBladeReportEvents_Event, System.IDisposable {

    /// <summary>
    /// Set only by the constructor. The cast there throws InvalidCastException if the object does
    /// not implement the container interface.
    /// </summary>
    private System.Runtime.InteropServices.UCOMIConnectionPointContainer
      m_ConnectionPointContainer;
    /// <summary>
    /// Created empty by Init. Stays null until Init runs.
    /// </summary>
    private System.Collections.ArrayList
      m_aEventSinkHelpers;
    private System.Runtime.InteropServices.UCOMIConnectionPoint
      m_ConnectionPoint;

    /// <summary>
    /// The Guid is built from its 16 raw bytes and identifies the event interface to look up.
    /// </summary>
    private void Init() {
      System.Runtime.InteropServices.UCOMIConnectionPoint
        tmp_ConnectionPoint = null;
      System.Guid
        tmp_uuid = new System.Guid(new byte[] {
          (byte)108, (byte)177, (byte)87, (byte)190, 222, 73, 48, 75, 
          173, 216, 209, 70, 148, 209, 38, 181 }
);
      // FindConnectionPoint takes the id by ref and returns the matching connection point through
      // the out parameter.
      m_ConnectionPointContainer.FindConnectionPoint(ref tmp_uuid,
        out tmp_ConnectionPoint);
      m_ConnectionPoint = (System.Runtime.InteropServices.UCOMIConnectionPoint)
        tmp_ConnectionPoint;
      m_aEventSinkHelpers = new System.Collections.ArrayList();
    }

    /// <summary>
    /// Only stores the container. No connection point is found until Init is called.
    /// </summary>
    public _DBladeReportEvents_EventProvider(Object RCWOfConnectionPointContainer) {
      m_ConnectionPointContainer = 
        (System.Runtime.InteropServices.UCOMIConnectionPointContainer)
        RCWOfConnectionPointContainer;
    }

    public void Dispose() {
      // Teardown unadvises the sinks and releases the connection point; the finalizer is then
      // suppressed.
      Teardown();
      System.GC.SuppressFinalize(this);
    }

  }

  /// <summary>
  /// ClassInterface 0 means the helper is exposed to COM only through _DBladeReportEvents.
  /// </summary>
  [ClassInterface((short)0)]
  public sealed class _DBladeReportEvents_SinkHelper : 
    _DBladeReportEvents {
    /// <summary>
    /// Public so other code can read and assign it. The constructor starts it at 0.
    /// </summary>
    public int m_dwCookie;

    internal _DBladeReportEvents_SinkHelper() {
      m_dwCookie = 0;
    }

  }

  #endregion

}
