using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace BLADEWEIGHTDISPLAYLib
{
    [ComVisible(false)]
    public delegate void _DBladeWeightDisplayEvents_OnKeyPressEventHandler(short index);
    /// <summary>
    /// The display's event interface; its IID is the one the event provider asks the connection
    /// point for. OnKeyPress passes the index of the key pressed.
    /// </summary>
    [ComImport]
    [Guid("18496496-0012-4810-93E8-599B2F11C32E"), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DBladeWeightDisplayEvents
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnKeyPress(short index);
    }
    [ComEventInterface(typeof(_DBladeWeightDisplayEvents), typeof(_DBladeWeightDisplayEvents_EventProvider))]
    [ComVisible(false)]
    public interface _DBladeWeightDisplayEvents_Event
    {
        event _DBladeWeightDisplayEvents_OnKeyPressEventHandler OnKeyPress;
    }
}
