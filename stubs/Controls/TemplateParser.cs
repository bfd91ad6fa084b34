// Stand-in for the maker's template parser ActiveX control (AxTEMPLATEPARSERLib, TEMPLATEPARSERLib), which
// cannot run here. It parses the terminal template language the editor's TemplateCodeEmitter
// writes (literal strings with repeat, justification and zero fill, new lines, repeated and
// special characters, shared-data fields, nested pt01kk template calls, the !/E0 end) and reports
// each element through the control's events, as the Template Editor expects.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Blade;
using TEMPLATEPARSERLib;
using TemplateEditor;

namespace Stubs
{
	/// <summary>
	/// Parses a template's text into elements and reports each one to the sink given by Advise,
	/// which ProcessTemplate needs set first. Template text is fetched by raising GetSDElement and
	/// reading SDValue afterwards, so the host must set SDValue during that callback. Unreadable
	/// text becomes an error element, parsing resumes at the next quote or !/, and an end element
	/// is added when the text lacks one. Template calls are checked for loops and missing
	/// templates, then expanded, and shared-data names go through ValidateShareData. Fail keeps
	/// only the first failing status, which WriteTemplate reports last.
	/// </summary>
	[Guid("C73AD95F-0882-4050-B122-2271858317FB")]
	public class TemplateParser : _DTemplateParser, ActiveXStandIn.IEventSource
	{
		private const int MAX_TEMPLATE_SIZE = 1000;
		private const string END_TOKEN = "!/E0";

		private _DTemplateParserEvents m_Sink;
		private string m_SDValue = "";
		private short m_Status;
		private short m_InvalidNestIndex;

		// One element of a template as read from its text.
		private class Element
		{
			public RECORD_TYPE Type;
			public string Data = "";
			public int DataLength, RecordLength, SplValue;
			public JUSTIFICATION_TYPE Justification = JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT;
			public string Prefix = "";
			public string Display = "";
			public string Token = "";
			public bool LeadZero;
			public TEMPLATE_STATUS Status = TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL;
		}

		public void Advise(object sink)
		{
			m_Sink = (_DTemplateParserEvents)sink;
		}

		public string SDValue
		{
			get { return m_SDValue; }
			set { m_SDValue = value == null ? "" : value; }
		}

		public short ClearTemplates()
		{
			m_Status = 0;
			m_InvalidNestIndex = 0;
			return 0;
		}

		public short GetStatus()
		{
			return m_Status;
		}

		public short GetInvalidNestIndex()
		{
			return m_InvalidNestIndex;
		}

		public void AboutBox()
		{
			MessageBox.Show("Template parser (stand-in)", "About");
		}

		/// <summary>
		/// Reads template pt01 + TemplateID from the host and reports its elements, the templates
		/// it calls and, last, its status. False when the template has an error.
		/// </summary>
		public bool ProcessTemplate(short TemplateID, short ScaleNumber, string OutputFilePath)
		{
			m_Status = 0;
			m_InvalidNestIndex = 0;
			string szText = Fetch(TemplateID);
			ArrayList elements;
			if (szText.Length > MAX_TEMPLATE_SIZE)
			{
				Fail(TEMPLATE_STATUS.TEMPLATE_SIZE_EXCEEDS_MAX_SIZE);
				elements = new ArrayList();
			}
			else
			{
				if (szText.Length == 0)
					Fail(TEMPLATE_STATUS.EMPTY_TEMPLATE);
				elements = Parse(szText);
			}

			foreach (Element element in elements)
			{
				if (IsTemplateCall(element.Type))
				{
					short nChild = TemplateNumber(element.Data);
					m_Sink.WriteChild(nChild, TemplateID);
					m_Sink.WriteParent(TemplateID, nChild);
					ArrayList callers = new ArrayList();
					callers.Add((int)TemplateID);
					TEMPLATE_STATUS nNestStatus = CheckNesting(nChild, callers);
					if (nNestStatus != TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL)
					{
						element.Status = nNestStatus;
						if (m_Status == 0)
							m_InvalidNestIndex = nChild;
						Fail(nNestStatus);
					}
					else
						element.Display = Expand(nChild, callers);
					element.DataLength = element.RecordLength = element.Display.Length;
				}
				else if (IsSharedData(element.Type))
				{
					short nValid = 0, nDefLen = 0;
					m_Sink.ValidateShareData(element.Data, ref nValid, ref nDefLen);
					if (nValid == 0)
					{
						element.Status = TEMPLATE_STATUS.INVALID_SHARED_DATA_NAME;
						Fail(element.Status);
					}
					if (element.Justification == JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT)
						element.RecordLength = nDefLen;
					element.Display = Justify(element.Data, element.RecordLength, element.Justification, element.LeadZero);
				}
				else if (element.Type == RECORD_TYPE.RECORD_TYPE_ERROR)
					Fail(element.Status);

				m_Sink.WriteElement(TemplateID, (short)element.Type, element.Data, (short)element.DataLength, (short)element.RecordLength,
					(short)element.Justification, element.Prefix, element.Display, element.Token, (short)element.Status,
					(short)element.SplValue, element.LeadZero);
			}
			m_Sink.WriteTemplate(TemplateID, m_Status);
			return m_Status == 0;
		}

