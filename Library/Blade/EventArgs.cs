/*
 * Event-argument classes pass strings that describe a form, button or control event to handlers.
 * ControlEventArgs extends FormEventArgs with a control id, value and array index, which
 * BladeWeightDisplayCtrl refreshes from itself before raising its focus events.
 */
using System;

namespace Blade
{
	/// <summary>
	/// Summary description for ButtonEventArgs.
	/// </summary>
	public class ButtonEventArgs: System.EventArgs
	{
		/// <summary>
		/// With this constructor the read and write variable strings keep their empty-string
		/// starting values.
		/// </summary>
		public ButtonEventArgs(string sFormName, string sFuncName, string sCallOrder)
		{
			m_sFormName = sFormName;
			m_sFuncName = sFuncName;
			m_sCallOrder = sCallOrder;
		}

		/// <summary>
		/// Same as the three-argument constructor, but it also stores the read and write variable
		/// lists.
		/// </summary>
		public ButtonEventArgs(string sFormName, string sFuncName, string sCallOrder, string sReadVars, string sWriteVars)
		{
			m_sFormName = sFormName;
			m_sFuncName = sFuncName;
			m_sCallOrder = sCallOrder;
			m_sReadVariables = sReadVars;
			m_sWriteVariables = sWriteVars;
		}
 	

		/// <summary>
		/// No constructor sets the ID, so it reads as an empty string until assigned.
		/// </summary>
		public string ID
		{
			get {return m_sId;}
			set {m_sId = value;}
		}

		public string ReadVariables
		{
			get {return m_sReadVariables;}
		}

		public string WriteVariables
		{
			get {return m_sWriteVariables;}
		}

		public string FormName
		{
			get {return m_sFormName;}
			set {m_sFormName = value;}
		}

		public string FuncName
		{
			get {return m_sFuncName;}
			set {m_sFuncName = value;}
		}

		/// <summary>
		/// CallOrder, ReadVariables and WriteVariables have no setters, so they are fixed once the
		/// object is built.
		/// </summary>
		public string CallOrder
		{
			get {return m_sCallOrder;}
		}

		private string m_sFormName = "";
		private string m_sFuncName = "";
		private string m_sCallOrder = "";
		private string m_sReadVariables = "";
		private string m_sWriteVariables = "";
		private string m_sId = "";
	}

	/// <summary>
	/// All six strings are passed once to the constructor and exposed read-only. The protected
	/// readonly fields let subclasses read them but not change them after construction.
	/// </summary>
	public class FormEventArgs: System.EventArgs
	{
		public FormEventArgs(string sFormId, string sReadVariables, string sWriteVariables, string sTreeOperations, 
			string sFormOperations, string sMiscOperations )
		{
			m_sFormID = sFormId;
			m_sReadVariables = sReadVariables;
			m_sWriteVariables = sWriteVariables;
			m_sTreeOperations = sTreeOperations;
			m_sFormOperations = sFormOperations;
			m_sMiscOperations = sMiscOperations;
		}

		public string FormId
		{
			get {return m_sFormID;}
		}

		public string ReadVariables
		{
			get {return m_sReadVariables;}
		}

		public string WriteVariables
		{
			get {return m_sWriteVariables;}
		}

		public string TreeOperations
		{
			get {return m_sTreeOperations;}
		}

		public string FormOperations
		{
			get {return m_sFormOperations;}
		}

		public string MiscOperations
		{
			get {return m_sMiscOperations;}
		}

		
		protected readonly string m_sFormID;
		protected readonly string m_sReadVariables;
		protected readonly string m_sWriteVariables;
		protected readonly string m_sTreeOperations;
		protected readonly string m_sFormOperations;
		protected readonly string m_sMiscOperations;
	}

	/// <summary>
	/// Adds settable per-control data to the form-level fields. The display control stores one
	/// instance for each focus event and overwrites its ControlId, Value and ArrayIndex every time
	/// it is read, so handlers see the latest values.
	/// </summary>
	public class ControlEventArgs: FormEventArgs
	{
		public ControlEventArgs(string sFormId, string sReadVariables, string sWriteVariables, string sTreeOperations, 
								string sFormOperations, string sMiscOperations) 
			: base(sFormId, sReadVariables, sWriteVariables,
				   sTreeOperations, sFormOperations, sMiscOperations )
		{
		}
		
		public int ArrayIndex 
		{ 
			get 
			{
				return m_nArrayIndex;
			}

			set 
			{ 
				m_nArrayIndex = value;
			}
		}
		
		public string ControlId 
		{ 
			get { return m_sControlId; }

			set	{ m_sControlId = value;}
		}

		public string Value 
		{ 
			get { return m_sControlValue; }

			set	{ m_sControlValue = value;}
		}

		private string m_sControlId;
		private string m_sControlValue;
		/// <summary>
		/// Stays -1 until a caller assigns an index.
		/// </summary>
		private int m_nArrayIndex = -1;
	}

	//Validation Event
	public class ValidateEventArgs: System.EventArgs
	{
		/// <summary>
		/// Unlike ButtonEventArgs, these fields have no initializers, so they hold whatever the
		/// constructor received, null included.
		/// </summary>
		private	string	m_sFormName;
		private	string	m_sControlId;
		private	string	m_sControlValue;

		public ValidateEventArgs(string sFormName, string sControlId, string sValue)
		{
			m_sFormName = sFormName;
			m_sControlId = sControlId;
			m_sControlValue = sValue;
		}

		public string ControlId 
		{ 
			get { return m_sControlId; }

			set	{ m_sControlId = value;}
		}

		public string Value 
		{ 
			get { return m_sControlValue; }

			set	{ m_sControlValue = value;}
		}

		public string FormName 
		{ 
			get { return m_sFormName; }

			set	{ m_sFormName = value;}
		}
	}
}
