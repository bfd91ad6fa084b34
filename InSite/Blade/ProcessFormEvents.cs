using System;
using System.Collections.Specialized;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// Routes form, control and button events to the parent form: reads parameters into controls,
	/// writes edited values back, then refreshes the tree and form.
	/// </summary>
	public class ProcessFormEvents
	{
		 	
		private frmBladeMain m_ParentForm;

		public ProcessFormEvents(frmBladeMain fParent)
		{
            m_ParentForm = fParent;
		}

		/// <summary>
		/// Process Form Events. 
		/// </summary>
		public void ProcessEvents(FormEventArgs frmEventArgs)
		{
			// The cursor is restored in finally on every path, including the early return after a
			// failed write.
			try
			{
				m_ParentForm.Cursor = Cursors.WaitCursor;

				//Read and set the variables from the Product Interface.
				ReadAndSetVariables(frmEventArgs.ReadVariables);
				
				// Reads always happen before writes, so a failed write still leaves the controls
				// showing values read for this event.
				if (WriteVariables(frmEventArgs.WriteVariables) == false)
				{
					return; //if write failed, dont initiate other operations.
				}

				//Peform appropriate tree operations
				m_ParentForm.RefreshTree(frmEventArgs.TreeOperations);

				//Perform the form operations
                m_ParentForm.m_ctrlForm.RefreshControls(frmEventArgs.FormOperations);
			}
			catch(Exception e)
			{
				Console.WriteLine("ProcessFormEvents --  ProcessEvents " + e.Message);
			}
			finally
			{
				m_ParentForm.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Process the Control(s) Event Arguments
		/// </summary>
		public void ProcessControlEvents(ControlEventArgs ControlEvent)
		{
			try
			{
				m_ParentForm.Cursor = Cursors.WaitCursor;
                
                //Read and set the variables from the Product Interface.
                ReadAndSetVariables(ControlEvent.ReadVariables);

                // Every parameter in the list is written with the same event value, not with each
                // control's own value.
                if (WriteVariables(ControlEvent.WriteVariables, ControlEvent.Value) == false)
                {
                    return; //if write failed, dont initiate other operations.
                }

                //Peform appropriate tree operations
                m_ParentForm.RefreshTree(ControlEvent.TreeOperations);

                //Perform the form operations
                m_ParentForm.m_ctrlForm.RefreshControls(ControlEvent.FormOperations);
			}
			
			catch(Exception e)
			{
				Console.WriteLine("ProcessFormEvents --  ProcessControlEvents " + e.Message);
			}
			finally
			{
				m_ParentForm.Cursor = Cursors.Default;
			}
		}

		public void ProcessButtonEventArgs(ButtonEventArgs btnEvent)
		{
            //Invoke the Parent Form Function....
			if (btnEvent.CallOrder == "3" && btnEvent.FuncName.Length > 0)
			{
				if(!InvokeFormFunction(btnEvent.FuncName))
				{
					return;
				}

				// Clearing the name keeps the later switch from running the same function a second
				// time.
				btnEvent.FuncName = ""; //prevent the processing of further functions...
			}

			//Change the cursor to the WaitCursor..
			m_ParentForm.Cursor = Cursors.WaitCursor;

			//Read and set the variables from the Product Interface.
			ReadAndSetVariables(btnEvent.ReadVariables);

			StringCollection arrayWriteParams = new StringCollection();
			FillArrayList(btnEvent.WriteVariables, ref arrayWriteParams);
		    
			// Each listed parameter is written from its control's current value; the first failed
			// write stops the rest.
			for ( int i = 0; i < arrayWriteParams.Count; i++ )
			{
				string sParamName = arrayWriteParams[i];
				string sParamValue = m_ParentForm.m_ctrlForm.GetControlValue(sParamName);

				//Write the value from the parent form to the BLL Class
				bool bRetVal = WriteVariables(sParamName, sParamValue);
				if (bRetVal == false)
				{
					m_ParentForm.Cursor = Cursors.Default;
					return; //if write failed, dont initiate other operations.
				}

			}

			//If no form or function details are provided...exit saying all'is well...!
			if ((btnEvent.FormName.Length <= 0) && (btnEvent.FuncName.Length <= 0))
			{
                //Reset the cursor
				m_ParentForm.Cursor = Cursors.Default;
				return;
			}

			// Exceptions here are only written to the console, so an unknown call order ends
			// quietly with the cursor reset.
			try
			{
				//Check the call order defined for the Button.
				switch(btnEvent.CallOrder)
				{
					case "":
					case "3":
						//Load the new form first - Change the control and load the detail form with the Next button selected.
						if (btnEvent.FormName.Length > 0)
							InvokeFormLoad(btnEvent);
						else
							InvokeFormFunction(btnEvent.FuncName);
						break;

					// Order "0" loads the form first and then runs the function, ignoring the
					// function's result.
					case "0":
						//Load the new form first - Change the control and load the detail form with the Next button selected.
						if (btnEvent.FormName.Length > 0)
						{
							InvokeFormLoad(btnEvent);
						}

						//Invoke function after loading.
						if (btnEvent.FuncName.Length > 0)
						{
							InvokeFormFunction(btnEvent.FuncName);
						}

						break;

					// Order "1" runs the function first and loads the form only if it succeeds.
					case "1":
						//Call the function, specified in the function name
						if (btnEvent.FuncName.Length > 0)
						{
							bool bRetVal = InvokeFormFunction(btnEvent.FuncName);
							if (!bRetVal)
							{
								m_ParentForm.Cursor = Cursors.Default;
								return;
							}
						}

						//Load the new form first - Change the control and load the detail form with the Next button selected.
						if (btnEvent.FormName.Length > 0)
						{
							InvokeFormLoad(btnEvent);
						}
					    
						break;
					default:
						throw new Exception("Invalid CallOrder specified in the xml.");
				}
			}
			catch(Exception e)
			{
				Console.Write(e.Message);
			}
			finally
			{
				//Reset the cursor
				m_ParentForm.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Writes only to the form's local variables, not to the product, so no write can fail and
		/// nothing is read back.
		/// </summary>
		public void ProcessLocalEventArgs(ControlEventArgs ControlEvent)
		{
            UpdateLocalVariables(ControlEvent.WriteVariables, ControlEvent.Value);
         
            //Peform appropriate tree operations
            m_ParentForm.RefreshTree(ControlEvent.TreeOperations);

            //Perform the form operations
            m_ParentForm.m_ctrlForm.RefreshControls(ControlEvent.FormOperations);
		}

        private void UpdateLocalVariables(string sWriteVariables, string sValue)
        {
            StringCollection arrayWriteParams = new StringCollection();
            FillArrayList(sWriteVariables, ref arrayWriteParams);

            for (int i = 0; i < arrayWriteParams.Count; i++)
            {
                m_ParentForm.m_ctrlForm.SetLocalVariable(arrayWriteParams[i], sValue);
            }

        }

		/// <summary>
		/// Write variables to the Product Interface
		/// </summary>
		private bool WriteVariables(string sWriteVariables, string sValue)
		{
			StringCollection arrayWriteParams = new StringCollection();
			FillArrayList(sWriteVariables, ref arrayWriteParams);

			for ( int i = 0; i < arrayWriteParams.Count; i++ )
			{
				string sParamName = arrayWriteParams[i];
				bool   bRetVal    = m_ParentForm.SetValue(sParamName, sValue);

				if (bRetVal == false)
					return false;
			}


			return true;
		}

		/// <summary>
		/// Write variables to the Product Interface
		/// </summary>
		private bool WriteVariables(string sWriteVariables)
		{
			StringCollection arrayWriteParams = new StringCollection();
			FillArrayList(sWriteVariables, ref arrayWriteParams);

			for ( int i = 0; i < arrayWriteParams.Count; i++ )
			{
				string sParamName = arrayWriteParams[i];
				string sParamValue = m_ParentForm.m_ctrlForm.GetControlValue(sParamName);
				bool   bRetVal    = m_ParentForm.SetValue(sParamName, sParamValue);

				if (bRetVal == false)
					return false;
			}


			return true;
		}

		/// <summary>
		/// Write variables to the Product Interface
		/// </summary>
		public void WriteVariablesWithData(string sWriteVariables)
		{
			StringCollection arrayWriteParams = new StringCollection();
			FillArrayList(sWriteVariables, ref arrayWriteParams);

			for ( int i = 0; i < arrayWriteParams.Count; i++ )
			{
				string sParamName, sParamValue;

                sParamName = "";
                sParamValue = "";

                string sNameValueData = arrayWriteParams[i];
				
				int iIndex = sNameValueData.IndexOf("=");
				if (iIndex == -1)
				{
					sParamName = "";
					sParamValue = "";
				}
				else
				{
					sParamName = sNameValueData.Substring(0, iIndex);
					sParamName = sParamName.Trim();

					sParamValue = sNameValueData.Substring(iIndex + 1);
					sParamValue = sParamValue.Trim();

					m_ParentForm.SetValue(sParamName, sParamValue);
				}
			}
		}

		/// <summary>
		/// Read and set the variables to the controls.
		/// </summary>
		public void ReadAndSetVariables(string sReadVariables)
		{
			StringCollection arrayReadParams = new StringCollection();
			FillArrayList(sReadVariables, ref arrayReadParams);

			for ( int i = 0; i < arrayReadParams.Count; i++ )
			{
				//Soft key Processing.
				if(m_ParentForm.m_ctrlForm.IsSoftKeyControl(arrayReadParams[i]))
				{
					m_ParentForm.m_ctrlForm.LoadSoftKeys(arrayReadParams[i]);
					continue;
				}

				//List Control Processing.
				if (m_ParentForm.m_ctrlForm.IsListControl(arrayReadParams[i]))
				{
					DataTable dtValueList = null;
					// The list table is loaded from the product directory and the XML file name
					// joined with a backslash; a null table leaves the control unchanged.
					m_ParentForm.m_clProduct.LoadDataTable(arrayReadParams[i], m_ParentForm.m_ctrlForm.ProductDirectory + @"\" + m_ParentForm.m_ctrlForm.XMLFileName, ref dtValueList);
					if (dtValueList != null)
						m_ParentForm.m_ctrlForm.SetDataStore(arrayReadParams[i], dtValueList);
					continue;
				}

				//populate combo.
                if ((m_ParentForm.m_ctrlForm.IsComboVariable(arrayReadParams[i])))
                {
                    string sAllValues = m_ParentForm.GetAllValues(arrayReadParams[i]);
                    m_ParentForm.m_ctrlForm.SetComboValues(arrayReadParams[i], sAllValues);
                }

				//Get the values for the parameter
                string sValue = m_ParentForm.GetValue(arrayReadParams[i]);

				//Set the value to the control
				m_ParentForm.m_ctrlForm.SetValue(arrayReadParams[i],sValue);
			}

		}


		/// <summary>
		/// This function does the Fill the ArrayList from the comma delimited data. 
		/// </summary>
		public void FillArrayList(string sData, ref StringCollection arrayList)
		{
			if (sData == null)
				return;

			string sSubData;
			bool   bDone = false;
			int    iIndex;

			string sDataLeft = sData;

			arrayList.Clear();

			while (bDone == false)
			{
				iIndex = sDataLeft.IndexOf(',');
				if (iIndex == -1)
				{
					if (sDataLeft.Length > 0)
					{
						arrayList.Add(sDataLeft);
					}
					bDone = true;	//Completed all procesing. 
				}
				else
				{ 
					sSubData = sDataLeft.Substring(0, iIndex);
					// Removes the item and its comma, so the loop always makes progress.
					sDataLeft = sDataLeft.Remove(0, iIndex + 1);

					arrayList.Add(sSubData);
				}
			}// while
		}


		/// <summary>
		/// Loads another form and the FormName can have an EditControl specified as a variant using 
		/// a comma.  The first part of the string will be the FormName and the next part of 
		/// the string will be EditControl.
		/// </summary>
		private void InvokeFormLoad(ButtonEventArgs btnEvent)
		{
			if( btnEvent.FormName.Length <= 0 )
			{
				throw new Exception("Invalid arguments in the function - InvokeFormLoad" );
			}

			//Unload the form 
			m_ParentForm.m_ctrlForm.UnLoadForm(false);

			//Parse out the form name and edit control name.
			string	sFormName="", sEditCtrlName="";
			int		iIndex = btnEvent.FormName.IndexOf(',');

			if (iIndex == -1)
			{
				sFormName = btnEvent.FormName;
				sEditCtrlName = "";
			}
			else
			{
				sFormName = btnEvent.FormName.Substring(0, iIndex);
				// Everything after the first comma is the edit control name; for example
				// "Setup,Units" loads "Setup" and focuses "Units".
				sEditCtrlName = btnEvent.FormName.Remove(0, iIndex+1);
			}

			m_ParentForm.m_ctrlForm.LoadForm(sFormName, sEditCtrlName); //Load the form with an edit control.
			
			//Focus the edit control
			m_ParentForm.m_ctrlForm.FocusEditControl();
		}


		/// <summary>
		/// This function invokes the Within Interface function using function names
		/// </summary>
		public bool InvokeFormFunction(string sBtnFuncName)
		{
			if (sBtnFuncName.Length <= 0)
			{
				throw new Exception("Invalid arguments in the function - InvokeFormFunction" );
			}

			string				 sName, sMessage;
			StringCollection strcolParams;

			//Parse the sBtnFuncInfo to get the FuncName and associated variables in a StringCollection.
			if (GetFormFunctionDetails(sBtnFuncName, out sName, out strcolParams) == false)
			{
				return false;
			}

			if (sName.Length <= 0)
			{
                return false;
			}

			//Peform the appropriate functions.
			switch(sName.ToLower())
			{
				case "resetscale":		//Reset Scale

					// Reset scale needs exactly one parameter, which is also shown in the
					// confirmation question.
					if ((strcolParams == null) || (strcolParams.Count != 1))
					{
						return false;
					}

					sMessage = m_ParentForm.GetMessageString(1739);
					sMessage = sMessage + " " + strcolParams[0] +  " ?";

					if (DialogResult.Yes == MessageBox.Show(sMessage, AppGlobals.APPTITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					{
						if (m_ParentForm.m_clProduct.ResetScale(strcolParams) == true)
						{
							MessageBox.Show(m_ParentForm.GetMessageString(1737) , AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						else
						{
							MessageBox.Show(m_ParentForm.GetMessageString(1738), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
					break;

				case "resetapplication":	//Reset Application
					if (DialogResult.Yes == MessageBox.Show(m_ParentForm.GetMessageString(1740), AppGlobals.APPTITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					{
						if (m_ParentForm.m_clProduct.ResetApplication() == true)
						{
							MessageBox.Show(m_ParentForm.GetMessageString(1741), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						else
						{
							MessageBox.Show(m_ParentForm.GetMessageString(1742), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
					break;

				case "resetterminal":		//Reset Terminal
					if (DialogResult.Yes == MessageBox.Show(m_ParentForm.GetMessageString(1743), AppGlobals.APPTITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					{
						if (m_ParentForm.m_clProduct.ResetTerminal() == true)
						{
							MessageBox.Show(m_ParentForm.GetMessageString(1744), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						else
						{
							MessageBox.Show(m_ParentForm.GetMessageString(1745), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
					break;

				case "resetcommunication":	//Reset Communication

                    // The confirmation text differs depending on whether a terminal is connected.
                    if (m_ParentForm.m_clProduct.TerminalConnected == true)
                    {
                        sMessage = m_ParentForm.GetMessageString(1956);
                    }
                    else
                    {
                        sMessage = m_ParentForm.GetMessageString(1746);
                    }

                    if (DialogResult.Yes == MessageBox.Show(sMessage, AppGlobals.APPTITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					{
						if (m_ParentForm.m_clProduct.ResetCommunication() == true)
						{
							MessageBox.Show(m_ParentForm.GetMessageString(1747), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						else
						{
							MessageBox.Show(m_ParentForm.GetMessageString(1748), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
					break;

				case "resetmaintenance":		//Reset Maintenance
					if (DialogResult.Yes == MessageBox.Show(m_ParentForm.GetMessageString(1749), AppGlobals.APPTITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
					{
						if (m_ParentForm.m_clProduct.ResetMaintenance() == true)
						{
							MessageBox.Show(m_ParentForm.GetMessageString(1750), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
						else
						{
							MessageBox.Show(m_ParentForm.GetMessageString(1751), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
					break;

				case "resetall":		//ResetAll
					// Reset all runs with no confirmation, and its result is not checked.
					m_ParentForm.m_clProduct.ResetAll();
					break;
      
				case "loaddefaultsoftkeys" :
					if ((strcolParams == null) || (strcolParams.Count != 1))
                    {
                        return false;
					}
					// The product result is ignored here; the soft keys are reloaded either way.
					m_ParentForm.m_clProduct.InvokeFunction(sName, strcolParams);
					m_ParentForm.m_ctrlForm.LoadSoftKeys(strcolParams[0]);
					break;

				
				case "addnewrecord":
				case "insertbeforerecord":
					// Returns the product result directly, so the form is not refreshed here.
					return m_ParentForm.m_clProduct.InvokeFunction(sName, strcolParams);
				
				case "clearvalues":
					if (!m_ParentForm.m_clProduct.InvokeFunction(sName, strcolParams)) 
                        return false;

					m_ParentForm.m_ctrlForm.ClearValues();
					break;

				
				case "deleteterminaluser":
				case "deleteftpuser":
					if (!m_ParentForm.m_clProduct.InvokeFunction(sName, strcolParams)) 
						return false;
					m_ParentForm.m_ctrlForm.ClearValues();
					break;

				case "clearcommvalues":
					if (!m_ParentForm.m_clProduct.InvokeFunction(sName, strcolParams)) 
						return false;

					m_ParentForm.m_ctrlForm.ClearValues();
					break;

				case "deletetablerow":
					if ((strcolParams == null) || (strcolParams.Count != 1))
					{						
						return false;
					}
                    
					// The row is removed from the control even if the product call fails.
					m_ParentForm.m_clProduct.InvokeFunction(sName, strcolParams);
					m_ParentForm.m_ctrlForm.DeleteTableRow();
					break;

				case "invokesearch":
					m_ParentForm.m_ctrlForm.InvokeSearchOnList();
					break;
				default:
					return m_ParentForm.m_clProduct.InvokeFunction(sName, strcolParams);
			}

			return true;
		}


		/// <summary>
		/// Gets the info about the FormFunction
		/// </summary>
		/// <param name="sFuncInfo">Formfunction with list of params delimited by a ","</param>
		/// <param name="sFuncName">Name of the Function</param>
		/// <param name="strcolParams">StringCollection with the list of parameters</param>
		private bool GetFormFunctionDetails(string             sFuncInfo, 
											out string         sFuncName, 
											out StringCollection strcolParams)
		{
            //Initialize the OutVars
			sFuncName    = string.Empty;
			strcolParams = new StringCollection();
			
			if (sFuncInfo.Length <= 0)
			{
				return false;
			}

			int iIndex=0;

			//Check whether the function has parameters...
			if (-1 != (iIndex = sFuncInfo.IndexOf(',', 0)))
			{
				//Get the name of the function
				sFuncName = sFuncInfo.Substring(0, iIndex++);
				int iIndex2 = 0;

				//Parse out all parameters in the Form Function
				do
				{
					if (-1 == (iIndex2 = sFuncInfo.IndexOf(',', iIndex)))
					{
						//Add the last value.
						strcolParams.Add(sFuncInfo.Substring(iIndex, sFuncInfo.Length - iIndex));
					}
					else
					{
						//Add the param.
						strcolParams.Add(sFuncInfo.Substring(iIndex, iIndex2  - iIndex));
						iIndex = iIndex2 + 1;
	
					}
				}while(iIndex2 != -1 && iIndex <= sFuncInfo.Length);
			}
			else //no params div
			{
				sFuncName = sFuncInfo;
			}
            
			return true;
		}
	}
}
