/******************************************************************************
'FILENAME:      BladeForm.cs
'
'Description: Common Form routing and Base Form layout control and implementation
'******************************************************************************/
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Specialized;
using Blade;

namespace Blade
{
	/// <summary>
	/// Event Handlers for Generic Blade Form
	/// </summary>
	public partial class BladeForm
	{
        /// <summary>
        /// Pushes stored values into the soft keys of the BladeSoftKeyBox registered under
        /// sSharedVar. GetControlPos finds the control by name. The type test compares runtime type
        /// names, so the control must be exactly that type and a derived class is ignored. Any
        /// exception is caught and written to the console, and keys updated before the failure keep
        /// their new values.
        /// </summary>
        public void LoadSoftKeys(string sSharedVar)
        {
            try
            {
                if (m_FormControls == null)
                {
                    return ;
                }
                    
                int nCtrlPos = 0;
                nCtrlPos = GetControlPos(sSharedVar);
                if (nCtrlPos == -1)
                    return;

                if (null == m_FormControls[nCtrlPos])
                    return;

                if (String.Compare(m_FormControls[nCtrlPos].GetType().ToString(), "Blade.BladeSoftKeyBox", true) != 0)
                    return;

                BladeSoftKeyBox bladeSoftKeyBox = (BladeSoftKeyBox)m_FormControls[nCtrlPos];
                // Each key is looked up by its own ControlId. A value that trims to "0" leaves the
                // key unchanged. Any other value is applied, and the text passed on is a second,
                // untrimmed GetValue result.
                for (int i=0; i < bladeSoftKeyBox.SoftKeyCount; i++)
                {
                    BladeSoftKey bladeSoftKey = bladeSoftKeyBox.GetSoftKey(i);
                    string sSoftKeyValue = GetValue(bladeSoftKey.ControlId);
                    sSoftKeyValue = sSoftKeyValue.Trim();
                    if (sSoftKeyValue != "0")
                        bladeSoftKey.SetSoftKeyValue(GetValue(bladeSoftKey.ControlId));
                }

            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm LoadSoftKeys " + e.Message);
            }
        }
        /// <summary>
        /// Replaces the DataStore of the BladeListCtrl named sSharedVar with the given table as it
        /// is, with no column checks. A name that is not found, or a control of another type,
        /// leaves everything untouched.
        /// </summary>
        public void SetDataStore(string sSharedVar, DataTable dTable)
        {
            try
            {
                if (m_FormControls == null)
                {
                    return ;
                }
                    
                int nCtrlPos = 0;
                nCtrlPos = GetControlPos(sSharedVar);
                if (nCtrlPos == -1)
                    return;

                if (null == m_FormControls[nCtrlPos])
                    return;

                if (String.Compare(m_FormControls[nCtrlPos].GetType().ToString(), "Blade.BladeListCtrl", true) != 0)
                    return;

                BladeListCtrl bladeListCtrl = (BladeListCtrl)m_FormControls[nCtrlPos];
                bladeListCtrl.DataStore = dTable;

            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm SetDataStore " + e.Message);
            }
        }
        /// <summary>
        /// Builds a DataTable from the list's column headers, fills it row by row from
        /// shared-variable ranges, and hands it to the list as its DataStore. The table is assigned
        /// only at the end. Any exception, such as a bad number, a short range or a duplicate
        /// column name, is logged and the list keeps its previous data.
        /// </summary>
        public void LoadListControl(string sSharedVar)
        {
            try
            {
                if (m_FormControls == null)
                {
                    return ;
                }
                    
                int nCtrlPos = 0;
                nCtrlPos = GetControlPos(sSharedVar);
                if (nCtrlPos == -1)
                    return;

                if (null == m_FormControls[nCtrlPos])
                    return;

                if (String.Compare(m_FormControls[nCtrlPos].GetType().ToString(), "Blade.BladeListCtrl", true) != 0)
                    return;

                BladeListCtrl bladeListCtrl = (BladeListCtrl)m_FormControls[nCtrlPos];
                BladeColumnHeader colHeader = null;

                // The "Tag" column comes first and holds each row's zero-based index, whatever the
                // visible columns are.
                DataTable dTable = new DataTable();
                dTable.Columns.Add("Tag", System.Type.GetType("System.Int32"));

                int nTagCol = -1;
                // Column types map "number" to Int32 and "float" to Double; everything else,
                // including "enum", becomes String. These names compare case-insensitively.
                // nTagCol remembers the column marked DisplayTag, which is filled with a row
                // number rather than with fetched data.
                for (int i=0; i < bladeListCtrl.Columns.Count; i++)
                {
                    colHeader = (BladeColumnHeader)bladeListCtrl.Columns[i];
                    if (string.Compare(colHeader.Type, "number", true) == 0)
                        dTable.Columns.Add(colHeader.Name, System.Type.GetType("System.Int32"));
                    else if (string.Compare(colHeader.Type, "float", true) == 0)
                        dTable.Columns.Add(colHeader.Name, System.Type.GetType("System.Double"));
                    else 
                        dTable.Columns.Add(colHeader.Name, System.Type.GetType("System.String"));
                    
                    if (colHeader.DisplayTag)
                    {
                        nTagCol = i;
                    }
                }

                
                // Only data columns need a fetched range, so the tag column is left out of the
                // count. Example: three columns with the first as DisplayTag gives nCols = 2. A
                // list whose only column is the tag column gives 0, and nothing is loaded.
                int nCols=0;
                if (nTagCol == -1)
                    nCols = bladeListCtrl.Columns.Count;
                else
                    nCols = bladeListCtrl.Columns.Count - 1;

                if (nCols <= 0)
                    return;

                // nRow indexes scValues, one entry per data column in order with the tag column
                // skipped, so scValues[0] belongs to the first non-tag column.
                StringCollection[] scValues = new StringCollection[nCols];
                int nRow = 0;
                int nRows = 0;
                for (int i= 0; i < bladeListCtrl.Columns.Count; i++)
                {
                    colHeader = (BladeColumnHeader)bladeListCtrl.Columns[i];
                    if (i != nTagCol)
                    {
                        // "enum" is matched case-sensitively here, unlike the type names above.
                        // Such columns are fetched through GetEnumRangeValue and all others
                        // through GetRangeValue. Both start at the column's DataStartPos and ask
                        // for at most MaxRows entries.
                        if( string.Compare(colHeader.Type, "enum", false ) == 0)
                        {
                            scValues[nRow] = GetEnumValueRange(colHeader.SharedVariable, colHeader.DataStartPos, bladeListCtrl.MaxRows);
                        }
                        else
                        {
                            scValues[nRow] = GetValueRange(colHeader.SharedVariable, colHeader.DataStartPos, bladeListCtrl.MaxRows);
                        }
                        // The row count comes from the first data column whose range is not null.
                        // Later columns are read with the same index, so a shorter range throws
                        // and the whole load is abandoned.
                        if (nRows == 0)
                        {
                            if (scValues[nRow] != null)
                                nRows = scValues[nRow].Count;
                        }
                        nRow++;
                    }
                }

                nRow = 0;
                // Example: take a display-tag column, a "number" column and a text column, with
                // ranges {"5",""} and {"a","b"}. Row 0 gets Tag 0, display 1, number 5 and text
                // "a". Row 1 gets Tag 1, display 2, number 0 and text "b".
                for (int i=0; i < nRows; i++)
                {
                    DataRow dr = dTable.NewRow();
                    dr["Tag"] = i;
                    nRow = 0;
                    for (int j=0; j < bladeListCtrl.Columns.Count; j++)
                    {
                        // nRow restarts for every row and advances only on data columns, which
                        // keeps it aligned with scValues.
                        StringCollection scValue = (nRow < scValues.Length) ? scValues[nRow] : null;
                        colHeader = (BladeColumnHeader)bladeListCtrl.Columns[j];
						
                        if (colHeader.DisplayTag)
                        {
                            dr[colHeader.Name] = (i + 1);
                        }
                        else
                        {
                            string sType = colHeader.Type;
                            if (string.Compare(sType, "number", true) == 0)
                            {
                                // A missing range or an empty string stores 0. Otherwise the text
                                // must convert to Int32, or the load stops.
                                if (scValue == null || scValue[i].Length <= 0)
                                    dr[colHeader.Name] = 0;
                                else
                                    dr[colHeader.Name] = System.Convert.ToInt32(scValue[i]);

                            }
                            else if (string.Compare(sType, "float", true) == 0)
                            { 
                                if (scValue == null || scValue[i].Length <= 0)                               
                                    dr[colHeader.Name] = "0";
                                else
                                    dr[colHeader.Name] = System.Convert.ToDouble(scValue[i]);
                            }
                            else
                            {
                                // Text columns store "0" only when the whole range is missing; an
                                // empty string is kept as empty.
                                if (scValue == null)
                                    dr[colHeader.Name] = "0";
                                else
                                    dr[colHeader.Name] = scValue[i];
                            }
                            nRow++;
                        }
                    }
                    dTable.Rows.Add(dr);
                }

                // AcceptChanges marks the new rows as Unchanged, so the table starts with no
                // pending additions.
                dTable.AcceptChanges();
                bladeListCtrl.DataStore = dTable;

            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm LoadListControl " + e.Message);
            }
        }

