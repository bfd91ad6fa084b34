using System;
using System.IO;				// for File Reading
using System.Xml;				// for parsing in the database
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

namespace Blade
{
	/// <summary>
	/// Summary description for FormUtils.
	/// </summary>
	public class FormUtils
	{
		//Generic instances of a security manager object, that can be used by all classes to decrypt or encrypt

		private static	InsiteSecurity.SecurityManager	secManager = new InsiteSecurity.SecurityManager();

		/// <summary>
		/// One static security manager and info pair is shared by every encrypt and decrypt call.
		/// </summary>
		private static	InsiteSecurity.SecurityInfo		secInfo = new InsiteSecurity.SecurityInfo("Admin", "xml");

		public FormUtils()
		{
		}

		//Kept this as static so that any class can use it to decrypt, encrypt without having an instance of this class
		public static bool DecryptFile(DataSet dataSet, string sFile)
		{
			string decryptPath = "";
			
			try
			{
				// The file is decrypted to a temporary file and read from there; the finally block
				// always tries to delete it, even after a failure.
				decryptPath = Path.GetTempFileName();
				secManager.DecryptFile(secInfo, sFile, decryptPath);
				dataSet.ReadXml(decryptPath);
			}
			catch (Exception e)
			{
				return false;
			}
			finally
			{
				try
				{
					// The attributes are reset to Normal so that a read-only temp file can still
					// be deleted.
					File.SetAttributes(decryptPath, FileAttributes.Normal);
					File.Delete(decryptPath);
				}
				catch(Exception e) 
				{
					Console.WriteLine(" Decrypt file delete error " +e.Message);
				}
			}

			return true;
		}

		//Kept this as static so that any class can use it to decrypt, encrypt without having an instance of this class
		public static bool EncryptFile(DataSet dataSet, string sFile)
		{
			string sFilePlain = "";
			try
			{
				// The XML is written in plain text to a temp file and encrypted onto the path.
				sFilePlain = Path.GetTempFileName();
				dataSet.WriteXml(sFilePlain);
				secManager.EncryptFile(secInfo, sFilePlain, sFile);
			}
			catch (Exception e)
			{
				return false;
			}
			finally
			{
				try
				{
					File.Delete(sFilePlain);
				}
				catch
				{
				}
			}

			return true;
		}


