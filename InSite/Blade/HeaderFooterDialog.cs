/*
 * A dialog form for choosing and editing page header and footer formats, kept in a DataSet that is
 * loaded from and saved to an encrypted XML file in the working directory. On Load it reads that
 * file, or builds empty tables, fills each HeaderFooterView with the stored format names and
 * previews the active one. OK writes the active indexes and heights back and rewrites the file.
 * Customize clicks open a HeadFootSelector wired to callbacks that reserve a format ID, report the
 * active index, and then rename and preview the edited format. Previews split the view into left,
 * center and right thirds, buffer each section's pieces in m_DrawInfo and draw them with DrawLine.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;

namespace Blade
{
	/// <summary>
	/// Summary description for HeaderFooterDialog.
	/// </summary>
	public partial class HeaderFooterDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Message IDs passed to GetMessage; the text that comes back depends on the delegate the
		/// caller supplies.
		/// </summary>
		private const int MSG_HEADER	= 1191;	// Header
		private const int MSG_FOOTER	= 1194;	// Footer
		private const int MSG_PAGE		= 40021;// DLG_PAGENUMBER_Page
		private const int MSG_PAGES		= 40022;// DLG_PAGENUMBER_Pages
		private const int MSG_DATE		= 40023;// &Date
		private const int MSG_TIME		= 40024;// &Time	
		/// <summary>
		/// Added as the first entry of both format lists at Load, so list index 0 means no format
		/// and stored formats start at index 1.
		/// </summary>
		private const int MSG_NONE		= 40021;
		/// <summary>
		/// Cap on rows in the Headers and Footers tables; once it is reached, GetActive*Table drops
		/// row 0 (the oldest) before adding a new format.
		/// </summary>
		private const int MAX_SETTINGS	= 5;


		/// <summary>
		/// Set this before showing the form: Load guards the group-name lookup, but it also invokes
		/// the delegate directly for the list entries, and so do both customize handlers.
		/// </summary>
		public delegate string GetMessageString( int MsgID );
		public GetMessageString GetMessage = null;

		/// <summary>
		/// Holds the whole persisted model: Headers/Footers (ID, Name per format), Header/Footer
		/// (item rows keyed by format ID) and ActiveFormat (one row of selected indexes and
		/// heights).
		/// </summary>
		private DataSet m_dsHeaderFooter = null;
		private DataTable m_dtHeader = null;
		private DataTable m_dtFooter = null;
		private DataTable m_dtActiveFormat = null;
		/// <summary>
		/// Each relation links Headers.ID (or Footers.ID) to the item table's ID; GetActive*Table
		/// uses it to find a format's items before removing that format.
		/// </summary>
		private DataRelation m_drHeaderRelation = null, m_drFooterRelation = null;
		
		/// <summary>
		/// Selected list index per view; 0 is the none entry, and stored formats use IDs from 1
		/// that match their list positions.
		/// </summary>
		private int m_nActiveHeaderIndex = 0, m_nActiveFooterIndex = 0;
		/// <summary>
		/// Section heights as read from or written to ActiveFormat; a fresh ActiveFormat row stores
		/// "0.3" for both.
		/// </summary>
		private decimal m_fHeaderHeight = 0, m_fFooterHeight = 0;				

		/// <summary>
		/// Buffered DrawData pieces for one section's line; DrawContents flushes them through
		/// DrawLine, and DrawLine clears the list.
		/// </summary>
		private ArrayList m_DrawInfo = new ArrayList();
		/// <summary>
		/// Reset to 0 at the start of each non-empty section in DrawContents and used by DrawLine
		/// as the row height.
		/// </summary>
		private float m_fLineHeight = 0.0f;
		private string m_szXMLPath;
		private Blade.HeaderFooterView Footer;
		private Blade.HeaderFooterView Header;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HeaderFooterDialog( string sWorkingDir )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_szXMLPath	= sWorkingDir;
			// sWorkingDir is expected without a trailing separator; a directory X yields
			// X\HeaderFooter.xml.
			m_szXMLPath += "\\HeaderFooter.xml";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Footer = new Blade.HeaderFooterView();
			this.Header = new Blade.HeaderFooterView();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// Footer
			// 
			this.Footer.DisplayHeight = new decimal(new int[] {
																  3,
																  0,
																  0,
																  65536});
			this.Footer.GroupName = "";
			this.Footer.Location = new System.Drawing.Point(8, 192);
			this.Footer.Name = "Footer";
			this.Footer.PrintHeight = new decimal(new int[] {
																5,
																0,
																0,
																65536});
			this.Footer.Size = new System.Drawing.Size(504, 176);
			this.Footer.TabIndex = 2;
			// 
			// Header
			// 
			this.Header.DisplayHeight = new decimal(new int[] {
																  3,
																  0,
																  0,
																  65536});
			this.Header.GroupName = "";
			this.Header.Location = new System.Drawing.Point(8, 8);
			this.Header.Name = "Header";
			this.Header.PrintHeight = new decimal(new int[] {
																5,
																0,
																0,
																65536});
			this.Header.Size = new System.Drawing.Size(504, 176);
			this.Header.TabIndex = 1;
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.Color.Navy;
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button1.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button1.ForeColor = System.Drawing.Color.White;
			this.button1.Location = new System.Drawing.Point(175, 376);
			this.button1.Name = "button1";
			this.button1.TabIndex = 3;
			this.button1.Text = "Esc";
			// 
			// button2
			// 
			this.button2.BackColor = System.Drawing.Color.Navy;
			this.button2.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button2.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.button2.ForeColor = System.Drawing.Color.White;
			this.button2.Location = new System.Drawing.Point(271, 376);
			this.button2.Name = "button2";
			this.button2.TabIndex = 4;
			this.button2.Text = "OK";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// HeaderFooterDialog
			// 
			this.AcceptButton = this.button2;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.button1;
			this.ClientSize = new System.Drawing.Size(520, 408);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.Header);
			this.Controls.Add(this.Footer);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "HeaderFooterDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "HeaderFooterDialog";
			this.Load += new System.EventHandler(this.HeaderFooterDialog_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Order matters here: the none entry goes into each list before the stored names, so list
		/// index n lines up with the format whose ID is n. All tables must also exist before a
		/// selection triggers a preview. Any exception ends loading at that point and is only
		/// written to the console, leaving the dialog half filled.
		/// </summary>
		private void HeaderFooterDialog_Load(object sender, System.EventArgs e)
		{
			try
			{
				if( GetMessage != null )
				{
					Header.GroupName = GetMessage( MSG_HEADER );
					Footer.GroupName = GetMessage( MSG_FOOTER );
				}

				// Customize clicks route to the selector-based editors below, and selection
				// changes redraw the preview for the new index.
				Header.OnCustomizeClick		+= new HeaderFooterView.Customize(this.OnCustomizeHeader);
				Footer.OnCustomizeClick		+= new HeaderFooterView.Customize(this.OnCustomizeFooter);
				Header.SelectedIndexChanged += new HeaderFooterView.OnSelectedIndexChanged(this.OnHeaderFormatChanged);
				Footer.SelectedIndexChanged += new HeaderFooterView.OnSelectedIndexChanged(this.OnFooterFormatChanged);

				Header.AddFormatString( GetMessage( MSG_NONE ) );
				Footer.AddFormatString( GetMessage( MSG_NONE ) );

				// With no file, an empty DataSet is created; the table fields stay null, so every
				// block below builds its tables.
				if( File.Exists( m_szXMLPath ) == false )
				{
					m_dsHeaderFooter = new DataSet( "HeaderFooter" );
				}
				else
				{
					// OpenHeaderFooterXML returns null on failure; the next line then throws and
					// the catch ends Load.
					m_dsHeaderFooter = OpenHeaderFooterXML( m_szXMLPath );
					m_dtHeader = m_dsHeaderFooter.Tables[ "Header" ];
					m_dtFooter = m_dsHeaderFooter.Tables[ "Footer" ];
					m_dtActiveFormat = m_dsHeaderFooter.Tables[ "ActiveFormat" ];
					m_drHeaderRelation = m_dsHeaderFooter.Relations[ "HeaderRel" ];
					m_drFooterRelation = m_dsHeaderFooter.Relations[ "FooterRel" ];
				}

				// Runs when there is no file or the file lacks ActiveFormat. It creates one row of
				// defaults: index 0 (none) and height 0.3. The columns are added without a type,
				// so they hold strings, which is why later reads go through Convert.
				if( m_dtActiveFormat == null )
				{
					DataRow drActiveFormat = null;

					m_dtActiveFormat = m_dsHeaderFooter.Tables.Add( "ActiveFormat" );
					m_dtActiveFormat.Columns.Add( "HeaderIndex" );
					m_dtActiveFormat.Columns.Add( "FooterIndex" );
					m_dtActiveFormat.Columns.Add( "HeaderHeight" );
					m_dtActiveFormat.Columns.Add( "FooterHeight" );

					drActiveFormat = m_dtActiveFormat.NewRow();
					drActiveFormat[ "HeaderIndex" ]	= 0;
					drActiveFormat[ "FooterIndex" ]	= 0;
					drActiveFormat[ "HeaderHeight" ]	= "0.3";
					drActiveFormat[ "FooterHeight" ]	= "0.3";

					m_dtActiveFormat.Rows.Add( drActiveFormat );
				}

				// Headers lists formats by ID and Name. Header holds one row per item:
				// Justification is the numeric SECTION_TYPE, Type is TAG, TEXT or NEWLINE, Data is
				// the text or tag name, and the rest describe the font.
				if( m_dtHeader == null )
				{
					DataTable dtHeaders = null;

					dtHeaders = m_dsHeaderFooter.Tables.Add( "Headers" );
					dtHeaders.Columns.Add( "ID" );
					dtHeaders.Columns.Add( "Name" );

					m_dtHeader = m_dsHeaderFooter.Tables.Add( "Header" );
					m_dtHeader.Columns.Add( "ID" );
					m_dtHeader.Columns.Add( "Justification" );
					m_dtHeader.Columns.Add( "Type" );
					m_dtHeader.Columns.Add( "Data" );
					m_dtHeader.Columns.Add( "FontName" );
					m_dtHeader.Columns.Add( "FontSize" );
					m_dtHeader.Columns.Add( "Bold" );
					m_dtHeader.Columns.Add( "Italic" );
					m_dtHeader.Columns.Add( "Underline" );
					m_dtHeader.Columns.Add( "Strikeout" );

					// Passing true creates constraints, so Headers.ID must be unique and every
					// Header.ID must match a Headers row; Nested writes item rows inside their
					// format element in the XML.
					m_drHeaderRelation = new DataRelation( "HeaderRel", m_dsHeaderFooter.Tables[ "Headers" ].Columns[ "ID" ], m_dsHeaderFooter.Tables[ "Header" ].Columns[ "ID" ], true );
					m_drHeaderRelation.Nested = true;
					m_dsHeaderFooter.Relations.Add( m_drHeaderRelation );
				}

				// Footer counterpart of the header schema, with the same columns and relation
				// settings.
				if( m_dtFooter == null )
				{
					DataTable dtFooters = null;

					dtFooters = m_dsHeaderFooter.Tables.Add( "Footers" );
					dtFooters.Columns.Add( "ID" );
					dtFooters.Columns.Add( "Name" );

					m_dtFooter = m_dsHeaderFooter.Tables.Add( "Footer" );
					m_dtFooter.Columns.Add( "ID" );
					m_dtFooter.Columns.Add( "Justification" );
					m_dtFooter.Columns.Add( "Type" );
					m_dtFooter.Columns.Add( "Data" );
					m_dtFooter.Columns.Add( "FontName" );
					m_dtFooter.Columns.Add( "FontSize" );
					m_dtFooter.Columns.Add( "Bold" );
					m_dtFooter.Columns.Add( "Italic" );
					m_dtFooter.Columns.Add( "Underline" );
					m_dtFooter.Columns.Add( "Strikeout" );

					m_drFooterRelation = new DataRelation( "FooterRel", m_dsHeaderFooter.Tables[ "Footers" ].Columns[ "ID" ], m_dsHeaderFooter.Tables[ "Footer" ].Columns[ "ID" ], true );
					m_drFooterRelation.Nested = true;
					m_dsHeaderFooter.Relations.Add( m_drFooterRelation );
				}


				// Stored names are appended in row order after the none entry. The saved index is
				// then selected, and the handler is called directly so the preview is drawn.
				DataTable dtHeaders1	= m_dsHeaderFooter.Tables[ "Headers" ];
				DataRow drActiveFormat1	= m_dtActiveFormat.Rows[ 0 ];

				if( dtHeaders1 != null )
				{
					for( int i = 0; i < dtHeaders1.Rows.Count; i++ )
					{
						Header.AddFormatString( dtHeaders1.Rows[ i ][ "Name" ].ToString() );
					}

					Header.SelectFormatString( Convert.ToInt32( drActiveFormat1[ "HeaderIndex" ] ) );
					this.OnHeaderFormatChanged( Convert.ToInt32( drActiveFormat1[ "HeaderIndex" ] ) );
				}

				DataTable dtFooters1 = m_dsHeaderFooter.Tables[ "Footers" ];

				if( dtFooters1 != null )
				{
					for( int i = 0; i < dtFooters1.Rows.Count; i++ )
					{
						Footer.AddFormatString( dtFooters1.Rows[ i ][ "Name" ].ToString() );
					}

					Footer.SelectFormatString( Convert.ToInt32( drActiveFormat1[ "FooterIndex" ] ) );
					this.OnFooterFormatChanged( Convert.ToInt32( drActiveFormat1[ "FooterIndex" ] ) );
				}

				// Heights are applied last, so the stored values replace the designer's defaults
				// in both views.
				drActiveFormat1 = m_dtActiveFormat.Rows[ 0 ];
				m_fHeaderHeight = Convert.ToDecimal( drActiveFormat1[ "HeaderHeight" ] );
				m_fFooterHeight = Convert.ToDecimal( drActiveFormat1[ "FooterHeight" ] );
				Header.DisplayHeight = m_fHeaderHeight;
				Footer.DisplayHeight = m_fFooterHeight;
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
			}
		}

		/// <summary>
		/// Runs as the OK button closes the dialog. It copies the indexes and heights into the
		/// single ActiveFormat row, commits pending changes, replaces the XML file and encrypts it
		/// in place. Errors are only logged, so the dialog still closes with OK.
		/// </summary>
		private void button2_Click(object sender, System.EventArgs e)
		{
			try
			{
				m_fHeaderHeight = Header.DisplayHeight;
				m_fFooterHeight = Footer.DisplayHeight;

				DataRow drActiveFormat = m_dtActiveFormat.Rows[ 0 ];

				drActiveFormat[ "HeaderIndex" ]	= m_nActiveHeaderIndex;
				drActiveFormat[ "FooterIndex" ]	= m_nActiveFooterIndex;
				drActiveFormat[ "HeaderHeight" ]	= m_fHeaderHeight;
				drActiveFormat[ "FooterHeight" ]	= m_fFooterHeight;

				m_dtActiveFormat.AcceptChanges();
				m_dsHeaderFooter.AcceptChanges();

				try
				{
					// Clearing attributes first lets a read-only file be deleted; if this fails,
					// for example because there is no file yet, it is logged and the write still
					// goes ahead.
					File.SetAttributes( m_szXMLPath, FileAttributes.Normal );
					File.Delete(m_szXMLPath);
				}
				catch( Exception exc1 )
				{
					System.Console.WriteLine( "HeaderFooterDialog button2_Click dELfile " + exc1.Message );
				}

				// Writes the changes to file.
				m_dsHeaderFooter.WriteXml( m_szXMLPath, XmlWriteMode.WriteSchema );
				// Encrypts the file.
				FormUtils.EncryptFile(m_szXMLPath);
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( "HeaderFooterDialog button2_Click " + exc.Message );
			}
		}

		/// <summary>
		/// Preloads the selector with one section of one format. It selects the rows for that
		/// section and ID, builds a font from each row's style flags and passes the text in row
		/// order. NEWLINE rows become "\n", and TAG rows pass their raw Data without resolving it.
		/// </summary>
		private void UpdateSectionDetails( HeadFootSelector Dlg, DataTable FormatTable, HeaderFooterConst.SECTION_TYPE Section, int HeaderID )
		{
			try
			{
				string szFilter			= "";
				DataRow[] DisplayRows	= null;
				Font DisplayFont		= null;
				FontStyle fntStyle		= 0;

				// {1:D} writes the enum as its integer, and the placeholders are in reverse order,
				// so HeaderID 2 with a section valued 1 gives "Justification = 1 AND ID = 2".
				szFilter = string.Format( "Justification = {1:D} AND ID = {0}", HeaderID, Section );
				DisplayRows = FormatTable.Select( szFilter );

				foreach( DataRow curRow in DisplayRows )
				{
					fntStyle = 0;

					if( Convert.ToBoolean( curRow[ "Bold" ] ) == true )
						fntStyle |= FontStyle.Bold; 

					if( Convert.ToBoolean( curRow[ "Italic" ] ) == true )
						fntStyle |= FontStyle.Italic;

					if( Convert.ToBoolean( curRow[ "Underline" ] ) == true )
						fntStyle |= FontStyle.Underline;

					if( Convert.ToBoolean( curRow[ "Strikeout" ] ) == true )
						fntStyle |= FontStyle.Strikeout; 

					// FontSize is parsed from its string form, and the style flags come from
					// stored "True"/"False" text.
					DisplayFont = new Font( curRow["FontName"].ToString(), (float)Convert.ToDouble( curRow["FontSize"].ToString() ), fntStyle );

					if( curRow[ "Type" ].ToString() == "NEWLINE")
					{
						Dlg.UpdateSection( Section, "\n", DisplayFont );
					}
					else
					{
						Dlg.UpdateSection( Section, curRow[ "Data" ].ToString(), DisplayFont );
					}
				}
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
			}
		}

		/// <summary>
		/// Checks the file by opening it for reading, shows a message box and returns null if that
		/// fails, then closes the stream and lets FormUtils.DecryptFile fill a new DataSet named
		/// HeaderFooter. Errors after the check are logged and also give null.
		/// </summary>
		private DataSet OpenHeaderFooterXML( string szXMLPath )
		{
			try
			{
				DataSet OutDataSet = new DataSet( "HeaderFooter" );

				FileStream fsTest;
				try 
				{
					fsTest = new FileStream( szXMLPath, FileMode.Open, FileAccess.Read);
				}
				catch (Exception exc)
				{
					if( exc is FileNotFoundException )
					{
						string strText = string.Format("Specified file '{0}' is not available in the specified path. Please verify the path.", szXMLPath);
						MessageBox.Show( this, strText, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}					
					else
						MessageBox.Show( this, exc.Message , AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return null;
				}
				
				fsTest.Close();
				
				// Decrypt the text file for reading
				FormUtils.DecryptFile(OutDataSet, szXMLPath);
				return OutDataSet;
			}
			catch( Exception exc1 )
			{
				System.Console.WriteLine( exc1.Message );
				return null;
			}
		}

		/// <summary>
		/// Header customize handler: builds a HeadFootSelector wired to the header callbacks,
		/// preloads the active format's left, center and right contents and shows it modally.
		/// Cancel and any other result both end the method, so the result itself changes nothing
		/// here.
		/// </summary>
		public void OnCustomizeHeader()
		{
			try
			{
				// Open the SPC header and footer dialog
				HeadFootSelector dlgHeadFootSelector = new HeadFootSelector();

				dlgHeadFootSelector.FormName = GetMessage( MSG_HEADER );
				dlgHeadFootSelector.GetMessage		+= new HeadFootSelector.GetMessageString(GetMessage);
				dlgHeadFootSelector.GetCurrentTable += new HeadFootSelector.GetActiveTable( this.GetActiveHeaderTable );
				dlgHeadFootSelector.GetActiveFormatIndex += new HeadFootSelector.GetFormatIndex( this.GetActiveHeaderFormatIndex );
				dlgHeadFootSelector.UpdateFormatInfo += new HeadFootSelector.UpdateFormat( this.UpdateHeaderRowInfo );

				this.UpdateSectionDetails( dlgHeadFootSelector, m_dtHeader, HeaderFooterConst.SECTION_TYPE.LEFT_SECTION, m_nActiveHeaderIndex );
				this.UpdateSectionDetails( dlgHeadFootSelector, m_dtHeader, HeaderFooterConst.SECTION_TYPE.CENTER_SECTION, m_nActiveHeaderIndex );
				this.UpdateSectionDetails( dlgHeadFootSelector, m_dtHeader, HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION, m_nActiveHeaderIndex );

				if( dlgHeadFootSelector.ShowDialog( this ) == DialogResult.Cancel )
				{	
					return;
				}
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
			}
			
		}

		/// <summary>
		/// Stores the new index, renders the preview into the view's MemoryGraphics and invalidates
		/// the label so it repaints. For index 0 no rows match, so each third is just cleared to
		/// white.
		/// </summary>
		public void OnHeaderFormatChanged( int nNewIndex )
		{
			try
			{
				m_nActiveHeaderIndex = nNewIndex;
				Process_Row( Header.MemoryGraphics, m_dtHeader, m_nActiveHeaderIndex, Header.DrawLabel.ClientRectangle );
				Header.DrawLabel.Invalidate();
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
			}
		}

		/// <summary>
		/// Selector callback that reserves a Headers row for a new format and returns the item
		/// table to fill. Below the cap, the new ID is Header.TotalFormats, so with TotalFormats 3
		/// the row gets ID 3. At the cap, the oldest format and its items are removed, the
		/// remaining IDs shift down by one and the new row takes the last ID. In both cases
		/// m_nActiveHeaderIndex becomes the new ID.
		/// </summary>
		public DataTable GetActiveHeaderTable()
		{
			try
			{
				DataTable HeadersTable = m_dsHeaderFooter.Tables[ "Headers" ];
				DataRow drHeaders = null;

				///////////////////////////// Truncate Header
				if( HeadersTable.Rows.Count < MAX_SETTINGS )
				{
					drHeaders = HeadersTable.NewRow();
					drHeaders[ "ID" ] = Header.TotalFormats;
					HeadersTable.Rows.Add( drHeaders );

					m_nActiveHeaderIndex = Header.TotalFormats;
				}
				else
				{
					drHeaders = HeadersTable.Rows[ 0 ];

					// The oldest format's item rows are deleted and committed before its Headers
					// row is removed, so none of its items stay in Header.
					foreach( DataRow child in drHeaders.GetChildRows( m_drHeaderRelation ) )
					{
						child.Delete();
					}

					m_dtHeader.AcceptChanges();

					HeadersTable.Rows.Remove( drHeaders );
					HeadersTable.AcceptChanges();

					//////////// Reorder the ID Numbers for Headers
					int nID = 0, nOldID = 0;
					DataRow drCurrent = null;

					for( int i = 0; i < HeadersTable.Rows.Count; i++ )
					{
						drHeaders = HeadersTable.Rows[ i ];
						nID = Convert.ToInt32( drHeaders[ "ID" ] );
						nOldID = nID;
						--nID;
						drHeaders[ "ID" ] = nID.ToString();

						for( int j = 0; j < HeadersTable.Rows.Count; j++ )
						{
							drCurrent = HeadersTable.Rows[ j ];
							int nTempID = Convert.ToInt32( drCurrent[ "ID" ] );

							if( nTempID == nOldID )
							{
								drCurrent[ "ID" ] = nID.ToString();
							}
						}
					}

					m_dtHeader.AcceptChanges();
					HeadersTable.AcceptChanges();
					///////////////////////////// End Reorder

					drHeaders = HeadersTable.NewRow();

					// The new ID is capped at MAX_SETTINGS, so at or over the limit the new format
					// always becomes ID 5.
					if( Header.TotalFormats > MAX_SETTINGS )
					{
						drHeaders[ "ID" ] = MAX_SETTINGS;
					}
					else
					{
						drHeaders[ "ID" ] = Header.TotalFormats;
					}

					HeadersTable.Rows.Add( drHeaders );

					if( Header.TotalFormats > MAX_SETTINGS )
					{
						m_nActiveHeaderIndex = MAX_SETTINGS;
					}
					else
					{
						m_nActiveHeaderIndex = Header.TotalFormats;
					}
				}

				HeadersTable.AcceptChanges();
				return m_dtHeader;
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
				return null;
			}
		}

		/// <summary>
		/// Given to the selector as GetActiveFormatIndex.
		/// </summary>
		public int GetActiveHeaderFormatIndex()
		{
			return m_nActiveHeaderIndex;
		}

		/// <summary>
		/// Selector callback after a format is edited. It adds a list entry, first dropping entry 1
		/// (the oldest) when the list is full. It then renders the active format and uses the
		/// returned text as both the Headers row Name and the list caption, and selects that entry.
		/// </summary>
		public void UpdateHeaderRowInfo()
		{
			try
			{
				DataTable HeadersTable = m_dsHeaderFooter.Tables[ "Headers" ];
				int FormatChangeIndex = 0;
				int RowChangeIndex = 0;

				// TotalFormats - 1 leaves out the none entry; with 3 entries there are 2 stored
				// formats, below the cap, so nothing is removed.
				if( Header.TotalFormats - 1 < MAX_SETTINGS )
				{
					// The "Header" caption is only a placeholder; SetFormatString replaces it with
					// the preview text below.
					Header.AddFormatString( "Header" );
					RowChangeIndex = m_nActiveHeaderIndex;
					FormatChangeIndex = RowChangeIndex;
				}
				else
				{
					//Must remove these settings if it is at limit (5 settings)
					Header.RemoveFormatString( 1 );
					Header.AddFormatString( "Header" );
					RowChangeIndex = m_nActiveHeaderIndex;
					FormatChangeIndex = m_nActiveHeaderIndex;
				}

				string HeaderPreviewString = "";
				HeaderPreviewString = Process_Row( Header.MemoryGraphics, m_dtHeader, RowChangeIndex, Header.DrawLabel.ClientRectangle );
				Header.DrawLabel.Invalidate();

				// Rows are expected in ID order from 1, so ID 3 is row 2; an active index of 0
				// would throw here and only be logged.
				HeadersTable.Rows[ RowChangeIndex - 1 ][ "Name" ] = HeaderPreviewString;
				HeadersTable.AcceptChanges();
				Header.SetFormatString( FormatChangeIndex, HeaderPreviewString );
				Header.SelectFormatString( FormatChangeIndex );
				m_dtHeader.AcceptChanges();
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
			}
		}
        
		/// <summary>
		/// Footer counterpart of OnCustomizeHeader, wired to the footer callbacks and m_dtFooter.
		/// </summary>
		public void OnCustomizeFooter()
		{
			try
			{
				// Open the SPC header and footer dialog
				HeadFootSelector dlgHeadFootSelector = new HeadFootSelector();

				dlgHeadFootSelector.FormName = GetMessage( MSG_FOOTER );
				dlgHeadFootSelector.GetMessage		+= new HeadFootSelector.GetMessageString(GetMessage);
				dlgHeadFootSelector.GetCurrentTable	+= new HeadFootSelector.GetActiveTable( this.GetActiveFooterTable );
				dlgHeadFootSelector.UpdateFormatInfo += new HeadFootSelector.UpdateFormat( this.UpdateFooterRowInfo );
				dlgHeadFootSelector.GetActiveFormatIndex += new HeadFootSelector.GetFormatIndex( this.GetActiveFooterFormatIndex );

				this.UpdateSectionDetails( dlgHeadFootSelector, m_dtFooter, HeaderFooterConst.SECTION_TYPE.LEFT_SECTION, m_nActiveFooterIndex );
				this.UpdateSectionDetails( dlgHeadFootSelector, m_dtFooter, HeaderFooterConst.SECTION_TYPE.CENTER_SECTION, m_nActiveFooterIndex );
				this.UpdateSectionDetails( dlgHeadFootSelector, m_dtFooter, HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION, m_nActiveFooterIndex );

				if( dlgHeadFootSelector.ShowDialog( this ) == DialogResult.Cancel )
				{	
					return;
				}
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
			}
		}

		/// <summary>
		/// Footer counterpart of OnHeaderFormatChanged.
		/// </summary>
		public void OnFooterFormatChanged( int nNewIndex )
		{
			try
			{
				m_nActiveFooterIndex = nNewIndex;
				Process_Row( Footer.MemoryGraphics, m_dtFooter, m_nActiveFooterIndex, Footer.DrawLabel.ClientRectangle );
				Footer.DrawLabel.Invalidate();
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
			}
		}

		/// <summary>
		/// Footer counterpart of GetActiveHeaderTable, with the same cap, oldest-first removal and
		/// ID shifting.
		/// </summary>
		public DataTable GetActiveFooterTable()
		{
			try
			{
				DataTable FootersTable = m_dsHeaderFooter.Tables[ "Footers" ];
				DataRow drFooters = null;

				///////////////////////////// Truncate Header
				if( FootersTable.Rows.Count < MAX_SETTINGS  )
				{
					drFooters = FootersTable.NewRow();
					drFooters[ "ID" ] = Footer.TotalFormats;
					FootersTable.Rows.Add( drFooters );
					m_nActiveFooterIndex = Footer.TotalFormats;
				}
				else
				{
					drFooters = FootersTable.Rows[ 0 ];

					foreach( DataRow child in drFooters.GetChildRows( m_drFooterRelation ) )
					{
						child.Delete();
					}

					m_dtFooter.AcceptChanges();

					FootersTable.Rows.Remove( drFooters );
					FootersTable.AcceptChanges();

					//////////// Reorder the ID Numbers for Headers
					int nID = 0, nOldID = 0;
					DataRow drCurrent = null;

					for( int i = 0; i < FootersTable.Rows.Count; i++ )
					{
						drFooters = FootersTable.Rows[ i ];
						nID = Convert.ToInt32( drFooters[ "ID" ] );
						nOldID = nID;
						--nID;
						drFooters[ "ID" ] = nID.ToString();

						for( int j = 0; j < FootersTable.Rows.Count; j++ )
						{
							drCurrent = FootersTable.Rows[ j ];
							int nTempID = Convert.ToInt32( drCurrent[ "ID" ] );

							if( nTempID == nOldID )
							{
								drCurrent[ "ID" ] = nID.ToString();
							}
						}
					}

					m_dtFooter.AcceptChanges();
					FootersTable.AcceptChanges();
					///////////////////////////// End Reorder

					drFooters = FootersTable.NewRow();

					if( Footer.TotalFormats > MAX_SETTINGS )
					{
						drFooters[ "ID" ] = MAX_SETTINGS;
					}
					else
					{
						drFooters[ "ID" ] = Footer.TotalFormats;
					}

					FootersTable.Rows.Add( drFooters );

					if( Footer.TotalFormats > MAX_SETTINGS )
					{
						m_nActiveFooterIndex = MAX_SETTINGS;
					}
					else
					{
						m_nActiveFooterIndex = Footer.TotalFormats;
					}
				}

				FootersTable.AcceptChanges();
				return m_dtFooter;
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
				return null;
			}
		}

		public int GetActiveFooterFormatIndex()
		{
			return m_nActiveFooterIndex;
		}

		/// <summary>
		/// Footer counterpart of UpdateHeaderRowInfo; the "Footer" and "Header" captions added here
		/// are placeholders replaced by SetFormatString.
		/// </summary>
		public void UpdateFooterRowInfo()
		{
			try
			{
				DataTable FootersTable = m_dsHeaderFooter.Tables[ "Footers" ];
				int FormatChangeIndex = 0;
				int RowChangeIndex = 0;

				if( Footer.TotalFormats - 1 < MAX_SETTINGS )
				{
					Footer.AddFormatString( "Footer" );
					RowChangeIndex = m_nActiveFooterIndex;
					FormatChangeIndex = RowChangeIndex;
				}
				else
				{
					//Must remove these settings if it is at limit (5 settings)
					Footer.RemoveFormatString( 1 );
					Footer.AddFormatString( "Header" );
					RowChangeIndex = m_nActiveFooterIndex;
					FormatChangeIndex = m_nActiveFooterIndex;
				}

				string FooterPreviewString = "";
				// m_nActiveFooterIndex equals RowChangeIndex in both branches above, so this
				// renders the row being renamed.
				FooterPreviewString = Process_Row( Footer.MemoryGraphics, m_dtFooter, m_nActiveFooterIndex, Footer.DrawLabel.ClientRectangle );
				Footer.DrawLabel.Invalidate();

				FootersTable.Rows[ RowChangeIndex - 1 ][ "Name" ] = FooterPreviewString;
				FootersTable.AcceptChanges();
				Footer.SetFormatString( FormatChangeIndex, FooterPreviewString );
				Footer.SelectFormatString( FormatChangeIndex );
				m_dtFooter.AcceptChanges();
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
			}
		}

		/// <summary>
		/// Splits the rectangle into three equal columns and draws the left, center and right rows
		/// of format nID into them. It returns their texts joined by " , ", so a format with only
		/// center text "Title" gives " , Title , ". A width of 300 puts the columns at offsets 0,
		/// 100 and 200. The Graphics passed in is disposed on success, so callers must not use it
		/// afterwards.
		/// </summary>
		private string Process_Row( Graphics grfx, DataTable FormatTable, int nID, RectangleF DrawRect )
		{
			try
			{
				RectangleF DrawingRect = DrawRect;
				string szFilter	= "";
				DataRow[] DisplayRows = null;
				string szPreview = "";

				float fThirdWidth = DrawingRect.Width / 3.0f;
				RectangleF LeftRect = new RectangleF( new PointF( DrawingRect.Left, DrawingRect.Top ), new SizeF( fThirdWidth, DrawingRect.Height ) );
				RectangleF CenterRect = new RectangleF( new PointF( DrawingRect.Left + fThirdWidth, DrawingRect.Top ), new SizeF( fThirdWidth, DrawingRect.Height ) );
				RectangleF RightRect = new RectangleF( new PointF( DrawingRect.Left + 2.0f * fThirdWidth, DrawingRect.Top ), new SizeF( fThirdWidth, DrawingRect.Height ) );

				szFilter = string.Format( "Justification = {1:D} AND ID = {0}", nID, HeaderFooterConst.SECTION_TYPE.LEFT_SECTION );
				DisplayRows = FormatTable.Select( szFilter );

				szPreview = DrawContents( grfx, LeftRect, DisplayRows, HeaderFooterConst.SECTION_TYPE.LEFT_SECTION );
				szPreview += " , ";

				szFilter = string.Format( "Justification = {1:D} AND ID = {0}", nID, HeaderFooterConst.SECTION_TYPE.CENTER_SECTION );
				DisplayRows = FormatTable.Select( szFilter );
				szPreview += DrawContents( grfx, CenterRect, DisplayRows, HeaderFooterConst.SECTION_TYPE.CENTER_SECTION );

				szPreview += " , ";

				szFilter = string.Format( "Justification = {1:D} AND ID = {0}", nID, HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION );
				DisplayRows = FormatTable.Select( szFilter );
				szPreview += DrawContents( grfx, RightRect, DisplayRows, HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION );

				grfx.Dispose();

				return szPreview;
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
				return "";
			}
		}

		/// <summary>
		/// Clears the column to white, then for each TAG, TEXT or NEWLINE row resolves the text
		/// (tags through GetTagString), builds its font and passes both to DrawString with the
		/// running rectangle; rows of other types are skipped. Any pieces still buffered afterwards
		/// are drawn as one line, with an offset chosen by section.
		/// </summary>
		private string DrawContents( Graphics grfx, RectangleF SectionRect, DataRow[] DrawRowData, HeaderFooterConst.SECTION_TYPE SectionType )
		{
			try
			{
				string szReturn			= "";

				grfx.FillRectangle( Brushes.White, SectionRect.Left, SectionRect.Top, SectionRect.Width, SectionRect.Height );
            
				// An empty section is only cleared; it returns an empty string and leaves
				// m_DrawInfo as it was.
				if(DrawRowData.Length <=0)
					return szReturn;

				string szDrawString = "";
				Font DrawFont = null;
				RectangleF DrawRect = SectionRect;

				FontStyle fntStyle		= 0;

				m_fLineHeight = 0.0f;


				foreach( DataRow currRow in DrawRowData )
				{
					string strType = currRow[ "Type" ].ToString();

					if ((strType == "TAG") || (strType == "TEXT") || (strType == "NEWLINE"))
					{
						if( currRow[ "Type" ].ToString() == "TAG")
						{
							szDrawString = GetTagString( currRow[ "Data" ].ToString() );
						}
						else if( currRow[ "Type" ].ToString() == "NEWLINE")
						{
							szDrawString = "\n";
						}
						else
						{
							szDrawString = currRow[ "Data" ].ToString();
						}

						fntStyle = 0;
						
						if( Convert.ToBoolean( currRow[ "Bold" ] ) == true )
							fntStyle |= FontStyle.Bold; 

						if( Convert.ToBoolean( currRow[ "Italic" ] ) == true )
							fntStyle |= FontStyle.Italic;

						if( Convert.ToBoolean( currRow[ "Underline" ] ) == true )
							fntStyle |= FontStyle.Underline;

						if( Convert.ToBoolean( currRow[ "Strikeout" ] ) == true )
							fntStyle |= FontStyle.Strikeout; 

						DrawFont = new Font( currRow["FontName"].ToString(), (float)Convert.ToDouble( currRow["FontSize"].ToString() ), fntStyle );

						szReturn += DrawString( szDrawString, grfx, ref DrawRect, DrawFont, SectionType, ref SectionRect );
					}
				}

				if( m_DrawInfo.Count >  0 )
				{
					float fSectionOffset = 0.0f;

					// DrawRect goes to DrawString by ref, so its Left may have moved. The offset
					// is the space left up to SectionRect.Right: halved for center and full for
					// right, so Right 200 and Left 140 give 30 and 60. DrawLine starts the right
					// section from the column's right edge and does not use this value.
					switch( SectionType )
					{
						case HeaderFooterConst.SECTION_TYPE.CENTER_SECTION:
							fSectionOffset = (SectionRect.Right - DrawRect.Left) / 2.0f;
							break;
						case HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION:
							fSectionOffset = SectionRect.Right - DrawRect.Left;
							break;
						case HeaderFooterConst.SECTION_TYPE.LEFT_SECTION:
						default:
							fSectionOffset = 0.0f;
							break;
					}

					szReturn += DrawLine( grfx, SectionRect, m_fLineHeight, fSectionOffset, SectionType );
				}

				return szReturn;
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
				return "";
			}
		}

		/// <summary>
		/// Draws the buffered pieces on one row at SectionRect.Top, m_fLineHeight tall, and returns
		/// their text joined together. The right section goes from last to first, ending each piece
		/// at the current x and then stepping left by its measured width, so the last piece touches
		/// the right edge. Other sections go left to right from Left plus SectionOffset. The buffer
		/// is cleared afterwards so the next section starts empty.
		/// </summary>
		private string DrawLine( Graphics grfx, RectangleF SectionRect, float LineHeight, float SectionOffset, HeaderFooterConst.SECTION_TYPE SectionType )
		{
			try
			{
				string szText		= "";
				RectangleF DrawRect = SectionRect;
				float fXOffset		= DrawRect.Left + SectionOffset;
				float fYOffset		= SectionRect.Top;
				StringFormat FormatStyle = new StringFormat();

				FormatStyle.Alignment = StringAlignment.Near;
				FormatStyle.LineAlignment = StringAlignment.Near;
            
				if( SectionType == HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION )
				{
					FormatStyle.Alignment = StringAlignment.Far;
					fXOffset = DrawRect.Right;

					for( int i = m_DrawInfo.Count-1; i >=  0; i-- )
					{
						DrawData Draw = (DrawData)m_DrawInfo[ i ];
						DrawRect = new RectangleF( new PointF( fXOffset - Draw.DrawSize.Width, fYOffset ), new SizeF( Draw.DrawSize.Width, m_fLineHeight ) );
						szText += Draw.DrawString;
						grfx.DrawString( Draw.DrawString, Draw.DrawFont, Brushes.Black, DrawRect, FormatStyle );
						fXOffset -= Draw.DrawSize.Width;
					}
				}
				else
				{
					for( int i = 0; i < m_DrawInfo.Count; i++ )
					{
						DrawData Draw = (DrawData)m_DrawInfo[ i ];
						DrawRect = new RectangleF( new PointF( fXOffset, fYOffset ), new SizeF( SectionRect.Width, m_fLineHeight ) );
						szText += Draw.DrawString;
						grfx.DrawString( Draw.DrawString, Draw.DrawFont, Brushes.Black, DrawRect, FormatStyle );
						fXOffset += Draw.DrawSize.Width;
					}
				}

				m_DrawInfo.Clear();

				return szText;
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
				return "";
			}
		}

		private SizeF GetStringSize( Graphics grfx, string szDisplay, Font DisplayFont )
		{
			return grfx.MeasureString( szDisplay, DisplayFont );
		}

		/// <summary>
		/// Returns the longest prefix of szDisplay that fits the rectangle's width and leaves the
		/// rest in szDisplay. A string already narrower is returned whole, and szDisplay becomes
		/// empty. Otherwise prefixes are measured one character longer each time. For "ABCDE" where
		/// "ABC" reaches the width, it returns "AB" and leaves "CDE". If even the first character
		/// is too wide, it returns "" and szDisplay is unchanged.
		/// </summary>
		private string GetFitString( Graphics grfx, ref string szDisplay, Font DisplayFont, RectangleF DrawRect )
		{
			try
			{
				string szFit = szDisplay;

				SizeF DisplaySize = this.GetStringSize( grfx, szDisplay, DisplayFont );

				if( DisplaySize.Width < DrawRect.Width )
				{
					szDisplay = "";
					return szFit;
				}

				szFit = "";						// nothing fits in the rectangle yet!
             
				string szTest = "";
				string szInput = szDisplay;
				SizeF StrSize;
				for ( int i = 0; i < szInput.Length; i++ )
				{
					szTest = szTest + new string( szInput[i], 1 );
					StrSize = grfx.MeasureString(szTest, DisplayFont);
					if ( StrSize.Width >= DrawRect.Width )
					{
						szDisplay = szInput.Substring(i, (szInput.Length - szFit.Length) );
						return szFit;
					}
					szFit = szFit + new string( szInput[i], 1 ); // add one letter
				}
				// Reached only when the whole string measured too wide but no prefix did; the full
				// string is returned and szDisplay is left as it was.
				return szTest;
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
				return "";
			}
		}

		/// <summary>
		/// Turns a tag name into preview text by its position in
		/// HeaderFooterConst.m_szPredefinedTags. Positions 0 to 3 give a sample page number "1",
		/// "?" for the page count, and the current short date and time. Unknown names and other
		/// positions give an empty string.
		/// </summary>
		private string GetTagString( string TagName )
		{
			try
			{
				string szText = "";
				DateTime DateTimeObj = System.DateTime.Now;

				for( int i = 0; i < HeaderFooterConst.m_szPredefinedTags.Length; i++ )
				{
					if( HeaderFooterConst.m_szPredefinedTags[ i ] == TagName )
					{
						switch( i )
						{
							case 0:// Page Number
								szText = "1";
								break;
							case 1:// Number of pages in report
								szText = "?";
								break;
							case 2:// Date
								szText = DateTimeObj.ToShortDateString();
								break;
							case 3:// Time
								szText = DateTimeObj.ToShortTimeString();
								break;
							default:
								break;
						}
						break;
					}
				}

				return szText;
			}
			catch( Exception exc )
			{
				System.Console.WriteLine( exc.Message );
				return "";
			}
		}
	}
}
