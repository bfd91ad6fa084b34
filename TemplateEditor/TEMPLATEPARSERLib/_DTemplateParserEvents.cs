/*
 * Declares the outgoing dispatch interface the native parser uses to call back into managed code,
 * plus one delegate per event with the same parameter list. The delegates are the handler types
 * behind the events on TemplateParserClass, so each delegate must keep its event's parameter order
 * and marshalling. The delegates are marked ComVisible(false) because they are only used on the
 * managed side.
 */
namespace TEMPLATEPARSERLib
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Outgoing event interface, also dispatch-only; the native component raises each event by
	/// DispId, so ids and parameter order must stay as declared.
	/// </summary>
	[TypeLibType(4096)]
	[Guid("C88859EF-CD77-4B07-A90D-4055A29220D2")]
	[ComImport()]
	[InterfaceType(2)]
	public interface _DTemplateParserEvents
	{
		/// <summary>
		/// The handler gets only the element name as a BSTR marshalled to a string, and returns
		/// void, so it has no return value to answer through.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(1)]
		void GetSDElement([MarshalAs(UnmanagedType.BStr)] string SDElement);

		/// <summary>
		/// Both ids are 16-bit shorts, so a handler sees values only in the range -32768 to 32767.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(2)]
		void WriteParent(short ParentID, short TemplateID);

		/// <summary>
		/// Same shape as WriteParent, with a child id in the first slot; swapping the two
		/// parameters would not be caught at compile time.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(3)]
		void WriteChild(short ChildID, short TemplateID);

		/// <summary>
		/// nStatus is passed by value, so a handler can read it but cannot change what the control
		/// sees.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(4)]
		void WriteTemplate(short ID, short nStatus);

		/// <summary>
		/// nValid and nDefLen are passed by reference, so values the handler writes into them go
		/// back to the native caller when the handler returns.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(5)]
		void ValidateShareData([MarshalAs(UnmanagedType.BStr)] string szFieldName, ref short nValid, ref short nDefLen);

		/// <summary>
		/// Dispatch arguments are matched by position, so the twelve parameters must stay in this
		/// order and keep these types in the delegate as well.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(6)]
		void WriteElement(short TemplateIndex, short TokenType, [MarshalAs(UnmanagedType.BStr)] string Data, short DataLength, short RecordLength, short Justification, [MarshalAs(UnmanagedType.BStr)] string SharePrefix, [MarshalAs(UnmanagedType.BStr)] string DisplayString, [MarshalAs(UnmanagedType.BStr)] string Token, short RecordStatus, short SplValue, bool LeadZero);
	}

	// TEMPLATEPARSERLib._DTemplateParserEvents_GetSDElementEventHandler
	[ComVisible(false)]
	public delegate void _DTemplateParserEvents_GetSDElementEventHandler([MarshalAs(UnmanagedType.BStr)] string SDElement);

	// TEMPLATEPARSERLib._DTemplateParserEvents_ValidateShareDataEventHandler
	[ComVisible(false)]
	public delegate void _DTemplateParserEvents_ValidateShareDataEventHandler([MarshalAs(UnmanagedType.BStr)] string szFieldName, ref short nValid, ref short nDefLen);

	// TEMPLATEPARSERLib._DTemplateParserEvents_WriteChildEventHandler
	[ComVisible(false)]
	public delegate void _DTemplateParserEvents_WriteChildEventHandler(short ChildID, short TemplateID);

	// TEMPLATEPARSERLib._DTemplateParserEvents_WriteElementEventHandler
	[ComVisible(false)]
	public delegate void _DTemplateParserEvents_WriteElementEventHandler(short TemplateIndex, short TokenType, [MarshalAs(UnmanagedType.BStr)] string Data, short DataLength, short RecordLength, short Justification, [MarshalAs(UnmanagedType.BStr)] string SharePrefix, [MarshalAs(UnmanagedType.BStr)] string DisplayString, [MarshalAs(UnmanagedType.BStr)] string Token, short RecordStatus, short SplValue, bool LeadZero);

	// TEMPLATEPARSERLib._DTemplateParserEvents_WriteParentEventHandler
	[ComVisible(false)]
	public delegate void _DTemplateParserEvents_WriteParentEventHandler(short ParentID, short TemplateID);

	// TEMPLATEPARSERLib._DTemplateParserEvents_WriteTemplateEventHandler
	[ComVisible(false)]
	public delegate void _DTemplateParserEvents_WriteTemplateEventHandler(short ID, short nStatus);
}
