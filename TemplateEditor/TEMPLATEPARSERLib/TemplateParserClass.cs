/*
 * Binds to a COM control that processes templates, with each member declared extern so the runtime
 * forwards calls and property access to the COM object. ProcessTemplate takes a template ID, a
 * scale number and an output path and returns a bool; ClearTemplates, GetStatus and
 * GetInvalidNestIndex return shorts, and the six events carry callbacks from the control back to
 * the caller.
 */
namespace TEMPLATEPARSERLib
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// ComImport with this Guid makes constructing the class create the COM object registered under
	/// that ID, and ComSourceInterfaces names the event interface behind the six events below.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("C73AD95F-0882-4050-B122-2271858317FB")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FLicensed | TypeLibTypeFlags.FControl)]
	[ComSourceInterfaces("TEMPLATEPARSERLib._DTemplateParserEvents\0\0")]
	[ComImport()]
	public class TemplateParserClass : _DTemplateParser, 
		TemplateParser, 
		_DTemplateParserEvents_Event
	{
		[DispId(1)]
		public virtual extern string SDValue { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		public virtual extern event _DTemplateParserEvents_GetSDElementEventHandler GetSDElement;
		public virtual extern event _DTemplateParserEvents_WriteParentEventHandler WriteParent;
		public virtual extern event _DTemplateParserEvents_WriteChildEventHandler WriteChild;
		public virtual extern event _DTemplateParserEvents_WriteTemplateEventHandler WriteTemplate;
		public virtual extern event _DTemplateParserEvents_ValidateShareDataEventHandler ValidateShareData;
		public virtual extern event _DTemplateParserEvents_WriteElementEventHandler WriteElement;

		/// <summary>
		/// The output path crosses to the control as a BSTR.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(3)]
		public virtual extern bool ProcessTemplate(short TemplateID, short ScaleNumber, [MarshalAs(UnmanagedType.BStr)] string OutputFilePath);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(4)]
		public virtual extern short ClearTemplates();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(5)]
		public virtual extern short GetStatus();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(6)]
		public virtual extern short GetInvalidNestIndex();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(-552)]
		public virtual extern void AboutBox();

	}
}