		#region Parsing

		// The elements of a template's text, up to and with its end; the end is added when the
		// text lacks it.
		private ArrayList Parse(string szText)
		{
			ArrayList elements = new ArrayList();
			int nPos = 0;
			while (nPos < szText.Length)
			{
				int nStart = nPos;
				Element element;
				if (szText[nPos] == '"')
					element = ParseLiteral(szText, ref nPos);
				else if (At(szText, nPos, "!/"))
					element = ParseCommand(szText, ref nPos);
				else
					element = null;
				if (element == null)
				{
					nPos = NextToken(szText, nStart + 1);
					element = new Element();
					element.Type = RECORD_TYPE.RECORD_TYPE_ERROR;
					element.Status = TEMPLATE_STATUS.INVALID_TEMPLATE_FORMAT;
				}
				if (element.Token.Length == 0)
					element.Token = szText.Substring(nStart, nPos - nStart).Replace("][", "!/\"/");
				if (element.Type == RECORD_TYPE.RECORD_TYPE_ERROR)
					element.Data = element.Display = element.Token;
				elements.Add(element);
				if (element.Type == RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE)
					return elements;
			}
			Element end = new Element();
			end.Type = RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE;
			end.Data = end.Token = END_TOKEN;
			elements.Add(end);
			return elements;
		}

		// "text" with its modifiers: !/Xn/ repeat, !/Ln/ !/Cn/ !/Rn/ justification, !/Z/ zero fill.
		// In the text the host has turned each escaped quote into ][.
		private Element ParseLiteral(string szText, ref int nPos)
		{
			int nClose = szText.IndexOf('"', nPos + 1);
			if (nClose < 0)
				return null;
			Element element = new Element();
			element.Data = szText.Substring(nPos + 1, nClose - nPos - 1).Replace("][", "\"");
			nPos = nClose + 1;
			int nRepeat = 0, nWidth = 0;
			ParseModifiers(szText, ref nPos, ref nRepeat, element, ref nWidth, true);

			bool bJustified = element.Justification != JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT;
			if (nRepeat > 1 || (nRepeat == 1 && !bJustified))
			{
				element.Type = bJustified ? RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING : RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING;
				element.DataLength = nRepeat;
				element.RecordLength = bJustified ? nWidth : nRepeat;
				StringBuilder repeated = new StringBuilder();
				for (int i = 0; i < nRepeat; i++)
					repeated.Append(element.Data);
				element.Display = bJustified ? Justify(repeated.ToString(), nWidth, element.Justification, element.LeadZero) : repeated.ToString();
			}
			else
			{
				element.Type = RECORD_TYPE.RECORD_TYPE_LITERAL_STRING;
				element.DataLength = element.Data.Length;
				element.RecordLength = bJustified ? nWidth : element.Data.Length;
				element.Display = bJustified ? Justify(element.Data, nWidth, element.Justification, element.LeadZero) : element.Data;
			}
			return element;
		}

