/*
 * Immutable event data: the constructor stores two names, a unique id and three byte values in
 * readonly fields, and each property only returns one of them. Handlers can read what the raiser
 * passed but cannot change it.
 */
using System;
using System.Windows.Forms;

namespace Blade
{
	public class TreeEventArgs : EventArgs
	{		
		readonly string m_sFormName;
		readonly string m_sFunctionName;
		readonly string m_sUniqueId;
		/// <summary>
		/// Each of the three byte values is limited by its type to 0–255, so callers must fit
		/// larger numbers into that range before construction.
		/// </summary>
		readonly byte m_byCallingOrder;
		readonly byte m_byNodeRepeatation;
		readonly byte m_byAccessLevel;

		public TreeEventArgs(string sFormName , string sFuncName , string sUniqueId , byte byCallingOrder , byte byNodeRepeatation , byte byAccessLevel)
		{
			m_sFormName = sFormName;
			m_sFunctionName = sFuncName;
			m_sUniqueId = sUniqueId;
			m_byCallingOrder = byCallingOrder;
			m_byNodeRepeatation = byNodeRepeatation;
			m_byAccessLevel = byAccessLevel;
		}
		
		public string FormName
		{
			get
			{
				return m_sFormName;
			}
		}

		public string FunctionName
		{
			get
			{
				return m_sFunctionName;
			}
		}

		public string UniqueId
		{
			get
			{
				return m_sUniqueId;
			}
		}

		public byte CallingOrder
		{
			get
			{
				return m_byCallingOrder;
			}
		}

		public byte NodeRepeatation
		{
			get
			{
				return m_byNodeRepeatation;
			}
		}

		public byte AccessLevel
		{
			get
			{
				return m_byAccessLevel;
			}
		}
	}
}
