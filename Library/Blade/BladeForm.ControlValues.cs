/// FILENAME: BladeForm.cs
/// DESCRIPTION: Implements the Blade Forms as Interpreted from the XML.

using System;
using System.Windows.Forms;
using Blade; 
using System.Resources;

namespace Blade
{
	public partial class BladeForm
	{
		/// <summary>
		/// Applies the condition and action of every form control whose ControlId matches
		/// sControlId, ignoring case. The match sets Enabled and Visible, and for some control
		/// types it reloads the control's value. Controls with other ids are left as they are.
		/// </summary>
		public void RefreshControl( string sControlId )
		{
			BladeTextBox bTextBox;
			BladeLabel bLabel;
			BladeWeightDisplayCtrl bWeightDisplay;
			BladeComboBox bCombo;
			BladeWeightCtrl bWeightCtrl;
			BladeButton bButton;
			BladeListCtrl bListCtrl;
			BladeCheckBox bCheckBox;
			BladeStaticLabel bStaticLabel;
			BladePictureBox bPicture;
			BladeIPAddress bIPAddress;
			BladeDiscreteEdit bDiscreteEdit;

			// Holds the control being examined in this pass of the loop; it is read again after
			// the first switch to apply the refresh result.
			Control	ctrlTemp = null;
			// Any exception ends the whole pass and is swallowed without logging, so controls
			// later in the array are not refreshed.
			try
			{
				// Every slot of m_FormControls is visited, so several controls sharing the same id
				// are all refreshed, each from its own Condition and Action.
				for ( int i = 0;i<this.m_FormControls.Length;i++)
				{
					ctrlTemp = this.m_FormControls[i];
					if ( ctrlTemp != null )
					{ 
						// These stay empty for a control whose id does not match, and an empty
						// pair makes the later refresh step skip that control.
						string sCondition = "";
						string sAction = "";
					
						// The switch compares the runtime type's full name, so only these exact
						// classes are handled; a derived class has a different name and matches no
						// case.
						switch (ctrlTemp.GetType().ToString())
						{
							case "Blade.BladeLabel":
							{
								bLabel = (BladeLabel)ctrlTemp;
								if (string.Compare(bLabel.ControlId, sControlId, true) == 0)
								{
									sCondition = bLabel.Condition;
									sAction = bLabel.Action;
								}
								break;
							}
							case "Blade.BladeStaticLabel":
							{
								bStaticLabel = (BladeStaticLabel)ctrlTemp;
								if (string.Compare(bStaticLabel.ControlId, sControlId, true) == 0)
								{
									sCondition = bStaticLabel.Condition;
									sAction = bStaticLabel.Action;
								}
								break;
							}
							case "Blade.BladeTextBox":
							{
								bTextBox = (BladeTextBox)ctrlTemp;
								if (string.Compare(bTextBox.ControlId, sControlId, true) == 0)
								{
									sCondition = bTextBox.Condition;
									sAction = bTextBox.Action;
								}
								break;
							}
							case "Blade.BladeComboBox":
							{
								bCombo = (BladeComboBox)ctrlTemp;
								if (string.Compare(bCombo.ControlId, sControlId, true) == 0)
								{
									sCondition = bCombo.Condition;
									sAction = bCombo.Action;
								}
								break;
							}
							case "Blade.BladeWeightDisplayCtrl":
							{
								bWeightDisplay = (BladeWeightDisplayCtrl)ctrlTemp;
								if (string.Compare(bWeightDisplay.ControlId, sControlId, true) == 0)
								{
									sCondition = bWeightDisplay.Condition;
									sAction = bWeightDisplay.Action;
								}
								break;
							}
							case "Blade.BladeWeightCtrl":
							{
								bWeightCtrl = (BladeWeightCtrl)ctrlTemp;
								if (string.Compare(bWeightCtrl.ControlId, sControlId, true) == 0)
								{
									sCondition = bWeightCtrl.Condition;
									sAction = bWeightCtrl.Action;
								}
								break;
							}
							// The list, check box and picture box cases do not compare ids, so
							// their condition and action stay empty and they are never refreshed
							// by this method.
							case "Blade.BladeListCtrl":
							{
								bListCtrl = (BladeListCtrl)ctrlTemp;
								break;
							}
							case "Blade.BladeButton":
							{
								bButton = (BladeButton)ctrlTemp;
								if (string.Compare(bButton.ControlId, sControlId, true) == 0)
								{
									sCondition = bButton.Condition;
									sAction = bButton.Action;
								}
								break;
							}
							case "Blade.BladeCheckBox":
							{
								bCheckBox = (BladeCheckBox)ctrlTemp;
								break;
							}
							case "Blade.BladePictureBox":
							{
								bPicture = (BladePictureBox)ctrlTemp;
								break;
							}
							case "Blade.BladeIPAddress":
							{
								bIPAddress = (BladeIPAddress)ctrlTemp;
								if (string.Compare(bIPAddress.ControlId, sControlId, true) == 0)
								{
									sCondition = bIPAddress.Condition;
									sAction = bIPAddress.Action;
								}
								break;
							}
							case "Blade.BladeDiscreteEdit":
							{
								bDiscreteEdit = (BladeDiscreteEdit)ctrlTemp;
								if (string.Compare(bDiscreteEdit.ControlId, sControlId, true) == 0)
								{
									sCondition = bDiscreteEdit.Condition;
									sAction = bDiscreteEdit.Action;
								}
								break;
							}
						}
						if(ctrlTemp != null)
						{
							// These defaults survive when GetControlRefresh returns a value with
							// no case below; the control then ends up enabled, visible and not
							// reloaded.
							Boolean bEnabled = true;
							Boolean bVisible = true;
							Boolean bLoad = false;
							RefreshType retCode = default(RefreshType);
							// The refresh rule is evaluated only for a control whose id matched
							// and that has a condition, an action or both.
							if(sCondition.Length > 0 || sAction.Length > 0)
							{
								// GetControlRefresh turns the condition and action into a
								// RefreshType, which the switch below maps onto the three flags.
								retCode = this.GetControlRefresh (sCondition, sAction);
								switch(retCode)
								{
									
									// The visible types leave bEnabled at its default of true, so
									// they also enable the control; the RELOAD variant
									// additionally sets bLoad.
									case RefreshType.REFRESHTYPE_VISABLE:
									case RefreshType.REFRESHTYPE_VISABLERELOAD:
									{
										bVisible = true;
										if(retCode == RefreshType.REFRESHTYPE_VISABLERELOAD)
											bLoad =true;
										break;
									}
									// Only visibility changes here; bEnabled keeps its default of
									// true.
									case RefreshType.REFRESHTYPE_INVISABLE:
									{
										bVisible = false;
										break;
									}
									case RefreshType.REFRESHTYPE_ENABLE:
									case RefreshType.REFRESHTYPE_ENABLERELOAD:
									{
										bEnabled  = true;
										if(retCode == RefreshType.REFRESHTYPE_ENABLERELOAD)
											bLoad = true;
										break;
									}
									case RefreshType.REFRESHTYPE_DISABLE:
									case RefreshType.REFRESHTYPE_DISABLERELOAD:
									{
										bEnabled  = false;
										if(retCode == RefreshType.REFRESHTYPE_DISABLERELOAD)
											bLoad = true;
										break;
									}
									case RefreshType.REFRESHTYPE_SHOW:
									case RefreshType.REFRESHTYPE_SHOWRELOAD:
									{
										bVisible = true;
										bEnabled  = true;
										if(retCode == RefreshType.REFRESHTYPE_SHOWRELOAD)
										bLoad = true;
										break;
									}
									// HIDE and HIDERELOAD keep the control visible but disabled.
									// For example, HIDERELOAD gives Visible = true, Enabled =
									// false and a reload.
									case RefreshType.REFRESHTYPE_HIDE:
									case RefreshType.REFRESHTYPE_HIDERELOAD:
									{
										bVisible = true;
										bEnabled  = false;
										if(retCode == RefreshType.REFRESHTYPE_HIDERELOAD)
										bLoad = true;
										break;
									}
									// The control is hidden but left enabled, with no reload.
									case RefreshType.REFRESHTYPE_INVISABLEENABLE:
									{
										bVisible = false;
										bEnabled = true;
										break;
									}
									// Both flags are cleared and no reload is done.
									case RefreshType.REFRESHTYPE_INACTIVE:
									{
										bVisible = false;
										bEnabled = false;
										break;
									}
									
									// Only the reload is requested; bVisible and bEnabled keep
									// their defaults of true, so the control also becomes visible
									// and enabled.
									case RefreshType.REFRESHTYPE_RELOAD:
									{
										bLoad = true;
										break;
									}
									
								}

								// The flags are written back by exact type. A reload is attempted
								// only for labels, static labels, weight displays, combo boxes and
								// weight controls. Text boxes, lists, buttons, check boxes,
								// picture boxes, IP address and discrete edit controls only get
								// Enabled and Visible.
								switch (ctrlTemp.GetType().ToString())
								{
									case "Blade.BladeLabel":
									{
										bLabel = (BladeLabel)ctrlTemp;
										bLabel.Enabled = bEnabled;
										bLabel.Visible = bVisible;
										if(bLoad)
										{
											ReloadControl(ctrlTemp, bLabel.ControlId);
										}
										break;
									}
									case "Blade.BladeStaticLabel":
									{
										bStaticLabel = (BladeStaticLabel)ctrlTemp;
										bStaticLabel.Enabled = bEnabled;
										bStaticLabel.Visible = bVisible;
										if(bLoad)
										{
											ReloadControl(ctrlTemp, bStaticLabel.ControlId);
										}
										break;
									}
									case "Blade.BladeTextBox":
									{
										bTextBox = (BladeTextBox)ctrlTemp;
										bTextBox.Enabled = bEnabled;
										bTextBox.Visible = bVisible;
										break;
									}
									case "Blade.BladeWeightDisplayCtrl":
									{
										bWeightDisplay = (BladeWeightDisplayCtrl)ctrlTemp;
										bWeightDisplay.Enabled = bEnabled;
										bWeightDisplay.Visible = bVisible;
										if(bLoad)
										{
											// ReloadControl has no case for a weight display, so
											// this call reaches its default branch and changes
											// nothing.
											ReloadControl(ctrlTemp, bWeightDisplay.ControlId);
										}
										break;
									}
									case "Blade.BladeComboBox":
									{
										bCombo = (BladeComboBox)ctrlTemp;
										bCombo.Enabled = bEnabled;
										bCombo.Visible = bVisible;
										if(bLoad)
										{
											ReloadControl(ctrlTemp, bCombo.ControlId);
										}
										break;
									}
									case "Blade.BladeWeightCtrl":
									{
										bWeightCtrl = (BladeWeightCtrl)ctrlTemp;
										bWeightCtrl.Enabled = bEnabled;
										bWeightCtrl.Visible = bVisible;
										if(bLoad)
										{
											ReloadControl(ctrlTemp, bWeightCtrl.ControlId);
										}
										break;
									}
									case "Blade.BladeListCtrl":
									{
										bListCtrl = (BladeListCtrl)ctrlTemp;
										bListCtrl.Enabled = bEnabled;
										bListCtrl.Visible = bVisible;
										break;
									}
									case "Blade.BladeButton":
									{
										bButton = (BladeButton)ctrlTemp;
										bButton.Enabled = bEnabled;
										bButton.Visible = bVisible;
										break;
									}
									case "Blade.BladeCheckBox":
									{
										bCheckBox = (BladeCheckBox)ctrlTemp;
										bCheckBox.Enabled = bEnabled;
										bCheckBox.Visible = bVisible;
										break;
									}
									case "Blade.BladePictureBox":
									{
										bPicture = (BladePictureBox)ctrlTemp;
										bPicture.Enabled = bEnabled;
										bPicture.Visible = bVisible;
										break;
									}
									case "Blade.BladeIPAddress":
									{
										bIPAddress = (BladeIPAddress)ctrlTemp;
										bIPAddress.Enabled = bEnabled;
										bIPAddress.Visible = bVisible;
										break;
									}
									case "Blade.BladeDiscreteEdit":
									{
										bDiscreteEdit = (BladeDiscreteEdit)ctrlTemp;
										bDiscreteEdit.Enabled = bEnabled;
										bDiscreteEdit.Visible = bVisible;
										break;
									}
								}
								
							}
						}
					}
				}
			} 
			catch (Exception )
			{
			}
		}

