/*
 * Receives callbacks on the template-parser control's event interface and relays each one to a
 * delegate kept in a public field, one field per event. Other code fills those fields; a method
 * whose field is null returns without doing anything, so events with no handler are ignored. A new
 * helper starts with every delegate null and a cookie of zero.
 */
namespace TEMPLATEPARSERLib
{
	using System.Runtime.InteropServices;

	[ClassInterface(ClassInterfaceType.None)]
	public sealed class _DTemplateParserEvents_SinkHelper : _DTemplateParserEvents
	{
		/// <summary>
		/// Set to 0 in the constructor; nothing in this class reads or changes it afterwards.
		/// </summary>
		public int m_dwCookie;
		public _DTemplateParserEvents_WriteElementEventHandler m_WriteElementDelegate;
		public _DTemplateParserEvents_ValidateShareDataEventHandler m_ValidateShareDataDelegate;
		public _DTemplateParserEvents_WriteTemplateEventHandler m_WriteTemplateDelegate;
		public _DTemplateParserEvents_WriteChildEventHandler m_WriteChildDelegate;
		public _DTemplateParserEvents_WriteParentEventHandler m_WriteParentDelegate;
		public _DTemplateParserEvents_GetSDElementEventHandler m_GetSDElementDelegate;

		public void WriteElement( short TemplateIndex, short TokenType, string Data, short DataLength, short RecordLength, short Justification, string SharePrefix, string DisplayString, string Token, short RecordStatus, short SplValue, bool LeadZero)
		{
			if (m_WriteElementDelegate != null)
			{
				m_WriteElementDelegate(TemplateIndex, TokenType, Data, DataLength, RecordLength, Justification, SharePrefix, DisplayString, Token, RecordStatus, SplValue, LeadZero);
				return;
			}
		}
		/// <summary>
		/// With no delegate set, nValid and nDefLen go back unchanged; a handler can write both
		/// through ref.
		/// </summary>
		public void ValidateShareData( string szFieldName, ref short nValid, ref short nDefLen)
		{
			if (m_ValidateShareDataDelegate != null)
			{
				m_ValidateShareDataDelegate(szFieldName, ref nValid, ref nDefLen);
				return;
			}
		}
		public void WriteTemplate( short ID, short nStatus)
		{
			if (m_WriteTemplateDelegate != null)
			{
				m_WriteTemplateDelegate(ID, nStatus);
				return;
			}
		}
		public void WriteChild( short ChildID, short TemplateID)
		{
			if (m_WriteChildDelegate != null)
			{
				m_WriteChildDelegate(ChildID, TemplateID);
				return;
			}
		}
		public void WriteParent( short ParentID, short TemplateID)
		{
			if (m_WriteParentDelegate != null)
			{
				m_WriteParentDelegate(ParentID, TemplateID);
				return;
			}
		}
		public void GetSDElement( string SDElement)
		{
			if (m_GetSDElementDelegate != null)
			{
				m_GetSDElementDelegate(SDElement);
				return;
			}
		}
		/// <summary>
		/// Internal, so only code in this assembly can create a sink.
		/// </summary>
		internal _DTemplateParserEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_WriteElementDelegate = null;
			m_ValidateShareDataDelegate = null;
			m_WriteTemplateDelegate = null;
			m_WriteChildDelegate = null;
			m_WriteParentDelegate = null;
			m_GetSDElementDelegate = null;
		}
	}
}
