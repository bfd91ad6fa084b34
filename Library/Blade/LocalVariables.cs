/*
 * Holds the description of one local variable (id, type, length, default value and list of values)
 * as plain settable properties with no checks between them.
 */
using System;

namespace Blade
{
	/// <summary>
	/// Summary description for LocalVariables.
	/// </summary>
	public class LocalVariables
	{
		/// <summary>
		/// Strings start empty and Length at 0, so the getters return "" rather than null until
		/// set.
		/// </summary>
		public LocalVariables()
		{
			m_sID = "";
			m_sType = "";
			m_iLength = 0;
			m_sDefValue = "";
			m_sValues = "";
		}

		public string ID
		{
			get {return m_sID;}
			set {m_sID = value;}
		}

		public string Type
		{
			get {return m_sType;}
			set {m_sType = value;}
		}

		public int Length
		{
			get {return m_iLength;}
			set {m_iLength = value;}
		}

		public string DefaultValue
		{
			get {return m_sDefValue;}
			set {m_sDefValue = value;}
		}

		public string ListOfValues
		{
			get {return m_sValues;}
			set {m_sValues = value;}
		}

		string m_sID;
		string m_sType;
		int m_iLength;
		string m_sDefValue;
		string m_sValues;

	}
}
