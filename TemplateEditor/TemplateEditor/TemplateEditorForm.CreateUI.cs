/*
 * Builds the template editor's classic menu tree, its panel layout and its status bar, as three
 * setup methods of the form's partial class. CreateMenu first creates every MenuItem, then
 * attaches each to its parent and sets its position, localized text from GetMessage, shortcut,
 * starting enabled, checked or visible state, and click handler, and only at the end hands the
 * finished tree to the form. Create_UI docks a left panel, a splitter and a flicker-free right
 * panel. Create_StatusBar adds five status panels, loads LED icons from embedded resources and
 * starts two one-shot thread-pool timers that call TxCheckStatus and RxCheckStatus. CreateMenu
 * reads shared form state (m_bWrap, m_CurLanguage, the m_miLanguage array, the PageMenu_*
 * objects), so those must already exist when it runs.
 */
using System;
using TEMPLATEPARSERLib;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using Microsoft.Win32;
using System.Runtime.Serialization.Formatters.Binary;
using RenreVex.Windows.FlickerFreeControls;

namespace TemplateEditor
{
	public partial class TemplateEditorForm : Form
	{
		/// <summary>
		/// Writes the Text of PageMenu_40, PageMenu_80 and PageMenu_132 and fills
		/// m_miLanguage[0..4], so those objects and an array of at least five slots must exist
		/// before the call, or it throws. Check marks for wrap and language come from m_bWrap and
		/// m_CurLanguage as they are at call time.
		/// </summary>
		private void CreateMenu()
		{
			// These two items are not placed in the main menu; they go into the separate context
			// menu m_cmConnect built just below.
			m_miConnectWithSerialPort = new MenuItem();
			m_miConnectWithEthernet = new MenuItem();

			m_cmConnect = new ContextMenu();
			m_cmWrite = new ContextMenu();
            
			//----------------------
			// Terminal->Connect
			//----------------------
			m_cmConnect.MenuItems.Clear();
			m_cmConnect.MenuItems.AddRange(new MenuItem[] {m_miConnectWithSerialPort, m_miConnectWithEthernet});

			//* m_miConnectWithSerialPort
			m_miConnectWithSerialPort.Index = 0;
			m_miConnectWithSerialPort.Text = GetMessage(MSG_CONNECT_SERIAL);
			m_miConnectWithSerialPort.Checked = false;
			m_miConnectWithSerialPort.Click += new System.EventHandler(this.evtMenuTerminalConnectOnClick);
			// Only the serial choice starts disabled; the Ethernet item keeps the default Enabled
			// state of true.
			m_miConnectWithSerialPort.Enabled = false;	// start 'DISABLED'

			//* m_miConnectWithEthernet
			m_miConnectWithEthernet.Index = 1;
			m_miConnectWithEthernet.Text = GetMessage(MSG_CONNECT_ETHERNET);
			m_miConnectWithEthernet.Checked = false;
			// Both connect items and miTerminal_Connect share evtMenuTerminalConnectOnClick, so
			// the sender argument is the only thing that tells the clicks apart.
			m_miConnectWithEthernet.Click += new System.EventHandler(this.evtMenuTerminalConnectOnClick);

			//----------------------
			// Main Menu items
			//----------------------
			this.miEditorMenu = new MainMenu();

			//----------------
			// File
			//----------------
            this.miFile = new MenuItem();
            this.miEdit = new MenuItem();
            this.miTools = new MenuItem();

			//* File->New/Open/Save/SaveAs
			this.miFile_New = new MenuItem();
			this.miFile_Open = new MenuItem();
			this.mimenuItem1 = new MenuItem();
			this.miFile_Save = new MenuItem();
			this.miFile_SaveAs = new MenuItem();
			this.mimenuItem2 = new MenuItem();
			this.miFile_Print = new MenuItem();
			// Separator that sits between Save As and the recent-file slots.
			this.mimenuItem9 = new MenuItem();

			//* File->Recent_FileList
			this.miRecent_List1 = new MenuItem();
			// Five fixed recent-file slots; the File menu has no other place for recent entries.
			this.miRecent_List2 = new MenuItem();
			this.miRecent_List3 = new MenuItem();
			this.miRecent_List4 = new MenuItem();
			this.miRecent_List5 = new MenuItem();

			//---------------
			// Edit Menu
			//---------------
			this.miEdit_Undo = new MenuItem();
			this.mimenuItem10 = new MenuItem();
			this.miEdit_Cut = new MenuItem();
			this.miEdit_Copy = new MenuItem();
			this.miEdit_Paste = new MenuItem();
			this.mimenuItem11 = new MenuItem();
			this.miEdit_Insert_Clipboard = new MenuItem();
			this.miEdit_InsertAfter = new MenuItem();
			this.miEdit_InsertBefore = new MenuItem();
			this.mimenuItem12 = new MenuItem();
			this.miEdit_EditRecord = new MenuItem();
			this.mimenuItem13 = new MenuItem();
			this.miEdit_DeleteRecord = new MenuItem();

			// Separator placed just before Exit, below the recent-file slots.
			this.mimenuItem3 = new MenuItem();

			//* File->Exit
			this.miFile_Exit = new MenuItem();


			//---------------
			// View
			//---------------
			this.miView = new MenuItem();
			this.miView_Grid = new MenuItem();
			this.miView_ControlChar = new MenuItem();
			this.mimenuItem4 = new MenuItem();

			this.miView_PageMenu_40 = new MenuItem();
			this.miView_PageMenu_80 = new MenuItem();
			this.miView_PageMenu_132 = new MenuItem();
			this.miView_PageWidth = new MenuItem();


			this.miView_Wrap = new MenuItem();
			this.miView_Wrap_On = new MenuItem();
			this.miView_Wrap_Off = new MenuItem();


			//---------------
			// Terminal
			//---------------
			this.miTerminal = new MenuItem();
			this.miTerminal_Connect = new MenuItem();
			this.miTerminal_DisConnect = new MenuItem();
			this.mimenuItem6 = new MenuItem();
			this.mimenuItem8 = new MenuItem();
			this.miTerminal_Read = new MenuItem();

			this.miTerminal_Write = new MenuItem();
			this.miTerminal_Write_Template = new MenuItem();
			this.miTerminal_WriteAllTemplate = new MenuItem();
			//----------------
			// Tools
			//----------------
			this.m_miToolsOptions = new MenuItem();
			this.m_miToolsLanguage = new MenuItem();
			this.m_miToolsSep1 = new MenuItem();
			this.m_miToolsSettings = new MenuItem();
			// Fills the language items by index; an m_miLanguage shorter than five raises
			// IndexOutOfRangeException here.
			for (int i=0; i<5; i++)
			{
				m_miLanguage[i] = new MenuItem();
			}

			// Help menus
            this.miHelp = new MenuItem();
			this.miHelp_Contents = new MenuItem();
            this.miHelp_About = new MenuItem();
			this.mimenuItem7 = new MenuItem();
			
			//-------------------
			// Main meu->Menu
			//-------------------
			this.miEditorMenu.MenuItems.AddRange(new MenuItem[]{miFile, miEdit, miView, miTerminal, miTools, miHelp});

			//-----------------
			// File 
			//-----------------
            this.miFile.Index = 0;

			//* File->New/Open/Save/SaveAs
			this.miFile.MenuItems.AddRange(new MenuItem[]{miFile_New, miFile_Open, mimenuItem1, miFile_Save, miFile_SaveAs,
														  mimenuItem9,
														  miRecent_List1, miRecent_List2, miRecent_List3, miRecent_List4, miRecent_List5,
														  mimenuItem3,
														  miFile_Exit});
			// The File menu ends up with 13 entries; miFile_Print and mimenuItem2 are created
			// alongside the File items but are attached to the Terminal menu instead.
			this.miFile.Text = GetMessage(MSG_FILE);

			//----------------
			// Edit
			//----------------
			this.miEdit.Index = 1;
			// The array order sets the visible order, and the Index values assigned below (0 to
			// 12) match it, with Insert Before at 7 ahead of Insert After at 8.
			this.miEdit.MenuItems.AddRange(new MenuItem[]{miEdit_Undo, mimenuItem10,
														  miEdit_Cut, miEdit_Copy, miEdit_Paste,
														  mimenuItem11, 
														  miEdit_Insert_Clipboard,  // hide in this version
														  miEdit_InsertBefore, miEdit_InsertAfter, mimenuItem12,
														  miEdit_EditRecord, mimenuItem13,
														  miEdit_DeleteRecord
														  });
			this.miEdit.Text = GetMessage(MSG_EDIT);

			// Edit->Undo
			this.miEdit_Undo.Index = 0;
			this.miEdit_Undo.Text = GetMessage(MSG_UNDO);
			this.miEdit_Undo.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.miEdit_Undo.Click += new System.EventHandler(this.Edit_Undo_Click);
			// Undo starts disabled; nothing in this method enables it again.
			miEdit_Undo.Enabled = false;

			this.mimenuItem10.Index = 1;
			this.mimenuItem10.Text = "-";

			// Edit->Cut/Copy/Paste
			this.miEdit_Cut.Index = 2;
			this.miEdit_Cut.Text = GetMessage(MSG_CUT); 
			this.miEdit_Cut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.miEdit_Cut.Click += new System.EventHandler(this.Edit_Cut_Click);
			miEdit_Cut.Enabled = false;

			this.miEdit_Copy.Index = 3;
			this.miEdit_Copy.Text = GetMessage(MSG_COPY);
			this.miEdit_Copy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.miEdit_Copy.Click += new System.EventHandler(this.Edit_Copy_Click);
			miEdit_Copy.Enabled = false;

			this.miEdit_Paste.Index = 4;
			this.miEdit_Paste.Text = GetMessage(MSG_PASTE);
			this.miEdit_Paste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.miEdit_Paste.Click += new System.EventHandler(this.Edit_Paste_Click);
			miEdit_Paste.Enabled = false;

			this.mimenuItem11.Index = 5;
			this.mimenuItem11.Text = "-";

			this.miEdit_Insert_Clipboard.Index = 6;
			this.miEdit_Insert_Clipboard.Text = GetMessage(MSG_INSERT_CUT_CELLS);
			this.miEdit_Insert_Clipboard.Click += new System.EventHandler(this.Edit_Insert_Clipboard_Click);
			miEdit_Insert_Clipboard.Enabled = false;
			// Hidden and disabled, yet it still takes position 6, so the positions of the later
			// Edit items count it.
			miEdit_Insert_Clipboard.Visible = false;

			// Edit->Insert After
			this.miEdit_InsertAfter.Index = 8;
			this.miEdit_InsertAfter.Text = GetMessage(MSG_INSERT_AFTER);
			this.miEdit_InsertAfter.Click += new System.EventHandler(this.Edit_InsertAfter_Click);
			this.miEdit_InsertAfter.Enabled = false;

			// Edit->Insert Before
			this.miEdit_InsertBefore.Index = 7;
			this.miEdit_InsertBefore.Text = GetMessage(MSG_INSERT_BEFORE);
			this.miEdit_InsertBefore.Click += new System.EventHandler(this.Edit_InsertBefore_Click);
			// Of the Edit commands, Insert Before is the only one that starts enabled.
			this.miEdit_InsertBefore.Enabled = true;

			this.mimenuItem12.Index = 9;
			this.mimenuItem12.Text = "-";

			// Edit->Edit Record
			this.miEdit_EditRecord.Index = 10;
			// Uses MSG_EDIT, the same message as the top-level Edit menu title.
			this.miEdit_EditRecord.Text = GetMessage(MSG_EDIT);
			this.miEdit_EditRecord.Click += new System.EventHandler(this.Edit_EditRecord_Click);
			this.miEdit_EditRecord.Enabled = false;

			this.mimenuItem13.Index = 11;
			this.mimenuItem13.Text = "-";

			// Edit->Delete Record
			this.miEdit_DeleteRecord.Index = 12;
			this.miEdit_DeleteRecord.Text = GetMessage(MSG_DELETE);
			this.miEdit_DeleteRecord.Click += new System.EventHandler(this.Edit_DeleteRecord_Click);
			this.miEdit_DeleteRecord.Enabled = false;


			// File->New
			this.miFile_New.Index = 0;
			this.miFile_New.Text = GetMessage(MSG_NEW);
			this.miFile_New.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.miFile_New.Click += new System.EventHandler(this.File_New_Click);
			// File->Open
			this.miFile_Open.Index = 1;
			this.miFile_Open.Text = GetMessage(MSG_OPEN);
			this.miFile_Open.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.miFile_Open.Click += new System.EventHandler(this.FileOpen_OnClick);
            // File->-
			this.mimenuItem1.Index = 2;
			this.mimenuItem1.Text = "-";
			// File->Save
			this.miFile_Save.Index = 3;
			this.miFile_Save.Text = GetMessage(MSG_SAVE);
			this.miFile_Save.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.miFile_Save.Click += new System.EventHandler(this.File_Save_Click);
			// File->SaveAs
			this.miFile_SaveAs.Index = 4;
			this.miFile_SaveAs.Text = GetMessage(MSG_SAVE_AS);
			this.miFile_SaveAs.Click += new System.EventHandler(this.File_SaveAs_Click);

			// File->-
			this.mimenuItem9.Index = 5;
			this.mimenuItem9.Text = "-";
			// File->recent1
			this.miRecent_List1.Index = 6;
			// The text holds only the access-key prefix, where the ampersand makes the digit the
			// mnemonic; each slot stays hidden here.
			this.miRecent_List1.Text = "&1";
			this.miRecent_List1.Visible = false;
			this.miRecent_List1.Click += new System.EventHandler(this.Recent_List1_Click);
			// File->recent2
			this.miRecent_List2.Index = 7;
			this.miRecent_List2.Text = "&2";
			this.miRecent_List2.Visible = false;
			this.miRecent_List2.Click += new System.EventHandler(this.Recent_List2_Click);
			// File->recent3
			this.miRecent_List3.Index = 8;
			this.miRecent_List3.Text = "&3";
			this.miRecent_List3.Visible = false;
			this.miRecent_List3.Click += new System.EventHandler(this.Recent_List3_Click);
			// File->recent4
			this.miRecent_List4.Index = 9;
			this.miRecent_List4.Text = "&4";
			this.miRecent_List4.Visible = false;
			this.miRecent_List4.Click += new System.EventHandler(this.Recent_List4_Click);
			// File->recent5
			this.miRecent_List5.Index = 10;
			this.miRecent_List5.Text = "&5";
			this.miRecent_List5.Visible = false;
			this.miRecent_List5.Click += new System.EventHandler(this.Recent_List5_Click);
			// File->-
			this.mimenuItem3.Index = 11;
			this.mimenuItem3.Text = "-";
			// Hidden along with the recent slots, so at first only mimenuItem9 separates Save As
			// from Exit.
			this.mimenuItem3.Visible = false;
			// File->Exit
			this.miFile_Exit.Index = 12;
			this.miFile_Exit.Text = GetMessage(MSG_EXIT);
			// Alt+F4 is shown as the shortcut and routed to File_Exit_Click.
			this.miFile_Exit.Shortcut = System.Windows.Forms.Shortcut.AltF4;
			this.miFile_Exit.Click += new System.EventHandler(this.File_Exit_Click);

			//--------------------
			// View
			//--------------------
			this.miView.Index = 2;
			this.miView.MenuItems.AddRange(new MenuItem[] {miView_Grid, miView_ControlChar, mimenuItem4, miView_PageWidth, miView_Wrap});
			this.miView.Text = GetMessage(MSG_VIEW);

			//View->Grid
			this.miView_Grid.Checked = true;	   // start as 'CHECKED'
			this.miView_Grid.Index = 0;
			this.miView_Grid.Text = GetMessage(MSG_GRID);
			this.miView_Grid.Click += new System.EventHandler(this.View_Grid_Click);

			//View->Control Char
			this.miView_ControlChar.Checked = true;    // start as 'CHECKED'
			this.miView_ControlChar.Index = 1;
			this.miView_ControlChar.Text = GetMessage(MSG_CONTROL_CHAR);
			this.miView_ControlChar.Click += new System.EventHandler(this.View_ControlChar_Click);
			
			//View->---
			this.mimenuItem4.Index = 2;
			this.mimenuItem4.Text = "-";
			
			//View->Page Sub Menu
			this.miView_PageMenu_40.Checked = true;		// start as 'CHECKED' - 40 Column
			// 40 columns is the starting page width; the 80 and 132 items are left unchecked.
			this.miView_PageMenu_40.Index = 0;
			// RadioCheck only changes the check glyph to a dot; WinForms does not uncheck the
			// sibling items when one of them is checked.
			this.miView_PageMenu_40.RadioCheck = true;
			this.miView_PageMenu_40.Text = "40 " + GetMessage(MSG_COLUMNS);
			// PageMenu_40 is a separate object whose caption is kept identical to this menu item's
			// caption.
			PageMenu_40.Text = "40 " + GetMessage(MSG_COLUMNS);
			this.miView_PageMenu_40.Click += new System.EventHandler(this.PageMenu_40_Click);

			this.miView_PageMenu_80.Index = 1;
			this.miView_PageMenu_80.RadioCheck = true;
			this.miView_PageMenu_80.Text = "80 " + GetMessage(MSG_COLUMNS);
			PageMenu_80.Text = "80 " + GetMessage(MSG_COLUMNS);
			this.miView_PageMenu_80.Click += new System.EventHandler(this.PageMenu_80_Click);

			this.miView_PageMenu_132.Index = 2;
			this.miView_PageMenu_132.RadioCheck = true;
			this.miView_PageMenu_132.Text = "132 " + GetMessage(MSG_COLUMNS);
			PageMenu_132.Text = "132 " + GetMessage(MSG_COLUMNS);
			this.miView_PageMenu_132.Click += new System.EventHandler(this.PageMenu_132_Click);

			this.miView_PageWidth.Index = 3;
			this.miView_PageWidth.Text = GetMessage(MSG_SEL_PAGE_WIDTH);
			this.miView_PageWidth.MenuItems.AddRange(new MenuItem[]{miView_PageMenu_40, miView_PageMenu_80, miView_PageMenu_132});

			//----------------
			// View->Wrap
			//----------------
			this.miView_Wrap_On.Index = 0;
			this.miView_Wrap_On.RadioCheck = true;
			this.miView_Wrap_On.Text = GetMessage(MSG_WRAP_ON);
			// On and Off are set as exact opposites of m_bWrap, so exactly one of them starts
			// checked, and both route to View_Wrap_ON_OFF_Click.
			this.miView_Wrap_On.Checked = this.m_bWrap;
			this.miView_Wrap_On.Click += new System.EventHandler(this.View_Wrap_ON_OFF_Click);
			
			this.miView_Wrap_Off.Index = 1;
			this.miView_Wrap_Off.RadioCheck = true;
			this.miView_Wrap_Off.Text = GetMessage(MSG_WRAP_OFF);
			this.miView_Wrap_Off.Checked = !this.m_bWrap;
			this.miView_Wrap_Off.Click += new System.EventHandler(this.View_Wrap_ON_OFF_Click);
			
			this.miView_Wrap.Index = 4;
			this.miView_Wrap.Text = GetMessage(MSG_WRAP);
			this.miView_Wrap.MenuItems.AddRange(new MenuItem[] {miView_Wrap_On, miView_Wrap_Off});

			//----------------
			// Terminal
			//----------------
			this.miTerminal.Index = 3;
			// Print sits under Terminal after a separator, even though its field is named for the
			// File menu.
			this.miTerminal.MenuItems.AddRange(new MenuItem[] {miTerminal_Connect, miTerminal_DisConnect, 
								   mimenuItem8, miTerminal_Read, miTerminal_Write, 
								   mimenuItem2, miFile_Print});
			this.miTerminal.Text = GetMessage(MSG_TERMINAL);
			
			// Terminal->Connect
			this.miTerminal_Connect.Index = 0;
			this.miTerminal_Connect.Text = GetMessage(MSG_CONNECT);
			this.miTerminal_Connect.Click += new System.EventHandler(this.evtMenuTerminalConnectOnClick);

			// Terminal->DisConnect
			this.miTerminal_DisConnect.Index = 1;
			this.miTerminal_DisConnect.Text = GetMessage(MSG_DISCONNECT);
			this.miTerminal_DisConnect.Click += new System.EventHandler(this.evtMenuTerminalDisconnectOnClick);
			this.miTerminal_DisConnect.Enabled = false;

			//SEPARATOR
			this.mimenuItem8.Index = 2;
			this.mimenuItem8.Text = "-";

			// Terminal->Read
			this.miTerminal_Read.Index = 3;
			this.miTerminal_Read.Text = GetMessage(MSG_READ_TEMPLATE);
			// Read, Write and Print all start disabled, while Connect starts enabled and
			// Disconnect disabled.
			this.miTerminal_Read.Enabled = false;
			this.miTerminal_Read.Click += new System.EventHandler(this.Terminal_Read_Click);

			//SUB MENU
			this.miTerminal_Write_Template.Index = 0;
			this.miTerminal_Write_Template.RadioCheck = true;
			this.miTerminal_Write_Template.Text = GetMessage(MSG_WRITE_CURRENT_TEMPLATE);
			this.miTerminal_Write_Template.Enabled = true;
			// Writing the current template is the starting choice; writing all templates starts
			// unchecked.
			this.miTerminal_Write_Template.Checked = true;
			this.miTerminal_Write_Template.Click += new System.EventHandler(this.Terminal_CurrentTemplate_Click);

			//SUB MENU
			this.miTerminal_WriteAllTemplate.Index = 0;
			this.miTerminal_WriteAllTemplate.RadioCheck = true;
			this.miTerminal_WriteAllTemplate.Text = GetMessage(MSG_WRITE_ALL_TEMPLATE);
			this.miTerminal_WriteAllTemplate.Enabled = true;
			this.miTerminal_WriteAllTemplate.Checked = false;
			this.miTerminal_WriteAllTemplate.Click += new System.EventHandler(this.Terminal_AllTemplates_Click);

			// Terminal->Write
			this.miTerminal_Write.Index = 4;
			this.miTerminal_Write.Text = GetMessage(MSG_WRITE_TEMPLATE);
			this.miTerminal_Write.Enabled = false;
			this.miTerminal_Write.Click += new System.EventHandler(this.Terminal_Write_Click);
			// A MenuItem can belong to only one menu, so the Write submenu gets clones while the
			// originals go to m_cmWrite; the clones are separate objects, so later Checked or
			// Enabled changes on the originals do not show in the Write submenu.
			this.miTerminal_Write.MenuItems.AddRange(new MenuItem[] {miTerminal_Write_Template.CloneMenu(), miTerminal_WriteAllTemplate.CloneMenu()});

			m_cmWrite.MenuItems.Clear();
			// The context menu m_cmWrite owns the original Write Template and Write All Templates
			// items.
			m_cmWrite.MenuItems.AddRange(new MenuItem[] {miTerminal_Write_Template, miTerminal_WriteAllTemplate});
			
			// Terminal->Print
			this.mimenuItem2.Index = 5;
			this.mimenuItem2.Text = "-";

			this.miFile_Print.Index = 6;
			this.miFile_Print.Text = GetMessage(MSG_PRINT);
			this.miFile_Print.Enabled = false;
			this.miFile_Print.Click += new System.EventHandler(this.File_Print_Click);

			//--------------
			// Tools
			//--------------
			this.miTools.Text = GetMessage(MSG_TOOLS);
			this.miTools.Index = 4;
			this.miTools.MenuItems.AddRange(new MenuItem[] {this.m_miToolsOptions, this.m_miToolsLanguage, this.m_miToolsSep1, this.m_miToolsSettings});

			this.miTools.Text = GetMessage(MSG_TOOLS);
			this.m_miToolsOptions.Index = 0;
			this.m_miToolsOptions.Text = GetMessage(MSG_OPTIONS);
			m_miToolsOptions.Click += new System.EventHandler(this.evtMenuToolsOptionsOnClick);
			
			this.m_miToolsLanguage.Index = 1;
			// MenuItems.Add(i, item) inserts each language item at position i, keeping them in
			// array order 0 to 4.
			for (int i=0; i<5; i++)
			{
				this.m_miToolsLanguage.MenuItems.Add(i, m_miLanguage[i]);
			}
			this.m_miToolsLanguage.Text = GetMessage(MSG_LANGUAGE);
			for (int i=0; i<5; i++)
			{
				this.m_miLanguage[i].Index = i;
				// The five language names come from the consecutive message ids MSG_ENGLISH
				// through MSG_ENGLISH + 4, so the slot order follows that id order.
				this.m_miLanguage[i].Text = GetMessage(MSG_ENGLISH + i);
				this.m_miLanguage[i].Checked = false;
				this.m_miLanguage[i].Click += new System.EventHandler(this.evtMenuLanguageOnClick);
			}
			// The current language enum is used directly as the array index, for example a value
			// of 2 checks the third language item; a value outside 0 to 4 throws
			// IndexOutOfRangeException.
			this.m_miLanguage[(int)this.m_CurLanguage].Checked = true;

			this.m_miToolsSep1.Index = 2;
			this.m_miToolsSep1.Text = "-";

			this.m_miToolsSettings.Index = 3;
			this.m_miToolsSettings.Text = GetMessage(MSG_SETTINGS);
			// The Settings entry under Tools is routed to Terminal_Settings_Click.
			this.m_miToolsSettings.Click += new System.EventHandler(this.Terminal_Settings_Click);


			//------------------
			// Help
			//------------------
            this.miHelp.Index = 5;
			this.miHelp.MenuItems.AddRange(new MenuItem[]{miHelp_Contents, mimenuItem7, miHelp_About});
			this.miHelp.Text = GetMessage(MSG_HELP);
			
			// Help->Contents
			this.miHelp_Contents.Index = 0;
			this.miHelp_Contents.Text = GetMessage(MSG_CONTENTS);
			this.miHelp_Contents.Click += new System.EventHandler(this.Help_Contents_Click);
			
			// Help->-
			this.mimenuItem7.Index = 1;
			this.mimenuItem7.Text = "-";

			// Help->About
			this.miHelp_About.Index = 2;
			this.miHelp_About.Text = GetMessage(MSG_ABOUT);
			this.miHelp_About.Click += new System.EventHandler(this.Help_About_Click);


			// The tree becomes the form's menu only here, after every item is configured.
			this.Menu = this.miEditorMenu;
		}