        /// <summary>
        /// Asks the GetRangeValue handler for nCount values of sSharedVar starting at nFrom. With
        /// no handler, or when the handler throws, null comes back, and LoadListControl turns that
        /// into default cell values.
        /// </summary>
        private StringCollection GetValueRange(string sSharedVar, int nFrom, int nCount)
        {
            try
            {
                if (GetRangeValue != null)
                    return GetRangeValue(sSharedVar, nFrom, nCount);
            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm GetValueRange " + e.Message);
            }
            return null;
        }
        /// <summary>
        /// Same contract as GetValueRange, but it goes through GetEnumRangeValue and serves "enum"
        /// columns.
        /// </summary>
        private StringCollection GetEnumValueRange(string sSharedVar, int nFrom, int nCount)
        {
            try
            {
                if (GetEnumRangeValue != null)
                    return GetEnumRangeValue(sSharedVar, nFrom, nCount);
            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm GetEnumValueRange " + e.Message);
            }
            return null;
        }
        /// <summary>
        /// Passes the combo value string to every BladeComboBox whose ControlId matches sSharedVar,
        /// ignoring case. Unlike the other lookups this scans the whole array, so several boxes
        /// with the same ID are all updated. A null control array throws inside the try and is only
        /// logged.
        /// </summary>
        public void SetComboValues(string sSharedVar, string sComboValues)
        {
            try
            {
                for (int i=0; i < m_FormControls.Length; i++)
                {
                    Control formControl = m_FormControls[i];
                    if (null == formControl)
                        continue;

                    // This type-name compare is case-sensitive and exact, so subclasses of
                    // BladeComboBox are skipped.
                    if (String.Compare(formControl.GetType().ToString(), "Blade.BladeComboBox") == 0)
                    {
                        BladeComboBox comboBox = (BladeComboBox)formControl;
                        if (String.Compare(comboBox.ControlId, sSharedVar, true) == 0)
                        {
                            comboBox.SetComboValues(sComboValues);
                        }
                    }
                }

            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm SetComboValues " + e.Message);
            }
        }

