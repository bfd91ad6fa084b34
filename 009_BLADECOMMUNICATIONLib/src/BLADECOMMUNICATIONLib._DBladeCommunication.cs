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
		/// Data is marshaled as a VARIANT. Count is a 16-bit value, so it cannot go above 32767.
		/// </summary>
		[DispId(13)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		short SetBinOutput([MarshalAs(UnmanagedType.Struct)] object Data, short Count);

		/// <summary>
		/// Count is passed by reference, so the component can report how much data it returned.
		/// </summary>
		[DispId(14)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetBinOutput(ref short Count);

		[DispId(-552)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		void AboutBox();
	}
}
