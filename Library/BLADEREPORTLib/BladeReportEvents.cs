using System;
using System.Runtime.InteropServices;

namespace BLADEREPORTLib {
  #region Interface Declarations

  /// <summary>
  /// The coclass interface: what "new BladeReport()" creates is a BladeReportClass.
  /// </summary>
  [Guid("0BC8A6BC-AACD-4966-886E-7C42D4EB1596")]
  [CoClass(typeof(BladeReportClass))]
  [ComImport()]
  public interface BladeReport : _DBladeReport, _DBladeReportEvents_Event {
  }

  /// <summary>
  /// The control's outgoing dispinterface; its IID is the one the event provider looks up. The
  /// control raises no events the program handles.
  /// </summary>
  [Guid("BE57B16C-49DE-4B30-ADD8-D14694D126B5")]
  [ComImport()]
  [TypeLibType((short)0x1000)]
  [InterfaceType((short)2)]
  public interface _DBladeReportEvents {
  }

  [ComEventInterface(typeof(_DBladeReportEvents), typeof(_DBladeReportEvents_EventProvider))]
  [TypeLibType((short)16)]
  [ComVisible(false)]
  public interface _DBladeReportEvents_Event {
  }

  #endregion

  #region _DBladeReportEvents Support

  internal sealed partial class _DBladeReportEvents_EventProvider {
    /// <summary>
    /// The teardown Dispose runs: every sink helper is unadvised and the connection point is
    /// released. Nothing is held before Init has run.
    /// </summary>
    private void Teardown() {
      lock (this) {
        if (m_ConnectionPoint == null) return;
        foreach (_DBladeReportEvents_SinkHelper helper in m_aEventSinkHelpers)
          m_ConnectionPoint.Unadvise(helper.m_dwCookie);
        m_aEventSinkHelpers.Clear();
        Marshal.ReleaseComObject(m_ConnectionPoint);
        m_ConnectionPoint = null;
      }
    }
  }

  #endregion
}