		// Everything that starts with !/ ; null when it is not a command of the language.
		private Element ParseCommand(string szText, ref int nPos)
		{
			int p = nPos + 2;
			if (p >= szText.Length)
				return null;
			Element element = new Element();
			char cCommand = szText[p];
			int nNumber;
			switch (cCommand)
			{
				case 'E':
					p++;
					if (!ReadNumber(szText, ref p, out nNumber))
						return null;
					if (p < szText.Length && szText[p] == '/')
						p++;
					element.Type = RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE;
					element.Data = szText.Substring(nPos, p - nPos);
					nPos = p;
					return element;

				case 'n':
					p++;
					if (!ReadNumber(szText, ref p, out nNumber) || !Expect(szText, ref p, '/') || nNumber <= 0)
						return null;
					element.Type = RECORD_TYPE.RECORD_TYPE_NEW_LINE;
					element.Data = nNumber.ToString();
					element.DataLength = nNumber;
					element.RecordLength = 40;
					element.Display = new string('\u00B6', nNumber);
					nPos = p;
					return element;

				case 'D':
				{
					p++;
					char cRepeat;
					int nCode;
					if (At(szText, p, "!/A"))
					{
						if (!ReadSpecial(szText, ref p, out nCode))
							return null;
						cRepeat = (char)nCode;
						element.Type = RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN;
						element.SplValue = nCode;
					}
					else
					{
						if (p >= szText.Length)
							return null;
						cRepeat = szText[p++];
						element.Type = RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR;
					}
					if (!ReadNumber(szText, ref p, out nNumber) || !Expect(szText, ref p, '/') || nNumber <= 0)
						return null;
					element.Data = cRepeat.ToString();
					element.DataLength = element.RecordLength = nNumber;
					element.Display = new string(cRepeat, nNumber);
					nPos = p;
					return element;
				}

				case 'A':
				{
					int nCode;
					p = nPos;
					if (!ReadSpecial(szText, ref p, out nCode))
						return null;
					element.Type = RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR;
					element.SplValue = nCode;
					element.Data = element.Display = ((char)nCode).ToString();
					element.DataLength = element.RecordLength = 1;
					nPos = p;
					return element;
				}
			}

			// A shared-data field or template call, with an optional share prefix: !/[nn/]name
			int q = p;
			if (ReadNumber(szText, ref q, out nNumber) && Expect(szText, ref q, '/'))
			{
				element.Prefix = nNumber.ToString();
				p = q;
			}
			int nNameStart = p;
			while (p < szText.Length && (Char.IsLetterOrDigit(szText[p]) || szText[p] == '_' || szText[p] == '.'))
				p++;
			if (p == nNameStart)
				return null;
			element.Data = szText.Substring(nNameStart, p - nNameStart);
			bool bRemote = element.Prefix.Length > 0;
			if (IsTemplateName(element.Data))
			{
				element.Type = bRemote ? RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE : RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE;
				nPos = p;
				return element;
			}
			int nRepeat = 0, nWidth = 0;
			ParseModifiers(szText, ref p, ref nRepeat, element, ref nWidth, false);
			element.DataLength = element.Data.Length;
			element.RecordLength = nWidth;
			if (element.Justification == JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT)
				element.Type = bRemote ? RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA : RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA;
			else
				element.Type = bRemote ? RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT : RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT;
			nPos = p;
			return element;
		}

		// The format specifiers after a string or a field; a repeat only after a string.
		private void ParseModifiers(string szText, ref int nPos, ref int nRepeat, Element element, ref int nWidth, bool bRepeat)
		{
			while (At(szText, nPos, "!/") && nPos + 2 < szText.Length)
			{
				char cModifier = szText[nPos + 2];
				int p = nPos + 3;
				int nNumber;
				if (cModifier == 'Z' && Expect(szText, ref p, '/'))
					element.LeadZero = true;
				else if (cModifier == 'X' && bRepeat && nRepeat == 0 && ReadNumber(szText, ref p, out nNumber) && Expect(szText, ref p, '/'))
					nRepeat = nNumber;
				else if ((cModifier == 'L' || cModifier == 'C' || cModifier == 'R') && element.Justification == JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT &&
					ReadNumber(szText, ref p, out nNumber) && Expect(szText, ref p, '/'))
				{
					element.Justification = cModifier == 'L' ? JUSTIFICATION_TYPE.JUSTIFICATION_LEFT :
						cModifier == 'C' ? JUSTIFICATION_TYPE.JUSTIFICATION_CENTER : JUSTIFICATION_TYPE.JUSTIFICATION_RIGHT;
					nWidth = nNumber;
				}
				else
					return;
				nPos = p;
			}
		}

		// !/Ahhh h/ : a character code in hex.
		private bool ReadSpecial(string szText, ref int p, out int nCode)
		{
			nCode = 0;
			p += 3;
			int nStart = p;
			while (p < szText.Length && Uri.IsHexDigit(szText[p]))
				p++;
			if (p == nStart || p - nStart > 4)
				return false;
			nCode = Convert.ToInt32(szText.Substring(nStart, p - nStart), 16);
			return Expect(szText, ref p, 'h') && Expect(szText, ref p, '/');
		}