        /// <summary>
        /// This method does nothing unless both GetAllValues and GetValue are set. It also does nothing for
        /// types with no case here. Errors are written to the console and never rethrown.
        /// </summary>
        private void ReloadControl( Control ctrlTemp, string sSharedVar )
        {
            // Holds the full runtime type name; the switch below picks the reload behaviour from
            // it.
            string sType;
            try
            {
                // Both delegates are needed even for types that use only one of them, so a missing
                // GetAllValues also blocks label reloads.
                if ( this.GetAllValues == null || this.GetValue == null )
                {
                    return;
                }
                sType = ctrlTemp.GetType().ToString();
                switch ( sType )
                {
                    case "Blade.BladeLabel":
                    {
                        // The value is read back through GetValue and written with SetValue, which
                        // updates every control carrying this id, not only ctrlTemp.
                        this.SetValue( sSharedVar, this.GetValue( sSharedVar ) );
                        return;
                    }
                    case "Blade.BladeStaticLabel":
                    {
                        this.SetValue( sSharedVar, this.GetValue( sSharedVar ) );
                        return;
                    }
                    case "Blade.BladeComboBox":
                    {
                        // The item list is reloaded before the selection is set, so the selection
                        // is applied against the fresh items. FireComboEvent then runs last, after
                        // the new selection is in place.
                        this.SetComboValues( sSharedVar, this.GetAllValues( sSharedVar ) );
                        ( ( BladeComboBox )ctrlTemp ).SetSelectedValue( this.GetValue( sSharedVar ) );
                        ( ( BladeComboBox )ctrlTemp ).FireComboEvent();
                        return;
                    }
                    case "Blade.BladeWeightCtrl":
                    {
                        BladeWeightCtrl bWeightTemp = ( BladeWeightCtrl )ctrlTemp;
                        // Only the unit is reloaded for a weight control, and only when a unit
                        // variable is configured; the weight text itself is left untouched.
                        if ( bWeightTemp.UnitSharedVariable.Length > 0 )
                        {
                            bWeightTemp.Unit = this.GetDisplayValue( bWeightTemp.UnitSharedVariable, false );
                            return;
                        }
                        return;
                    }
                    // Every other type, including the weight display, returns without reloading
                    // anything.
                    default:
                    {
                        return;
                    }
                }
            }
            catch ( Exception exc )
            {
                Console.WriteLine( "BladeForm ReloadControl " + exc.Message );
            }
        }

