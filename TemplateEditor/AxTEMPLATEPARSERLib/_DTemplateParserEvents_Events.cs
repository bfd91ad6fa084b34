/*
 * Holds the argument objects and delegate types of the template parser's six events, which
 * AxTemplateParser exposes and raises. Each class only copies its constructor arguments, in
 * parameter order, into public fields of the same names. The fields stay writable and the objects
 * are passed by reference, so a handler's changes are seen by whoever made the object and still
 * holds it after the raise.
 */
namespace AxTEMPLATEPARSERLib
{
	/// <summary>
	/// Event data of WriteElement: one template element as the parser read it.
	/// </summary>
	public class _DTemplateParserEvents_WriteElementEvent
	{
		public short templateIndex;
		public short tokenType;
		public string data;
		public short dataLength;
		public short recordLength;
		public short justification;
		public string sharePrefix;
		public string displayString;
		public string token;
		public short recordStatus;
		public short splValue;
		public bool leadZero;

		/// <summary>
		/// Arguments are positional. Seven of them are short, so swapping two of these still
		/// compiles but fills the wrong fields.
		/// </summary>
		public _DTemplateParserEvents_WriteElementEvent(short templateIndex, short tokenType, string data, short dataLength, short recordLength, short justification, string sharePrefix, string displayString, string token, short recordStatus, short splValue, bool leadZero)
		{
			this.templateIndex = templateIndex;
			this.tokenType = tokenType;
			this.data = data;
			this.dataLength = dataLength;
			this.recordLength = recordLength;
			this.justification = justification;
			this.sharePrefix = sharePrefix;
			this.displayString = displayString;
			this.token = token;
			this.recordStatus = recordStatus;
			this.splValue = splValue;
			this.leadZero = leadZero;
		}
	}

	/// <summary>
	/// Event data of ValidateShareData; handlers write nValid and nDefLen back to the control.
	/// </summary>
	public class _DTemplateParserEvents_ValidateShareDataEvent
	{
		public string szFieldName;
		public short nValid;
		public short nDefLen;

		/// <summary>
		/// String arguments are stored as given, null included; no constructor here checks its
		/// input.
		/// </summary>
		public _DTemplateParserEvents_ValidateShareDataEvent(string szFieldName, short nValid, short nDefLen)
		{
			this.szFieldName = szFieldName;
			this.nValid = nValid;
			this.nDefLen = nDefLen;
		}
	}

	public class _DTemplateParserEvents_WriteTemplateEvent
	{
		public short iD;
		public short nStatus;

		public _DTemplateParserEvents_WriteTemplateEvent(short iD, short nStatus)
		{
			this.iD = iD;
			this.nStatus = nStatus;
		}
	}

	/// <summary>
	/// WriteChild and WriteParent carry two shorts each, in the same order, so the two events are
	/// told apart only by their class.
	/// </summary>
	public class _DTemplateParserEvents_WriteChildEvent
	{
		public short childID;
		public short templateID;

		public _DTemplateParserEvents_WriteChildEvent(short childID, short templateID)
		{
			this.childID = childID;
			this.templateID = templateID;
		}
	}

	public class _DTemplateParserEvents_WriteParentEvent
	{
		public short parentID;
		public short templateID;

		public _DTemplateParserEvents_WriteParentEvent(short parentID, short templateID)
		{
			this.parentID = parentID;
			this.templateID = templateID;
		}
	}

	public class _DTemplateParserEvents_GetSDElementEvent
	{
		public string sDElement;

		public _DTemplateParserEvents_GetSDElementEvent(string sDElement)
		{
			this.sDElement = sDElement;
		}
	}

	/// <summary>
	/// Every handler takes object sender, as AxTemplateParser's RaiseOn methods receive it, and the
	/// event's data object. AxTemplateParser declares one event for each of these delegates.
	/// </summary>
	public delegate void _DTemplateParserEvents_WriteElementEventHandler(object sender, _DTemplateParserEvents_WriteElementEvent e);
	public delegate void _DTemplateParserEvents_ValidateShareDataEventHandler(object sender, _DTemplateParserEvents_ValidateShareDataEvent e);
	public delegate void _DTemplateParserEvents_WriteTemplateEventHandler(object sender, _DTemplateParserEvents_WriteTemplateEvent e);
	public delegate void _DTemplateParserEvents_WriteChildEventHandler(object sender, _DTemplateParserEvents_WriteChildEvent e);
	public delegate void _DTemplateParserEvents_WriteParentEventHandler(object sender, _DTemplateParserEvents_WriteParentEvent e);
	public delegate void _DTemplateParserEvents_GetSDElementEventHandler(object sender, _DTemplateParserEvents_GetSDElementEvent e);
}
