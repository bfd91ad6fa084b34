/*
 * Declares the control's dispatch interface: managed code reads and writes its properties and
 * calls its methods late-bound, by dispatch id rather than by vtable slot. Each member's DispId,
 * not its place in the list, selects what the control runs, so the ids must stay fixed if members
 * are reordered or renamed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BLADECOMMUNICATIONLib
{	
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("E53C595C-587B-46AE-A3D9-E34F01D2201D")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FHidden)]
	public interface _DBladeCommunication
	{
		/// <summary>
		/// The control's properties, by the DispIds the wrapper (AxBladeCommunication) gives them.
		/// </summary>
		[DispId(1)]
		bool PortOpen { get; set; }
		[DispId(2)]
		short CommPort { get; set; }
		[DispId(3)]
		string Settings { get; set; }
		[DispId(4)]
		short HandShake { get; set; }
		[DispId(5)]
		short InputLength { get; set; }
		[DispId(6)]
		short InputBufferCount { get; set; }
		[DispId(7)]
		string Input { get; set; }
		[DispId(8)]
		string Output { get; set; }
		[DispId(9)]
		short OutputBufferCount { get; set; }
		[DispId(10)]
		double CommEvent { get; set; }
		[DispId(11)]
		short DataMode { get; set; }
		[DispId(12)]
		int ErrorCode { get; set; }

		/// <summary>
		/// Data is marshaled as a VARIANT, so any type the control accepts can be passed in; Count
		/// travels as a 16-bit value.
		/// </summary>
		[DispId(13)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		short SetBinOutput([MarshalAs(UnmanagedType.Struct)] object Data, short Count);

		/// <summary>
		/// Count is passed by reference, so the control may write a new value back into the
		/// caller's variable; the data returns as a VARIANT.
		/// </summary>
		[DispId(14)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetBinOutput(ref short Count);

		/// <summary>
		/// -552 is the standard dispatch id for a control's About dialog.
		/// </summary>
		[DispId(-552)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void AboutBox();
	}
}