		/// <summary>
		/// Builds the main area: a fixed-width left panel, a thin splitter and a right panel that
		/// fills the remaining space.
		/// </summary>
		private void Create_UI()
		{
			// RightPanel is a FlickerFreePanel, while LeftPanel is a plain Panel.
			this.LayoutSplitter = new Splitter();
			this.LeftPanel = new Panel();
			this.RightPanel = new FlickerFreePanel();

			this.LayoutSplitter.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.LayoutSplitter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			// Disabled, so the user cannot drag the splitter, and the left panel keeps its
			// 144-pixel width.
			this.LayoutSplitter.Enabled = false;
			// No Dock is set, so the splitter keeps the Splitter default of DockStyle.Left;
			// docking overrides the Location and Size given here.
			this.LayoutSplitter.Location = new System.Drawing.Point(144, 45);
			this.LayoutSplitter.Name = "LayoutSplitter";
			this.LayoutSplitter.Size = new System.Drawing.Size(3, 435);
			this.LayoutSplitter.TabStop = false;

			this.LeftPanel.BackColor = System.Drawing.Color.White;
			this.LeftPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.LeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.LeftPanel.Location = new System.Drawing.Point(0, 45);
			this.LeftPanel.Name = "LeftPanel";
			this.LeftPanel.Size = new System.Drawing.Size(144, 435);
			this.LeftPanel.TabStop = false;

			this.RightPanel.BackColor = System.Drawing.Color.White;
			this.RightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			// x = 147 is the 144-pixel left panel plus the 3-pixel splitter; docking recomputes it
			// anyway.
			this.RightPanel.Location = new System.Drawing.Point(147, 45);
			this.RightPanel.Name = "RightPanel";
			this.RightPanel.Size = new System.Drawing.Size(621, 435);
			this.RightPanel.TabStop = false;
			// WinForms docks controls starting with the one added last, so LeftPanel claims the
			// left edge first, then the splitter, and the Fill panel added first takes what
			// remains; changing the Add order would change that layout.
			this.Controls.Add(this.RightPanel);
			this.Controls.Add(this.LayoutSplitter);
			this.Controls.Add(this.LeftPanel);
		}

