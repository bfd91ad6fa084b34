/*
 * Builds a data-driven form from an encrypted definition file that is read into a DataSet, and
 * tears it down again. LoadForm reads the form properties, parameters, local variables and
 * load/unload event arguments, then creates one control for each of the first ControlCount rows
 * and stores it in m_FormControls at the same index. It then raises the load event and copies
 * local-variable defaults into controls whose ids match. Next, DisplayForm lays the controls out
 * on the panel, and list controls are told to show their data. UnLoadForm validates text boxes,
 * raises the unload event, asks OnUnloadForm for permission, then disposes every control. A null
 * m_FormControls marks "no form loaded" for UnLoadForm, ValidateControls and DisplayForm.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using AxBLADEWEIGHTDISPLAYLib;

namespace Blade
{
	/// <summary>
	/// Defines a Blade form, which incorporates labels, textboxes, combo boxes,
	/// weight controls, lists and buttons, along with a validate() method
	/// </summary>

	public partial class BladeForm
	{
		/// <summary>
		/// Returns false if the name is empty, decryption fails, or any exception occurs while
		/// reading properties or building controls. In each of these cases the load event,
		/// local-variable copy, display and table-mode steps are skipped.
		/// </summary>
		public bool LoadForm(string sXMLFileName,string sParameters)
		{
			// Clearing the restricted flag lets UnLoadForm raise the unload event and the table
			// update for this form, unless the flag is set again later.
			this.m_bIsRestricted = false;

			this.m_sXMLFileName = sXMLFileName;
			this.BeforeLoadingForm(sXMLFileName);

			// The name is stored and BeforeLoadingForm runs before this check, so both happen even
			// when the name is empty.
			if(sXMLFileName.Length <= 0)
				return false;

			m_saParametersVariables = new ArrayList();
			m_saParameterValues     = new ArrayList();
			m_LocalVariables = null;
			m_bAutoAlign = false;

			// Starting at -1 makes each counter, after one increment per control of its kind, hold
			// the zero-based index of the latest such control; for example, two edit boxes leave
			// m_nEditCount at 1.
			m_nComboCount = -1;
			m_nEditCount = -1;
			m_nButtonCount = -1;
			m_nWeightCount = -1;

			System.Data.DataSet m_dsFormData = new System.Data.DataSet();
			string sTemp;

			// The definition is looked up under the product directory; for example, a directory
			// "Prod" and file "F.xml" give "Prod\F.xml".
			string aFormName = string.Format("{0}\\{1}",m_sProductDir,sXMLFileName);
			bool bRet = FormUtils.DecryptFile(m_dsFormData,aFormName);

			if(!bRet)
				return false;


			try
			{
				DataTable dtFormProps = m_dsFormData.Tables["FormProperties"];
				// ControlCount sets the size of the array, and control slot i is read from row i
				// of both the Control and controltype tables. Those tables need at least this many
				// rows, or the second try block returns false.
				m_nControls = Convert.ToInt32(dtFormProps.Rows[0]["ControlCount"]);
				
				if(m_nControls > 0)
				{
					m_FormControls = new Control[m_nControls];
				}

				m_sFormId = m_dsFormData.Tables["FormProperties"].Rows[0]["name"].ToString();
				sTemp     =  m_dsFormData.Tables["FormProperties"].Rows[0]["title"].ToString();

				// The title column holds a number that is turned into text through
				// GetMultilingualText. A non-numeric value throws and fails the load, and an empty
				// value becomes a single space.
				if(sTemp.Length > 0)
					m_sFormTitle = GetMultilingualText (Convert.ToInt32(sTemp));
				else
					m_sFormTitle = " ";

				sTemp     =  m_dsFormData.Tables["FormProperties"].Rows[0]["AutoAlign"].ToString();
				// Convert.ToBoolean accepts "True" or "False" in any letter case; an empty or
				// other string throws FormatException and the load returns false.
				m_bAutoAlign = System.Convert.ToBoolean(sTemp);
			
				sTemp     =  m_dsFormData.Tables["FormProperties"].Rows[0]["Parameters"].ToString();
				m_saParametersVariables.Clear();
				// The Parameters column gives the parameter variable names, and the sParameters
				// argument gives the values; a null argument leaves the values list empty.
				FormUtils.FillArrayList(sTemp,ref m_saParametersVariables);

				m_saParameterValues.Clear();
				if(sParameters != null)
				{
					FormUtils.FillArrayList(sParameters,ref m_saParameterValues);
				}
				// Any edit or weight control whose id occurs anywhere in this string, as a
				// substring, is later marked ValidateRequired; for example, an id "Qty" matches a
				// string containing "Qty2".
				m_sValidateString = m_dsFormData.Tables["FormProperties"].Rows[0]["Validate"].ToString();

				DataTable dtLocalVariables = m_dsFormData.Tables["Variable"];
				if(dtLocalVariables != null)
				{
					// This runs after both parameter lists are filled, because LoadLocalVariables
					// passes each default value through ReplaceParameters. With no Variable table,
					// m_LocalVariables stays null.
					LoadLocalVariables(dtLocalVariables);
				}


				DataTable dtOnLoad = m_dsFormData.Tables["OnFormLoad"];
				if(dtOnLoad != null)
				{
					// The argument filled here is passed to OnFormsEvent once all controls have
					// been built.
					LoadEvents(m_sFormId,dtOnLoad,0,ref m_OnLoadArgs);
				}


				DataTable dtOnUnLoad = m_dsFormData.Tables["OnFormUnLoad"];
				if(dtOnUnLoad != null )
				{
					LoadEvents(m_sFormId,dtOnUnLoad,0,ref m_OnUnLoadArgs);
				}

				// Substitution runs only after the parameter lists are filled. The validate string
				// is substituted before the control loop compares control ids against it.
				ReplaceParameters(ref m_sFormTitle,0);
				ReplaceParameters(ref m_sValidateString,0);
			}
			catch(System.Exception)
			{
				return false;
			}

				// An exception here returns false and leaves the controls created so far in
				// m_FormControls, without displaying them.
				try
				{			
					for(int i = 0; i < m_nControls; i++)
					{
			
						string sControlID = m_dsFormData.Tables["Control"].Rows[i]["Id"].ToString();
						// The id is substituted first and then split by GetVariableAndIndex into a
						// variable id and an array index.
						ReplaceParameters(ref sControlID,0);
				

						string sControlType = m_dsFormData.Tables["controltype"].Rows[i]["type"].ToString();
							int nIndex = -1;
						string sVarID;
						FormUtils.GetVariableAndIndex(sControlID,out sVarID,out nIndex);

						// The type is lower-cased, so its letter case in the file does not matter.
						// An unknown type, or a Create call that fails and hits continue, leaves
						// slot i null, and every later loop over m_FormControls skips null slots.
						switch(sControlType.ToLower())
						{
							case "static":

								BladeLabel BladeLabelCtrl = new BladeLabel();
								BladeLabelCtrl.ControlId = sControlID;
								BladeLabelCtrl.ArrayIndex = nIndex;
								if(!CreateStatic(m_dsFormData,i,ref BladeLabelCtrl))
									continue;
								m_FormControls[i] = BladeLabelCtrl;
								break;

							case "staticl":

								BladeStaticLabel BladeStaticLabelCtrl = new BladeStaticLabel();
								BladeStaticLabelCtrl.ControlId = sControlID;
								BladeStaticLabelCtrl.ArrayIndex = nIndex;
								if(!CreateStaticLabel(m_dsFormData,i,ref BladeStaticLabelCtrl))
									continue;
								m_FormControls[i] = BladeStaticLabelCtrl;
								break;

							case "edit":

								// Counters are incremented before the Create call, so a control
								// that fails to create is still counted.
								m_nEditCount++;
								BladeTextBox BladeTextBoxCtrl = new BladeTextBox();
								BladeTextBoxCtrl.ControlId = sControlID;
								BladeTextBoxCtrl.FormName = this.m_sFormId;
								if(m_sValidateString.IndexOf(sControlID) >= 0)
									BladeTextBoxCtrl.ValidateRequired = true;
								else
									BladeTextBoxCtrl.ValidateRequired = false;
								BladeTextBoxCtrl.ArrayIndex = nIndex;
								if(!CreateEdit(m_dsFormData,i,ref BladeTextBoxCtrl))
									continue;
								m_FormControls[i] = BladeTextBoxCtrl;
								break;

							case "ipaddress":

								BladeIPAddress BladeIPAddressCtrl = new BladeIPAddress();
								BladeIPAddressCtrl.ControlId = sControlID;
								BladeIPAddressCtrl.ArrayIndex = nIndex;
								if(!CreateIPAddress(m_dsFormData,i,ref BladeIPAddressCtrl))
									continue;
								m_FormControls[i] = BladeIPAddressCtrl;
								break;

							case "discreteedit":

								BladeDiscreteEdit BladeDiscreteEditCtrl = new BladeDiscreteEdit();
								BladeDiscreteEditCtrl.ControlId = sControlID;
								BladeDiscreteEditCtrl.ArrayIndex = nIndex;
								if(!CreateDiscreteEdit(m_dsFormData,i,ref BladeDiscreteEditCtrl))
									continue;
								m_FormControls[i] = BladeDiscreteEditCtrl;
								break;

							case "weightc":

								m_nWeightCount++;
								// Weight controls are built with true for "weightc" and false for
								// "weightl"; both go through the same validate-string check and
								// CreateWeight.
								Blade.BladeWeightCtrl BladeWeightCtrlC = new Blade.BladeWeightCtrl(true);
								BladeWeightCtrlC.ControlId = sControlID;
								BladeWeightCtrlC.ArrayIndex = nIndex;
								if(m_sValidateString.IndexOf(sControlID) >= 0)
									BladeWeightCtrlC.ValidateRequired = true;
								else
									BladeWeightCtrlC.ValidateRequired = false;
								if(!CreateWeight(m_dsFormData,i,ref BladeWeightCtrlC))
									continue;
								m_FormControls[i] = BladeWeightCtrlC;
								break;

							case "weightl":

								m_nWeightCount++;

								Blade.BladeWeightCtrl BladeWeightCtrlL = new Blade.BladeWeightCtrl(false);
								BladeWeightCtrlL.ControlId = sControlID;
								BladeWeightCtrlL.ArrayIndex = nIndex;
								if(m_sValidateString.IndexOf(sControlID) >= 0)
									BladeWeightCtrlL.ValidateRequired = true;
								else
									BladeWeightCtrlL.ValidateRequired = false;
								if(!CreateWeight(m_dsFormData,i,ref BladeWeightCtrlL))
									continue;
								m_FormControls[i] = BladeWeightCtrlL;
								break;

							case "combo":

								m_nComboCount++;
								BladeComboBox BladeComboBoxCtrl = new BladeComboBox();
								BladeComboBoxCtrl.ControlId = sControlID;
								BladeComboBoxCtrl.ArrayIndex = nIndex;
								if(!CreateCombo(m_dsFormData,i,ref BladeComboBoxCtrl))
									continue;
								m_FormControls[i] = BladeComboBoxCtrl;
								break;

							case "listcontrol":
								
								BladeListCtrl BladeListCtrlCtrl = new BladeListCtrl();
								// Details view is set before CreateListControl fills the control.
								BladeListCtrlCtrl.View = System.Windows.Forms.View.Details; 
								BladeListCtrlCtrl.ControlId = sControlID;
								BladeListCtrlCtrl.ArrayIndex = nIndex;
								if(!CreateListControl(m_dsFormData,i,ref BladeListCtrlCtrl))
									continue;
								m_FormControls[i] = BladeListCtrlCtrl;
								break;

							case "button":

								m_nButtonCount++;
								BladeButton BladeButtonCtrl = new BladeButton();
								BladeButtonCtrl.ControlId = sControlID;
								// Buttons, check boxes, picture boxes and soft key boxes get no
								// ArrayIndex here, and check boxes and picture boxes get no
								// ControlId here either.
								if(!CreateButton(m_dsFormData,i,ref BladeButtonCtrl))
									continue;
								m_FormControls[i] = BladeButtonCtrl;
								break;

							case "checkbox":

								BladeCheckBox BladeChkCtrl = new BladeCheckBox();
								if(!CreateCheckBox(m_dsFormData,i,ref BladeChkCtrl))
									continue;
								m_FormControls[i] = BladeChkCtrl;
								break;

							case "picturebox":

								BladePictureBox BladePicCtrl = new BladePictureBox();
								if(!CreatePictureBox(m_dsFormData,i,ref BladePicCtrl))
									continue;
								m_FormControls[i] = BladePicCtrl;
								break;

							case "softkeybox":

								BladeSoftKeyBox BladeSoftKeyBoxCtrl = new BladeSoftKeyBox();
								BladeSoftKeyBoxCtrl.ControlId = sControlID;
								if(!CreateSoftKeyBox(m_dsFormData,i,ref BladeSoftKeyBoxCtrl))
									continue;
								m_FormControls[i] = BladeSoftKeyBoxCtrl;
								break;

							case "weightdisplay":

                                // The control is put into initialization mode while its id and
                                // properties are set; EndInit is called only after
                                // CreateWeightDisplayControl succeeds.
                                BladeWeightDisplayCtrl BladeWeightCtrl = new BladeWeightDisplayCtrl();
                                ((System.ComponentModel.ISupportInitialize)(BladeWeightCtrl)).BeginInit();

                                BladeWeightCtrl.ControlId = sControlID;
								if(!CreateWeightDisplayControl(m_dsFormData,i,ref BladeWeightCtrl))
									continue;
                                ((System.ComponentModel.ISupportInitialize)(BladeWeightCtrl)).EndInit();
                                
								m_FormControls[i] = BladeWeightCtrl;
								break;
						}
					}
				}
				catch(System.Exception)
				{
					return false;
				}

				if(this.OnFormsEvent != null)
				{
					// The load event fires before local-variable defaults are copied into the
					// controls and before anything is shown on the panel.
					this.OnFormsEvent(m_OnLoadArgs);
				}
				
				// The order matters: defaults go into the controls first, then DisplayForm adds
				// the controls to the panel, and then list controls display their data.
				UpdateLocalVariablesToControls();
				
				DisplayForm(true);
				UpdateControlData();

				// Table mode is checked only on a load that does not start in edit mode. Otherwise
				// the edit flag is cleared here, so the next load checks table mode again;
				// m_sTableForm remembers which file loaded in table mode.
				if(!m_bIsEditMode)
				{
					m_bIsTableMode = IsTableMode();
					if(m_bIsTableMode)
						m_sTableForm = sXMLFileName;
				}
				else
					m_bIsEditMode = false;

			return true;
		}

		/// <summary>
		/// Calls DisplayData on every list control. The exact runtime type name is compared, so a
		/// subclass of BladeListCtrl is not matched, and an exception is logged and ends the loop.
		/// </summary>
		public void	UpdateControlData()
		{
			try
			{
				if(m_FormControls != null)
				{
					foreach(Control cCtrl in m_FormControls)
					{
						if(cCtrl != null)
						{
							string aType = cCtrl.GetType().ToString();
							if(string.Compare(aType,"Blade.BladeListCtrl",true) == 0)
							{
								BladeListCtrl aCtrl = (BladeListCtrl) cCtrl;
								aCtrl.DisplayData();
							}
						}
					}
				}
			}
			catch(System.Exception exc)
			{
				Console.WriteLine("BladeForm UpdateControlData" + exc.Message);
			}
		}

		/// <summary>
		/// Has an empty body; LoadForm calls it with the file name before checking whether the name
		/// is empty.
		/// </summary>
		private void BeforeLoadingForm(string sFormName)
		{

		}

		/// Validate - checks the data of every textbox on the form
		private bool ValidateControls(bool bShowMsg)
		{
			// A form with no controls counts as valid. The loop stops at the first text box that
			// fails, and an exception is only logged, so the method then returns true.
			if(m_FormControls == null)
				return true;

			try
			{
				foreach(Control cCtrl in m_FormControls)
				{
					if(cCtrl != null)
					{
						string aType = cCtrl.GetType().ToString();
						switch(aType)
						{
							case "Blade.BladeTextBox":

								BladeTextBox aCtrl = (BladeTextBox) cCtrl;
								// Only the exact type BladeTextBox is checked. The message (text
								// 1713) is suppressed only when the failing box has focus and
								// bShowMsg is false; for example, bShowMsg true always shows it.
								if(!aCtrl.ValidateData())
								{
									//This is being done to prevent repeated message giving wrong picture
									//if Enter is hit again and again.In that case the control would 
									//have already shown a message and there is no point in showing it again
									if(!(aCtrl.Focused && !bShowMsg))
										MessageBox.Show(GetMultilingualText(1713),AppGlobals.APPTITLE,MessageBoxButtons.OK,MessageBoxIcon.Error);
									return false;
								}
								break;
						}
					}
				}
			}
			catch(System.Exception exc)
			{
				Console.WriteLine("BladeForm ValidateControls " + exc.Message);
			}
			return true;
		}

		public bool IsListEditMode()
		{
			// LoadForm clears this flag at the end of a load that began in edit mode.
			return  m_bIsEditMode;
		}

		/// <summary>
		/// Returns false and keeps the controls when validation fails, no OnUnloadForm handler is set, or it
		/// rejects the form id; the unload handler has already run by the time OnUnloadForm is called.
		/// </summary>
		public bool UnLoadForm(bool bShowMsg)
		{
			// With no form loaded, this returns true at once without raising any event or calling
			// OnUnloadForm.
			if(m_FormControls == null)
				return true;

			if(!ValidateControls(bShowMsg))
				return false;

			// When the form is restricted, the unload event is skipped, but OnUnloadForm is still
			// asked for permission.
			if(this.OnFormsEvent != null && !m_bIsRestricted)
			{
				this.OnFormsEvent(this.m_OnUnLoadArgs);
			}

			if(this.OnUnloadForm == null)
				return false;
			bool bRet = this.OnUnloadForm(m_sFormId);
			if(!bRet)
				return false;
			
			// The table update runs only if the form was loaded in table mode, is not in edit
			// mode, and IsTableMode still holds. The cast assumes slot 0 holds a BladeListCtrl in
			// that case.
			if(!m_bIsEditMode && m_bIsTableMode && IsTableMode())
			{
				if (this.UpdateTable != null && !m_bIsRestricted)
					this.UpdateTable(((BladeListCtrl)m_FormControls[0]).ControlId);

				m_bIsTableMode = false;
				m_bIsEditMode = false;
			}
			
			// From this point the method returns true even if disposal throws, because the
			// exception is only logged.
			m_lblFrmTitle.Text = "";
			m_lblFrmTitle.Visible = false;
			
			try
			{
				// Disposal is chosen by exact runtime type name; each of the thirteen control
				// types LoadForm can create has a case here.
				foreach(Control cCtrl in m_FormControls)
				{
					if(cCtrl != null)
					{
						string aType = cCtrl.GetType().ToString();
						switch(aType)
						{
							case "Blade.BladeLabel":

								BladeLabel bladelabelCtrl = (BladeLabel) cCtrl;
								bladelabelCtrl.Dispose();
								break;

							case "Blade.BladeStaticLabel":

								BladeStaticLabel bladeStaticLabelCtrl = (BladeStaticLabel) cCtrl;
								bladeStaticLabelCtrl.Dispose();
								break;

							case "Blade.BladeTextBox":

								BladeTextBox bladeTextBoxCtrl = (BladeTextBox) cCtrl;
								bladeTextBoxCtrl.Dispose();
								break;

							case "Blade.BladeComboBox":

								BladeComboBox bladeComboBox = (BladeComboBox) cCtrl;
								bladeComboBox.Dispose();
								break;

							case "Blade.BladeWeightDisplayCtrl":

								BladeWeightDisplayCtrl bladeWeightDisplayCtrl = (BladeWeightDisplayCtrl) cCtrl;
								bladeWeightDisplayCtrl.Dispose();
								break;

							case "Blade.BladeWeightCtrl":

								BladeWeightCtrl bladeWeightCtrl = (BladeWeightCtrl) cCtrl;
								bladeWeightCtrl.Dispose();
								break;

							case "Blade.BladeListCtrl":

								BladeListCtrl bladeListCtrl = (BladeListCtrl) cCtrl;
								bladeListCtrl.Dispose();
								break;

							case "Blade.BladeButton":

								BladeButton bladeButtonCtrl = (BladeButton) cCtrl;
								bladeButtonCtrl.Dispose();
								break;

							case "Blade.BladeCheckBox":

								BladeCheckBox bladeCheckBox = (BladeCheckBox) cCtrl;
								bladeCheckBox.Dispose();
								break;

							case "Blade.BladePictureBox":

								BladePictureBox bladePictureBox = (BladePictureBox) cCtrl;
								bladePictureBox.Dispose();
								break;

							case "Blade.BladeIPAddress":

								BladeIPAddress bladeIPAddressCtrl = (BladeIPAddress) cCtrl;
								bladeIPAddressCtrl.Dispose();
								break;

							case "Blade.BladeDiscreteEdit":

								BladeDiscreteEdit bladeDiscreteEditCtrl = (BladeDiscreteEdit) cCtrl;
								bladeDiscreteEditCtrl.Dispose();
								break;

							case "Blade.BladeSoftKeyBox":

								BladeSoftKeyBox bladeSoftKeyBoxCtrl = (BladeSoftKeyBox) cCtrl;
								bladeSoftKeyBoxCtrl.Dispose();
								break;

						}
					}
				}
			}
			catch(System.Exception exc)
			{
				Console.WriteLine("BladeForm UnLoadForm" + exc.Message);
			}

			// Clearing the array marks the form as unloaded, so a second UnLoadForm returns true
			// immediately.
			m_FormControls = null;
			return true;
		}

		private void UpdateLocalVariablesToControls()
		{
			// For each variable, every control is scanned and those whose ControlId matches the
			// variable ID, ignoring case, receive its default value. This costs variables times
			// controls comparisons, and buttons, check boxes and soft key boxes have no case.
			if(m_LocalVariables == null || m_FormControls == null)
				return;
			
			try
			{
				int nTotalVariables = m_LocalVariables.Length;
				foreach(LocalVariables aVar in m_LocalVariables)
				{
					if(aVar != null)
					{
						foreach(Control cCtrl in m_FormControls)
						{
							if(cCtrl != null)
							{
								string aType = cCtrl.GetType().ToString();
								switch(aType)
								{
									case "Blade.BladeLabel":

										if(string.Compare(((BladeLabel)cCtrl).ControlId,aVar.ID,true) == 0)
										{
											((BladeLabel)cCtrl).Text = aVar.DefaultValue;
										}
										break;

									case "Blade.BladeStaticLabel":

										if(string.Compare(((BladeStaticLabel)cCtrl).ControlId,aVar.ID,true) == 0)
										{
											((BladeStaticLabel)cCtrl).Text = aVar.DefaultValue;
										}
										break;

									case "Blade.BladeTextBox":

										if(string.Compare(((BladeTextBox)cCtrl).ControlId,aVar.ID,true) == 0)
										{
											((BladeTextBox)cCtrl).Text = aVar.DefaultValue;
											// MaxLength is applied only for a positive Length; 0,
											// the value LoadLocalVariables uses for an empty
											// Length column, leaves the box's limit unchanged.
											if(aVar.Length > 0)
												((BladeTextBox)cCtrl).MaxLength = aVar.Length;
										}
										break;

									case "Blade.BladeComboBox":
										
										// The combo's value list is set before the default is
										// selected. An exception anywhere in the loops is logged
										// and stops the remaining updates.
										if(string.Compare(((BladeComboBox)cCtrl).ControlId,aVar.ID,true) == 0)
										{
											((BladeComboBox)cCtrl).SetComboValues(aVar.ListOfValues);
											((BladeComboBox)cCtrl).SetSelectedValue(aVar.DefaultValue);
										}
										break;

									case "Blade.BladeWeightDisplayCtrl":

										if(string.Compare(((BladeWeightDisplayCtrl)cCtrl).ControlId,aVar.ID,true) == 0)
										{
											((BladeWeightDisplayCtrl)cCtrl).Text = aVar.DefaultValue;
										}
										break;

									case "Blade.BladeWeightCtrl":

										if(string.Compare(((BladeWeightCtrl)cCtrl).ControlId,aVar.ID,true) == 0)
										{
											((BladeWeightCtrl)cCtrl).Text = aVar.DefaultValue;
										}
										break;
									
									case "Blade.BladeListCtrl":

										if(string.Compare(((BladeListCtrl)cCtrl).ControlId,aVar.ID,true) == 0)
										{
											((BladeListCtrl)cCtrl).Text = aVar.DefaultValue;
										}
										break;

									case "Blade.BladePictureBox":

										if(string.Compare(((BladePictureBox)cCtrl).ControlId,aVar.ID,true) == 0)
										{
											((BladePictureBox)cCtrl).Text = aVar.DefaultValue;
										}
										break;
									
									case "Blade.BladeIPAddress":

										if(string.Compare(((BladeIPAddress)cCtrl).ControlId,aVar.ID,true) == 0)
										{
											((BladeIPAddress)cCtrl).Text = aVar.DefaultValue;
										}
										break;

									case "Blade.BladeDiscreteEdit":

										if(string.Compare(((BladeDiscreteEdit)cCtrl).ControlId,aVar.ID,true) == 0)
										{
											((BladeDiscreteEdit)cCtrl).Text = aVar.DefaultValue;
										}
										break;
								}
							}
						}
					}
				}
			}
			catch(System.Exception exc)
			{
				Console.WriteLine("BladeForm UpdateLocalVariablesToControls" + exc.Message);
			}
		}

		private void LoadLocalVariables(DataTable dtLocalVariables)
		{
			// Zero rows leave m_LocalVariables as LoadForm set it, null. Any exception, such as a
			// non-numeric Length, is swallowed, leaving the remaining entries null, and callers
			// skip null entries.
			if(dtLocalVariables == null)
				return;

			try
			{
				int nTotalVariables = dtLocalVariables.Rows.Count;

				if(nTotalVariables == 0)
					return;
				
				m_LocalVariables = new LocalVariables[nTotalVariables];

					string sTemp;
					for(int ii = 0; ii < nTotalVariables; ii++)
					{
						m_LocalVariables[ii] = new LocalVariables();

						sTemp = dtLocalVariables.Rows[ii]["ID"].ToString();
						m_LocalVariables[ii].ID = sTemp;

						sTemp = dtLocalVariables.Rows[ii]["Type"].ToString();
						m_LocalVariables[ii].Type = sTemp;

						sTemp = dtLocalVariables.Rows[ii]["Length"].ToString();
						if(sTemp.Length > 0)
							m_LocalVariables[ii].Length = Convert.ToInt32(sTemp);
						else
							m_LocalVariables[ii].Length = 0;

						sTemp = dtLocalVariables.Rows[ii]["DefaultValue"].ToString();
						// Defaults are substituted at load time, so they depend on the parameter
						// lists LoadForm filled just before this call.
						ReplaceParameters(ref sTemp,0);
						m_LocalVariables[ii].DefaultValue = sTemp;

						sTemp = dtLocalVariables.Rows[ii]["Values"].ToString();
						m_LocalVariables[ii].ListOfValues = sTemp;
					}
			}
			catch
			{
			}
		}

		/// Valbue of a local variable can be set from outside the form
		public void SetLocalVariable(string sLocalVariable,string sValue)
		{
			// Only the first variable whose ID matches, ignoring case, is updated; no match
			// changes nothing. The control is not refreshed here, and LoadForm rebuilds
			// m_LocalVariables, so a value set before a load is replaced.
			if(m_LocalVariables == null)
				return;
			
			try
			{
				for(int ii = 0; ii < m_LocalVariables.Length; ii++)
				{
					if(m_LocalVariables[ii] == null)
						continue;

					if(string.Compare(m_LocalVariables[ii].ID,sLocalVariable,true) == 0)
					{
						m_LocalVariables[ii].DefaultValue = sValue;
						break;
					}
				}
			}
			catch(System.Exception exc)
			{
				Console.WriteLine("BladeForm SetLocalVariables " + exc.Message);
			}
		}

		private void UnloadPanelButtons()
		{
			// Resets five panel buttons, so m_PanelButton needs at least five entries. Each image
			// is disposed before the image list is cleared, and all tooltips are removed.
			for(int ii = 0; ii < 5; ii++)
			{
				this.m_PanelButton[ii].Text = "";
				this.m_PanelButton[ii].ImageIndex = -1;
				this.m_PanelButton[ii].Enabled = false;
				this.m_PanelButton[ii].Visible = false;
				this.m_PanelButton[ii].Image = null;
			}

			for(int ii = 0; ii < m_PanelButtonImages.Images.Count; ii++)
			{
				m_PanelButtonImages.Images[ii].Dispose();
			}

			m_PanelButtonImages.Images.Clear();
			if(m_PanelBtnToolTip != null)
				m_PanelBtnToolTip.RemoveAll();
		}

		/// Displays form on BladeUI
		/// Controls are aligned to fit on BladeUI
		private void DisplayForm(bool bAddToPanel)
		{
			// Every exit path, including the no-controls return and the exception handler, pairs
			// this SuspendLayout with ResumeLayout(false).
			m_pBladeUI.SuspendLayout();
			try
			{
				int nTabIndex = 0;
				m_lblFrmTitle.Text = m_sFormTitle;
				// The title is shown even when the form has no controls.
				m_lblFrmTitle.Visible = true;
				if(m_FormControls == null)
				{
					m_pBladeUI.ResumeLayout(false);
					return;
				}

				// With auto-align, AdjustPositions places the controls. Otherwise each label
				// buddy's width is set to the control's X minus the buddy's X minus 10; for
				// example, a control at 200 with a buddy at 20 gives a width of 170, leaving a
				// 10-pixel gap.
				if(m_bAutoAlign)
					AdjustPositions();

				foreach(Control aCtrl in m_FormControls)
				{
					if(aCtrl != null)
					{
						// Tab indexes follow array order over non-null slots only.
						aCtrl.TabIndex = nTabIndex++;
						string aType = aCtrl.GetType().ToString();
						switch(aType)
						{
							case "Blade.BladeLabel":

								BladeLabel bladelabelCtrl = (BladeLabel) aCtrl;
								if(bAddToPanel)
									bladelabelCtrl.AddToPanel(m_pControlPanel);
								break;

							case "Blade.BladeStaticLabel":

								BladeStaticLabel bladeStaticLabelCtrl = (BladeStaticLabel) aCtrl;
								if(!m_bAutoAlign)
									if(bladeStaticLabelCtrl.LabelBuddy != null)
										bladeStaticLabelCtrl.LabelBuddy.Width =	bladeStaticLabelCtrl.Location.X 
											- bladeStaticLabelCtrl.LabelBuddy.Location.X - 10;

								if(bAddToPanel)
									bladeStaticLabelCtrl.AddToPanel(m_pControlPanel);
								break;

							case "Blade.BladeTextBox":

								BladeTextBox bladeTextBoxCtrl = (BladeTextBox) aCtrl;
								if(!m_bAutoAlign)
									if(bladeTextBoxCtrl.LabelBuddy != null)
										bladeTextBoxCtrl.LabelBuddy.Width = bladeTextBoxCtrl.Location.X 
											- bladeTextBoxCtrl.LabelBuddy.Location.X - 10;

								if(bAddToPanel)
									bladeTextBoxCtrl.AddToPanel(m_pControlPanel);
								break;

							case "Blade.BladeComboBox":

								BladeComboBox bladeComboBox = (BladeComboBox) aCtrl;
								if(!m_bAutoAlign)
									if(bladeComboBox.LabelBuddy != null)
										bladeComboBox.LabelBuddy.Width = bladeComboBox.Location.X 
											- bladeComboBox.LabelBuddy.Location.X - 10;

								if(bAddToPanel)
									bladeComboBox.AddToPanel(m_pControlPanel);
								break;

							case "Blade.BladeWeightDisplayCtrl":

								BladeWeightDisplayCtrl bladeWeightDisplayCtrl = (BladeWeightDisplayCtrl) aCtrl;

								if(!m_bAutoAlign)
									if(bladeWeightDisplayCtrl.LabelBuddy != null)
										bladeWeightDisplayCtrl.LabelBuddy.Width = bladeWeightDisplayCtrl.Location.X 
											- bladeWeightDisplayCtrl.LabelBuddy.Location.X - 10;
								if(bAddToPanel)
									bladeWeightDisplayCtrl.AddToPanel(m_pControlPanel);
								// Blade Setup
								bladeWeightDisplayCtrl.ShowTareWindow	 = true;
								bladeWeightDisplayCtrl.ScaleName	     = "Scl-1";
								bladeWeightDisplayCtrl.Keys				 = (short) 3;
								bladeWeightDisplayCtrl.SetKeyText((short) 0, "Tare");
								bladeWeightDisplayCtrl.SetKeyText((short) 1, "Clear");
								bladeWeightDisplayCtrl.SetKeyText((short) 2, "Zero");
								bladeWeightDisplayCtrl.NetWeight		 = "";
								bladeWeightDisplayCtrl.TareWeight		 = "";

								break;

							case "Blade.BladeWeightCtrl":

								BladeWeightCtrl bladeWeightCtrl = (BladeWeightCtrl) aCtrl;
								if(!m_bAutoAlign)
									if(bladeWeightCtrl.LabelBuddy != null)
										bladeWeightCtrl.LabelBuddy.Width = bladeWeightCtrl.Location.X 
											- bladeWeightCtrl.LabelBuddy.Location.X - 10;

								if(bAddToPanel)
								{
									// TabOrder receives the index after the control's own
									// TabIndex, and a combo variant uses one more. For example,
									// TabIndex 3 gives TabOrder 4, and if WeightCombo is set the
									// next control gets 5.
									bladeWeightCtrl.TabOrder = nTabIndex;
									if(bladeWeightCtrl.WeightCombo)
										nTabIndex++;
									bladeWeightCtrl.AddToPanel(m_pControlPanel);
								}
								break;

							case "Blade.BladeListCtrl":

								BladeListCtrl bladeListCtrl = (BladeListCtrl) aCtrl;
								if(!m_bAutoAlign)
									if(bladeListCtrl.LabelBuddy != null)
										bladeListCtrl.LabelBuddy.Width = bladeListCtrl.Location.X 
											- bladeListCtrl.LabelBuddy.Location.X - 10;

								if(bAddToPanel)
									bladeListCtrl.AddToPanel(m_pControlPanel);
								break;

							case "Blade.BladeButton":

								BladeButton bladeButtonCtrl = (BladeButton) aCtrl;

								if(bAddToPanel)
									bladeButtonCtrl.AddToPanel(m_pControlPanel);
								break;

							case "Blade.BladeCheckBox":

								BladeCheckBox bladeCheckBox = (BladeCheckBox) aCtrl;
								if(bAddToPanel)
									bladeCheckBox.AddToPanel(m_pControlPanel);
								break;

							case "Blade.BladePictureBox":

								BladePictureBox bladePictureBox = (BladePictureBox) aCtrl;
								if(bAddToPanel)
									bladePictureBox.AddToPanel(m_pControlPanel);
								break;

							case "Blade.BladeIPAddress":

								BladeIPAddress bladeIPAddressCtrl = (BladeIPAddress) aCtrl;
								if(bAddToPanel)
									bladeIPAddressCtrl.AddToPanel(m_pControlPanel);
								break;

							case "Blade.BladeDiscreteEdit":

								BladeDiscreteEdit bladeDiscreteEditCtrl = (BladeDiscreteEdit) aCtrl;
								if(bAddToPanel)
									bladeDiscreteEditCtrl.AddToPanel(m_pControlPanel);
								break;

							case "Blade.BladeSoftKeyBox":

								BladeSoftKeyBox bladeSoftKeyBoxCtrl = (BladeSoftKeyBox) aCtrl;
								if(bAddToPanel)
									bladeSoftKeyBoxCtrl.AddToPanel(m_pControlPanel);
								break;
						}
					}
				}
			}
			catch(System.Exception exc)
			{
				// After an exception, the remaining controls are neither positioned nor added, and
				// layout is resumed before returning.
				Console.WriteLine("BladeForm DisplayForm " + exc.Message);
				m_pBladeUI.ResumeLayout(false);
				return;
			}
			m_pBladeUI.ResumeLayout(false);
		}
	}
}