        /// <summary>
        /// Returns the current value shown by the first control whose id matches sSharedVar,
        /// ignoring case. If no control matches, the DefaultValue of a matching local variable is
        /// returned. Otherwise the result is an empty string.
        /// </summary>
        public string GetControlValue( string sSharedVar )
        {
            Control bControl;
            int num;
			BladeTextBox bTextBox;
			BladeLabel	bLabel;
			BladeComboBox	bCombo;
			BladeWeightDisplayCtrl	bWeight;
			BladeWeightCtrl	bWeightCtrl;
			BladeListCtrl	bList;
			BladeStaticLabel bStaticLabel;
			BladePictureBox bPicture;
			BladeIPAddress bIP;
			BladeDiscreteEdit bEdit;

			try
			{
				// The array is scanned from index 0, and the first matching control wins, so with
				// duplicate ids the lowest index decides the result.
				for (num = 0; num < this.m_FormControls.Length; num++)
				{
					bControl = this.m_FormControls[num];
					if ( bControl != null )
					{
						// Buttons and check boxes have no case here and fall to default, so a
						// query for a button's id goes on to the local variable search.
						switch (bControl.GetType().ToString())
						{
							case "Blade.BladeLabel":
							{
								bLabel = (BladeLabel)bControl;
								if (string.Compare(bLabel.ControlId, sSharedVar, true) == 0)
								{
									return bLabel.Text;
								}
								break;
							}
							case "Blade.BladeStaticLabel":
							{
								bStaticLabel = (BladeStaticLabel)bControl;
								if (string.Compare(bStaticLabel.ControlId, sSharedVar, true) == 0)
								{
									return bStaticLabel.Text;
								}
								break;
							}
							case "Blade.BladeTextBox":
							{
								bTextBox = (BladeTextBox)bControl;
								if (string.Compare(bTextBox.ControlId, sSharedVar, true) == 0)
								{
									return bTextBox.Text;
								}
								break;
							}
							case "Blade.BladeComboBox":
							{
								bCombo = (BladeComboBox)bControl;
								if (string.Compare(bCombo.ControlId, sSharedVar, true) == 0)
								{
									// A combo box reports its selected value through
									// GetSelectedValue rather than its Text.
									return bCombo.GetSelectedValue();
								}
								break;
							}
							case "Blade.BladeWeightDisplayCtrl":
							{
								bWeight = (BladeWeightDisplayCtrl)bControl;
								if (string.Compare(bWeight.ControlId, sSharedVar, true) == 0)
								{
									return bWeight.Text;
								}
								break;
							}
							case "Blade.BladeWeightCtrl":
							{
								bWeightCtrl = (BladeWeightCtrl)bControl;
								if (string.Compare(bWeightCtrl.ControlId, sSharedVar, true) == 0)
								{
									return bWeightCtrl.Text;
								}
								break;
							}
							case "Blade.BladeListCtrl":
							{
								bList = (BladeListCtrl)bControl;
								if (string.Compare(bList.ControlId, sSharedVar, true) == 0)
								{
									// A list control with the id always yields an empty string,
									// and this ends the search, so local variables are not
									// consulted for that id.
									return "";
								}
								continue;
							}
							case "Blade.BladePictureBox":
							{
								bPicture = (BladePictureBox)bControl;
								if (string.Compare(bPicture.ControlId, sSharedVar, true) == 0)
								{
									return bPicture.Text;
								}
								break;
							}
							case "Blade.BladeIPAddress":
							{
								bIP = (BladeIPAddress)bControl;
								if (string.Compare(bIP.ControlId, sSharedVar, true) == 0)
								{
									return bIP.Text;
								}
								break;
							}
							case "Blade.BladeDiscreteEdit":
							{
								bEdit = (BladeDiscreteEdit)bControl;
								if (string.Compare(bEdit.ControlId, sSharedVar, true) == 0)
								{
									return bEdit.Text;
								}
								break;
							}
							// A soft key box with the queried id gives the queried name unchanged.
							case "Blade.BladeSoftKeyBox":
							{
								if (string.Compare(((BladeSoftKeyBox)bControl).ControlId, sSharedVar, true) == 0)
								{
									return sSharedVar;
								}
								break;
							}
							default:
							{
								continue;
							}
						}
					}
				}

				// Local variables are searched only when no control matched. A null array or null
				// entries are skipped, and the first ID match returns its DefaultValue.
				if (this.m_LocalVariables != null)
				{
					for (int i = 0; i < this.m_LocalVariables.Length; i++)
					{
						LocalVariables lclTemp = this.m_LocalVariables[i];
						if (lclTemp != null)
						{
							if (string.Compare(sSharedVar, lclTemp.ID, true) == 0)
							{
								return lclTemp.DefaultValue;
							}
						}
					}
				}
			} 
			catch (Exception exc)
			{
				Console.WriteLine("BladeForm GetcontrolValue " + exc.Message);
			}
			// An empty string is the result both for an unknown id and after any exception logged
			// above.
			return "";
		}

