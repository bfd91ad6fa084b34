/*
 * Carries out the named functions that InvokeFunction looks up by lowercase name: restoring
 * configuration variables to defaults from the encrypted reset file, checking user and
 * communication entries, keeping the calibration, tare and target tables, and starting an external
 * editor. Variables are read with GetCurrentValue and GetDefaultValue and written with
 * SetVariable. Progress and errors go back through productTalkHandler, either as message codes or
 * as control updates built by SetControlValue and its siblings. Row edits act on whichever table
 * m_nLoadedTable names, so a table must be loaded or reset, which sets that field, before
 * AddNewRecord or DeleteTableRow change it.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Diagnostics;
using InsiteSecurity;

namespace Blade
{
	public partial class TableValueStore
	{
		/// <summary>
		/// Fills m_byAvailableScales with the numbers of the scales whose enable variable is not
		/// "N", followed by a 0 terminator. Enable ids are "CS" plus the two-digit scale number
		/// plus "01", so scale 12 reads "CS1201". For example, with three groups where scale 2
		/// reads "N", the array becomes [1, 3, 0, 0]. The extra slot in the array keeps room for
		/// the terminator even when every scale is enabled. If GetGroupInfo fails, the method
		/// returns and the old array stays.
		/// </summary>
		public void GetAvailableScales()
		{

			string sBase = "CS";
			string sUnitType = "01";

			int nGroupCount = 0;
			string sGroupId;
			string sValue;
			string sId;

			string sType = null;
			string sDesc = null;
			int nInstance = 0;

			sType = sBase;
			if ( !GetGroupInfo (sType, out sDesc, out nGroupCount, out sGroupId, out nInstance) ) 
				return;

			// Sized one past the group count so that the terminator written after the loop always
			// fits.
			m_byAvailableScales = new byte [ nGroupCount + 1];

			int j = 0;			
			for(int i = 1; i <= nGroupCount; i++)
			{
				sId = sBase;
				if ( i < 10 )
					sId = sId + "0" + i.ToString() + sUnitType;
				else
					sId = sId + i.ToString() + sUnitType;

				// Get the variables
				sValue = GetCurrentValue(sId, true);
				if ( sValue.ToUpper() == "N" ) continue;

				m_byAvailableScales [j++] = (byte) i;
				
			}
			m_byAvailableScales [j] = 0;
			
		}

		/// <summary>
		/// Restores one scale's variables to their defaults, using the "Scale" group of the reset
		/// file.
		/// </summary>
		public  bool	ResetScale (int nScalePos)
		{

			try
			{
				DataSet dsParent = new DataSet();
				SecurityUtils.DecryptFile(dsParent, m_sResetXMLFile);

				DataTable dtGroup = dsParent.Tables["Group"];
				DataTable dtVarGroup = dsParent.Tables["VarGroup"];
				DataTable dtVar = dsParent.Tables["Variable"];
		
				string sFilter = "Name = 'Scale'";
				DataRow[] drGroup = dtGroup.Select(sFilter);
				// A reset file without a Scale group, or without var groups under it, counts as
				// nothing to reset. That is a success, not a failure.
				if ( drGroup == null || drGroup.Length <= 0 )
				{
					return true;
				}

				sFilter = "Group_Id = " + drGroup[0]["Group_Id"];
				drGroup = dtVarGroup.Select(sFilter);
				if ( drGroup == null || drGroup.Length <= 0 )
				{
					return true;
				}
	
				// need to update Specified scale data only
				string sInstance;
				string sVarId;
				string sVarValue;
				// Zero-padded to two digits, so position 3 becomes "03". This matches the instance
				// part of the variable ids.
				string sPos = nScalePos.ToString("D2");
				int nVarInst;
				DataRow[] drVar;
				for ( int i = 0; i < drGroup.Length; i++)
				{
					sInstance = drGroup[i]["Instance"].ToString();
					// "NA" and "0" both leave nVarInst at 0, and the variable id is then used
					// without substitution. Any other non-numeric text makes Convert throw, which
					// the catch turns into false.
					if ( sInstance == "NA" )
						nVarInst = 0;
					else
						nVarInst = Convert.ToInt32(sInstance);

					sFilter = "VarGroup_Id = " + drGroup[i]["VarGroup_Id"];
					drVar = dtVar.Select(sFilter);
					if ( drVar == null || drVar.Length <= 0 )
					{
						continue;
					}

					for ( int j = 0; j < drVar.Length; j++ )
					{
						sVarId = drVar[j]["Variable_Text"].ToString();
						if ( nVarInst != 0 )
						{
							// need to update instance no with scale position
							sVarId = sVarId.Replace (m_sReplaceVariable, sPos);
						}

						sVarValue = GetDefaultValue (sVarId, 0);
						// Stops at the first variable that cannot be set. Variables written before
						// that point keep their default values.
						if ( !SetVariable (sVarId, sVarValue) ) return false;
					}
				}				
			}
			catch ( Exception ex )
			{
				Console.WriteLine ("IND780  ResetScale(int nScalePos) " + ex.Message );
				return false;
			}
			return true;

		}

		/// <summary>
		/// Restores every variable of the named group in the reset file to its default value.
		/// Instanced var groups are expanded to all of their instances.
		/// </summary>
		private bool ResetNode(string sNode)
		{
			try
			{
				DataSet dsParent = new DataSet();
				SecurityUtils.DecryptFile(dsParent, m_sResetXMLFile);

				DataTable dtGroup = dsParent.Tables["Group"];
				DataTable dtVarGroup = dsParent.Tables["VarGroup"];
				DataTable dtVar = dsParent.Tables["Variable"];
		
				// sNode is placed between quotes in the filter. Callers pass fixed group names or
				// MAINT_TABLE.
				string sFilter = "Name = '" + sNode + "'";
				DataRow[] drGroup = dtGroup.Select(sFilter);
				if ( drGroup == null || drGroup.Length <= 0 )
				{
					return true;
				}

				sFilter = "Group_Id = " + drGroup[0]["Group_Id"];
				drGroup = dtVarGroup.Select(sFilter);
				if ( drGroup == null || drGroup.Length <= 0 )
				{
					return true;
				}
	
				string sInstance;
				string sVarId;
				string sPos;
				string sVarValue;
				int nVarInst;
				int nCount;
				DataRow[] drVar;
				for ( int i = 0; i < drGroup.Length; i++)
				{
					sInstance = drGroup[i]["Instance"].ToString();
					if ( sInstance == "NA" )
						nVarInst = 0;
					else
						nVarInst = Convert.ToInt32(sInstance);

					sFilter = "VarGroup_Id = " + drGroup[i]["VarGroup_Id"];
					drVar = dtVar.Select(sFilter);
					if ( drVar == null || drVar.Length <= 0 )
					{
						continue;
					}

					for ( int j = 0; j < drVar.Length; j++ )
					{
						sVarId = drVar[j]["Variable_Text"].ToString();
						if ( nVarInst == 0 )
						{
							sVarValue = GetDefaultValue (sVarId, 0);
							if ( !SetVariable (sVarId, sVarValue) ) return false;
						}
						else
						{
							// need to update instance no with scale position
							for ( nCount = 1; nCount <= nVarInst; nCount++)
							{
								sPos = nCount.ToString("D2");
								string sTemp = sVarId.Replace (m_sReplaceVariable, sPos);
								sVarValue = GetDefaultValue (sTemp, 0);
								if ( !SetVariable (sTemp, sVarValue) ) return false;
							}
						}
					}
				}				
			}
			catch ( Exception ex )
			{
				Console.WriteLine ("IND780 ResetNode " + ex.Message );
				return false;
			}
			return true;
		}


		/// <summary>
		/// The Reset wrappers share one pattern. They set the "Continue" control to "1779" and hide
		/// btnOk before the reset runs. Afterwards they set "Continue" to one code on success and
		/// to another on failure. An exception counts as a failure.
		/// </summary>
		public bool ResetApplication()
		{
			bool bResult = true;
			SetControlValue("Continue", "1779");
			SetControlVisible("btnOk", false);
			try
			{

				bResult = ResetNode("Application");
			}
			catch( Exception ex )
			{
				Console.WriteLine("IND780  ResetApplication " + ex.Message);
				bResult = false;
			}
			if ( !bResult )
			{
				SetControlValue("Continue", "1742");
			}
			else
			{
				SetControlValue("Continue", "1741");
			}
			return bResult;
		}

		public bool ResetTerminal()
		{
			bool bResult = true;
			SetControlValue("Continue", "1779");
			SetControlVisible("btnOk", false);
			try
			{
				bResult = ResetNode("Terminal");
			}
			catch( Exception ex )
			{
				Console.WriteLine("IND780  ResetTerminal " + ex.Message);
				bResult = false;
			}
			if ( !bResult )
			{
				SetControlValue("Continue", "1745");
			}
			else
			{
				SetControlValue("Continue",  "1744");
			}
			return bResult;
		}
		public bool ResetCommunication()
		{
			bool bResult = true;
			SetControlValue("Continue", "1779");
			SetControlVisible("btnOk", false);
			try
			{
				bResult = ResetNode("Communication");
			}
			catch( Exception ex )
			{
				Console.WriteLine("IND780  ResetCommunication " + ex.Message);
				bResult = false;
			}
			if ( !bResult )
			{
				SetControlValue("Continue", "1748");
			}
			else
			{
				SetControlValue("Continue", "1747");
			}
			return bResult;
		}

		public bool ResetMaintenance()
		{
			bool bResult = true;
			SetControlValue("Continue", "1779");
			SetControlVisible("btnOk", false);
			try
			{
				bResult = ResetNode(MAINT_TABLE);
			}
			catch( Exception ex )
			{
				Console.WriteLine("IND780  ResetMaintenance " + ex.Message);
				bResult = false;
			}
			if ( !bResult )
			{
				SetControlValue("Continue", "1751");
			}
			else
			{
				SetControlValue("Continue", "1750");
			}
			return bResult;
		}

		/// <summary>
		/// Resets scales 1 to 5, then the Application, Terminal, Communication and maintenance
		/// groups, in that order. The first step that fails sets "1754" and returns at once, so the
		/// later groups are skipped. Values already restored stay written.
		/// </summary>
		public bool ResetAll()
		{
			bool bResult = true;
			SetControlValue("Continue",  "1779");
			SetControlVisible("btnOk", false);
			try
			{
				for ( int i = 1; i <= 5; i++)
				{
					bResult = ResetScale(i);
					if ( !bResult )
					{
						SetControlValue("Continue",  "1754");
						return false;
					}
				}
				bResult = ResetNode("Application");
				if ( !bResult )
				{
					SetControlValue("Continue",  "1754");
					return false;
				}
	
				bResult = ResetNode("Terminal");
				if ( !bResult )
				{
					SetControlValue("Continue",  "1754");
					return false;
				}
				bResult = ResetNode("Communication");
				if ( !bResult )
				{
					SetControlValue("Continue",  "1754");
					return false;
				}
				bResult = ResetNode(MAINT_TABLE);
				if ( !bResult )
				{
					SetControlValue("Continue",   "1754");
					return false;
				}
			}
			catch(Exception ex )
			{				
				Console.WriteLine("IND780  ResetAll " + ex.Message);
				bResult = false;
			}
			if ( !bResult )
			{
				SetControlValue("Continue", "1754");
			}
			else
			{
				SetControlValue("Continue", "1753");
			}
			return bResult;
		}

		/// <summary>
		/// Each control command is a comma-joined "verb,control,value" string sent with code 13.
		/// For example, SetControlValue("Continue", "1779") sends "VALUE,Continue,1779".
		/// </summary>
		private void SetControlValue(string sControl, string sValue)
		{
			string sData = "VALUE" + "," + sControl + "," + sValue;
			productTalkHandler(13, sData);
		}
		private void SetControlEnable(string sControl, bool bEnable)
		{
			// bool.ToString yields "True" or "False" in the message.
			string sData = "ENABLE" + "," + sControl + "," + bEnable.ToString();
			productTalkHandler(13, sData);
		}

		private void SetControlVisible(string sControl, bool bVisible)
		{
			string sData = "VISIBLE" + "," + sControl + "," + bVisible.ToString();
			productTalkHandler(13, sData);
		}

		// Administer user information
		// Return user info verification

		private	bool VerifyUserInfo(StringCollection strCol1)
		{

			// If user info is not available, return true (no user verification)
			if ( strCol1.Count < 1 )
				return true;

			string sRole = strCol1[0];
			string sUser = strCol1[1];
			string sPWD1 = strCol1[2];
			string sPWD2 = strCol1[3];
			string sAccess = strCol1[4];

			int nRole = Convert.ToInt32 (sRole);
			if ( nRole == 1 )
			{
				if ( String.Compare (sUser, "Admin", true ) != 0 )
				{
					productTalkHandler(2, "1781");
					return false;
				}
				if ( String.Compare (sAccess, "4", true ) != 0 )
				{
					productTalkHandler(2, "1800");
					return false;
				}	
			}

			if ( sUser.Trim().Length < 1 )
			{
				productTalkHandler(2, "1782");
				return false;
			}

			if ( String.Compare (sPWD1, sPWD2, false ) != 0 )
			{
				productTalkHandler(1, "1780");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Uses the same five-entry layout as VerifyUserInfo, but checks only for a non-blank user
		/// name and matching passwords.
		/// </summary>
		private	bool VerifyFTPUserInfo(StringCollection strCol1)
		{
			// If user info is not available, return true (no user verification)
			if ( strCol1.Count < 1 )
				return true;

			string sProtocol = strCol1[0];
			string sUser = strCol1[1];
			string sPWD1 = strCol1[2];
			string sPWD2 = strCol1[3];
			string sAccess = strCol1[4];
	
			if ( sUser.Trim().Length < 1  )
			{
				productTalkHandler(2, "1782");
				return false;
			}

			if ( String.Compare (sPWD1, sPWD2, false ) != 0 )
			{
				productTalkHandler(1, "1780");
				return false;
			}
			return true;
		}


		/// <summary>
		/// sCol[0] is the connection number text, used exactly as given, and sCol[1] is a variable
		/// id that may end in ":instance". If sCol[0] is "03", for example, DC0301, DC0302 and
		/// DC0304 are set to "0".
		/// </summary>
		public void ClearCommValues(StringCollection sCol)
		{
			string sValue = sCol[0];
			
			SetIndexedVariable (sCol[1], "0" );
			string sId;
			sId = "DC" + sValue + "01";
			SetVariable (sId, "0");
			sId = "DC" + sValue + "02";
			SetVariable (sId, "0");
			sId = "DC" + sValue + "04";
			SetVariable (sId, "0");
			// The connection type the form shows: 0 is Disabled.
			SetVariable ("99DC" + sValue, "0");
		}

		/// <summary>
		/// Splits an id such as "ab0101:2" into the id "ab0101" and the instance 2, and sets that
		/// instance. Without a colon, the plain variable is set. A non-numeric instance throws and
		/// is logged, so nothing is written.
		/// </summary>
		private void SetIndexedVariable (string sVariableId, string sValue)
		{
			try
			{
				string sVarId;
				string sInstance;
				int nIndex = sVariableId.IndexOf(":");
				if ( nIndex >= 0 )
				{
					sVarId = sVariableId.Substring(0, nIndex);
					// The length is what follows the colon: total length minus the id length minus
					// one for the colon itself.
					sInstance = sVariableId.Substring(nIndex + 1, sVariableId.Length - sVarId.Length - 1);
					int nInstance = Convert.ToInt32(sInstance);
					SetVariable (sVarId, nInstance, sValue );
				}
				else
				{
					SetVariable ( sVariableId, sValue );
				}
			}
			catch( System.Exception ex )
			{
				Console.WriteLine ("IND780 SetIndexedVariable " + ex.Message );
			}
		}

		/// <summary>
		/// Rebuilds the cal-free table as one labeled row that holds the rated cell output,
		/// followed by blank rows. The table then has m_nCalFreeCount rows in total. With a count
		/// of 5, for example, the result is 1 filled row and 4 blank rows.
		/// </summary>
		private void UpdateCalFreeTable (DataTable dTable, string sValue)
		{

			dTable.Clear();

			DataRow dRow = dTable.NewRow();
			dRow[CALFREE_SERIAL] = "Rated Cell Output";
			dRow[CALFREE_OUTPUT] = sValue;
			dTable.Rows.Add(dRow);
			for ( int i = 1; i < m_nCalFreeCount; i++)
			{
				dRow = dTable.NewRow();
				dTable.Rows.Add(dRow);
			}
		}

		/// <summary>
		/// Only scales 1 to 4 have cal-free tables. Any other number does nothing.
		/// </summary>
		private void UpdateCalFreeTable (int nScaleId, string sValue)
		{

			int nScale = nScaleId;
			switch ( nScale )
			{
			case 1:
				UpdateCalFreeTable ( m_dtCalFree1, sValue );				
				break;
			case 2:
				UpdateCalFreeTable ( m_dtCalFree2, sValue );				
				break;
			case 3:
				UpdateCalFreeTable ( m_dtCalFree3, sValue );				
				break;
			case 4:
				UpdateCalFreeTable ( m_dtCalFree4, sValue );				
				break;
			}
		
		}

		/// <summary>
		/// Averages the non-zero output entries of the table and writes the average, with three
		/// decimals, to two ids ending in "44". For scale 3 these are "ce0344" and "99ce0344". For
		/// example, outputs "2.0", "" and "3.0" give 5 / 2 = 2.5, written as "2.500". A null table
		/// writes nothing.
		/// </summary>
		private void UpdateRatedCellOutput(System.Data.DataTable dTable, int nScale)
		{

			int nCount = 0;
			double dValue;
			double nTotal = 0;
			if ( dTable != null )
			{
				// Find Rated Cell Output
				string sValue;
				for ( int i = 0; i < dTable.Rows.Count; i++ )
				{
					sValue = dTable.Rows[i][CALFREE_OUTPUT].ToString();
					if ( sValue.Length <= 0 || sValue == "0" )
					{
						continue;
					}
					dValue = Convert.ToDouble(sValue);
					if ( dValue == 0 ) continue;

					nCount++;
					nTotal = nTotal + dValue;

				}
				double dAve = 0;
				// Guards against dividing by a zero count. When no entry counts, or the total is
				// not positive, "0.000" is written.
				if ( nTotal > 0 )
				{
					dAve = nTotal / nCount;
				}
				string sAve = dAve.ToString("F3");
				// Appending the integer 44 gives the same text as the string "44" used below.
				string sId = "ce" + nScale.ToString("D2") + 44 ;
				SetVariable (sId, sAve );

				sId = "99" + "ce" + nScale.ToString("D2") + "44";
				SetVariable (sId, sAve );
			}
			
		}
		/// <summary>
		/// sCol[0] picks the scale, 1 to 4. Non-numeric text, or an output that cannot be parsed,
		/// is caught and logged here.
		/// </summary>
		private void UpdateRatedCellOutput(StringCollection sCol)
		{
			try
			{
				int nScale = Convert.ToInt32(sCol[0]);
				switch ( nScale )
				{
				case 1:
					UpdateRatedCellOutput (m_dtCalFree1, 1 );				
					break;
				case 2:
					UpdateRatedCellOutput (m_dtCalFree2, 2 );				
					break;
				case 3:
					UpdateRatedCellOutput (m_dtCalFree3, 3 );				
					break;
				case 4:
					UpdateRatedCellOutput (m_dtCalFree4, 4 );				
					break;
				}
		
			}
			catch ( System.Exception ex )
			{
				Console.WriteLine ("IND780 UpdateRatedCellOutput" + ex.Message );
			}
		}

		/// <summary>
		/// Checks whether connection sCol[0] (1 to 20) may keep its Connect# value, given the host
		/// types of every other connection that shares the same value. Types "10" and "8" may share
		/// with no other connection, and no connection may share with them (message 1848). Types
		/// "0", "5" and "7" may not share with each other (1849). Types "9", "11" and "6" always
		/// pass the last rule. Any other type may share only with types 0, 5, 7, 9, 11 or 6 (1850).
		/// </summary>
		private bool ValidateCommConnections(StringCollection sCol)
		{
			if ( sCol == null || sCol.Count != 1 )
			{
				Console.WriteLine ("IND780 ValidateCommConnections Invalid count" );
				return false;
			}
			int nValues = 20;
			int nCount;
			int nCurrent = System.Convert.ToInt32(sCol[0]);
			if ( nCurrent < 1 || nCurrent > 20 ) return false;

			string sId = "dc" + nCurrent.ToString("D2") + "07";
			sId = "99dc" + nCurrent.ToString ("D2");

			// Get current Connect# value
			string sConnect;
			string sHostType;

			StringCollection sColConnect = new StringCollection();
			StringCollection sColHostType = new StringCollection();

			// Reads all 20 connections up front, so that list index n-1 holds connection n.
			for ( nCount = 1; nCount <= nValues; nCount++)
			{
				sId = "dc" + nCount.ToString("D2") + "07";
				sColConnect.Add(GetCurrentValue (sId, 0));
				sId = "99dc" + nCount.ToString ("D2");
				sColHostType.Add(GetCurrentValue (sId, true));
			}
			sConnect = sColConnect[nCurrent - 1];
			// A Connect# of "0" shares nothing, so it is always accepted.
			if ( sConnect == "0" ) 
			{				
				return true;
			}
			sHostType = sColHostType[nCurrent - 1];
			// Check against all Connect#
			if ( sHostType == "10" || sHostType == "8" )
			{
				// A type "10" or "8" reaches the later rules only when no other connection shares
				// its value, so those rules cannot fail for it.
				for ( nCount = 1; nCount <= 20; nCount++ )
				{
					if ( nCount == nCurrent ) continue;
					if ( sConnect == sColConnect[nCount - 1]  )
					{
						productTalkHandler(1, "1848");
						return false;
					}
				}
			}
			else
			{
				for ( nCount = 1; nCount <= 20; nCount++ )
				{
					if ( nCount == nCurrent ) continue;
					if ( sConnect == sColConnect[nCount - 1]  )
					{
						if ( sColHostType [nCount - 1] == "10" || sColHostType [nCount - 1] == "8" )
						{
							productTalkHandler(1, "1848");
							return false;
						}
					}
				}
			}
			// For example, if connections 3 and 7 both have Connect# "2" and types "5" and "0",
			// checking 3 fails with 1849.
			if ( sHostType == "0" || sHostType=="5" || sHostType == "7" )
			{
				for ( nCount = 1; nCount <= 20; nCount++ )
				{
					if ( nCount == nCurrent ) continue;
					if ( sConnect == sColConnect[nCount - 1]  )
					{
						if ( sColHostType [nCount - 1] == "0" || 
							sColHostType [nCount - 1] == "5" || 
							sColHostType [nCount - 1] == "7" )
						{
							productTalkHandler(1, "1849");
							return false;
						}
					}
				}
			}
			else
			{
				if ( sHostType == "9" || sHostType == "11" || sHostType == "6" )
				{
					return true;
				}
				for ( nCount = 1; nCount <= 20; nCount++ )
				{
					if ( nCount == nCurrent ) continue;
					if ( sConnect == sColConnect[nCount - 1]  )
					{
						if ( sColHostType [nCount - 1] != "0" &&
							sColHostType [nCount - 1] != "5" &&
							sColHostType [nCount - 1] != "7" )
						{
							// A partner of type "9", "11" or "6" may share the connection; the
							// later entries are still checked.
							if ( sColHostType [nCount - 1] == "9" || 
									sColHostType [nCount - 1] == "11" || 									
									sColHostType [nCount - 1] == "6" )
							{
								continue;
							}
							productTalkHandler(1, "1850");
							return false;
						}
					}
				}
			}
			return true;

		}
		

		/// <summary>
		/// The name table is built once and stored in HashtableRegistry.FunctionCases for later
		/// calls. Names are lowercased before lookup, so matching ignores case. Unknown names are
		/// logged and return true. Functions that return nothing fall through to return true.
		/// </summary>
		public bool InvokeFunction(string sFunc, StringCollection sCol)
		{
			if(HashtableRegistry.FunctionCases==null)
			{
				Hashtable funcHash = new Hashtable(46,0.5F);
				funcHash.Add("loaddefaultsoftkeys", 0);
				funcHash.Add("validatecommconnections", 1);
				funcHash.Add("updateratedcelloutput", 2);
				funcHash.Add("clearcommvalues", 3);
				funcHash.Add("clearvalues", 4);
				funcHash.Add("verifyuserinfo", 5);
				funcHash.Add("verifyftpuserinfo", 6);

				funcHash.Add("resetapplication", 7);
				funcHash.Add("resetterminal", 8);
				funcHash.Add("resetcommunication", 9);
				funcHash.Add("resetmaintenance", 10);
				funcHash.Add("resetscale", 11);
				funcHash.Add("invoketemplateeditor", 12);
				funcHash.Add("resetall", 13);
				funcHash.Add("addnewrecord", 14);
				funcHash.Add("deletetablerow", 15);

				funcHash.Add("resettaretable", 16);
				funcHash.Add("resetchangelog", 17);
				funcHash.Add("reseterrorlog", 18);
				funcHash.Add("resetmaintenancelog", 19);
				funcHash.Add("resettargettable", 20);
				funcHash.Add("calculateandupdateminweigh", 21);

				HashtableRegistry.FunctionCases = funcHash;
			}

			string sFunction = sFunc.ToLower();
			object oFuncIndex = HashtableRegistry.FunctionCases[sFunction];
			if ( oFuncIndex == null )
			{
				Console.WriteLine("IND780 InvokeFunction Specified Function not found");
				return true;
			}
			switch( (int)oFuncIndex )
			{
				case 0:
					LoadDefaultSoftKeys();
					break;
				case 1:
					return ValidateCommConnections (sCol);
				case 2:
					UpdateRatedCellOutput(sCol);
					break;
				case 3:
					ClearCommValues(sCol);
					break;
				case 4:
					if ( sCol == null )
					{
						return true;
					}						
					return ClearValues(sCol);
				case 5:
					return VerifyUserInfo (sCol);
				case 6:
					return VerifyFTPUserInfo (sCol);

				case 7:
					return ResetApplication();
				case 8:
					return ResetTerminal();
				case 9:
					return ResetCommunication();
				case 10:
					ResetMaintenance();
					break;
				case 11:
					// Expects exactly one entry, the scale position. An empty entry sends 1736.
					// Text that is not numeric makes Convert throw here, outside any catch in this
					// method.
					if ( sCol == null || sCol.Count != 1 ) return false;
					string sScalePos = sCol[0];
					if ( sScalePos.Length <= 0 )
					{
						// invalid scale position
						productTalkHandler(1, "1736");
						return false;
					}
					SetControlValue("Continue", "1779");
					SetControlVisible("btnOk", false);
					bool bResult = ResetScale(System.Convert.ToInt32( sCol[0] ) );
					if ( !bResult )
					{
						SetControlValue("Continue", "1751");
					}
					else
					{
						SetControlValue("Continue", "1750");
					}
					return bResult;
				case 12:
					// The template editor needs the program name and two argument parts.
					if ( sCol == null || sCol.Count != 3 ) return false;
					return InvokeTemplateEditor (sCol);
				case 13:
					return ResetAll();
				case 14:
					return AddNewRecord (sCol);
				case 15:
					DeleteTableRow (sCol);
					break;
				case 16:
					ResetTareTable ();
					break;
				case 17:
					ResetChangeLog ();
					break;
				case 18:
					ResetErrorLog ();
					break;
				case 19:
					ResetMaintenanceLog ();
					break;
				case 20:
					ResetTargetTable ();
					break;

				case 21:
					CalculateAndUpdateMinWeigh (sCol );
					break;

				default:
					Console.WriteLine("IND780 InvokeFunction Specified Function not found");
					break;
			}
			return true;
		}

		/// <summary>
		/// Expects scale position, weight, factor and value, in that order. The weight text is
		/// split by GetWeightAndUnit, and only its number is used. The result is weight / (factor *
		/// value). For example, 10 / (2 * 0.5) gives "10". It is written to "wk" + position + "19",
		/// both as a variable and on the control. A zero factor or value makes double division give
		/// Infinity or NaN rather than throw. Parse errors are swallowed, and nothing is written.
		/// </summary>
		public void CalculateAndUpdateMinWeigh (StringCollection sCol)
		{
			if ( sCol == null || sCol.Count != 4 ) return ;
			try
			{
				string sScalePos = sCol[0];
				string sWeight = sCol[1];
				string sWeightValue;
				string sWeightUnit;
				GetWeightAndUnit ( sWeight, out sWeightValue, out sWeightUnit );
				sWeight = sWeightValue;
				string sWFactor = sCol[2];
				string sMWV = sCol[3];
				double dWeight = System.Convert.ToDouble(sWeight);
				double dFactor = System.Convert.ToDouble(sWFactor);
				double dMWV = System.Convert.ToDouble(sMWV);
				double dResult = dWeight / ( dFactor * dMWV );
				string sResult = dResult.ToString();
				string sId = "wk" + sScalePos + "19";
				SetVariable (sId, sResult );
				SetControlValue (sId, sResult);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Each table reset asks for confirmation first. It then empties the table, marks it as the
		/// loaded table so that UpdateTable sends the right one, and sends the table. Answering No
		/// leaves everything unchanged.
		/// </summary>
		public void ResetTareTable ()
		{
			CreateTareTableList();
			if ( m_dtTareTable != null )
			{
				string sMsg = "Do you want to reset Tare Table?";
				if ( System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show (sMsg, "Insite",  System.Windows.Forms.MessageBoxButtons.YesNo,  System.Windows.Forms.MessageBoxIcon.Question ))
				{
					m_dtTareTable.Rows.Clear();
					m_nLoadedTable = EXCALTABLES.TABLE_TARETABLE;
					UpdateTable ("");
				}
			}
		}
		public void ResetChangeLog()
		{
			CreateChangeTableList();
			if ( m_dtChangeTable != null )
			{
				string sMsg = "Do you want to reset Change Log?";
				if ( System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show (sMsg, "Insite",  System.Windows.Forms.MessageBoxButtons.YesNo,  System.Windows.Forms.MessageBoxIcon.Question ))
				{
					m_dtChangeTable.Rows.Clear();
					m_nLoadedTable = EXCALTABLES.TABLE_CHANGE;
					// UpdateTable sends the log file of the working folder, which the download
					// deleted after reading: the emptied log is written there first.
					System.IO.File.WriteAllText(WorkingDir + "\\Change.csv", "");
					UpdateTable ("");
				}
			}
		}

		public void ResetErrorLog ()
		{
			CreateErrorTableList();
			if ( m_dtErrorTable != null )
			{
				string sMsg = "Do you want to reset Error Log?";
				if ( System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show (sMsg, "Insite",  System.Windows.Forms.MessageBoxButtons.YesNo,  System.Windows.Forms.MessageBoxIcon.Question ))
				{
					m_dtErrorTable.Rows.Clear();
					m_nLoadedTable = EXCALTABLES.TABLE_ERROR;
					System.IO.File.WriteAllText(WorkingDir + "\\Error.csv", "");
					UpdateTable ("");
				}
			}
		}

		public void ResetMaintenanceLog ()
		{
			CreateMaintenanceTableList();
			if ( m_dtMaintenanceTable != null )
			{
				string sMsg = "Do you want to reset Maintenance Log?";
				if ( System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show (sMsg, "Insite",  System.Windows.Forms.MessageBoxButtons.YesNo,  System.Windows.Forms.MessageBoxIcon.Question ))
				{
					m_dtMaintenanceTable.Rows.Clear();
					m_nLoadedTable = EXCALTABLES.TABLE_MAINTENANCE;
					System.IO.File.WriteAllText(WorkingDir + "\\Maintenance.csv", "");
					UpdateTable ("");
				}
			}
		}

		public void ResetTargetTable ()
		{
			CreateTargetTableList();
			if ( m_dtTargetTable != null )
			{
				string sMsg = "Do you want to reset Target Table?";
				if ( System.Windows.Forms.DialogResult.Yes == System.Windows.Forms.MessageBox.Show (sMsg, "Insite",  System.Windows.Forms.MessageBoxButtons.YesNo,  System.Windows.Forms.MessageBoxIcon.Question ))
				{
					m_dtTargetTable.Rows.Clear();
					m_nLoadedTable = EXCALTABLES.TABLE_TARGETTABLE;
					UpdateTable ("");
				}
			}
		}

		/// <summary>
		/// Deletes the row at the given index from the loaded tare, target or discrete input/output
		/// table. Any other loaded table is ignored. An index that is out of range or not numeric
		/// is caught and logged. DataRow.Delete removes a newly added row outright and marks any
		/// other row as deleted.
		/// </summary>
		private void DeleteTableRow(StringCollection strParams)
		{
			try
			{
				if ( strParams == null || strParams.Count != 1 ) return;
				int nPos = Convert.ToInt32(strParams[0]);
				switch ( m_nLoadedTable)
				{
					case EXCALTABLES.TABLE_TARETABLE:
						if ( m_dtTareTable != null )
						{
							m_dtTareTable.Rows[nPos].Delete();
						}
						break;
					case EXCALTABLES.TABLE_TARGETTABLE:
						if ( m_dtTargetTable != null )
						{
							m_dtTargetTable.Rows[nPos].Delete();
						}
						break;
					case EXCALTABLES.TABLE_DISCRETE_INPUT:
						if ( m_dtDIOInputTable != null )
						{
							m_dtDIOInputTable.Rows[nPos].Delete();
						}
						break;
					case EXCALTABLES.TABLE_DISCRETE_OUTPUT:
						if ( m_dtDIOOutputTable != null )
						{
							m_dtDIOOutputTable.Rows[nPos].Delete();
						}
						break;
				}
			}
			catch( Exception ex)
			{       
				Console.WriteLine (" IND310 DeleteTableRow " + ex.Message );
			}
		}

		/// <summary>
		/// Adds a cal test row with test load, tolerance and prompt, numbered with the next step. A
		/// table with 3 rows, for example, gets step "4". An empty table gets step 1.
		/// </summary>
		private bool AddNewCalTestRecord (DataTable dTable, StringCollection strParams)
		{
			if ( dTable == null || strParams == null || strParams.Count != 3 ) return false;
			DataRow dRow = dTable.NewRow();
			dRow[CALTEST_TESTLOAD] = strParams[0];
			dRow[CALTEST_TOLERANCE] = strParams[1];
			dRow[CALTEST_PROMPT] = strParams[2];
			int nCount = 0;
			if ( dTable.Rows != null &&  dTable.Rows.Count > 0 )
			{
				nCount = dTable.Rows.Count + 1;
			}
			else
			{
				nCount = 1;
			}
			dRow[CALTEST_STEP] = nCount.ToString();
			dTable.Rows.Add(dRow);
			return true;

		}
		/// <summary>
		/// Adds a row to the loaded table from strParams. Tare rows need 6 entries: ID, tare
		/// weight, units, description, N and total weight. Target rows need 8: ID, description,
		/// target, units, spill, plus tolerance, minus tolerance and fine. Other loaded tables
		/// return true without adding anything. The new row is added only after every check passes.
		/// </summary>
		private bool AddNewRecord(StringCollection strParams)
		{
			try
			{
				switch ( m_nLoadedTable )
				{
					case EXCALTABLES.TABLE_CALTEST1:
						return AddNewCalTestRecord (m_dtCalTest1, strParams );

					case EXCALTABLES.TABLE_CALTEST2:
						return AddNewCalTestRecord (m_dtCalTest2, strParams );

					case EXCALTABLES.TABLE_CALTEST3:
						return AddNewCalTestRecord (m_dtCalTest3, strParams );

					case EXCALTABLES.TABLE_CALTEST4:
						return AddNewCalTestRecord (m_dtCalTest4, strParams );

					case EXCALTABLES.TABLE_TARETABLE:
						if ( m_dtTareTable == null || strParams.Count != 6 ) 
						{
							Console.WriteLine ("\tIND780 AddNewRecord Count mismatch ");
							return false;
						}						
						DataRow dRow = m_dtTareTable.NewRow();
						if ( strParams[0].Length <= 0 )
						{
							// need to enter tare ID
							productTalkHandler(1, "1827");
							return false;
						}
						if ( strParams[1].Length <= 0 )
						{
							// need to enter tare value
							productTalkHandler(1, "1828");
							return false;
						}

						// Make Tare ID unique
						string sFilter = "ID = '" + strParams[0].Replace("'", "''") + "'";
						DataRow [] drDup = m_dtTareTable.Select(sFilter);
						if ( drDup != null && drDup.Length >= 1 )
						{
							productTalkHandler(1, "1829");
							return false;

						}
						try
						{
							dRow["ID"] = strParams[0];
							dRow[TARE_TAREWT] = strParams[1];
							dRow["Units"] = strParams[2];
							dRow["Description"] = strParams[3];
							dRow["N"] = strParams[4];
							dRow[TARE_TOTALWT] = strParams[5];
							m_dtTareTable.Rows.Add(dRow);
						}
						catch ( Exception ex )
						{
							Console.WriteLine ("IND780 Addnewrecord " + ex.Message );
							productTalkHandler(1, "1852");
							return false;
						}
						break;

					case EXCALTABLES.TABLE_TARGETTABLE:
						if ( m_dtTargetTable == null || strParams.Count != 8 ) 
						{
							Console.WriteLine ("\tIND780 AddNewRecord Count mismatch ");
							return false;
						}						
						DataRow dRow2 = m_dtTargetTable.NewRow();
						if ( strParams[0].Length <= 0 )
						{
							// need to enter target ID
							productTalkHandler(1, "1827");
							return false;
						}
						if ( strParams[2].Length <= 0 )
						{
							// need to enter target value
							productTalkHandler(1, "1828");
							return false;
						}
						// Make Target ID unique
						string sFilter2 = "ID = '" + strParams[0].Replace("'", "''") + "'";
						DataRow [] drDup2 = m_dtTargetTable.Select(sFilter2);
						if ( drDup2 != null && drDup2.Length >= 1 )
						{
							productTalkHandler(1, "1829");
							return false;

						}
						try
						{
							dRow2["ID"] = strParams[0];
							dRow2["Description"] = strParams[1];
							dRow2[TARGET_TARGET] = strParams[2];
							dRow2["Units"] = strParams[3];
							dRow2[TARGET_SPILL] = strParams[4];
							dRow2[TARGET_PTOL] = strParams[5];
							dRow2[TARGET_MTOL] = strParams[6];
							dRow2[TARGET_FINE] = strParams[7];
							m_dtTargetTable.Rows.Add(dRow2);
						}
						catch ( Exception ex )
						{
							Console.WriteLine ("IND780 Addnewrecord " + ex.Message );
							productTalkHandler(1, "1852");
							return false;
						}
						break;
				}
			}
			catch ( Exception ex)
			{
				Console.WriteLine ("IND310 AddNewRecord " + ex.Message );
				return false;
			}
			return true;
		}

		private bool InvokeTemplateEditor (StringCollection sCol)
		{
			try
			{
				// sCol[0] is the program to run, beside InSite and in its folder whatever folder
				// InSite was started from. sCol[1] and sCol[2] are joined with a space to form its
				// arguments.
				ProcessStartInfo psi = new ProcessStartInfo(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sCol[0]), sCol[1] + " " + sCol[2]);
				psi.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
				// Process.Start returns null when no new process was started. That case is
				// reported with the same 1807 message as an exception.
				Process p=Process.Start(psi);
				if ( p == null )
				{
					productTalkHandler(1, "1807");
					return false;
				}
			}
			catch ( Exception )
			{
				productTalkHandler(1, "1807");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Restores the 15 soft key variables kh0105 through kh0119 to their default values.
		/// </summary>
		private void LoadDefaultSoftKeys()
		{

			string sBase = "kh01";
			string sId;
			string sValue;

			for ( int i = 5; i <= 19; i++ )
			{
				sId = sBase + i.ToString("D2");
				sValue = GetDefaultValue ( sId, 0 );
				SetVariable (sId, sValue );
			}

		}

		/// <summary>
		/// Clears the pending update values once a terminal connects.
		/// </summary>
		public void AfterTerminalConnect ()
		{
			ClearUpdateValues();
		}
	}
}
