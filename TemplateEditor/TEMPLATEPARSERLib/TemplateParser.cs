namespace TEMPLATEPARSERLib
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The control's coclass interface: its methods and its events in one type.
	/// </summary>
	[ComImport()]
	[Guid("75FA8FF8-D84A-460C-8DCA-AA92182FA456")]
	[CoClass(typeof(TemplateParserClass))]
	public interface TemplateParser : _DTemplateParser, _DTemplateParserEvents_Event
	{
	}

	/// <summary>
	/// The control's events as .NET events; _DTemplateParserEvents_EventProvider connects them.
	/// </summary>
	[ComEventInterface(typeof(_DTemplateParserEvents), typeof(_DTemplateParserEvents_EventProvider))]
	[ComVisible(false)]
	public interface _DTemplateParserEvents_Event
	{
		event _DTemplateParserEvents_GetSDElementEventHandler GetSDElement;
		event _DTemplateParserEvents_WriteParentEventHandler WriteParent;
		event _DTemplateParserEvents_WriteChildEventHandler WriteChild;
		event _DTemplateParserEvents_WriteTemplateEventHandler WriteTemplate;
		event _DTemplateParserEvents_ValidateShareDataEventHandler ValidateShareData;
		event _DTemplateParserEvents_WriteElementEventHandler WriteElement;
	}
}