		/// <summary>
		/// Writes sValue into every control whose ControlId matches sSharedVar, ignoring case.
		/// Buttons, check boxes, soft key boxes and unknown types are never written.
		/// </summary>
		public void SetValue(string sSharedVar,string sValue)
		{
			Control bControl;
			BladeTextBox bTextBox;
			BladeLabel bLabel;
			BladeWeightDisplayCtrl bWeight;
			BladeComboBox bCombo;
			BladeWeightCtrl bWeightCtrl;
			BladeListCtrl bList;
			BladeStaticLabel bStaticLabel;
			BladePictureBox bPicture;
			BladeIPAddress bIP;
			BladeDiscreteEdit bEdit;

			// A null or empty control array makes this call do nothing.
			if (this.m_FormControls != null)
			{
				if (m_FormControls.Length > 0)
				{
					try
					{
						// Each branch continues rather than returns, so all controls that share
						// the id receive the value, not just the first.
						for (int num = 0; num < this.m_FormControls.Length; num++)
						{
							bControl = this.m_FormControls[num];
							if ( bControl != null )
							{
								switch (bControl.GetType().ToString())
								{
									case "Blade.BladeLabel":
									{
										bLabel = (BladeLabel)bControl;
										if (string.Compare(bLabel.ControlId, sSharedVar, true) == 0)
										{
											bLabel.Text = sValue;
											// Control.Update paints the label's invalidated area
											// right away, so the new text shows without waiting
											// for the message loop.
											bLabel.Update();
											continue;
										}
										continue;
									}
									case "Blade.BladeStaticLabel":
									{
										bStaticLabel = (BladeStaticLabel)bControl;
										if (string.Compare(bStaticLabel.ControlId, sSharedVar, true) == 0)
										{
											bStaticLabel.Text = sValue;
											bStaticLabel.Update();
											continue;
										}
										continue;
									}
									case "Blade.BladeTextBox":
									{
										bTextBox = (BladeTextBox)bControl;
										if (string.Compare(bTextBox.ControlId, sSharedVar, true) == 0)
										{
											bTextBox.Text = sValue;
											continue;
										}
										continue;
									}
									case "Blade.BladeWeightDisplayCtrl":
									{
										bWeight = (BladeWeightDisplayCtrl)bControl;
										if (string.Compare(bWeight.ControlId, sSharedVar, true) == 0)
										{
											bWeight.Text = sValue;
											continue;
										}
										continue;
									}
									case "Blade.BladeComboBox":
									{
										bCombo = (BladeComboBox)bControl;
										if (string.Compare(bCombo.ControlId, sSharedVar, true) == 0)
										{
											// An empty value leaves the combo's current selection
											// unchanged instead of clearing it.
											if (sValue.Length > 0)
											{
												bCombo.SetSelectedValue(sValue);
											}   
											continue;
										}
										continue;
									}
									case "Blade.BladeWeightCtrl":
									{
										bWeightCtrl = (BladeWeightCtrl)bControl;
										if (string.Compare(bWeightCtrl.ControlId, sSharedVar, true) == 0)
										{
											// For a weight combo, the units are loaded before the
											// text is set, so the unit list is present before the
											// value and unit are applied. The unit variable's list
											// is "code=display", and the unit is later selected by
											// its display text, so the box lists the display texts.
											if (bWeightCtrl.WeightCombo)
											{
												// The pattern removes each code and its equals sign.
												// For example, "kg=Kilograms,lb=Pounds" becomes
												// "Kilograms,Pounds", which LoadUnits receives.
												bWeightCtrl.LoadUnits(System.Text.RegularExpressions.Regex.Replace(this.GetAllValues( bWeightCtrl.UnitSharedVariable), "[^,=]*=", "") );
											}
											bWeightCtrl.Text = sValue;
											// The unit is not refreshed when the trimmed value
											// contains an inner space, for example "12.5 kg", or
											// when no unit variable is configured. A plain "12.5"
											// with a unit variable takes its unit from GetDisplayValue.
											if ((sValue.Trim().IndexOf(" ") != -1) || bWeightCtrl.UnitSharedVariable.Length <= 0)
											{
												continue;
											}
											// Both branches assign the unit from GetDisplayValue
											// in the same way, so WeightCombo does not alter this
											// step.
											if (!bWeightCtrl.WeightCombo)
											{
												bWeightCtrl.Unit = this.GetDisplayValue( bWeightCtrl.UnitSharedVariable, false);
												continue;
											}
											else
											{
												bWeightCtrl.Unit = this.GetDisplayValue( bWeightCtrl.UnitSharedVariable, false );
												continue;
											}
										}
										continue;
									}
									case "Blade.BladeListCtrl":
									{
										// A list control takes the value through its Text property
										// here, while GetControlValue always reports an empty
										// string for it.
										bList = (BladeListCtrl)bControl;
										if (string.Compare(bList.ControlId, sSharedVar, true) == 0)
										{
											bList.Text = sValue;
											continue;
										}
										continue;
									}
									case "Blade.BladePictureBox":
									{
										bPicture = (BladePictureBox)bControl;
										if (string.Compare(bPicture.ControlId, sSharedVar, true) == 0)
										{
											bPicture.Text = sValue;
											continue;
										}
										continue;
									}
									case "Blade.BladeIPAddress":
									{
										bIP = (BladeIPAddress)bControl;
										if (string.Compare(bIP.ControlId, sSharedVar, true) == 0)
										{
											bIP.Text = sValue;
											continue;
										}
										continue;
									}
									case "Blade.BladeDiscreteEdit":
									{
										bEdit = (BladeDiscreteEdit)bControl;
										if (string.Compare(bEdit.ControlId, sSharedVar, true) == 0)
										{
											bEdit.Text = sValue;
											continue;
										}
										continue;
									}
									default:
									{
										continue;
									}
								}
							}
						}
					} 
					catch (Exception exc)
					{
						Console.WriteLine("BladeForm SetValue " + exc.Message);
					}
				}
			}
		}