        // sControlIds are control IDs delimitted by a comma.
        public void RefreshControls(string sControlIds)
        {
            try
            {

                // IDs are refreshed in the order given. An exception that reaches this method
                // stops the remaining IDs.
                ArrayList alControlIds = new ArrayList();
                FormUtils.FillArrayList(sControlIds, ref alControlIds);
                for (int i=0; i < alControlIds.Count; i++)
                {
                    RefreshControl(alControlIds[i].ToString());
                }
            }

           catch(Exception e)
           {
               System.Console.WriteLine("BladeForm Refreshcontrols " + e.Message);

           }
        }

        /// <summary>
        /// Clears the selected entry of the list, which is looked for only at index 0 of the
        /// control array. A form whose first control is of any other type is left untouched.
        /// DeleteTableRow, AddNewRecord, the Insert methods and IsTableMode follow the same
        /// pattern.
        /// </summary>
        public void ClearValues()
        {
            try
            {
                if (m_FormControls == null)
                {
                    return ;
                }
                    
                int nCtrlPos = 0;

                // An empty control array makes this index throw; the exception is caught and
                // logged.
                if (null == m_FormControls[nCtrlPos])
                    return;

                if (String.Compare(m_FormControls[nCtrlPos].GetType().ToString(), "Blade.BladeListCtrl", true) != 0)
                    return;

                BladeListCtrl bladeListCtrl = (BladeListCtrl)m_FormControls[nCtrlPos];
                bladeListCtrl.ClearSelectedEntry();

            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm ClearValues " + e.Message);
            }
        }
        /// <summary>
        /// Forwards to the list at index 0. No row index is passed, so the list control chooses the
        /// row.
        /// </summary>
        public void DeleteTableRow()
        {
            try
            {
                if (m_FormControls == null)
                {
                    return ;
                }
                    
                int nCtrlPos = 0;

                if (null == m_FormControls[nCtrlPos])
                    return;

                if (String.Compare(m_FormControls[nCtrlPos].GetType().ToString(), "Blade.BladeListCtrl", true) != 0)
                    return;

                BladeListCtrl bladeListCtrl = (BladeListCtrl)m_FormControls[nCtrlPos];
                bladeListCtrl.DeleteTableRow();

            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm DeleteTableRow " + e.Message);
            }
        }

        /// <summary>
        /// Moves focus forward when Enter is pressed in a control. SelectNextControl follows tab
        /// order, takes only tab-stop controls, includes nested children and does not wrap, so it
        /// returns false after the last control.
        /// </summary>
        private void Control_OnEnterKeyPressed(object sender, ControlEventArgs cEventArgs)
        {
            try
            {

                Control pControl = (Control)sender;

                bool bNext = m_pBladeUI.SelectNextControl(pControl, true, true, true, false);
                if (!bNext)
                {
					// The event arguments go to OnControlEvent unchanged, together with the
					// sending control.
					ControlEventArgs bEventArgs = cEventArgs;
					if (bEventArgs != null)
					{
						// Make sure that click event activates only when the end of the controls is reached. If true, process OnControlEvent
						OnControlEvent(pControl, bEventArgs);
					}
                }

            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm Control_OnEnterKeyPressed " + e.Message);
            }
        }

        /// <summary>
        /// Handler for list parameter changes. It returns at once, so such changes have no effect
        /// on the form.
        /// </summary>
        void ctrlList_OnParameterValueChange(string sParamName, string sParamValue)
        {
            return;
        }

        /// <summary>
        /// Maps a context-menu click on the list to the ButtonEventArgs stored at the same position
        /// in the list's MenuEvents. MenuItem.Index is the item's position among its siblings, so
        /// the menu items and the MenuEvents array must be built in the same order. An index past
        /// the end of the array is ignored.
        /// </summary>
        private void menuItem_ListControl_Click(Object sender, EventArgs e)
        {
            try
            {
                if (m_FormControls == null)
                {
                    return ;
                }
                    
                int nCtrlPos = 0;

                if (null == m_FormControls[nCtrlPos])
                    return;

                if (String.Compare(m_FormControls[nCtrlPos].GetType().ToString(), "Blade.BladeListCtrl", true) != 0)
                    return;

                BladeListCtrl bladeListCtrl = (BladeListCtrl)m_FormControls[nCtrlPos];
                if (bladeListCtrl == null)
                    return;

                // sender is cast to MenuItem, so this handler must only be attached to MenuItem
                // clicks.
                MenuItem mnuItem = (MenuItem) sender;

                if (mnuItem.Index >= bladeListCtrl.MenuEvents.Length)
                    return;

                ButtonEventArgs menuEventArg = bladeListCtrl.MenuEvents[mnuItem.Index];
                // Run after the list's own mouse handling (Mono raises Click inside it), since a
                // menu that loads a form disposes the list.
                bladeListCtrl.BeginInvoke(new MethodInvoker(delegate { HandleMenuEvent(menuEventArg, bladeListCtrl); }));
                System.Console.WriteLine(mnuItem.Index.ToString());

            }

            catch(Exception exp)
            {
                System.Console.WriteLine("BladeForms - menuItem_ListControl_Click" + exp.Message);
            }
        }

