/*
 * Answers lookups on in-memory DataTables and builds display values for terminal variables.
 * GetMajorGroupsInfo and GetAllVariablesInfo copy ID and name columns into parallel
 * StringCollections, and IsMajorGroupValid scans the same major group table. ReadFromTerminal
 * sends a READ command through sendStringCallback and pumps the message loop until
 * m_bWaitForResponse is false. FormatLocalVariable98 takes a rung definition, either read live
 * through ReadFromTerminal or from m_dtFormType's DefaultValue, and turns its instruction and
 * operands into a value. FillArrayList splits comma-separated text into a collection.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Windows.Forms;
namespace Blade
{

public partial class TableValueStore
{

	// *********************************************************************
	//method that determine if Major Group ID is valid
	private bool IsMajorGroupValid(string sMajorGroupID)
	{
		//total rows number
		int iRowsNo = m_dtMajorGroup.Rows.Count;
		
		// Linear scan comparing the string form of each ID; an empty table gives false.
		for(int i=0; i<iRowsNo; i++)
		{
			if(m_dtMajorGroup.Rows[i]["ID"].ToString() == sMajorGroupID)
			{
				return true;
			}
		}

		return false;
	}

	// *****************************************************************
	public int GetMajorGroupsInfo(out StringCollection scMajorGroupID, 
		out StringCollection scMajorGroupName)
	{
		//total rows number
		int iGroupsNo = m_dtMajorGroup.Rows.Count;
		string[] sID = new string[iGroupsNo];
		string[] sName = new string[iGroupsNo];

		StringCollection scID = new StringCollection();
		StringCollection scName = new StringCollection();

		try
		{
			// The two arrays are filled row by row, so index i in both collections refers to the
			// same major group.
			for (int i = 0; i < iGroupsNo ; i++)
			{
				sID[i] = m_dtMajorGroup.Rows[i]["ID"].ToString();
				sName[i] = m_dtMajorGroup.Rows[i]["Name"].ToString();
			}

			scID.AddRange(sID);
			scName.AddRange(sName);

		}
		catch(Exception ex)
		{
			System.Console.WriteLine(ex.Message);
		}

		scMajorGroupID = scID;
		scMajorGroupName = scName;

		// The row count is returned even if copying threw and the collections came back short or
		// empty.
		return iGroupsNo;
	}

	//*******************************************************************
	public int GetAllVariablesInfo(string sGroupID, 
		out StringCollection scVariableID, 
		out StringCollection scVariableName)
	{
		//total rows number
		int iVariablesNo = m_dtVariables.Rows.Count;
		int iGroupsNo = m_dtGroup.Rows.Count;

		StringCollection scID = new StringCollection();
		StringCollection scName = new StringCollection();

		try
		{
			for (int i = 0; i < iGroupsNo; i++)
			{
				// Only the first group row whose ID matches is used, because of the break below;
				// with no match both collections stay empty and 0 is returned.
				if(m_dtGroup.Rows[i]["ID"].ToString() == sGroupID)
				{
					string gr_id = 
						string.Format("Group_Id = {0}", 
						m_dtGroup.Rows[i]["Group_Id"].ToString());

					// DataTable.Select filters the variables with the expression built above, for
					// example "Group_Id = 7".
					DataRow[] drArray = m_dtVariables.Select(gr_id);

					int nRows = drArray.Length;
					string[] sID = new string[nRows];
					string[] sName = new string[nRows];
					
					
					for(int k = 0; k < nRows; k++)
					{
						sID[k] = drArray[k]["ID"].ToString();
						sName[k] = drArray[k]["VariableName"].ToString();
					}

					scID.AddRange(sID);
					scName.AddRange(sName);

					break;
				}
			}
			
			
		}
		catch(Exception ex)
		{
			System.Console.WriteLine(ex.Message);
		}

		scVariableID = scID;
		scVariableName = scName;

		// This is the number of variables added to the collections.
		return scID.Count;
	}

	//**************************************************************************
	//sends a read request to the terminal and waits for the response
	private void ReadFromTerminal(string sVariableID, out string sValue)
	{
		m_sTxVariableID = sVariableID;
		string sCommand = "READ " + sVariableID;
		m_bWaitForResponse = true;

		if(sendStringCallback != null)
		{
			sendStringCallback(sCommand);
		}

		// Application.DoEvents lets the response handler run on this thread; the method returns
		// only after something clears m_bWaitForResponse.
		while(m_bWaitForResponse)
		{
			Application.DoEvents();
		}

		// The raw reply in m_sRxResponse is converted with the requested ID so it is formatted for
		// that variable.
		sValue = ConvertTerminalDataToString(sVariableID, m_sRxResponse);
	}

	//**************************************************************************
	//formats a local variable from the rung definition it belongs to
	private void FormatLocalVariable98(string sVariableID, int iRecNo, out string sValue)
	{
		sValue = "";

		try
		{
			// The ID needs at least six characters, or Substring throws and the error is logged
			// with sValue left "". For example, "ab05IP" gives type "IP", index "05" and rung ID
			// "ll0105".
			string sType = sVariableID.Substring(4, 2);
			string sIndex = sVariableID.Substring(2, 2);
			string sRungID = "ll01" + sIndex;
			string sRung;

			if(m_bConnectedToTerminal && sRungID.Substring(0, 2) != "98")
			{
				string sRead = "";
				ReadFromTerminal(sRungID, out sRead);
				sRung = sRead;
			}
			else
			{
				// A negative record index means the rung is unknown, so sValue stays "".
				int iRecord = GetVariableRecord(sRungID);
				if(iRecord < 0)
				{
					return;
				}
				sRung = m_dtFormType.Rows[iRecord]["DefaultValue"].ToString();
			}

			sRung = sRung.Trim();

			if(sRung.Length <= 0)
			{
				sValue = GetDefaultValue(sVariableID, 0);
				return;
			}

			// A rung without a space has no operands, so IP and OP give "NA" and other types give
			// "".
			int iSpace = sRung.IndexOf(" ");

			if(iSpace == -1)
			{
				switch(sType.ToUpper())
				{
					case "IP":
						sValue = "NA";
						break;
					case "OP":
						sValue = "NA";
						break;
					default:
						sValue = "";
						break;
				}
				return;
			}

			sRung = sRung.ToUpper();
			string sInstruction = sRung.Substring(0, iSpace);
			string sOperands = sRung.Substring(iSpace + 1, sRung.Length - (sInstruction.Length + 1));
			sOperands = sOperands.Trim();

			int iDI = sOperands.IndexOf("DI");
			int iRI = sOperands.IndexOf("RI");
			int iComma = sOperands.IndexOf(",");

			// Mapping needs two comma-separated operands, at least one of them a DI or RI
			// reference.
			if(iComma == -1 || (iDI == -1 && iRI == -1))
			{
				switch(sType.ToUpper())
				{
					case "IP":
						sValue = "NA";
						break;
					case "OP":
						sValue = "NA";
						break;
					default:
						sValue = "";
						break;
				}
				return;
			}

			string sFirst = sOperands.Substring(0, iComma);
			string sSecond = sOperands.Substring(iComma + 1, sOperands.Length - (sFirst.Length + 1));

			int iFirstDI = sFirst.IndexOf("DI");
			int iFirstRI = sFirst.IndexOf("RI");

			string sInput;
			string sOutput;

			// Whichever operand holds DI or RI is treated as the input, and the other as the
			// output.
			if(iFirstDI >= 0 || iFirstRI >= 0)
			{
				sInput = sFirst;
				sOutput = sSecond;
			}
			else
			{
				sInput = sSecond;
				sOutput = sFirst;
			}

			if(sInstruction != "RUNGMOV" && sInstruction != "RUNGMVNOT")
			{
				switch(sType.ToUpper())
				{
					case "IP":
						sValue = "NA";
						break;
					case "OP":
						sValue = "NA";
						break;
					default:
						sValue = "";
						break;
				}
				return;
			}

			// Operands are read as a two-character prefix, a two-digit slot and a two-digit bit,
			// so "DI0203" gives slot 2, bit 3.
			string sOutputSlot = sOutput.Substring(2, 2);
			string sOutputBit = sOutput.Substring(4, 2);
			string sOutputPrefix = sOutput.Substring(0, 2);
			string sInputSlot = sInput.Substring(2, 2);
			string sInputBit = sInput.Substring(4, 2);

			int iInputBit = Convert.ToInt32(sInputBit);
			int iInputSlot = Convert.ToInt32(sInputSlot);

			string sZero = "0";
			string sDot = ".";

			// iDI and iRI are taken from the input operand only.
			iDI = sInput.IndexOf("DI");
			iRI = sInput.IndexOf("RI");
			switch(sType.ToUpper())
			{
				// Inputs use bits up to 4: DI0203 gives "0.2.3", while RI0203 gives "2.0.3".
				case "IP":
					if(iDI >= 0 && iInputBit <= 4)
					{
						sValue = sZero + sDot + iInputSlot.ToString() + sDot + iInputBit.ToString();
					}
					else if(iRI >= 0 && iInputBit <= 4)
					{
						sValue = iInputSlot.ToString() + sDot + sZero + sDot + iInputBit.ToString();
					}
					else
					{
						sValue = "NA";
					}
					break;

				case "OP":
					// Outputs use bits above 4, shifted down by 4: DI0206 gives "0.2.2".
					if(iDI >= 0 && iInputBit > 4)
					{
						iInputBit -= 4;
						sValue = sZero + sDot + iInputSlot.ToString() + sDot + iInputBit.ToString();
					}
					else if(iRI >= 0 && iInputBit > 4)
					{
						iInputBit -= 4;
						sValue = iInputSlot.ToString() + sDot + sZero + sDot + iInputBit.ToString();
					}
					else
					{
						sValue = "NA";
					}
					break;

				// The sign shows whether the rung copies (RUNGMOV) or inverts (RUNGMVNOT).
				case "PY":
					if(sInstruction == "RUNGMOV")
					{
						sValue = "+";
					}
					else
					{
						sValue = "-";
					}
					break;

				case "AS":
				case "OA":
				{
					string sAllValues = GetAllValues(sVariableID);
					string sResult = sOutput;
					// If the output operand is not among the allowed values, the slot is replaced,
					// for example "DO0305" becomes "do[xx]05".
					if(sAllValues.IndexOf(sOutput) == -1)
					{
						sResult = sOutputPrefix + "[xx]" + sOutputBit;
					}
					sValue = sResult.ToLower();
					break;
				}

				case "SC":
				case "SE":
				{
					string sAllValues = GetAllValues(sVariableID);
					if(sAllValues.IndexOf(sOutput) == -1)
					{
						// For example, "DO0305" missing from the allowed values gives "3"; if it
						// is present, the value is "0".
						sValue = Convert.ToInt32(sOutputSlot).ToString();
					}
					else
					{
						sValue = "0";
					}
					break;
				}
			}
		}
		catch(Exception ex)
		{
			System.Console.WriteLine("IND780 FormatLocalVariable98 " + ex.Message);
		}
	}

	//**************************************************************************
	//splits a comma separated string into the collection
	private void FillArrayList(string sData, ref StringCollection arrayList)
	{
		if(sData == null)
		{
			return;
		}

		string sRest = sData;
		// A null input leaves the collection as it was; otherwise it is cleared first.
		arrayList.Clear();

		while(true)
		{
			int iComma = sRest.IndexOf(',');

			if(iComma == -1)
			{
				if(sRest.Length > 0)
				{
					arrayList.Add(sRest);
				}
				return;
			}

			// Empty items between commas are kept, but a trailing comma adds nothing, so "a,,b,"
			// yields "a", "" and "b".
			string sItem = sRest.Substring(0, iComma);
			sRest = sRest.Remove(0, iComma + 1);
			arrayList.Add(sItem);
		}
	}
}
}