		/// <summary>
		/// Returns the full runtime type name of the first control whose id matches sSharedVar,
		/// ignoring case, or an empty string when none matches or an exception is logged. Check
		/// boxes have no case, so their ids are never found here.
		/// </summary>
		private string GetControlType( string sSharedVar )
		{
			Control bControl;
			int num;

			try
			{
				// Scanning from index 0 means that with duplicate ids the earliest control decides
				// the type reported.
				for (num = 0; num < this.m_FormControls.Length; num++)
				{
					bControl = this.m_FormControls[num]; 
					if ( bControl != null )
					{
						switch (bControl.GetType().ToString())
						{
							case "Blade.BladeLabel":
							{
								if (string.Compare(((BladeLabel)bControl).ControlId, sSharedVar, true) == 0)
								{
									return bControl.GetType().ToString();
								}
								break;
							}
							case "Blade.BladeStaticLabel":
							{
								if (string.Compare(((BladeStaticLabel)bControl).ControlId, sSharedVar, true) == 0)
								{
									return bControl.GetType().ToString();
								}
								break;
							}
							case "Blade.BladeTextBox":
							{
								if (string.Compare(((BladeTextBox)bControl).ControlId, sSharedVar, true) == 0)
								{
									return bControl.GetType().ToString();
								}
								break;
							}
							case "Blade.BladeComboBox":
							{
								if (string.Compare(((BladeComboBox)bControl).ControlId, sSharedVar, true) == 0)
								{
									return bControl.GetType().ToString();
								}
								break;
							}
							case "Blade.BladeWeightDisplayCtrl":
							{
								if (string.Compare(((BladeWeightDisplayCtrl)bControl).ControlId, sSharedVar, true) == 0)
								{
									return bControl.GetType().ToString();
								}
								break;
							}
							case "Blade.BladeWeightCtrl":
							{
								if (string.Compare(((BladeWeightCtrl)bControl).ControlId, sSharedVar, true) == 0)
								{
									return bControl.GetType().ToString();
								}
								break;
							}
							case "Blade.BladeListCtrl":
							{
								if (string.Compare(((BladeListCtrl)bControl).ControlId, sSharedVar, true) == 0)
								{
									return bControl.GetType().ToString();
								}
								break;
							}
							case "Blade.BladeButton":
							{
								if (string.Compare(((BladeButton)bControl).ControlId, sSharedVar, true) == 0)
								{
									return bControl.GetType().ToString();
								}
								break;
							}
							case "Blade.BladePictureBox":
							{
								if (string.Compare(((BladePictureBox)bControl).ControlId, sSharedVar, true) == 0)
								{
									return bControl.GetType().ToString();
								}
								break;
							}
							case "Blade.BladeIPAddress":
							{
								if (string.Compare(((BladeIPAddress)bControl).ControlId, sSharedVar, true) == 0)
								{
									return bControl.GetType().ToString();
								}
								break;
							}
							case "Blade.BladeDiscreteEdit":
							{
								if (string.Compare(((BladeDiscreteEdit)bControl).ControlId, sSharedVar, true) == 0)
								{
									return bControl.GetType().ToString();
								}
								break;
							}
							case "Blade.BladeSoftKeyBox":
							{
								if (string.Compare(((BladeSoftKeyBox)bControl).ControlId, sSharedVar, true) == 0)
								{
									return bControl.GetType().ToString();
								}
								break;
							}
						}
					}
				}
			} 
			catch (Exception exc)
			{
				Console.WriteLine("BladeForm GetControlType " + exc.Message);
			}
			return "";
		}