        /// <summary>
        /// Turns a list menu event into a button event. It checks whether the operation is allowed,
        /// substitutes column and form parameters into the form and function names, and raises
        /// OnButtonEvent.
        /// </summary>
        public void HandleMenuEvent(ButtonEventArgs bEventArgs, BladeListCtrl bladeList)
        {
            try
            {

                // A fresh copy is built so the substitutions below change only this copy. The
                // stored MenuEvents entry keeps its placeholders for the next click.
                ButtonEventArgs mEventArgs = new ButtonEventArgs(bEventArgs.FormName, bEventArgs.FuncName, 
                    bEventArgs.CallOrder, bEventArgs.ReadVariables, bEventArgs.WriteVariables);

                mEventArgs.ID = bEventArgs.ID;
                // Disabled check to facilitate Special date search for upper & lower boundary
                if (bladeList.DisableOperations && mEventArgs.ID != "search")
                {
                    // The id and option go to DisplayMessage. Without a handler, the operation is
                    // refused and no message is shown.
                    DisplayFormMessage(2010, 1);
                    return ;
                }

                // If last record is selected then display a message to the user and return
                if (mEventArgs.ID != "addnew" && mEventArgs.ID != "search")
                {
                    // IDs compare case-sensitively, so "AddNew" is treated like any other
                    // operation.
                    if (bladeList.IsSelectedLastEntry())
                    {
                        DisplayFormMessage(1938, 1);
                        return ;
                    }
                }

                // Both flags are set before the event is raised, so handlers run with the form
                // already in edit mode.
                if ((mEventArgs.ID == "addnew") || (mEventArgs.ID == "edit"))
                {
                    m_bIsEditMode = true;
                    m_bIsToBeEditMode = true;
                }

                for (int i=0; i < bladeList.Columns.Count; i++)
                {
                    BladeColumnHeader colHeader = (BladeColumnHeader)bladeList.Columns[i];

                    // The trimmed Parameter is written back to the header, so the change persists
                    // for later clicks.
                    colHeader.Parameter = colHeader.Parameter.Trim();
                    if (colHeader.Parameter.Length > 0)
                    {
                        // A column with no value yet defaults to the index of the list's last
                        // item, or 0 for an empty list. Example: 5 items gives "4". The default is
                        // stored in the header and stays until it is replaced.
                        if (colHeader.ParameterValue.Trim().Length <= 0)
                        {
                            int nIdx = bladeList.Items.Count;
                            nIdx--;
                            if (nIdx < 0)
                                nIdx = 0;
                            System.Console.WriteLine("BladeForm HandleMenuEvent columnheader.ParameterValue is 0");
                            colHeader.ParameterValue = nIdx.ToString();
                        }
                        // In FormName every occurrence of the parameter is replaced as plain text.
                        // PerformCalculation then evaluates any "a+b" tokens the substitution
                        // produced. Example: "Form,@N+1" with @N = "4" becomes "Form,4+1", then
                        // "Form,5".
                        if (-1 != mEventArgs.FormName.IndexOf(colHeader.Parameter))
                        {
                            mEventArgs.FormName = mEventArgs.FormName.Replace(colHeader.Parameter, colHeader.ParameterValue);
                            mEventArgs.FormName = PerformCalculation(mEventArgs.FormName);
                        }

                        if (-1 != mEventArgs.FuncName.IndexOf(colHeader.Parameter))
                        {
                            // FuncName uses the bracket-aware replacement, so "[name,width]"
                            // markers receive zero-padded values.
                            mEventArgs.FuncName = ReplaceMenuParameters(mEventArgs.FuncName, colHeader.Parameter, colHeader.ParameterValue);
                        }

                    }
                }

                // Form-level parameters are applied after the column ones. When both use the same
                // name, the column value wins because its occurrences are already gone.
                string sFunc = mEventArgs.FuncName;
                ReplaceParameters(ref sFunc, 0);

                mEventArgs.FuncName = sFunc;

                string sForm = mEventArgs.FormName;
                ReplaceParameters(ref sForm, 0);

                mEventArgs.FormName = sForm;

                // Send Data back to service and form with OnFormEvent
                if (null != OnButtonEvent && null != mEventArgs)
                {
                    OnButtonEvent(mEventArgs);
                }
                // A refused call loads no form, so its edit mode ends here too.
                m_bIsEditMode = false;

            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm HandleMenuEvent " + e.Message);
            }
        }

