/*
 * Declares the dispatch interface of the template-parser control, mapping each property and method
 * to a DispId. TemplateParserClass implements it with matching DispIds, so calls through either
 * reach the same control member.
 */
namespace TEMPLATEPARSERLib
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[ComImport()]
	[Guid("75FA8FF8-D84A-460C-8DCA-AA92182FA456")]
	[TypeLibType(4112)]
	[InterfaceType(2)]
	public interface _DTemplateParser
	{
		/// <summary>
		/// The text of the shared-data element the control last asked for in GetSDElement.
		/// </summary>
		[DispId(1)]
		string SDValue { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		/// <summary>
		/// Each DispId here must match the one on TemplateParserClass, or a call through this
		/// interface would bind to a different member of the control.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(3)]
		bool ProcessTemplate(short TemplateID, short ScaleNumber, [MarshalAs(UnmanagedType.BStr)] string OutputFilePath);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(4)]
		short ClearTemplates();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(5)]
		short GetStatus();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(6)]
		short GetInvalidNestIndex();

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(-552)]
		void AboutBox();
	}
}