		/// <summary>
		/// Reports whether sSharedVar belongs to a combo box, judged by the first control carrying
		/// that id.
		/// </summary>
		public bool IsComboVariable( string sSharedVar) 
		{
			try 
			{
				// A null control array is treated as a combo variable and returns true before any
				// lookup.
				if ( this.m_FormControls == null )
				{
					return true;
				}
				if (string.Compare( this.GetControlType( sSharedVar ), "Blade.BladeComboBox", true) == 0)
				{
					return true;
				}
			}
			catch (Exception exc)
			{
				Console.WriteLine("BladeForm IsComboVariable " + exc.Message);
			}
			return false;
		}

		/// <summary>
		/// True only when the first control with this id is a list control; an unknown id gives an
		/// empty type and so false.
		/// </summary>
		public bool IsListControl( string sSharedVar) 
		{
			try 
			{
				if (string.Compare( this.GetControlType( sSharedVar ), "Blade.BladeListCtrl", true) == 0)
				{
					return true;
				}
			}
			catch (Exception exc)
			{
				Console.WriteLine("BladeForm IsListControl " + exc.Message);
			}
			return false;
		}

		/// <summary>
		/// True only when the first control with this id is a soft key box; a failure inside
		/// GetControlType also yields false.
		/// </summary>
		public bool IsSoftKeyControl( string sSharedVar) 
		{
			try 
			{
				if (string.Compare( this.GetControlType( sSharedVar ), "Blade.BladeSoftKeyBox", true) == 0)
				{
					return true;
				}
			}
			catch (Exception exc)
			{
				Console.WriteLine("BladeForm IsSoftKeyControl " + exc.Message);
			}
			return false;
		}