        /// <summary>
        /// Returns sOrigData with sParamName substituted. When an exception is caught it returns an
        /// empty string, and the caller stores that as the function name.
        /// </summary>
        private string ReplaceMenuParameters(string sOrigData, string sParamName, string sParamValue)
        {
            string sDelParam = "";

            try
            {

                int nPosStart = sOrigData.IndexOf('[');
                int nPosEnd = sOrigData.IndexOf(']');
                // With neither bracket present, every occurrence is replaced by the raw value,
                // without padding.
                if (nPosStart == -1 && nPosEnd == -1)
                {
                    sDelParam = sOrigData.Replace(sParamName, sParamValue);
                }
                else
                {
                    // Only the first bracket pair naming the parameter is handled, and only the single character after
                    // the comma is read as the pad width, so "[X,3]" with value "7" becomes "007"
                    // while "[X,12]" pads to width 1. Text without a comma makes Substring throw,
                    // which is caught and returns an empty string.
                    string sReplacedVal  =sOrigData.Substring(nPosStart, nPosEnd-nPosStart+1);
                    string sLength = "";
                    int nPosSep = sReplacedVal.IndexOf(',');
                    string sVar = sReplacedVal.Substring(0, nPosSep);
                    // The bracket text minus its leading '[' is compared to the name, ignoring
                    // case. Pairs naming other parameters are skipped by searching on from the
                    // current ']'. When no further '[' exists, the method falls back to a plain
                    // Replace of every occurrence. Example: "F([Y,2],X)" with X = "v" gives
                    // "F([Y,2],v)".
                    while (String.Compare(sVar.Substring(1), sParamName, true) != 0)
                    {
                        nPosStart = sOrigData.IndexOf('[', nPosEnd);
                        if (nPosStart == -1)
                            return sOrigData.Replace(sParamName, sParamValue);
                        nPosEnd = sOrigData.IndexOf(']', nPosStart);
                        sReplacedVal = sOrigData.Substring(nPosStart, nPosEnd-nPosStart+1);
                        nPosSep = sReplacedVal.IndexOf(',');
                        sVar = sReplacedVal.Substring(0, nPosSep);
                    }
                    sLength = sReplacedVal.Substring(nPosSep+1, 1);
                    if (sLength.Length <= 0)
                        return "";

                    int nLength = System.Convert.ToInt32(sLength);
                    sParamValue = sParamValue.PadLeft(nLength, '0');
                    // Every copy of the matched bracket text is replaced, not only the first.
                    // PadLeft never shortens, so "123" with width 2 stays "123".
                    sDelParam = sOrigData.Replace(sReplacedVal, sParamValue);

                }
            }

            catch (Exception e)
            {
                System.Console.WriteLine("BladeForm ReplaceMenuParameters " + e.Message);
            }
            return sDelParam;

        }
        // Replace [@HH,1]  
        private void ReplaceParameters(ref string sVariables, int nCurParam)
        {
            try
            {
                ReplaceFormParameters(ref sVariables, nCurParam);

                int nTotParams = m_saParametersVariables.Count;
                string sParamName, sParamValue = "";
                for (int i=0; i < nTotParams; i++)
                {
                    sParamName = m_saParametersVariables[i].ToString();
                    // If the value list is shorter than the name list this throws. Replacements
                    // already made remain in sVariables because it is passed by ref.
                    sParamValue = m_saParameterValues[i].ToString();
                    sVariables = sVariables.Replace(sParamName, sParamValue);
                }
            }

            catch (Exception e)
            {
                System.Console.WriteLine("BladeForm ReplaceParameters " + e.Message);
            }
        }

        /// <summary>
        /// Handles one bracketed marker per call and recurses with nCurParam + 1, so it handles at
        /// most as many markers as there are parameters. Each pass reads the first '[' and the
        /// first ']' of the current text.
        /// </summary>
        private void ReplaceFormParameters(ref string sVariables, int nCurParam)
        {
            try
            {

                int nTotParams = m_saParametersVariables.Count;
                int nTotValues = m_saParameterValues.Count;
                // Unequal name and value counts, or no parameters at all, leave the text
                // unchanged.
                if (nTotParams != nTotValues)
                    return;

                if (nTotParams <= 0)
                    return;

                if (nCurParam >= nTotParams)
                    return;

                int nPosStart = sVariables.IndexOf('[');
                int nPosEnd = sVariables.IndexOf(']');
                if (nPosStart == -1 || nPosEnd == -1)
                    return;

                // sRetVal is the inside of the marker and sReplacedVal the whole marker with its
                // brackets. The width is all the text after the first comma, so "[@HH,12]" pads to
                // 12, unlike ReplaceMenuParameters. With @HH = "7", "[@HH,2]" becomes "07". A
                // marker without a comma throws and is logged, which ends the pass.
                string sRetVal = sVariables.Substring(nPosStart+1, nPosEnd-nPosStart-1);
                string sReplacedVal = sVariables.Substring(nPosStart, nPosEnd-nPosStart+1);
                string sVar;
                string sLength  = "";

                int nPosSep = sRetVal.IndexOf(',');
                sVar = sRetVal.Substring(0, nPosSep);
                sLength = sRetVal.Substring(nPosSep+1);
                if (sLength.Length <= 0)
                    return;

                int nLength = System.Convert.ToInt32(sLength);
                // Names compare case-insensitively, and only the first matching parameter is used.
                for (int i=0; i < nTotParams; i++)
                {
                    string sParamName = m_saParametersVariables[i].ToString();
                    string sParamValue = m_saParameterValues[i].ToString();
                    if (String.Compare(sParamName, sVar, true) == 0)
                    {
                        sParamValue = sParamValue.PadLeft(nLength, '0');
                        sVariables = sVariables.Replace(sReplacedVal, sParamValue);
                        break;
                    }
                }

                // When the first marker names no known parameter it stays in place. Each later
                // pass then finds the same marker again, and the recursion simply runs out its
                // count.
                ReplaceFormParameters(ref sVariables, nCurParam + 1);

            }

            catch (Exception e)
            {
                System.Console.WriteLine("BladeForm ReplaceFormParameters " + e.Message);
            }
        }

