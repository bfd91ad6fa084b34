/*
 * Declares the control's outgoing event interface and the managed delegate types that carry those
 * events on to handlers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
namespace BLADECOMMUNICATIONLib
{
    /// <summary>
    /// Each delegate's signature mirrors the matching event method below, so a handler receives
    /// exactly the arguments the control raises; ComVisible(false) hides them from COM.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DBladeCommunicationEvents_OnCommEventHandler();
    [ComVisible(false)]
    public delegate void _DBladeCommunicationEvents_CommErrorEventHandler(int nErrorCode);
    [ComImport]
    [Guid("7A768B8C-3052-4809-98BF-CFF717153332"), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DBladeCommunicationEvents
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnComm();
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void CommError(int nErrorCode);
    }
}