		/// <summary>
		/// Builds the bottom status bar with panels for file, port status, port settings, TX and
		/// RX, then starts the timers that watch TX and RX activity.
		/// </summary>
		private void Create_StatusBar()
		{
			this.EditorStatus = new TemplateStatusbar();
			this.FileStatus = new StatusBarPanel();
			this.PortStatus = new StatusBarPanel();
			this.PortSettings = new StatusBarPanel();
			this.TX = new StatusBarPanel();
			this.RX = new StatusBarPanel();

			this.EditorStatus.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			// FillColor belongs to TemplateStatusbar and is set from the form's m_MTGreenColor.
			this.EditorStatus.FillColor = m_MTGreenColor;	// Green Color 
			this.EditorStatus.Location = new System.Drawing.Point(0, 480);
			this.EditorStatus.Name = "EditorStatus";
			this.EditorStatus.Panels.AddRange
				(
				new StatusBarPanel[] {this.FileStatus,this.PortStatus, this.PortSettings, this.TX, this.RX});
			this.EditorStatus.ShowPanels = true;
			this.EditorStatus.Size = new System.Drawing.Size(768, 24);
			this.EditorStatus.TabIndex = 1;
			this.EditorStatus.Text = "statusBar1";

			// File Status
			this.FileStatus.AutoSize = StatusBarPanelAutoSize.Contents;
			this.FileStatus.MinWidth = 100;
			this.FileStatus.Text = GetMessage(MSG_STATUS_FILE);
			this.FileStatus.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;

			// Port Status
			this.PortStatus.AutoSize = StatusBarPanelAutoSize.Spring;
			this.PortStatus.MinWidth = 400;
			this.PortStatus.Width = 400;
			this.PortStatus.Text = GetMessage(MSG_READY);
			this.PortStatus.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;

			// Port Settings
			this.PortSettings.AutoSize = StatusBarPanelAutoSize.Contents;
			this.PortSettings.MinWidth = 120;
			this.PortSettings.Width = 120;
			// Port settings starts empty and only reserves its 120-pixel minimum width.
			this.PortSettings.Text = "";
			this.PortSettings.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;

			// TX Status
			this.TX.AutoSize = StatusBarPanelAutoSize.Contents;
			this.TX.MinWidth = 70;
			this.TX.Width = 70;
			this.TX.Text = GetMessage(MSG_TX);
			this.TX.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;

			// RX Status
			this.RX.AutoSize = StatusBarPanelAutoSize.Contents;
			this.RX.MinWidth = 70;
			this.RX.Width = 70;
			this.RX.Text = GetMessage(MSG_RX);
			this.RX.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;

			this.FileStatus.BeginInit();
			this.PortStatus.BeginInit();
			this.PortSettings.BeginInit();
			this.TX.BeginInit();
			this.RX.BeginInit();
			this.Controls.Add(this.EditorStatus);

			// TX, RX
			m_inRXOn = new System.Drawing.Icon(GetType(), "RedLED.ico");
			m_inRXOff = new System.Drawing.Icon(GetType(), "GrayLED.ico");
			m_inTXOn = new System.Drawing.Icon(GetType(), "GreenLED.ico");
			// The gray LED is loaded twice, giving TX and RX separate Icon objects for the off
			// state.
			m_inTXOff = new System.Drawing.Icon(GetType(), "GrayLED.ico");
			this.TX.Icon = m_inTXOff;
			// Both lamps start in the off state.
			this.RX.Icon = m_inRXOff;

			//*************
			// for tx
			//*************

			//**** timer for TX -> look for idle after it goes Active
			TimerCallback optionTickCallBack = new System.Threading.TimerCallback(this.TxCheckStatus);
			// A due time of 100 ms with a period of 0 makes this a one-shot timer, so
			// TxCheckStatus runs once on a thread-pool thread, not the UI thread; keeping the
			// reference in m_TxTimer stops the timer from being garbage-collected before it fires.
			m_TxTimer = new System.Threading.Timer(optionTickCallBack, null, 100, 0);
			
			//*** timer for RX look for idle after it goes Active
			TimerCallback optionTickCallBack2 = new System.Threading.TimerCallback(this.RxCheckStatus);
			// Same one-shot 100 ms setup for RxCheckStatus, also on a thread-pool thread, with
			// m_RxTimer holding the reference.
			m_RxTimer = new System.Threading.Timer(optionTickCallBack2, null, 100, 0);
		}


	}
}