        /// <summary>
        /// Evaluates simple integer additions in a comma-separated list. The first token is kept as
        /// it is. Every later token containing "+" is replaced by the sum of the integers on either
        /// side of its first "+". Example: "Form,3+1,x" gives "Form,4,x". A single-token list
        /// returns the input unchanged. So does any token that fails to convert, such as "1+2+3",
        /// whose right side is "2+3".
        /// </summary>
        private string PerformCalculation(string strArgs)
        {
            string sVal = "";

            ArrayList alComboList = new ArrayList();
            try
            {
                FormUtils.FillArrayList(strArgs, ref alComboList);
                int nTotVals = alComboList.Count;
                if (nTotVals <= 1)
                    return strArgs;

                string sToken;
                int nPos;
                for (int i=1; i < nTotVals; i++)
                {
                    sToken = (string)alComboList[i];
                    nPos = sToken.IndexOf("+");
                    if (nPos != -1)
                    {
                        string sLeft = sToken.Substring(0, nPos);
                        string sRight = sToken.Substring(nPos+1, sToken.Length - sLeft.Length - 1);
                        int dRetVal = System.Convert.ToInt32(sLeft) + System.Convert.ToInt32(sRight);
                        alComboList[i] = dRetVal.ToString();
                    }
                }

                sVal = "";
                for (int i=0; i < nTotVals; i++)
                {
                    sVal += (string)alComboList[i];
                    if (i != nTotVals-1)
                        sVal += ",";
                }
            }

            catch (Exception e)
            {
                System.Console.WriteLine("BladeForms - PerformCalculation " + e.Message);
                return strArgs;
            }
            return sVal;

        }




        /// <summary>
        /// Paints the control panel's whole client area with a diagonal-brick hatch in light sky
        /// blue over the panel's own background colour.
        /// </summary>
        private void m_pControlPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
			HatchBrush diagBrush = new HatchBrush(HatchStyle.DiagonalBrick, Color.LightSkyBlue, m_pControlPanel.BackColor);
			e.Graphics.FillRectangle(diagBrush, m_pControlPanel.ClientRectangle);
		}

		/// <summary>
		/// Draws the form title itself: a horizontal gradient over the label's client rectangle,
		/// with the text in white and centred both ways. An out-of-range colour component makes
		/// Color.FromArgb throw; this is only logged and the label is left unpainted.
		/// </summary>
		private void m_lblFrmTitle_OnPaint(object sender, PaintEventArgs e)
		{
			try
			{
                Rectangle lblRect = m_lblFrmTitle.ClientRectangle;
						
				LinearGradientBrush lgBrush2 = new LinearGradientBrush(lblRect,Color.FromArgb(SCREEN_MID_POS_PERCENT,60, 141),Color.FromArgb( 106, 117, 202), LinearGradientMode.Horizontal);
                StringFormat stFormat = new StringFormat();
                stFormat.Alignment = StringAlignment.Center;
                stFormat.LineAlignment = StringAlignment.Center;
                e.Graphics.FillRectangle(lgBrush2,lblRect);
                e.Graphics.DrawString(m_lblFrmTitle.Text,m_lblFrmTitle.Font,Brushes.White,lblRect,stFormat);
                stFormat.Dispose();
               
			}

			catch(Exception ex)
			{
				System.Console.WriteLine("BladeForm m_lblFrmTitle_OnPaint " + ex.Message);
			}

		}
        /// <summary>
        /// Raises SendDataToDeviceWithoutFrame with the message. With no subscriber the message is
        /// dropped without notice.
        /// </summary>
        public void SendDataToDevWithoutFrame(string sMsg)
        {
            if (SendDataToDeviceWithoutFrame != null)
                SendDataToDeviceWithoutFrame(sMsg);
        }
        /// <summary>
        /// Raises DisplayMessage with a message id and an option. Nothing happens when no handler
        /// is attached.
        /// </summary>
        public void DisplayFormMessage(int nMsg, int nOption)
        {
            if (DisplayMessage != null)
                DisplayMessage(nMsg, nOption);
        }
        /// <summary>
        /// Raises DisplayStatusMessage in the same way for status messages.
        /// </summary>
        public void DisplayFormStatusMessage(int nMsgId)
        {
            if (DisplayStatusMessage != null)
                DisplayStatusMessage(nMsgId);
        }
        /// <summary>
        /// Gives focus to the first suitable control in array order. Labels are never chosen. A
        /// text box is chosen when it is not read-only, without any check of Enabled. Any other
        /// type is chosen only when it is enabled. The first hit ends the search.
        /// </summary>
        public void FocusEditControl()
        {
            try
            {
                if (m_FormControls == null)
                    return;

                for (int i= 0; i < m_FormControls.Length; i++)
                {
                    Control formControl = m_FormControls[i];
                    if (null == formControl)
                        continue;

                    switch(formControl.GetType().ToString())
                    {
                        case "Blade.BladeLabel":
                        case "Blade.BladeStaticLabel":
                            continue;

                        case "Blade.BladeTextBox":
                            if (((BladeTextBox)formControl).ReadOnly == true)
                                continue;
                            formControl.Focus();
                            return;
                        
                        default:
                            break;
                    }

                    if (formControl.Enabled == false)
                        continue;

                    formControl.Focus();
                    break;
                }
            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm FocusEditControl " + e.Message);
            }
        }