		/// <summary>
		/// Returns the array index in m_FormControls of the first control whose id matches
		/// sSharedVar, ignoring case. Check boxes and unknown types are skipped, and -1 means no
		/// match or a logged exception. For example, a matching text box in slot 3, after unmatched
		/// controls in slots 0 to 2, returns 3.
		/// </summary>
		public int GetControlPos( string sSharedVar )
		{
			Control	bControl;
			int num;

			try
			{
				for (num = 0; num < this.m_FormControls.Length; num++)
					{
					bControl = this.m_FormControls[num];
					if ( bControl != null )
					{
						switch (bControl.GetType().ToString())
						{
							case "Blade.BladeLabel":
							{
								if (string.Compare(((BladeLabel)bControl).ControlId, sSharedVar, true) == 0)
								{
									return num;
								}
								continue;
							}
							case "Blade.BladeStaticLabel":
							{
								if (string.Compare(((BladeStaticLabel)bControl).ControlId, sSharedVar, true) == 0)
								{
									return num;
								}
								continue;
							}
							case "Blade.BladeTextBox":
							{
								if (string.Compare(((BladeTextBox)bControl).ControlId, sSharedVar, true) == 0)
								{
									return num;
								}
								continue;
							}
							case "Blade.BladeComboBox":
							{
								if (string.Compare(((BladeComboBox)bControl).ControlId, sSharedVar, true) == 0)
								{
									return num;
								}
								continue;
							}
							case "Blade.BladeWeightDisplayCtrl":
							{
								if (string.Compare(((BladeWeightDisplayCtrl)bControl).ControlId, sSharedVar, true) == 0)
								{
									return num;
								}
								continue;
							}
							case "Blade.BladeWeightCtrl":
							{
								if (string.Compare(((BladeWeightCtrl)bControl).ControlId, sSharedVar, true) == 0)
								{
									return num;
								}
								continue;
							}
							case "Blade.BladeListCtrl":
							{
								if (string.Compare(((BladeListCtrl)bControl).ControlId, sSharedVar, true) == 0)
								{
									return num;
								}
								continue;
							}
							case "Blade.BladeButton":
							{
								if (string.Compare(((BladeButton)bControl).ControlId, sSharedVar, true) == 0)
								{
									return num;
								}
								continue;
							}
							case "Blade.BladePictureBox":
							{
								if (string.Compare(((BladePictureBox)bControl).ControlId, sSharedVar, true) == 0)
								{
									return num;
								}
								continue;
							}
							case "Blade.BladeIPAddress":
							{
								if (string.Compare(((BladeIPAddress)bControl).ControlId, sSharedVar, true) == 0)
								{
									return num;
								}
								continue;
							}
							case "Blade.BladeDiscreteEdit":
							{
								if (string.Compare(((BladeDiscreteEdit)bControl).ControlId, sSharedVar, true) == 0)
								{
									return num;
								}
								continue;
							}
							case "Blade.BladeSoftKeyBox":
							{
								if (string.Compare(((BladeSoftKeyBox)bControl).ControlId, sSharedVar, true) == 0)
								{
									return num;
								}
								continue;
							}
							default:
							{
								continue;
							}
						}
					}
				}
			} 
			catch (Exception exc)
			{
				Console.WriteLine("BladeForm GetControlPos " + exc.Message);
			}
			return -1;
		}
	}
}
