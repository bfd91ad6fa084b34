namespace TEMPLATEPARSERLib
{
	/// <summary>
	/// The events of _DTemplateParserEvents_Event, each through its add_ and remove_ method.
	/// </summary>
	internal sealed partial class _DTemplateParserEvents_EventProvider
	{
		/// <summary>
		/// These events are implemented explicitly, so they can be reached only through a
		/// _DTemplateParserEvents_Event reference. Subscribing and removing go through add_ and
		/// remove_ methods, never through a field of this class.
		/// </summary>
		event _DTemplateParserEvents_GetSDElementEventHandler _DTemplateParserEvents_Event.GetSDElement { add { add_GetSDElement(value); } remove { remove_GetSDElement(value); } }
		event _DTemplateParserEvents_WriteParentEventHandler _DTemplateParserEvents_Event.WriteParent { add { add_WriteParent(value); } remove { remove_WriteParent(value); } }
		event _DTemplateParserEvents_WriteChildEventHandler _DTemplateParserEvents_Event.WriteChild { add { add_WriteChild(value); } remove { remove_WriteChild(value); } }
		event _DTemplateParserEvents_WriteTemplateEventHandler _DTemplateParserEvents_Event.WriteTemplate { add { add_WriteTemplate(value); } remove { remove_WriteTemplate(value); } }
		event _DTemplateParserEvents_ValidateShareDataEventHandler _DTemplateParserEvents_Event.ValidateShareData { add { add_ValidateShareData(value); } remove { remove_ValidateShareData(value); } }
		event _DTemplateParserEvents_WriteElementEventHandler _DTemplateParserEvents_Event.WriteElement { add { add_WriteElement(value); } remove { remove_WriteElement(value); } }
	}
}