		//Kept this as static so that any class can use it to decrypt, encrypt without having an instance of this class
		public static bool EncryptFile(string sFile)
		{
			try
			{
				secManager.EncryptFile(secInfo, sFile, sFile);
			}
			catch (Exception e)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Splits on commas and leaves empty items between two adjacent commas, but drops a
		/// trailing empty item; for example "a,,b," gives a, "", b.
		/// </summary>
		public static void FillArrayList(string sData, ref ArrayList arrayList)
		{
			string temp;

			string tempdata = sData;
			// Trim returns a new string that is not kept, so the input is not trimmed.
			tempdata.Trim();
			arrayList.Clear();

			while ( true )
			{
				int nDelimiterPos = tempdata.IndexOf(',');

				if (nDelimiterPos == -1)
				{
					//Means the last string
					if (tempdata.Length > 0)
					{
						arrayList.Add(tempdata);
					}
					break;
				}

				temp = tempdata.Substring(0, nDelimiterPos);
				//Delete the sub string including the delimiter
				tempdata = tempdata.Remove(0, nDelimiterPos + 1);

				arrayList.Add(temp);
			}//end WHILE

			return;
		}
		
		
		/// <summary>
		/// "Var:3" gives Var and 3; with no colon the index is -1. A non-numeric index throws a
		/// FormatException.
		/// </summary>
		public static void GetVariableAndIndex(string sSharedVarInd, out string Variable, out int nIndex)
		{
			int nPos = sSharedVarInd.IndexOf(":");

			if (nPos >= 0)
			{
				Variable = sSharedVarInd.Substring(0,nPos);
				string sIndex = sSharedVarInd.Substring(nPos+1,(sSharedVarInd.Length - Variable.Length - 1 ));
				nIndex = Convert.ToInt32(sIndex);
			}
			else
			{
				Variable = sSharedVarInd;
				nIndex = -1;
			}
		}

		
		public static Color GetColor(string sColor)
		{
			Color tColor = new Color();
			// The names are compared without regard to case; anything not recognised falls back to
			// black.
			if (String.Compare(sColor, "Blue", true) == 0)
			{
				tColor = Color.Blue;
			}
			else if (String.Compare(sColor, "Red", true) == 0)
			{
				tColor = Color.Red;
			}
			else if (String.Compare(sColor, "Green", true) == 0)
			{
				tColor = Color.Green;
			}
			else
			{
				tColor = Color.Black;
			}

			return tColor;
		}

		public static ContentAlignment GetAlignment(string sAlign)
		{
			if (String.Compare(sAlign, "right", true) == 0)
			{
				return ContentAlignment.MiddleRight;
			}
			else if (String.Compare(sAlign, "center", true) == 0)
			{
				return ContentAlignment.MiddleCenter;
			}
			else if (String.Compare(sAlign, "top", true) == 0)
			{
				return ContentAlignment.TopCenter;
			}
			else if (String.Compare(sAlign, "bottom", true) == 0)
			{
				return ContentAlignment.BottomCenter;
			}
			else 
			{
				return ContentAlignment.MiddleLeft;
			}
		}	

		public static HorizontalAlignment GetTextAlignment(string sAlign)
		{
			if (String.Compare(sAlign, "right", true) == 0)
			{
				return HorizontalAlignment.Right;
			}
			else if (String.Compare(sAlign, "center", true) == 0)
			{
				return HorizontalAlignment.Center;
			}
			else 
			{
				return HorizontalAlignment.Left;	
			}
		}	

		//This function split the input string into 2 strings the portion that is before "=" and the portion that 
		//follows.  sSharedvar is populated with the first portion and sSharedVal with the later.  It is assumed that sData
		//contains just one "=" sign in the string.
		public static void GetSharedVariableValue(string sData, ref string sSharedVar, ref string sSharedVal)
		{
			// With no "=" both outputs are cleared; otherwise the text is split at the first "="
			// and both parts are trimmed.
			int nAssignmentPos = sData.IndexOf("=");
			string sShVariable;
			string sShValue;

			if (nAssignmentPos == -1)
			{
				sSharedVar = "";
				sSharedVal = "";
				return;
			}

			sShVariable = sData.Substring(0,nAssignmentPos);
			sShVariable = sShVariable.Trim();
			sShValue = sData.Substring(nAssignmentPos+1);
			sShValue = sShValue.Trim();
				
			sSharedVar = sShVariable;
			sSharedVal = sShValue;
		}


		/// <summary>
		/// Item 0 is left as it is; every later item of the form "a+b" is replaced by the integer
		/// sum, for example "op,2+3,7" gives "op,5,7".
		/// </summary>
		public static string PerformCalculation(string strArgs)
		{
			ArrayList arrayList = new ArrayList();
			
			try
			{
			FillArrayList(strArgs, ref arrayList);

			int nNoToReads = arrayList.Count;
			
			// An input with at most one item is returned unchanged.
			if (nNoToReads <= 1)
			{
				return strArgs;
			}

			//Hrere we have first item as opertaion + sign
			//We perform addition only in InSite recipe so we are not considering any subtraction yet

			string strOperand;
			string strLeft;
			string strRight;
			int nPosition, i;
			int nLeft, nRight;

			for(i = 1; i < nNoToReads; ++i)
			{
				strOperand = (string)arrayList[i];
				nPosition = strOperand.IndexOf("+");

				if (nPosition != -1)
				{
					strLeft = strOperand.Substring(0, nPosition);
					strRight = strOperand.Substring(nPosition + 1, strOperand.Length - strLeft.Length - 1);
					nLeft = Convert.ToInt32(strLeft);
					nRight = Convert.ToInt32(strRight);
					nLeft = nLeft + nRight;
					arrayList[i] = nLeft.ToString();
				}
			}

			string strData = "";
			for( i = 0; i < nNoToReads; ++i)
			{
				strData += (string)arrayList[i];
				if (i != (nNoToReads -1))
				{
					strData += ",";
				}
			}

			
			return strData;
			}
			catch (System.Exception e)
			{
				System.Console.WriteLine("BladeForms - PerformCalculation " +e.Message);
			}

			// On any parse error the original string is returned unchanged.
			return strArgs;
		}



		/// <summary>
		/// With no brackets, every occurrence of the parameter name is replaced with its value.
		/// </summary>
		public static string ReplaceMenuParameters(string sOrigData, string sParamName, string sParamValue)
		{
			int nPos1 = sOrigData.IndexOf('[');
			int nPos2 = sOrigData.IndexOf(']');

			string returnData = "";
			
			if (nPos1 == -1 && nPos2 == -1)
			{
				returnData = sOrigData.Replace(sParamName, sParamValue);
			}
			else
			{
				string sBefore, sAfter, sDataLen;

				sBefore = sOrigData.Substring(nPos1, (nPos2 - nPos1 + 1));

				sAfter = sOrigData.Substring(nPos1, (nPos2 - nPos1 + 1));

				int nCommaPos = sBefore.IndexOf(',');
			
				string strName = sBefore.Substring(0, nCommaPos);
			
				// Only one character after the comma is read as the pad length, so lengths run
				// from 0 to 9.
				sDataLen = sBefore.Substring(nCommaPos + 1, 1);

				//Null and just to get rid of extra ","
				if (sDataLen.Length <= 0)
				{
					return "";
				}

				int nLen = Convert.ToInt32(sDataLen);

				sParamValue = sParamValue.PadLeft(nLen, '0');	

				returnData = sOrigData.Replace (sBefore, sParamValue);
	
			}//end ELSE

			return returnData;
		}

        /// <summary>
        /// Each piece is trimmed, and a trailing delimiter adds no empty item; for example "a; b;"
        /// gives a and b.
        /// </summary>
        public static System.Collections.Specialized.StringCollection RemoveDelimiter(string data, string delimiter)
        {
            int start = 0, iPos;

            System.Collections.Specialized.StringCollection set = new System.Collections.Specialized.StringCollection();
            string tData = data;

            iPos = tData.IndexOf(delimiter, start);

            if (iPos >= 0)
            {
                while (iPos >= 0)
                {
                    set.Add(tData.Substring(0, iPos).Trim());
                    if ((iPos + 1) < tData.Length)
                    {
                        // The code steps past one character only, so a delimiter longer than one
                        // character leaves its remaining characters at the start of the next
                        // piece.
                        tData = tData.Substring(iPos + 1, tData.Length - (iPos + 1));
                    }
                    else
                    {
                        tData = "";
                    }
                    iPos = tData.IndexOf(delimiter, start);
                }
                if (tData.Length > 0)
                {
                    set.Add(tData.Trim());
                }
            }
            else
            {
                set.Add(tData.Trim());
            }

            return set;
        }

    }
}