        /// <summary>
        /// Handles Escape by calling PerformClick on every BladeButton whose ControlId is
        /// "btnCancel", ignoring case. The scan continues after a match.
        /// </summary>
        public void ProcessEscapeKey()
        {
            try
            {
                if (m_FormControls == null)
                    return;

                for (int i= 0; i < m_FormControls.Length; i++)
                {
                    Control formControl = m_FormControls[i];
                    if (null == formControl)
                        continue;

                    switch(formControl.GetType().ToString())
                    {
                        case "Blade.BladeButton":
                            BladeButton bButton = (BladeButton)formControl;
                            if (String.Compare(bButton.ControlId, "btnCancel", true) == 0)
                                bButton.PerformClick();
                            break;
                        
                        default:
                            break;
                    }
                }
            }

            catch(Exception e)
            {
                System.Console.WriteLine("Must to do BladeForm ProcessEscapeKey" + e.Message);
            }
        }

        /// <summary>
        /// Applies a command string of three comma-separated tokens: a command, a control name and
        /// a value. Commands are matched after ToUpper, so "visible" also works. Any other token
        /// count, or an unknown command, is ignored. Example: "VISIBLE,btnCancel,false" hides the
        /// cancel button.
        /// </summary>
        public void ProcessControlEvent(string sData)
        {

            if (m_FormControls == null)
                return ;

            ArrayList alTokens = new ArrayList();
            try
            {
                FormUtils.FillArrayList(sData, ref alTokens);
                int iTotTokens = alTokens.Count;
                if (iTotTokens != 3)
                    return;

                string sType  = alTokens[0].ToString();
                string strVar = alTokens[1].ToString();
                string sVal    = alTokens[2].ToString();

                switch(sType.ToUpper())
                {
                    case "VALUE":
                        // For labels the value is a text id, so it must parse as an integer. A
                        // non-numeric value throws and the label is left unchanged.
                        string sCtrlType = GetControlType(strVar);
                        if (sCtrlType == "Blade.BladeLabel" || sCtrlType == "Blade.BladeStaticLabel")
                        {
                            // to support multilingual text.
                            SetValue(strVar, GetMultilingualText(Convert.ToInt32(sVal)));

                        }
                        else
                        {
                            SetValue(strVar, sVal);
                        }
                        break;

                    case "ENABLE":
                        // Convert.ToBoolean accepts only "true" or "false", in any case. "1"
                        // throws, and the exception is logged.
                        bool bEnable = System.Convert.ToBoolean(sVal);
                        EnableControl(strVar, bEnable);
                        break;
                    
                    case "VISIBLE":
                        bool bShow = System.Convert.ToBoolean(sVal);
                        ShowControl(strVar, bShow);
                        break;

                    default:
                        break;
                }
            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForms - ProcessControlEvent" + e.Message);
            }
        }

        /// <summary>
        /// Sets Enabled on the control registered under sVar. Each listed type is cast before the
        /// assignment. A type not in the list keeps its state, but Update still runs.
        /// </summary>
        void EnableControl(string sVar, bool bEnable)
        {
            try
            {
                if (m_FormControls == null)
                    return;

                Control formControl;
                int nCtrlPos = GetControlPos(sVar);
                // The guard covers both a name that is not found and a position beyond the end of
                // the array.
                if (nCtrlPos < 0 || nCtrlPos >= m_FormControls.Length)
                    return ;
      
                string sCtrlType = GetControlType(sVar);
                formControl = m_FormControls[nCtrlPos];
                switch(sCtrlType)
                {
                    case "Blade.BladeLabel": ((BladeLabel)formControl).Enabled = bEnable; break;
                    case "Blade.BladeStaticLabel": ((BladeStaticLabel)formControl).Enabled = bEnable; break;
                    case "Blade.BladeTextBox": ((BladeTextBox)formControl).Enabled = bEnable; break;
                    case "Blade.BladeComboBox": ((BladeComboBox)formControl).Enabled= bEnable; break;
                    case "Blade.BladeWeightDisplayCtrl": ((BladeWeightDisplayCtrl)formControl).Enabled = bEnable; break;
                    case "Blade.BladeWeightCtrl": ((BladeWeightCtrl)formControl).Enabled = bEnable; break;
                    case "Blade.BladeListCtrl": ((BladeListCtrl)formControl).Enabled = bEnable; break;
                    case "Blade.BladeButton": ((BladeButton)formControl).Enabled = bEnable; break;
                    case "Blade.BladeCheckBox": ((BladeCheckBox)formControl).Enabled = bEnable; break;
                    case "Blade.BladePictureBox": ((BladePictureBox)formControl).Enabled = bEnable; break;
                    case "Blade.BladeIPAddress": ((BladeIPAddress)formControl).Enabled = bEnable; break;
                    case "Blade.BladeDiscreteEdit": ((BladeDiscreteEdit)formControl).Enabled = bEnable; break;
                    case "Blade.BladeSoftKeyBox": ((BladeSoftKeyBox)formControl).Enabled = bEnable; break;
                    default: break;
                }

                // Update repaints any invalidated area at once rather than waiting for the next
                // paint message.
                formControl.Update();
            }

            catch (Exception e)
            {
                System.Console.WriteLine("BladeForm EnableControl " + e.Message);
                return;
            }
        }

