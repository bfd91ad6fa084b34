/*
 * Validates, stores, saves and renders print templates for the editor form. A FileHeader holds one
 * char buffer per template, with a valid length and a status for each. m_dtDataTable holds the
 * records of the template being edited, while m_dsReadSet keeps the records of all templates,
 * linked to template rows by TemplateID. Every save first stores the current template: it
 * validates the records, emits code, copies the records into the shared dataset and puts the
 * emitted text into the header buffer. The save then checks every template's status and writes
 * either to terminal variables or to a file. Display text is built by walking a template's records
 * and turning each one into text, recursing into nested templates.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Data;


using TEMPLATEPARSERLib;
   namespace TemplateEditor
{
	public partial class TemplateEditorForm : System.Windows.Forms.Form
	{
    #region "Private Methods"

    /// <summary>
    /// Sets the current template's status in m_FileHeader and stops at the first failing row. A row
    /// fails if its type is NONE or ERROR, or if its RecordStatus is non-zero. A null table returns
    /// false without touching the status. An empty table passes.
    /// </summary>
    private bool  IsValidTemplate()
      {
        if(m_dtDataTable == null)
          return false;

        int nRows = m_dtDataTable.Rows.Count;
        RECORD_TYPE RecordType = RECORD_TYPE.RECORD_TYPE_NONE;
        TEMPLATE_STATUS RecordStatus = TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL;

        for(int index = 0; index < nRows; index++)
        {
            try
            {
                RecordStatus = TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL;
                // If either conversion throws, RecordType keeps the previous row's value (NONE on
                // the first row). RecordStatus stays TEMPLATE_OPERATION_SUCCESSFUL because it is reset before the
                // conversions.
                RecordType = (RECORD_TYPE)Convert.ToInt32(m_dtDataTable.Rows[index]["Type"]);
                RecordStatus = (TEMPLATE_STATUS)Convert.ToInt32(m_dtDataTable.Rows[index]["RecordStatus"]);
            }
            catch (Exception) { }

            switch (RecordType)
            {
                case RECORD_TYPE.RECORD_TYPE_NONE:
                    m_FileHeader.m_TemplateStatus[m_nTemplateIndex] = TEMPLATE_STATUS.TEMPLATE_RECORD_TYPE_NOTSPECIFIED;
                    return false;
                case RECORD_TYPE.RECORD_TYPE_ERROR:
                    m_FileHeader.m_TemplateStatus[m_nTemplateIndex] = TEMPLATE_STATUS.TEMPLATE_HAS_ERROR_RECORD;
                    return false;
                default:
                     // Any non-zero numeric status counts as an error record here, whichever
                     // TEMPLATE_STATUS value it is.
                     if( (short) RecordStatus != 0 ) 
                     {
                      m_FileHeader.m_TemplateStatus[m_nTemplateIndex] = TEMPLATE_STATUS.TEMPLATE_HAS_ERROR_RECORD;
                      return false;
                    }
                    break;
             }
        }
        // Reached only when no row failed, including when the table has no rows.
        m_FileHeader.m_TemplateStatus[m_nTemplateIndex] = TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL;
        return true;
     }
     
     /// <summary>
     /// Builds "&lt;template text&gt;:&lt;number&gt; &lt;reason&gt;" for the two failure statuses.
     /// TemplateIndex is the 1-based number passed by SaveTemplate, so index 2 shows as ":3". When
     /// saving, it shows an OK box and returns false. Otherwise it appends the quit-without-save
     /// question and asks Yes/No. Yes returns true so the caller can go on without saving. No shows
     /// a cancelled notice and returns false.
     /// </summary>
     private bool  DisplayErrorMessage(int TemplateIndex,TEMPLATE_STATUS  Status, bool bActionSave)
     {
        String cMessage="";
       
        switch ( Status) 
        {
            case TEMPLATE_STATUS.TEMPLATE_RECORD_TYPE_NOTSPECIFIED :
              if( bActionSave)
              {
                 cMessage = string.Format("{0}:{1} {2}" , GetMessage(MSG_TEMPLATE), TemplateIndex, GetMessage(MSG_RECORD_TYPE_NOT_SPECIFIED));
              }
              else
              {
                 cMessage = string.Format("{0}:{1} {2} \n {3}" ,GetMessage(MSG_TEMPLATE), TemplateIndex, GetMessage(MSG_RECORD_TYPE_NOT_SPECIFIED),GetMessage(MSG_QUIT_WITHOUT_SAVE));
              }
             break;
            case TEMPLATE_STATUS.TEMPLATE_HAS_ERROR_RECORD:
               if( bActionSave)
               {
                  cMessage = string.Format("{0}:{1} {2}" , GetMessage(MSG_TEMPLATE), TemplateIndex, GetMessage(MSG_ERROR_RECORD_IS_PRESENT));
               }
               else
               {
                  cMessage = string.Format("{0}:{1} {2} \n {3}" ,GetMessage(MSG_TEMPLATE), TemplateIndex,GetMessage(MSG_ERROR_RECORD_IS_PRESENT),GetMessage(MSG_QUIT_WITHOUT_SAVE));
               }
             break;
        }

        // cMessage stays empty for any other status, so no box is shown for those.
        if(Status == TEMPLATE_STATUS.TEMPLATE_RECORD_TYPE_NOTSPECIFIED || Status == TEMPLATE_STATUS.TEMPLATE_HAS_ERROR_RECORD)
        {
           if( bActionSave)
           {
               MessageBox.Show(this,cMessage, GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
           }
           else
           {
              DialogResult nResult = MessageBox.Show(this, cMessage, GetMessage(MSG_CAPTION), MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Error);
              if(DialogResult.Yes == nResult) 
                return true;
              else
                 MessageBox.Show(this, GetMessage(MSG_OPERATION_CANCELLED), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
        }

        // Statuses other than TEMPLATE_RECORD_TYPE_NOTSPECIFIED and TEMPLATE_HAS_ERROR_RECORD show no message and return false.
        return false;
     }

     /// <summary>
     /// Refused while editing. Otherwise it replaces m_FileHeader with a fresh one and seeds every
     /// template with the same short text. It then loads an empty project and shows its records. If
     /// loading or display fails, it logs to the console and returns before the selection, flags
     /// and status bar below are reset.
     /// </summary>
     private void OnNewTemplate()
     {
        if(m_bEditing)
        {
          MessageBox.Show(this, GetMessage(MSG_CANNOT_OPEN_IN_EDIT_MODE),GetMessage(MSG_CAPTION),MessageBoxButtons.OK,MessageBoxIcon.Error);
          return;
        }

        m_FileHeader = new FileHeader(m_nMaxTemplates);
        // Lets FileHeader fetch localized text through this form's GetMessage.
        m_FileHeader.GetMessage +=new FileHeader.DgGetMessage(GetMessage);//Add event handler, to get message from Template Editor.
        // Copies CurrentProduct.Length chars into m_szProduct from index 0, so that buffer must be
        // at least that long.
        m_clProduct.CurrentProduct.CopyTo(0, m_FileHeader.m_szProduct, 0, m_clProduct.CurrentProduct.Length);
        DisplayTitle("");

        // The 512 null chars are copied over the start of m_szInfo, which must hold at least 512
        // chars.
        String szInfo = new string('\0', 512);
        szInfo.ToCharArray().CopyTo(m_FileHeader.m_szInfo,0);
        
        String szTemp = "!/E0";
        
        for(int i=0; i < m_nMaxTemplates ;i++)
        {
          // Only the seed's chars are written to the start of each buffer. m_TemplateSize, not the
          // buffer length, marks how many chars are valid, and later reads use exactly that count.
          szTemp.CopyTo(0,m_FileHeader.Templates[i] as char[] ,0, szTemp.Length);
          m_FileHeader.m_TemplateSize[i] = szTemp.Length;
          m_FileHeader.m_TemplateStatus[i] = TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL;
        }
         // An empty project name is passed, then the data is filled from m_szOutputFileName and
         // the layout redraws from the table.
         LoadTemplateProject("",true);
         if(PopulateTemplateData(m_szOutputFileName))
         {
            if(!TemplateLayout.Display_Records_From_Table())
            {
               Console.WriteLine("TemplateEditor:LoadTemplate LoadXMLRecords to TemplateLayout failed");
               return;
            }
         }
         else
         {
            Console.WriteLine("TemplateEditor:LoadTemplate Error occured while populating Data");
            return;
         }
         // Keeps the combo selection and m_nTemplateIndex in step. OnTemplateSelChanged only acts
         // when the two differ.
         TemplateNameLabel.m_TemplateCombo.SelectedIndex = 0;
         m_nTemplateIndex = 0;

         PropertiesLayout.Clear_Record_Status();
         m_bTemplateModified = false;
         m_szOpenFileName = "";
         TemplateLayout.Focus();
         FileStatus.Text =  GetMessage(MSG_STATUS_FILE);
         // PerformClick runs the disconnect menu item's handler as if the user had chosen it.
         if (m_clProduct.TerminalConnected==true)
         {
            miTerminal_DisConnect.PerformClick();
         }
     }

     /// <summary>
     /// Stores the current template first, then reports only the first template with a non-zero
     /// status. DisplayErrorMessage's answer is returned as is, so a Yes there returns true with
     /// nothing written. With a terminal connected and bSavetofile false, it writes templates as
     /// terminal variables. Otherwise it writes the header to a file, asking for a name when none
     /// is open. Any exception returns false.
     /// </summary>
     private bool SaveTemplate(bool bSavetofile, bool bWriteAllTemplates,bool bClosing, bool bActionSave)
     {
        try
        {
            // Emitted code too long to store stops the save; the message has been shown.
            if(!SaveCurrentTemplate())
                return false;
            
            int index;
            // SaveCurrentTemplate has just refreshed the current template's status. The other
            // templates keep the status left by earlier validation.
            for(index = 0; index < m_nMaxTemplates; index++)
            {
              if( (short) m_FileHeader.m_TemplateStatus[index] != 0) 
              {
                 // index+1 turns the 0-based slot into the number shown to the user.
                 if(!DisplayErrorMessage(index+1,m_FileHeader.m_TemplateStatus[index],bActionSave))
                     return false;
                 else
                     return true;
              }
            }

            if(m_clProduct.TerminalConnected==true && bSavetofile == false)
            {
               String cMsg = ""; 
               DataRow row=null;
               TEMPLATE_STATUS Status;
               // Set before any variable is written, so it is true even if a write below throws or
               // the user stops.
               m_bWroteToTerminal = true;
               if(bWriteAllTemplates == true)
               {
                   // Each template's status here is read from the TemplateStatus column of
                   // m_dtTemplateTable, not from m_FileHeader. Answering Yes skips the erroneous
                   // template. Answering No returns false, but templates already sent stay
                   // written.
                   for(int i = 0; i < m_nMaxTemplates; i++)
                   {
                      row = m_dtTemplateTable.Rows[i];
                      Status = (TEMPLATE_STATUS)Convert.ToInt32(row["TemplateStatus"]);
                      if((short) Status != 0 )
                      {
                         // D2 pads the 1-based number to two digits. For example, i=4 gives
                         // "pt0105" and i=11 gives "pt0112".
                         cMsg = string.Format("pt01{0:D2} {1}\r\n {2}", (i+1), GetMessage(MSG_TEMPLATE_CONTAINS_ERRORS), GetMessage(MSG_CONTINUE_NEX_TEMPLATE));
                         if(DialogResult.Yes ==  MessageBox.Show(this,cMsg, GetMessage(MSG_CAPTION), MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                             continue;
                         else
                             return false;
                      }
                      // The variable's value is the buffer's first m_TemplateSize chars, not the
                      // whole 1000-char buffer.
                      m_clProduct.SetVariable(string.Format("pt01{0:D2}",(i+1)), new string(m_FileHeader.Templates[i] as char[], 0, m_FileHeader.m_TemplateSize[i]));
                  }
               }
               else
               {
                  // Only the template being edited is sent, under its own 1-based number.
                  m_clProduct.SetVariable(string.Format("pt01{0:D2}",(m_nTemplateIndex+1)), new string(m_FileHeader.Templates[m_nTemplateIndex] as char[], 0, m_FileHeader.m_TemplateSize[m_nTemplateIndex]));
               }
            }
            else 
            {
                // Short-circuit: the dialog appears only when no file name is set, and cancelling
                // it returns false.
                if(m_szOpenFileName.Length == 0 && GetSaveFileName() == false)
                    return false;

                // The modified flag is cleared only after WriteTemplate returns. If it throws,
                // control jumps to the catch and the flag stays set.
                m_FileHeader.WriteTemplate(m_szOpenFileName);
                DisplayTitle(m_szOpenFileName);
                m_bTemplateModified = false;  
            }
        }
        catch(Exception) { return false; }
        return true;
      }

      /// <summary>
      /// The result of IsValidTemplate is not used here; its effect is the status it stores in
      /// m_FileHeader. Emitted code longer than 1000 chars is rejected before any table is touched.
      /// Otherwise the current template's records in m_dtReadTable are replaced with copies of
      /// m_dtDataTable's rows, and the emitted text goes into the header buffer.
      /// </summary>
      private bool SaveCurrentTemplate()
        {
          //Emit Code and insert it into the Display String.
          IsValidTemplate();
          string szTemp = "";
          m_CodeEmitter.EmitTemplate(m_dtDataTable,out szTemp);

        // This limit matches the 1000-char buffer allocated below, so the copy into it always
        // fits.
        if(szTemp.Length > 1000)
        {
              MessageBox.Show(this, GetMessage(MSG_CANNOT_SAVE_EXCEEDS_MAX_SIZE), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error); 
              return false;
          }
          // The row index is 0-based. CreateTemplateTables gives row n the TemplateID n+1.
          DataRow TableRow = m_dtTemplateTable.Rows[m_nTemplateIndex];

          // GetChildRows returns an array, so deleting inside the loop is allowed. Rows still in
          // the Added state are removed at once; others are only marked Deleted.
          foreach(DataRow RecordRow in TableRow.GetChildRows(m_TableRelation) ) 
               RecordRow.Delete();  
             

          // AcceptChanges physically removes the rows marked Deleted, and commits any other
          // pending changes in the Record table.
          m_dtReadTable.AcceptChanges();
           // Columns are copied by name. CodeInserted is not copied, so new rows leave it empty.
           // The copied TemplateID decides which template row the relation links each record to. A
           // value with no matching template row fails the relation's foreign-key constraint when
           // the row is added.
           foreach(DataRow DataRow in m_dtDataTable.Rows)    
          {
           DataRow RecordRow = m_dtReadTable.NewRow();
           RecordRow["TemplateID"] =           DataRow["TemplateID"];            
           RecordRow["Type"] =                 DataRow["Type"];
           RecordRow["Data"] =                 DataRow["Data"]; 
           RecordRow["DataLength"] =           DataRow["DataLength"];      
           RecordRow["Justification"] =        DataRow["Justification"];   
           RecordRow["RecordLength"] =         DataRow["RecordLength"];   
           RecordRow["sharePrefix"] =          DataRow["sharePrefix"];      
           RecordRow["DisplayString"] =        DataRow["DisplayString"];  
           RecordRow["StartRow"] =             DataRow["StartRow"];         
           RecordRow["StartCol"] =             DataRow["StartCol"];         
           RecordRow["EndRow"] =               DataRow["EndRow"];           
           RecordRow["EndCol"] =               DataRow["EndCol"];           
           RecordRow["EndLength"] =            DataRow["EndLength"];       
           RecordRow["TemplateToken"] =        DataRow["TemplateToken"];  
           RecordRow["NewRecord"] =            DataRow["NewRecord"];      
           RecordRow["Selected"] =             DataRow["Selected"];     
           RecordRow["EOL"] =                  DataRow["EOL"];           
           RecordRow["Highlight"] =            DataRow["Highlight"];     
           RecordRow["RecordStatus"] =         DataRow["RecordStatus"];
           RecordRow["SplValue"] =             DataRow["SplValue"];    
           RecordRow["LeadZero"] =             DataRow["LeadZero"];    
           
           m_dtReadTable.Rows.Add(RecordRow);
        }

            // A new buffer is allocated each time, so chars from a longer earlier template do not
            // remain past the new size.
            m_FileHeader.Templates[m_nTemplateIndex] = new char[1000];
            szTemp.CopyTo(0,m_FileHeader.Templates[m_nTemplateIndex] as char[] ,0, szTemp.Length);
             m_FileHeader.m_TemplateSize[m_nTemplateIndex] = szTemp.Length;

		return true;
    }

        /// <summary>
        /// Returns true when there is no data or nothing was modified, meaning the caller may go
        /// on. Otherwise the prompt depends on the terminal state, bSaveTerminalCopy and
        /// m_bAskUsertoWrite. Yes saves, No returns true, and Cancel returns false.
        /// </summary>
        private bool Verify_Save_Template(bool bClosing, bool bSaveTerminalCopy)
        {
          if(m_dtDataTable == null )
            return true;
        
          if(m_bTemplateModified == true)
          {
            bool bResult = false;
              DialogResult nMessageResult;
              if(m_clProduct.TerminalConnected == true)
              {
                // For a plain save while connected without write access, it returns false without
                // asking anything.
                if(bClosing == false && m_clProduct.HasTemplateWriteAccess() == false) //for save opewartion, and if user hasnt logged in
                    return bResult;

                // The Yes/No prompts can never yield Cancel. Only the YesNoCancel variants can.
                if(m_bAskUsertoWrite == true)
                    nMessageResult = MessageBox.Show(GetMessage(MSG_PROCEED_WRITE_TO_TERMINAL), GetMessage(MSG_CAPTION), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                else
                    nMessageResult = MessageBox.Show(GetMessage(MSG_WANT_TO_WRITE_TERMINAL),GetMessage(MSG_CAPTION), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
              }
              else if(bSaveTerminalCopy)
                 nMessageResult = MessageBox.Show(GetMessage(MSG_DO_YOU_WANT_TO_SAVE), GetMessage(MSG_CAPTION), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
              else
                 nMessageResult = MessageBox.Show(GetMessage(MSG_WANT_TO_SAVE), GetMessage(MSG_CAPTION), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

              switch (nMessageResult)
              {
                 case DialogResult.Yes:
                    // When closing while connected without write access, Yes returns false and
                    // nothing is saved.
                    if(bClosing == true && m_clProduct.TerminalConnected == true && m_clProduct.HasTemplateWriteAccess() == false ) //if user hasnt logged in for closing template
                       return false;
                    // bSavetofile false sends the save to the terminal when connected and to a
                    // file otherwise. bActionSave false makes error dialogs offer to quit without
                    // saving.
                    bResult = SaveTemplate(false, m_bSaveAllTemplates,bClosing, false);
                    if(bResult == true)
                         m_bTemplateModified = false;
                      break;
                      case DialogResult.No:
                     bResult = true;
                         // The modified flag is cleared on No only in ask-to-write mode. Otherwise
                         // it stays set, so a later check prompts again.
                         if(m_bAskUsertoWrite == true)
                         {
                           m_bTemplateModified = false;
                         }
                     break;
                  case DialogResult.Cancel:
                     bResult = false;
                     break;
                  // Any other dialog result leaves bResult false.
                  default:
                      break;
              }							
                      
              return bResult;
          }
          return true;
     }

         /// <summary>
         /// Offers .tpr and all files, starting in m_szTemplatesDir, and asks before overwriting.
         /// OK stores the chosen path in m_szOpenFileName. Cancel or an exception returns false and
         /// leaves the stored name unchanged.
         /// </summary>
         private bool GetSaveFileName()
        {
              try
              {
                SaveFileDialog InitDialog = new SaveFileDialog();
                        InitDialog.Filter = "Template File (*.tpr)|*.tpr|All Files (*.*)|*.*";
                        InitDialog.InitialDirectory = m_szTemplatesDir;
                        InitDialog.DefaultExt = "tpr";
                        InitDialog.OverwritePrompt = true;
                        InitDialog.Title = GetMessage(MSG_SAVE_TEMPLATE_FILE);

                       if(InitDialog.ShowDialog() != DialogResult.OK)
                         return false;

                       m_szOpenFileName = InitDialog.FileName;
                      return true;
               }
                catch(Exception e)
                {
                 System.Console.WriteLine(e.Message);
                }
            return false;
              
        }

        /// <summary>
        /// Asks for a name first, so m_szOpenFileName is already set and SaveTemplate skips its own
        /// dialog. The method returns false only when that dialog is cancelled.
        /// </summary>
        private bool Save_Template_As(bool bSavetofile, bool bWriteAllTemplates, bool bClosing, bool bActionSave)
         {
             try
         {
               if(GetSaveFileName() == false)
                  return false;
                  
               if(!SaveTemplate(bSavetofile, bWriteAllTemplates,bClosing,bActionSave))
                  return true;
               DisplayTitle(GetShortName(m_szOpenFileName));
               AddRecentFileList(m_szOpenFileName);

               // When not closing, it reloads the saved file as the project. The title and recent
               // list are set again only if the reload succeeds, but undo is disabled and the
               // status text updated either way.
               if(bClosing == false)
               {
                  if(LoadTemplateProject(m_szOpenFileName,true))
                  {
                     DisplayTitle(GetShortName(m_szOpenFileName));
                     AddRecentFileList(m_szOpenFileName);
                     FileStatus.Text = GetMessage(MSG_STATUS_FILE);
                     if (m_clProduct.TerminalConnected==true)
                     {
                        miTerminal_DisConnect.PerformClick();
                     }
                  }
                  miEdit_Undo.Enabled = false;
                  tbEditUndo.Enabled = false;
                  PortStatus.Text = GetMessage(MSG_SAVE_SUCESSFULL);
               }
         }
         catch(Exception ){ }
          return true;
        }
          
         /// <summary>
         /// FileMode.Create creates the file or empties an existing one. Only the first
         /// m_TemplateSize chars of the 0-based template Index are written, in StreamWriter's
         /// default encoding. Closing the writer also closes the underlying stream. Any exception
         /// returns false.
         /// </summary>
         private bool ExtractTemplate(string szFilePath, int Index)
        {
             try
              {
                  FileStream TemplateFile = new FileStream(szFilePath,FileMode.Create);
                     StreamWriter sw = new StreamWriter(TemplateFile);
                     
                     sw.Write(m_FileHeader.Templates[Index] as char[],0,m_FileHeader.m_TemplateSize[Index]);
                     sw.Close();
                     TemplateFile.Close();
              }
              catch( Exception) 
            {
                return false;
            }
            return true;
        }

        public void OnTemplateSelChanged()
      {
       // Nothing happens when the selection has not changed. Otherwise the edited template is
       // stored first, so its records and emitted text are kept before the table is reloaded. The
       // switch goes ahead whatever SaveCurrentTemplate returns.
       if(m_nTemplateIndex != TemplateNameLabel.m_TemplateCombo.SelectedIndex)
          {
            SaveCurrentTemplate();
            // LoadTemplate takes the 1-based template number, hence SelectedIndex+1.
            LoadTemplate(TemplateNameLabel.m_TemplateCombo.SelectedIndex+1);

            // Paste and undo are turned off after the switch, both as menu items and as toolbar
            // buttons.
            this.miEdit_Paste.Enabled = false;
            this.tbEditPaste.Enabled = false;
            this.miEdit_Undo.Enabled = false;
            this.tbEditUndo.Enabled = false;
          }
      }

      public int GetTemplateUsage()
      {
          return m_nUsage;
      }
    #endregion

    #region "CustomMethods"
     /// <summary>
     /// Appends the display text of template number TemplateIndex (1-based, so row TemplateIndex-1)
     /// to szTemplateString, record by record in relation order. Nested template records recurse
     /// into the same string. An exception is logged and the text built so far is kept. The method
     /// always returns true.
     /// </summary>
     private bool FrameDisplayString(int TemplateIndex , ref string szTemplateString)
        {
          
            try
            {
            DataRow MainRow = m_dtTemplateTable.Rows[TemplateIndex-1];
            RECORD_TYPE RecordType = RECORD_TYPE.RECORD_TYPE_NONE;
            
            string szData = "";
            string szTempTemplate = "";
            int Width = 0,  nLength=0;
            if(!m_bWrap) 
                {  
                    // With wrap off, lines are laid out at WRAP_CHARS_SIZE; with wrap on, at the
                    // layout's page width.
                    Width = WRAP_CHARS_SIZE; 
                }
                else 
                    Width =  TemplateLayout.PageWidth;

            foreach(DataRow SubRows in MainRow.GetChildRows(m_TableRelation) )
            {  
                 RecordType = (RECORD_TYPE)Convert.ToInt32(SubRows["Type"]);
                szData = (string) SubRows["Data"];

               

               if (RecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE || RecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE)
                {
                        TEMPLATE_STATUS RecordStatus = (TEMPLATE_STATUS)Convert.ToInt32(SubRows["RecordStatus"]);
                    if( (short) RecordStatus == 0)
                     {
                         // Chars at positions 4 and 5 of Data are parsed as the nested template
                         // number. For example, "03" there recurses into template 3, which is row
                         // 2. Each call has its own nLength, so the running count restarts inside
                         // the nested template.
                         FrameDisplayString(Convert.ToInt32(szData.Substring(4,2)),  ref szTemplateString);
                        }
                        else
                        {
                          // This replaces, rather than appends to, everything built so far.
                          szTemplateString = szData + GetMessage(MSG_ERROR_NESTING);
                        } 
                  }
                else
                {
                   if (RecordType == RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE || RecordType == RECORD_TYPE.RECORD_TYPE_ERROR)
                        {
                          // Pads to the next multiple of Width before an end or error record. For
                          // example, Width 40 and length 95: 95 % 40 = 15, so 25 spaces are added,
                          // giving 120.
                          if(szTemplateString.Length % Width != 0)
                          {
                             szTemplateString = szTemplateString + new string (' ', Width - (szTemplateString.Length % Width));
                             nLength = 0; 
                          }
                      }

                   //Convert the record into its display string.
                   szTempTemplate  = GetRecordString(szData, Convert.ToInt32(SubRows["DataLength"]),Convert.ToInt32(SubRows["RecordLength"]), RecordType, (JUSTIFICATION_TYPE) (Convert.ToInt32(SubRows["Justification"])), Convert.ToInt32(SubRows["SplValue"]), Convert.ToBoolean(SubRows["LeadZero"]));  
                   // With control chars hidden, an end record adds nothing after other text. If it
                   // is the only text, it adds a blank page-width line instead.
                   if(RecordType == RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE && m_bShowControlChar == false)
				   {
				       if(szTemplateString.Length > 0)
							szTempTemplate = "";
						else
							szTempTemplate = new string(' ', TemplateLayout.PageWidth);
                    }

                   if(RecordType == RECORD_TYPE.RECORD_TYPE_NEW_LINE)
                       {
                           // Pads so that the combined length ends on a line boundary. For
                           // example, Width 40, existing 50 and a one-char marker give (1 + 50) %
                           // 40 = 11, so 29 spaces are added, for 80 in total. A combined length
                           // already on a boundary gets a full Width of spaces.
                           szTempTemplate += new string (' ', Width - ((szTempTemplate.Length + szTemplateString.Length) % Width));
                          nLength = 0; 
                    }
                   else
                          nLength = nLength + szTempTemplate.Length;

                      // With wrap off and the run past WRAP_CHARS_SIZE, only enough of this record
                      // to reach the next multiple of WRAP_CHARS_SIZE is appended. The rest is
                      // dropped. For example, WRAP_CHARS_SIZE 80 and a current length of 70 append
                      // 10 chars.
                      if(!m_bWrap && nLength > WRAP_CHARS_SIZE)
                      {
                       szTemplateString = szTemplateString + szTempTemplate.Substring(0,WRAP_CHARS_SIZE - (szTemplateString.Length % WRAP_CHARS_SIZE));
                        nLength = 0;
                    }
                    else
                       szTemplateString = szTemplateString + szTempTemplate;
                }
           }
        } 
        catch (Exception e) 
        {
            System.Console.WriteLine(e.Message); 
        }

           // A template that produced no text shows the end-of-template message instead.
           if(szTemplateString.Length == 0)
             szTemplateString = szTemplateString + GetMessage(MSG_END_OF_TEMPLATE);

            return true;
      }

     /// <summary>
     /// Turns one record into its display text according to its type. Any exception returns sData
     /// unchanged. Types with an empty case return "".
     /// </summary>
     private string GetRecordString(string sData, int DataLength,int RecordLength, RECORD_TYPE RecordType, JUSTIFICATION_TYPE JustificationType, int SplCharValue, bool bLeadZero)
      {
        string szRecordString = "" ;
        try {
         switch(RecordType)
         {

               case RECORD_TYPE.RECORD_TYPE_ERROR:
                  szRecordString = GetMessage(MSG_ERROR_RECORD);
                  // Pads the error text to page width. If the text is longer than the page, the
                  // negative count throws and the catch returns sData.
                  szRecordString += new string (' ', TemplateLayout.PageWidth - szRecordString.Length);
                  break;
               case RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE:
                  szRecordString = GetJustifiedString( JUSTIFICATION_TYPE.JUSTIFICATION_LEFT,GetMessage(MSG_END_OF_TEMPLATE) ,TemplateLayout.PageWidth, bLeadZero);
                  break;

               case RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR:
                   // Repeats the first char DataLength times. An empty sData throws, and the catch
                   // returns it unchanged.
                   szRecordString =   new string (sData[0], DataLength) ;
                  break;

               case RECORD_TYPE.RECORD_TYPE_LITERAL_STRING:
                  string szResult = sData;
                    foreach (char chData in szResult) 
                   {         
                      switch(chData) 
                      {
                         // These three chars are shown as the char with code 1; all other chars
                         // pass through.
                         case '¤' :
                         case '¼' :
                        case '½' :
                               szRecordString = szRecordString + Convert.ToChar(1);
                               break;				
                        default :  
                                szRecordString = szRecordString + chData;
                               break;
                         }

                    }
                    
                  sData = szRecordString;
                  // Trailing spaces are trimmed so justification works on the visible text. Text
                  // at or over RecordLength is kept whole, not truncated.
                  sData= sData.TrimEnd(' ');
                  if(sData.Length < RecordLength)
                  {
                    szRecordString = GetJustifiedString(JustificationType, sData, RecordLength, bLeadZero);
                  }
                  else
                  {
                    szRecordString = sData;
                     }
                  break;

               case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA:
               case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA:
               case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT:
               case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT:
                  // The product validates the variable name. A valid name shows its default value,
                  // otherwise an invalid-data message is shown; both are then justified to
                  // RecordLength.
                  if(m_clProduct.IsVariableValid(sData))
                  {
                    sData = m_clProduct.GetDefaultValue(sData, 1);
                  }
                  else
                  {
                    sData = GetMessage(MSG_INVALID_SHARED_DATA);
                  }
                  szRecordString = GetJustifiedString(JustificationType, sData, RecordLength, bLeadZero); 
                  break;

               case RECORD_TYPE.RECORD_TYPE_NEW_LINE:
                  char szTempChar;
                  int nIndex;
                  // One marker, then for each extra line, PageWidth-1 spaces followed by another
                  // marker. For example, DataLength 3 and PageWidth 40 give 1 + 2*(39 + 1) = 81
                  // chars. DataLength 1 or less gives a single marker.
                  szTempChar = System.Convert.ToChar('¶');      
                  szRecordString = szTempChar.ToString();
                  for(nIndex = 1;nIndex < DataLength;nIndex++)
                  {
                     szRecordString += new string(' ' , TemplateLayout.PageWidth  - 1);
                     szRecordString += szTempChar.ToString();
                  }
                  break;          
               case RECORD_TYPE.RECORD_TYPE_LINE      :  
               case RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN :
                 // Empty data yields an empty string instead of throwing.
                 if(sData.Length > 0)
                    szRecordString =   new string (sData[0], DataLength) ;
                  
                  break;          

               case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING:
               case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING:
                  szResult = sData;
                    foreach (char chData in szResult) 
                   {         
                      switch(chData) 
                      {
                         case '¤' :
                         case '¼' :
                        case '½' :
                               szRecordString = szRecordString + Convert.ToChar(1);
                               break;				
                        default :  
                                szRecordString = szRecordString + chData;
                               break;
                         }

                    }
                    
                  sData = szRecordString;
                  szRecordString = "";
                  // The mapped text is repeated DataLength times. Only RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING is then
                  // justified to RecordLength.
                  for(int Index = 0;Index < DataLength;Index++)
                     szRecordString +=  sData;
				  
                  if(RecordType == RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING)
                    szRecordString = GetJustifiedString(JustificationType, szRecordString, RecordLength, bLeadZero); 
                  break;
                
               case RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR :
                  // These control-code values are shown as the char with code 1. Any other value
                  // is shown as the char with that code.
                  if(SplCharValue == 0
                  || SplCharValue == 9
                  || SplCharValue == 10 || SplCharValue == 13
                  || SplCharValue == 28 || SplCharValue == 29 || SplCharValue == 30 || SplCharValue == 31
                   )
                  {
                    szRecordString =   new string (System.Convert.ToChar(1),1) ;
                  }
                  else
                  {
                   szRecordString =   new string (System.Convert.ToChar(SplCharValue),1) ;               
                  }
                  break;
                  
               // Records without a type show their raw data.
               case RECORD_TYPE.RECORD_TYPE_NONE      :
                  szRecordString = sData;
                  break;

               // Nested template and last-used records produce "" here. FrameDisplayString handles
               // the nested ones itself without calling this method.
               case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE :
                  
               case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE :
                  
               case RECORD_TYPE.RECORD_TYPE_LAST_USED :

                           
                  break;

            }
         } catch(System.Exception) {
              return sData;
         }

          return szRecordString;
      }


     /// <summary>
     /// Builds the dataset that holds every template's records. Columns are added without a type,
     /// so they take the default string type. Later reads use Convert.ToInt32 on those strings. Any
     /// exception is logged and leaves the tables partly built.
     /// </summary>
     private void CreateTemplateTables()
        {
       try
            {
            m_dsReadSet = new DataSet("TemplateSet");
               m_dtTemplateTable = m_dsReadSet.Tables.Add ("Template");
             m_dtTemplateTable.Columns.Add("TemplateID");
             m_dtTemplateTable.Columns.Add("TemplateStatus");
             
               m_dtReadTable = m_dsReadSet.Tables.Add ("Record");
               m_dtParentTable = m_dsReadSet.Tables.Add ("Parent");
               m_dtChildTable = m_dsReadSet.Tables.Add ("Child");
           
            m_dtParentTable.Columns.Add("TemplateID");
                m_dtParentTable.Columns.Add("ParentID");
            m_dtParentTable.Columns.Add("Count");

             m_dtChildTable.Columns.Add("TemplateID");
                m_dtChildTable.Columns.Add("ChildID");
                m_dtChildTable.Columns.Add("Count");

            m_dtReadTable.Columns.Add("TemplateID");
                m_dtReadTable.Columns.Add("Type");
                m_dtReadTable.Columns.Add("Data");
                m_dtReadTable.Columns.Add("DataLength");
                m_dtReadTable.Columns.Add("Justification");
                m_dtReadTable.Columns.Add("RecordLength");
                m_dtReadTable.Columns.Add("sharePrefix");
                m_dtReadTable.Columns.Add("DisplayString");
                m_dtReadTable.Columns.Add("StartRow");
                m_dtReadTable.Columns.Add("StartCol");
                m_dtReadTable.Columns.Add("EndRow");
                m_dtReadTable.Columns.Add("EndCol");
                m_dtReadTable.Columns.Add("EndLength");
                m_dtReadTable.Columns.Add("TemplateToken");
                m_dtReadTable.Columns.Add("NewRecord");
                m_dtReadTable.Columns.Add("Selected");
                m_dtReadTable.Columns.Add("EOL");
                m_dtReadTable.Columns.Add("Highlight");
                m_dtReadTable.Columns.Add("CodeInserted");
                m_dtReadTable.Columns.Add("RecordStatus");
                m_dtReadTable.Columns.Add("SplValue");
                m_dtReadTable.Columns.Add("LeadZero");

              // With constraints enabled, each relation puts a unique constraint on
              // Template.TemplateID and a foreign key on the child table's column. Nested makes
              // WriteXml place child rows inside their template row.
              m_TableRelation = new DataRelation("TableRel", 
              m_dsReadSet.Tables["Template"].Columns["TemplateID"],
              m_dsReadSet.Tables["Record"].Columns["TemplateID"],true);
            m_TableRelation.Nested = true;

              m_ParentRelation = new DataRelation("ParentRel", 
              m_dsReadSet.Tables["Template"].Columns["TemplateID"],
              m_dsReadSet.Tables["Parent"].Columns["TemplateID"],true);
             m_ParentRelation.Nested = true;

             m_ChildRelation = new DataRelation("ChildRel", 
              m_dsReadSet.Tables["Template"].Columns["TemplateID"],
              m_dsReadSet.Tables["Child"].Columns["TemplateID"],true);
            m_ChildRelation.Nested = true;
             
            m_dsReadSet.Relations.Add(m_TableRelation);
            m_dsReadSet.Relations.Add(m_ParentRelation);
            m_dsReadSet.Relations.Add(m_ChildRelation);

            DataRow TemplateRow;
            // Row i-1 gets TemplateID i as a string. This is why callers convert between 0-based
            // indexes and 1-based numbers.
            for (int i = 1; i <= m_nMaxTemplates; i ++)
            {
                  TemplateRow = m_dtTemplateTable.NewRow();
               TemplateRow["TemplateID"] = i.ToString();
               // The status is stored as the text of its integer value, which Convert.ToInt32
               // parses back in SaveTemplate.
               TemplateRow["TemplateStatus"] = Convert.ToInt32(TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL);
             
                m_dtTemplateTable.Rows.Add(TemplateRow);
            }  
         }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
      }

      private void DisplayTitle(string szFileName)
      {
        
            // A non-empty name is shown in parentheses after the localized title; an empty one
            // shows the title alone.
            if (szFileName.Length > 0)
               this.Text = GetMessage(MSG_INSITE_TEMPLATE) + " - (" + szFileName + ")";
            else
            this.Text = GetMessage(MSG_INSITE_TEMPLATE);
            return ;
      }

      public string GetMessage( System.Int32 MsgID)
      {
         // Without a translator every message is "", so all captions and texts built from messages
         // come out empty.
         if(m_BladeMsgTranslator == null)
            return "";

         return m_BladeMsgTranslator.GetMessage(MsgID) ;
      }
     
      public void WriteDatasetToXML()
      {
        // Writes m_dsTemplateRecordset, not m_dsReadSet, to m_szOutputFileName; it does nothing
        // when that dataset is null.
        if(m_dsTemplateRecordset != null)
        {
          m_dsTemplateRecordset.WriteXml(m_szOutputFileName);
            }
      }      
      /// <summary>
      /// Returns the live table, so callers' changes affect the template being edited.
      /// </summary>
      public DataTable GetDataTable()
      {
         return m_dtDataTable;
      }
     
      #endregion

   }
}