		private static bool ReadNumber(string szText, ref int p, out int nNumber)
		{
			int nStart = p;
			while (p < szText.Length && Char.IsDigit(szText[p]) && p - nStart < 5)
				p++;
			nNumber = p > nStart ? Convert.ToInt32(szText.Substring(nStart, p - nStart)) : 0;
			return p > nStart;
		}

		private static bool Expect(string szText, ref int p, char c)
		{
			if (p < szText.Length && szText[p] == c)
			{
				p++;
				return true;
			}
			return false;
		}

		private static bool At(string szText, int p, string szWhat)
		{
			return p + szWhat.Length <= szText.Length && String.CompareOrdinal(szText, p, szWhat, 0, szWhat.Length) == 0;
		}

		// Where the next string or command starts after an unreadable part.
		private static int NextToken(string szText, int p)
		{
			while (p < szText.Length && szText[p] != '"' && !At(szText, p, "!/"))
				p++;
			return p;
		}

		#endregion

		#region Nesting

		// A call is valid when the template exists and does not call back into a caller.
		private TEMPLATE_STATUS CheckNesting(int nTemplate, ArrayList callers)
		{
			if (callers.Contains(nTemplate))
				return TEMPLATE_STATUS.INVALID_NESTING;
			string szText = Fetch((short)nTemplate);
			if (szText.Length == 0)
				return TEMPLATE_STATUS.INVALID_TEMPLATE_INDEX;
			callers.Add(nTemplate);
			foreach (Element element in Parse(szText))
			{
				if (IsTemplateCall(element.Type))
				{
					TEMPLATE_STATUS nStatus = CheckNesting(TemplateNumber(element.Data), callers);
					if (nStatus != TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL)
						return nStatus;
				}
			}
			callers.Remove(nTemplate);
			return TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL;
		}

		// What a called template shows: its elements up to its end, calls expanded.
		private string Expand(int nTemplate, ArrayList callers)
		{
			StringBuilder display = new StringBuilder();
			callers.Add(nTemplate);
			foreach (Element element in Parse(Fetch((short)nTemplate)))
			{
				if (IsTemplateCall(element.Type))
					display.Append(Expand(TemplateNumber(element.Data), callers));
				else if (IsSharedData(element.Type))
					display.Append(Justify(element.Data, element.RecordLength, element.Justification, element.LeadZero));
				else if (element.Type != RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE)
					display.Append(element.Display);
			}
			callers.Remove(nTemplate);
			return display.ToString();
		}

		#endregion

		#region Helpers

		// Asks the host for the text of pt01nn through GetSDElement; the host answers in SDValue.
		private string Fetch(short nTemplate)
		{
			m_SDValue = "";
			m_Sink.GetSDElement(String.Format("pt01{0:D2}", nTemplate));
			return m_SDValue;
		}

		private void Fail(TEMPLATE_STATUS nStatus)
		{
			if (m_Status == 0)
				m_Status = (short)nStatus;
		}

		private static bool IsTemplateName(string szName)
		{
			int nNumber;
			return szName.Length == 6 && szName.StartsWith("pt01", StringComparison.OrdinalIgnoreCase) && Int32.TryParse(szName.Substring(4), out nNumber) && nNumber > 0;
		}

		private static short TemplateNumber(string szName)
		{
			return Convert.ToInt16(szName.Substring(4, 2));
		}

		private static bool IsTemplateCall(RECORD_TYPE nType)
		{
			return nType == RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE || nType == RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE;
		}

		private static bool IsSharedData(RECORD_TYPE nType)
		{
			return nType == RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA || nType == RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA ||
				nType == RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT || nType == RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT;
		}

		private static string Justify(string szData, int nWidth, JUSTIFICATION_TYPE nJustification, bool bLeadZero)
		{
			if (nWidth <= szData.Length)
				return szData;
			switch (nJustification)
			{
				case JUSTIFICATION_TYPE.JUSTIFICATION_RIGHT:
					return szData.PadLeft(nWidth, bLeadZero ? '0' : ' ');
				case JUSTIFICATION_TYPE.JUSTIFICATION_CENTER:
					return szData.PadLeft(szData.Length + (nWidth - szData.Length) / 2).PadRight(nWidth);
				default:
					return szData.PadRight(nWidth);
			}
		}

		#endregion
	}
}