        /// <summary>
        /// Uses the same lookup and type list as EnableControl, but sets Visible instead.
        /// </summary>
        void ShowControl(string sVar, bool bVisible)
        {
            try
            {
                if (m_FormControls == null)
                    return;

                Control formControl;
                int nCtrlPos = GetControlPos(sVar);
                if (nCtrlPos < 0 || nCtrlPos >= m_FormControls.Length)
                    return ;
      
                string sCtrlType = GetControlType(sVar);
                formControl = m_FormControls[nCtrlPos];
				switch (sCtrlType)
				{
					case "Blade.BladeLabel": ((BladeLabel) formControl).Visible = bVisible; break;
					case "Blade.BladeStaticLabel": ((BladeStaticLabel) formControl).Visible = bVisible; break;
					case "Blade.BladeTextBox": ((BladeTextBox) formControl).Visible = bVisible; break;
					case "Blade.BladeComboBox": ((BladeComboBox) formControl).Visible = bVisible; break;
					case "Blade.BladeWeightDisplayCtrl": ((BladeWeightDisplayCtrl) formControl).Visible = bVisible; break;
					case "Blade.BladeWeightCtrl": ((BladeWeightCtrl) formControl).Visible = bVisible; break;
					case "Blade.BladeListCtrl": ((BladeListCtrl) formControl).Visible = bVisible; break;
					case "Blade.BladeButton": ((BladeButton) formControl).Visible = bVisible; break;
					case "Blade.BladeCheckBox": ((BladeCheckBox) formControl).Visible = bVisible; break;
					case "Blade.BladePictureBox": ((BladePictureBox) formControl).Visible = bVisible; break;
					case "Blade.BladeIPAddress": ((BladeIPAddress) formControl).Visible = bVisible; break;
					case "Blade.BladeDiscreteEdit": ((BladeDiscreteEdit) formControl).Visible = bVisible; break;
					case "Blade.BladeSoftKeyBox": ((BladeSoftKeyBox) formControl).Visible = bVisible; break;
					default: break;
				}
            
                formControl.Update();
            }

            catch (Exception e)
            {
                System.Console.WriteLine("BladeForm ShowControl " + e.Message);
                return;
            }

        }

        /// <summary>
        /// Validation hook for form controls. A disabled or hidden control always passes; otherwise
        /// the ControlValidating handler decides.
        /// </summary>
        bool OnControlValidate(object sender, ValidateEventArgs vldEventArgs)
        {
            try
            {
                bool bEnable = IsControlEnableAndVisible(vldEventArgs.ControlId);
                if (!bEnable)
                    return true;

                if (ControlValidating != null)
                    return ControlValidating (vldEventArgs);
            }


            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm  OnControlValidate" + e.Message);
            }

           // Validation passes when ControlValidating is not set or throws.
           return true;
        }
        /// <summary>
        /// Forwards to the list at index 0. Errors are logged rather than passed on.
        /// </summary>
        public void AddNewRecord()
        {
            try
            {
                if (m_FormControls == null)
                {
                    return ;
                }
                    
                int nCtrlPos = 0;

                if (null == m_FormControls[nCtrlPos])
                    return;

                if (String.Compare(m_FormControls[nCtrlPos].GetType().ToString(), "Blade.BladeListCtrl", true) != 0)
                    return;

                BladeListCtrl bladeListCtrl = (BladeListCtrl)m_FormControls[nCtrlPos];
                bladeListCtrl.AddNewRecord();

            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm AddNewRecord " + e.Message);
            }
        }

        /// <summary>
        /// Forwards to the list at index 0. Unlike the other list helpers it has no try block, so
        /// exceptions reach the caller.
        /// </summary>
        public void InsertBeforeRecord()
        {
            if (m_FormControls == null)
            {
                return ;
            }
                
            int nCtrlPos = 0;

            if (null == m_FormControls[nCtrlPos])
                return;

            if (String.Compare(m_FormControls[nCtrlPos].GetType().ToString(), "Blade.BladeListCtrl", true) != 0)
                return;

            BladeListCtrl bladeListCtrl = (BladeListCtrl)m_FormControls[nCtrlPos];
            bladeListCtrl.InsertBeforeRecord();
        }

        /// <summary>
        /// Same as InsertBeforeRecord, with exceptions likewise reaching the caller.
        /// </summary>
        public void InsertAfterRecord()
        {
            if (m_FormControls == null)
            {
                return ;
            }
                
            int nCtrlPos = 0;

            if (null == m_FormControls[nCtrlPos])
                return;

            if (String.Compare(m_FormControls[nCtrlPos].GetType().ToString(), "Blade.BladeListCtrl", true) != 0)
                return;

            BladeListCtrl bladeListCtrl = (BladeListCtrl)m_FormControls[nCtrlPos];
                bladeListCtrl.InsertAfterRecord();
        }
        
        /// <summary>
        /// Reports whether the form's first control is exactly a BladeListCtrl. A null array, an
        /// empty slot or another type gives false.
        /// </summary>
        bool IsTableMode()
        {
            try
            {
                if (m_FormControls == null)
                {
                    return false;
                }
                    
                int nCtrlPos = 0;

                if (null == m_FormControls[nCtrlPos])
                    return false;

                if (String.Compare(m_FormControls[nCtrlPos].GetType().ToString(), "Blade.BladeListCtrl", true) != 0)
                    return false;
            }

            catch(Exception e)
            {
                System.Console.WriteLine("BladeForm IsTableMode " + e.Message);
            }

            return true;
       }
    }
}
