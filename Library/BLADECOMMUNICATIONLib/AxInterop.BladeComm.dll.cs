/*
 * Declares the .NET class for a licensed, creatable COM control. It names the control only by its
 * GUID and gives no bodies of its own: every property, method and event is extern and is handled
 * by the COM object through the runtime. Properties and methods reach the object through the
 * _DBladeCommunication dispatch IDs. The two events come from the source interface named in
 * ComSourceInterfaces, so .NET code can subscribe to them with ordinary event syntax.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace BLADECOMMUNICATIONLib
{
    /// <summary>
    /// The COM source interface string is double-null terminated. Events are raised through
    /// _DBladeCommunicationEvents.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FControl | TypeLibTypeFlags.FLicensed | TypeLibTypeFlags.FCanCreate)]
    [ComSourceInterfaces("BLADECOMMUNICATIONLib._DBladeCommunicationEvents\0\0")]
    [Guid("79B6D0AE-FB7A-4FF3-B693-D702B2C820D8")]
    [ClassInterface(ClassInterfaceType.None)]
    public class BladeCommunicationClass : _DBladeCommunication, BladeCommunication, _DBladeCommunicationEvents_Event
    {
        /// <summary>
        /// Properties use IDs 1 through 12 in the same order as _DBladeCommunication, and each
        /// property has a getter and a setter that both go to the COM object.
        /// </summary>
        [DispId(1)]
        public virtual extern bool PortOpen { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        [DispId(2)]
        public virtual extern short CommPort { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        [DispId(3)]
        public virtual extern string Settings { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        [DispId(4)]
        public virtual extern short HandShake { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        [DispId(5)]
        public virtual extern short InputLength { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        [DispId(6)]
        public virtual extern short InputBufferCount { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        [DispId(7)]
        public virtual extern string Input { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        [DispId(8)]
        public virtual extern string Output { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        [DispId(9)]
        public virtual extern short OutputBufferCount { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// CommEvent is declared as double, unlike the short-typed counters around it, so any
        /// caller comparing it should expect a floating-point value.
        /// </summary>
        [DispId(10)]
        public virtual extern double CommEvent { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        [DispId(11)]
        public virtual extern short DataMode { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// ErrorCode is int-sized, the same width as the code passed to the CommError event.
        /// </summary>
        [DispId(12)]
        public virtual extern int ErrorCode { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// OnComm handlers take no arguments, so a subscriber has to read properties such as
        /// CommEvent or Input to learn what happened.
        /// </summary>
        public virtual extern event _DBladeCommunicationEvents_OnCommEventHandler OnComm;
        /// <summary>
        /// CommError hands its subscribers the int error code from event DispId 2.
        /// </summary>
        public virtual extern event _DBladeCommunicationEvents_CommErrorEventHandler CommError;
        /// <summary>
        /// These DispIds must match the ones in _DBladeCommunication, because calls are dispatched
        /// by ID and not by name.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0xd)]
        public virtual extern  short SetBinOutput([MarshalAs(UnmanagedType.Struct)] object Data, short Count);
        /// <summary>
        /// DispId 14 follows 0xd, which is 13, and the VARIANT result is returned as a plain object
        /// that the caller must cast.
        /// </summary>
        [DispId(14), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern  object GetBinOutput(ref short Count);
        /// <summary>
        /// DispId -552 is the standard ID for the about-box method.
        /// </summary>
        [DispId(-552), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern  void AboutBox();
    }
}
