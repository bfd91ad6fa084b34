/*
 * Provides two Windows Forms controls for a form that lays out its controls as percentages of
 * their parent's width. The picture box forwards its focus changes as ControlEventArgs and keeps
 * an optional label in step with it. The soft key box decrypts a key definition file into a list
 * view of key images, builds a grid of BladeSoftKey buttons and lets the user drag list entries
 * onto those buttons. Each key change is reported through OnControlEvent. The expected call order
 * is SourceFile and IconPath, then LoadSourceControl, CreateSoftKeys, AddToPanel and
 * ResizeControl; Dispose first runs VerifyMustPresentKeys.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// Picture box with an optional buddy label that reports focus changes
	/// and resizes in proportion to its parent
	/// </summary>
	public class BladePictureBox : System.Windows.Forms.PictureBox
	{
		public delegate void ControlEvent(
			object sender, // BladePictureBox object.
			ControlEventArgs btnEventArgs);
		public event ControlEvent OnControlEvent;

		private System.Windows.Forms.Panel m_ParentPanel;
		private string m_sControlId;
		private ControlEventArgs m_GotFocusArgs;
		private ControlEventArgs m_LostFocusArgs;
		/// <summary>
		/// Defaults to -1 and is copied into both focus argument objects each time they are read.
		/// </summary>
		private int m_nArrayIndex = -1;
		private System.Windows.Forms.Label m_LabelBuddy;
		private string m_sAction;
		private string m_sCondition;

		public int ArrayIndex
		{
			get
			{
				return m_nArrayIndex;
			}
			set
			{
				m_nArrayIndex = value;
			}
		}
		private int m_nPercentLabelX = 0;
		private int m_nPercentX = 0;
		private int m_nPercentWidth = 0;


		/// <summary>
		/// Default constructor
		/// </summary>
		public BladePictureBox() : base()
		{
			GotFocus += new EventHandler(BladePictureBox_GotFocus);
			LostFocus += new EventHandler(BladePictureBox_LostFocus);
		}

		/// <summary>
		/// Raises OnControlEvent only when a handler and GotFocusArgs are both set; with either one
		/// missing the focus change is not reported.
		/// </summary>
		private void BladePictureBox_GotFocus(object sender, System.EventArgs e)
		{
			if( OnControlEvent != null && GotFocusArgs != null )
			{
				OnControlEvent( this, GotFocusArgs );
			}
		}

		private void BladePictureBox_LostFocus(object sender, System.EventArgs e)
		{
			if( OnControlEvent != null && LostFocusArgs != null )
			{
				OnControlEvent( this, LostFocusArgs );
			}
		}
		
		/// <summary>
		/// Disposes the buddy label together with the picture box, because AddToPanel places the
		/// label in the same panel.
		/// </summary>
		public void Dispose()
		{
			if(m_LabelBuddy != null)
			{
				m_LabelBuddy.Dispose();
			}
			base.Dispose();
		}

		public System.Windows.Forms.Label LabelBuddy
		{
			get
			{
				return m_LabelBuddy;
			}
			set
			{
				m_LabelBuddy = value;
			}
		}

		/// <summary>
		/// Adds the picture box and its buddy label to the given panel
		/// </summary>
		/// <param name="parentPanel">Panel to which the picture box is to be added</param>
		public void AddToPanel( System.Windows.Forms.Panel parentPanel )
		{
			// The buddy label is added before the picture box, so it has to be assigned before
			// this call to appear at all.
			m_ParentPanel = parentPanel;
			if(m_LabelBuddy != null)
			{
				m_ParentPanel.Controls.Add(m_LabelBuddy);
			}
			m_ParentPanel.Controls.Add( this );
		}

		/// <summary>
		/// Condition attached to the picture box
		/// </summary>
		public string Condition
		{
			get
			{
				return m_sCondition;
			}
			set
			{
				m_sCondition = value;
			}
		}

		/// <summary>
		/// Action attached to the picture box
		/// </summary>
		public string Action
		{
			get
			{
				return m_sAction;
			}
			set
			{
				m_sAction = value;
			}
		}
	
		/// <summary>
		/// Arguments sent when the picture box gets the focus
		/// </summary>
		public ControlEventArgs GotFocusArgs
		{
			// Each read writes the current ControlId, Text and ArrayIndex into the stored argument
			// object before returning it, so a handler always sees current values. The same object
			// is reused for every event.
			get
			{
				if(m_GotFocusArgs != null)
				{
					m_GotFocusArgs.ControlId = ControlId;
					m_GotFocusArgs.Value = Text;
					m_GotFocusArgs.ArrayIndex = ArrayIndex;
				}
				return m_GotFocusArgs;
			}
			set
			{
				m_GotFocusArgs = value;
			}
		}

		/// <summary>
		/// Arguments sent when the picture box loses the focus
		/// </summary>
		public ControlEventArgs LostFocusArgs
		{
			// Works like GotFocusArgs: the stored object is refreshed on every read and returned
			// as-is when null.
			get
			{
				if(m_LostFocusArgs != null)
				{
					m_LostFocusArgs.ControlId = ControlId;
					m_LostFocusArgs.Value = Text;
					m_LostFocusArgs.ArrayIndex = ArrayIndex;
				}
				return m_LostFocusArgs;
			}
			set
			{
				m_LostFocusArgs = value;
			}
		}

		/// <summary>
		/// Control ID on emulation Screen to which the focus arguments refer
		/// </summary>
		public string ControlId
		{
			get
			{
				return m_sControlId;
			}
			set
			{
				m_sControlId = value;
			}
		}

		public bool Visible
		{
			get
			{
				return base.Visible;
			}
			// Showing or hiding the picture box also shows or hides the buddy label, so the pair
			// cannot get out of step through this property.
			set
			{
				base.Visible = value;
				if(LabelBuddy != null)
				{
					LabelBuddy.Visible = value;
				}
			}
		}

		public bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				// The buddy label is enabled and disabled together with the picture box.
				base.Enabled = value;
				if(LabelBuddy != null)
				{
					LabelBuddy.Enabled = value;
				}
			}
		}

		public int PercentLabelX
		{
			get
			{
				return m_nPercentLabelX;
			}
			set
			{
				m_nPercentLabelX = value;
			}
		}

		public int PercentX
		{
			get
			{
				return m_nPercentX;
			}
			set
			{
				m_nPercentX = value;
			}
		}

		public int PercentWidth
		{
			get
			{
				return m_nPercentWidth;
			}
			set
			{
				m_nPercentWidth = value;
			}
		}

		/// <summary>
		/// Needs Parent to be set. Only X and width scale; Y and height stay unchanged. The
		/// multiplication comes before the integer division, e.g. PercentX 10 on a parent 805 wide
		/// gives 8050/100 = 80.
		/// </summary>
		public void ResizeControl()
		{
			Point p;
			p = new Point();
			if(LabelBuddy != null)
			{
				// The label is moved horizontally by its own percentage but keeps its current Y.
				p.X = PercentLabelX * Parent.Width/100;
				p.Y = LabelBuddy.Location.Y;
				LabelBuddy.Location = p;
			}
			p.X = PercentX* Parent.Width/100;
			p.Y = Location.Y;
			Location = p;
			Width = PercentWidth* Parent.Width/100;
		}
	}

	public partial class BladeSoftKeyBox : System.Windows.Forms.Control
	{
		public delegate void ButtonClickEvent(
			object sender, // BladeSoftKeyBox object.
			ButtonEventArgs btnEventArgs );
		public event ButtonClickEvent OnButtonClick;

		public delegate void ControlEvent(
			object sender, // BladeSoftKeyBox object.
			ControlEventArgs btnEventArgs);
		public event ControlEvent OnControlEvent;

		/// <summary>
		/// The handler receives a PacName and returns whether that pac's keys should be added to
		/// the key table during LoadSourceControl.
		/// </summary>
		public delegate bool CheckPacCondition(
			object sender, // BladeSoftKeyBox object.
			string sPac );
		public event CheckPacCondition OnCheckPacCondition;

		private System.Windows.Forms.ListView m_ListView;
		private System.Windows.Forms.Panel m_ParentPanel;
		/// <summary>
		/// Holds every table decrypted from SourceFile: Key, PacAvailKeys, PacKey, Messages and
		/// SoftKeys are read from it.
		/// </summary>
		private System.Data.DataSet m_dsSourceFile;
		/// <summary>
		/// Key rows hold separator-delimited Key_Text strings. A row's number is its image index in
		/// the list view and also the SourceTableRecIndex given to a dropped soft key.
		/// </summary>
		private System.Data.DataTable m_dtKeys;
		private System.Data.DataTable m_dtMessageTable;
		/// <summary>
		/// Image positions match Key row numbers, which is why LoadSourceControl adds a blank image
		/// for blank rows.
		/// </summary>
		private System.Windows.Forms.ImageList m_SourceImageList;
		private string m_sSourceFile = "";
		private string m_sControlId="";
		private string m_sDefaultImg="";
		private string m_sIconPath="";
		/// <summary>
		/// Index from and array to tell which listitem the mouse went down on - index is assigned ListViewItem.ImageIndex
		/// </summary>
		private int indexOfItemUnderMouseToDrag = 0;

		/// <summary>
		/// Rectable for holding the size of the object being dragged
		/// </summary>
		private Rectangle dragBoxFromMouseDown;
		/// <summary>
		/// Set to the working area's origin when a drag starts, and subtracted from the mouse
		/// position when QueryContinueDrag checks the form bounds.
		/// </summary>
		private Point screenOffset;
	
		private Point m_SoftKeyStart;
		private Size m_SoftKeySize;
		private Size m_SoftKeyDiff;
		/// <summary>
		/// Array to hold reference to all BladeSoftKey instances
		/// </summary>
		private BladeSoftKey[] m_SoftKeyArr;

		/// <summary>
		/// Number Of BladeSoftKey to be added
		/// </summary>
		private int m_nSoftKeyCount = 0;
		/// <summary>
		/// Pattern for soft key control ids; "##" is replaced by the key's number padded to two
		/// digits.
		/// </summary>
		private string m_sSoftKeySharedVariable = "";
		private int m_nSoftKeySharedVariableStartPos = 0;
		private ToolTip m_toolTip;
		private BladeSoftKey m_BufferSoftKey = null;
		/// <summary>
		/// Raw MustPresent text from the SoftKeys table. FormUtils.FillArrayList turns it into Key
		/// row numbers that must stay on some soft key.
		/// </summary>
		private string m_sMustpresent = "";
		/// <summary>
		/// Field separator inside Key_Text, used by GetKeyDetails and SendControlEventArgs.
		/// </summary>
		private string m_sSeperator = "^";
		private string LOADDEFFUNC = "LoadDefaultSoftKeys";
		private BladeForm m_bParentForm = null;

		/// <summary>
		/// While true, MouseDown on the list view clears the drag box, so no drag can start.
		/// </summary>
		private bool m_bDisableOperations = false;

		/// <summary>
		/// When true, SendControlEventArgs treats an event value as a Key row number and replaces
		/// it with a field of that row.
		/// </summary>
		private bool m_bIndexbased = false;

		private int m_nSourcePercentX = 0; 
		private int m_nSoftKeyPercentX = 0; 
		private int m_nSourcePercentWidth = 0;
		private int m_nPercentKeyWidth = 0;
		private int m_nPercentHorizDiff =0;

		public void SetParentForm(BladeForm bladeForm)
		{
			m_bParentForm = bladeForm;
		}

		public BladeForm ParentForm
		{
			get
			{
				return m_bParentForm;
			}
		}

		public BladeSoftKey[] BladeSoftKeys
		{
			get
			{
				return m_SoftKeyArr;
			}
		}

		public ToolTip SoftKeyToolTip
		{
			get
			{
				return m_toolTip;
			}
		}

		public BladeSoftKey BufferSoftKey
		{
			get
			{
				return m_BufferSoftKey;
			}
			set
			{
				m_BufferSoftKey = value;
			}
		}

		public bool IndexBased
		{
			get
			{
				return m_bIndexbased;
			}
			set
			{
				m_bIndexbased = value;
			}
		}

		public string SoftKeySharedVariable
		{
			get
			{
				return m_sSoftKeySharedVariable;
			}
			set
			{
				m_sSoftKeySharedVariable = value;
			}
		}

		/// <summary>
		/// The range check uses SoftKeyCount, so it relies on SoftKeyCount being unchanged since
		/// CreateSoftKeys sized the array.
		/// </summary>
		public BladeSoftKey GetSoftKey(int nPos)
		{
			if(m_SoftKeyArr == null)
			{
				return null;
			}
			if(nPos < 0 || nPos >= SoftKeyCount)
			{
				return null;
			}
			return m_SoftKeyArr[nPos];
		}

		public int SoftKeySharedVariableStartPos
		{
			get
			{
				return m_nSoftKeySharedVariableStartPos;
			}
			set
			{
				m_nSoftKeySharedVariableStartPos = value;
			}
		}

		public Point SoftKeyStartPoint
		{
			get
			{
				return m_SoftKeyStart;
			}
			set
			{
				m_SoftKeyStart = value;
			}
		}

		public Size SoftKeySize
		{
			get
			{
				return m_SoftKeySize;
			}
			set
			{
				m_SoftKeySize = value;
			}
		}

		public Size SoftKeyDiff
		{
			get
			{
				return m_SoftKeyDiff;
			}
			set
			{
				m_SoftKeyDiff = value;
			}
		}

		public int SoftKeyCount
		{
			get
			{
				return m_nSoftKeyCount;
			}
			set
			{
				m_nSoftKeyCount = value;
			}
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		public BladeSoftKeyBox() : base()
		{
			// Source images are shown at 60x40, with white treated as transparent.
			m_sControlId = "";
			m_nSoftKeyCount = 0;
			m_SourceImageList = new ImageList();
			m_SourceImageList.ImageSize = new Size(60,40);
			m_SourceImageList.TransparentColor=Color.White;
			m_toolTip = new ToolTip();
			
		}

		/// <summary>
		/// Folder holding the soft key images
		/// </summary>
		public string IconPath
		{
			get
			{
				return m_sIconPath;
			}
			set
			{
				m_sIconPath = value;
			}
		}

		/// <summary>
		/// Image file used when a soft key image cannot be loaded
		/// </summary>
		public string DefaultImage
		{
			get
			{
				return m_sDefaultImg;
			}
			set
			{
				m_sDefaultImg = value;
			}
		}

		/// <summary>
		/// Control ID on emulation Screen which is passed as id in onButtonClick callback
		/// </summary>
		public string ControlId
		{
			get
			{
				return m_sControlId;
			}
			set
			{
				m_sControlId = value;
			}
		}

		/// <summary>
		/// Encrypted file holding the available soft keys
		/// </summary>
		public string SourceFile
		{
			get
			{
				return m_sSourceFile;
			}
			set
			{
				m_sSourceFile = value; ;
			}
		}

		#region draganddrop

		/// <summary>
		/// Pressing on a source key records its key row and a drag box around the point; the drag
		/// starts when the mouse leaves the box. No drag starts while operations are disabled.
		/// </summary>
		private void m_ListView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			ListViewItem item = m_ListView.GetItemAt(e.X, e.Y);
			if(item == null || m_bDisableOperations)
			{
				dragBoxFromMouseDown = Rectangle.Empty;
				return;
			}
			// The image index is the Key row number, and it stays in this field until the next
			// press. The drop handler reads the row from here, not from the dragged data.
			indexOfItemUnderMouseToDrag = item.ImageIndex;
			Size dragSize = SystemInformation.DragSize;
			// The box is centred on the press point with the system drag size. MouseMove starts a
			// drag only after the pointer leaves it.
			dragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
		}

		private void m_ListView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Resets the rectable for every mouse down
			dragBoxFromMouseDown= Rectangle.Empty;
		}

		private void m_ListView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{

			// A drag needs the left button held, a box recorded by MouseDown, and the pointer
			// outside that box; MouseUp clears the box, so a simple click never drags.
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left &&
				dragBoxFromMouseDown != Rectangle.Empty &&
				!dragBoxFromMouseDown.Contains(e.X,e.Y))
			{
				screenOffset = SystemInformation.WorkingArea.Location;
				DragDropEffects dropEffect = m_ListView.DoDragDrop(
					m_ListView.Items[indexOfItemUnderMouseToDrag], 
					DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
			}
		}
		private void m_ListView_QueryContinueDrag(object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
		{
			// Cancels the drag once the mouse, shifted by screenOffset, is outside the parent
			// form's desktop bounds on any side.
			Form parentForm = m_ListView.FindForm();
			// Abort the drag-and-drop if the mouse moves too far away from the list view
			if( ((Control.MousePosition.X - screenOffset.X) < parentForm.DesktopBounds.Left) ||
				((Control.MousePosition.X - screenOffset.X) > parentForm.DesktopBounds.Right) || 
				((Control.MousePosition.Y - screenOffset.Y) < parentForm.DesktopBounds.Top) ||
				((Control.MousePosition.Y - screenOffset.Y) > parentForm.DesktopBounds.Bottom) )
			{
				// Cancel the drag if the mouse moves off the form.
				e.Action = DragAction.Cancel;
			}
		}

		public System.Data.DataTable KeyTable
		{
			get
			{
				return m_dtKeys;
			}
		}

		private void m_ListView_GiveFeedback(object sender, System.Windows.Forms.GiveFeedbackEventArgs e)
		{
		}

		#endregion

		#region Source List View Operations
		/// <summary>
		/// Wires the drag handlers onto the given list view, then decrypts SourceFile and fills the
		/// list. If the file has no Key table or no Key rows, it returns before any item is added
		/// or MustPresent is read.
		/// </summary>
		public void LoadSourceControl(ListView lView)
		{
			m_ListView = lView;
			m_ListView.MultiSelect = false;
			m_ListView.MouseDown += new MouseEventHandler(m_ListView_MouseDown);
			m_ListView.MouseUp += new MouseEventHandler(m_ListView_MouseUp);
			m_ListView.QueryContinueDrag += new QueryContinueDragEventHandler(m_ListView_QueryContinueDrag);
			m_ListView.MouseMove += new MouseEventHandler(m_ListView_MouseMove);
			m_ListView.GiveFeedback += new GiveFeedbackEventHandler(m_ListView_GiveFeedback);

			m_dsSourceFile = new DataSet();
			FormUtils.DecryptFile(m_dsSourceFile,m_sSourceFile);

			m_dtKeys = m_dsSourceFile.Tables["Key"];
			if(m_dtKeys == null || m_dtKeys.Rows.Count <=0 )
			{
				return;
			}

			// A pac's PacKey rows are appended only when an OnCheckPacCondition handler exists and
			// returns true for its PacName. Added rows get a new row number after the file's own
			// rows.
			System.Data.DataTable dtPacAvailKeys = m_dsSourceFile.Tables["PacAvailKeys"];
			//add the keys of every pac whose condition is met to the keytable
			if(dtPacAvailKeys != null)
			{
				int nPacCount = dtPacAvailKeys.Rows.Count;
				string sPac, sPacId, sKeyText;
				System.Data.DataRow dr;
				for(int i=0; i<nPacCount; i++)
				{
					sPac = dtPacAvailKeys.Rows[i]["PacName"].ToString();
					sPacId = dtPacAvailKeys.Rows[i]["PacAvailKeys_Id"].ToString();
					if(OnCheckPacCondition!=null)
					{
						System.Data.DataTable dtPacKeys = m_dsSourceFile.Tables["PacKey"];
						// The id is concatenated without quotes, so the filter compares
						// PacAvailKeys_Id to the id's text as a plain value.
						string sFilterCriteria = "PacAvailKeys_Id = " + sPacId;
						if(OnCheckPacCondition(this,sPac))
						{
							System.Data.DataRow[] drArr = dtPacKeys.Select(sFilterCriteria );
							if(drArr!=null && drArr.Length > 0)
							{
								for(int nJ=0; nJ<drArr.Length; nJ++)
								{
									sKeyText = drArr[nJ]["PacKey_Text"].ToString();
									dr = m_dtKeys.NewRow();
									dr["Key_Text"] = sKeyText;
									m_dtKeys.Rows.Add(dr);
								}
								// Accepting changes commits the appended rows so they look like
								// the file's own rows to later reads.
								m_dtKeys.AcceptChanges();
							}
						}
					}
				}
			}

			string sAppIndex="";
			string sSoftId="";
			string sMsgId="";
			string sGraphFile="";
			string sAppFile="";

			// Fallback image path built from IconPath and DefaultImage, used when a key's own
			// image fails to load.
			string imageFileName = IconPath+ "\\"+m_sDefaultImg;

			m_dtMessageTable = m_dsSourceFile.Tables["Messages"];
			m_ListView.LargeImageList=m_SourceImageList;
			ListViewItem item;
			int nCount = m_dtKeys.Rows.Count;
			ArrayList excludedKeys = new ArrayList();
			// Image i always belongs to Key row i, because every pass adds exactly one image,
			// whether from the key file, the default file or a blank bitmap.
			for(int i=0;i<nCount; i++)
			{
				string formattedString = m_dtKeys.Rows[i]["Key_Text"].ToString();
				// Blank key rows add no item. A blank image is still added, so image positions keep
				// lining up with row numbers.
				if(formattedString.Trim().Length <=0 )
				{
					m_SourceImageList.Images.Add(new Bitmap(m_SourceImageList.ImageSize.Width, m_SourceImageList.ImageSize.Height));
					continue;
				}
				string sFormattedString = formattedString;
				GetKeyDetails(sFormattedString,out sAppIndex,out sSoftId,out sMsgId,out sGraphFile,out sAppFile);

				Image img = null;
				string imgfile = IconPath+ "\\"+sGraphFile;
				try
				{
					img = Image.FromFile(imgfile.Replace('\\', System.IO.Path.DirectorySeparatorChar));
				}
				catch(Exception ex)
				{
					System.Console.WriteLine("BladeSoftKeyBox LoadSourceControl" + ex.Message);
					// A key whose own image fails to load is still listed, showing the default
					// image. If the default image fails too, a blank image is used.
					excludedKeys.Add(i);
					try
					{
						img = Image.FromFile(imageFileName.Replace('\\', System.IO.Path.DirectorySeparatorChar));
					}
					catch (Exception exDefault)
					{
						System.Console.WriteLine("BladeSoftKeyBox LoadSourceControl" + exDefault.Message);
					}
				}

				item = new ListViewItem();
				string sKeyText = sMsgId;
				// The list item shows the message id field of the key, not its image name.
				item.Text=sKeyText;
				
				if(img == null)
				{
					img = new Bitmap(m_SourceImageList.ImageSize.Width, m_SourceImageList.ImageSize.Height);
				}
				m_SourceImageList.Images.Add(img);
				item.ImageIndex = i;

				m_ListView.Items.Add(item);
			}

			System.Data.DataTable dtkey = m_dsSourceFile.Tables["SoftKeys"];
			// Reads MustPresent from the first SoftKeys row; this runs only when the Key table had
			// rows.
			m_sMustpresent = dtkey.Rows[0]["MustPresent"].ToString();
		}

		/// <summary>
		/// Returns false only when the key's row is in the must-present list and no other soft key
		/// in the array holds the same row. Null keys, keys with a negative row index and any
		/// exception give true.
		/// </summary>
		public bool CanBeDeleted(BladeSoftKey bSoftKey)
		{
			try
			{
				if( bSoftKey == null || bSoftKey.SourceTableRecIndex < 0 )
				{
					return true;
				}
				ArrayList arrMustpresent = new ArrayList();
				FormUtils.FillArrayList(m_sMustpresent, ref arrMustpresent);
				int nLim = arrMustpresent.Count;
				for(int i=0; i<nLim; i++)
				{
					string sPos = arrMustpresent[i].ToString();
					int index = Convert.ToInt32(sPos);
					if(bSoftKey.SourceTableRecIndex == index)
					{
						for(int j=0; j<this.SoftKeyCount; j++)
						{
							if(bSoftKey != m_SoftKeyArr[j])
							{
								if(bSoftKey.SourceTableRecIndex == m_SoftKeyArr[j].SourceTableRecIndex)
								{
									return true;
								}
							}
						}
						return false;
					}
				}

			}
			catch(Exception e)
			{
				System.Console.WriteLine(" BladeSoftKeyBox CanBeDeleted " + e.Message);
			}

			return true;
		}

		/// <summary>
		/// Puts each must-present key into the last slots of the array, one slot per entry in list
		/// order. With SoftKeyCount 10 and two entries, entry 0 maps to slot 8 and entry 1 to slot
		/// 9. A slot is written only when no key in the earlier slots already uses the same image
		/// file, and each write is reported through SendControlEventArgs.
		/// </summary>
		public void VerifyMustPresentKeys()
		{
			try
			{
				ArrayList arrMustpresent = new ArrayList();
				FormUtils.FillArrayList(m_sMustpresent, ref arrMustpresent);
			
				string sIconFile="";
				int nRemainingSoftKeys = SoftKeyCount - arrMustpresent.Count;
				int nSoftKeyIndex = nRemainingSoftKeys;
				for(int i=0; i<arrMustpresent.Count; i++)
				{
					string sPos = arrMustpresent[i].ToString();
					int index = Convert.ToInt32(sPos);
					string formattedString = m_dtKeys.Rows[index]["Key_Text"].ToString();
					string sFormattedString = formattedString;
					string sAppIndex=null;
					string sSoftId=null;
					string sMsgId=null;
					string sAppFile=null;
					GetKeyDetails(sFormattedString,out sAppIndex,out sSoftId,out sMsgId,out sIconFile,out sAppFile);
					if(!IsImageAvailable(sIconFile,(SoftKeyCount-arrMustpresent.Count) ))
					{
						//modify the sotkey formatted string to include an indirect index 
						// instaed of the direct string
						if(IndexBased)
						{
							// In index mode the slot stores the row number itself, which
							// SendControlEventArgs turns back into a field of that row.
							m_SoftKeyArr[nSoftKeyIndex].FormattedString = sPos;
						}
						else
						{
							m_SoftKeyArr[nSoftKeyIndex].FormattedString = formattedString;
						}
						ControlEventArgs e = new ControlEventArgs("", "", m_SoftKeyArr[nSoftKeyIndex].ControlId, "", "", "");
						e.Value = m_SoftKeyArr[nSoftKeyIndex].FormattedString;
						e.ControlId = m_SoftKeyArr[nSoftKeyIndex].ControlId;
						SendControlEventArgs(e);
					}
					// Advances even when nothing was written, so each entry keeps its fixed slot.
					nSoftKeyIndex++;
				}

			}
			catch(Exception e)
			{
				System.Console.WriteLine(" BladeSoftKeyBox VerifyMustPresentKeys " + e.Message);
			}
		}
		
		/// <summary>
		/// Compares image file names case-insensitively over slots 0 to nUptoPos - 1 only.
		/// </summary>
		private bool IsImageAvailable(string sIconFile, int nUptoPos)
		{
			for(int i=0; i<nUptoPos; i++)
			{
				if(string.Compare(m_SoftKeyArr[i].GraphicsFileName, sIconFile,true) == 0 )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Splits a Key_Text on the separator. Each field followed by a separator fills, in order,
		/// sAppIndex, sSoftId, sMsgId, sGraphFile and sAppFile; fields past the fifth are ignored.
		/// Text after the last separator goes into sGraphFile. "1^2^3^a.bmp^b.exe^" gives 1, 2, 3,
		/// a.bmp, b.exe. Unset outputs, and all outputs after an exception, are a single space.
		/// </summary>
		public void GetKeyDetails(string sData, out string sAppIndex, out string sSoftId,out string sMsgId,out string sGraphFile, out string sAppFile)
		{
			sAppIndex	= " ";
			sSoftId		= " ";
			sMsgId		= " ";
			sGraphFile	= " ";
			sAppFile	= " ";
			int nPos	= 0;
			string sVal = "";
			try
			{
				int nIndex=0;
				while(true)
				{
					nIndex = sData.IndexOf(m_sSeperator);
					if(nIndex == -1)
					{
						if(sData.Length > 0 )
						{
							sGraphFile = sData;
						}
						break;
					}
					sVal = sData.Substring(0,nIndex);
					// Removing the field and its separator lets the next IndexOf find the
					// following field.
					sData = sData.Remove(0,nIndex+1);
					switch(nPos)
					{
						case 0:
							sAppIndex = sVal;
							break;
						case 1:
							sSoftId = sVal;
							break;
						case 2:
							sMsgId = sVal;
							break;
						case 3:
							sGraphFile = sVal;
							break;
						case 4:
							sAppFile = sVal;
							break;
					}

					nPos++;
				}
			}
			catch ( Exception e )
			{
				sAppIndex	= " ";
				sSoftId		= " ";
				sMsgId		= " ";
				sGraphFile	= " ";
				sAppFile	= " ";
				System.Console.WriteLine(" BladeSoftKeyBox GetKeyDetails " + e.Message);
			}
		}

		#endregion

		#region SoftKey Operations

		/// <summary>
		/// Needs LoadSourceControl first, because the Messages table comes from the decrypted data
		/// set. Keys are placed five to a row starting at SoftKeyStartPoint. Rows and columns are
		/// separated by SoftKeyDiff added to SoftKeySize.
		/// </summary>
		public void CreateSoftKeys()
		{
			//Allocate Memory for all buttons 
			m_SoftKeyArr = new BladeSoftKey[SoftKeyCount];
			int nX = 0;
			int nY = 0;
			nX = SoftKeyStartPoint.X;
			nY = SoftKeyStartPoint.Y;
			string sSoftKey;

			System.Data.DataTable dtMessages = m_dsSourceFile.Tables["Messages"];

			for( int i=0; i<SoftKeyCount; i++)
			{
				int nArrayRef = i + SoftKeySharedVariableStartPos;
				// With SoftKeySharedVariable "Key##" and start position 1, key 0 gets "Key01"; a
				// number of 100 or more keeps all its digits.
				sSoftKey = SoftKeySharedVariable.Replace("##", nArrayRef.ToString("D2"));
				m_SoftKeyArr[i]= new BladeSoftKey(i, this );
				m_SoftKeyArr[i].ControlId = sSoftKey;
				m_SoftKeyArr[i].AllowDrop = true;
				
				//remove 3d effect
				m_SoftKeyArr[i].FlatStyle = FlatStyle.Flat;

				m_SoftKeyArr[i].Size = SoftKeySize;

				// Every fifth key starts a new row: key 5 goes back to the start X, one key height
				// plus the vertical gap lower.
				if(i!=0 && i%5 == 0)
				{
					nY = nY + SoftKeyDiff.Height + SoftKeySize.Height;
					nX = SoftKeyStartPoint.X;
				}

				m_SoftKeyArr[i].Location = new Point(nX, nY);

				m_SoftKeyArr[i].MessageTable = dtMessages;
				nX = nX + SoftKeyDiff.Width + SoftKeySize.Width;
				
				m_SoftKeyArr[i].DragEnter += new DragEventHandler(SoftKeyArr_DragEnter);
				m_SoftKeyArr[i].DragLeave += new EventHandler(SoftKeyArr_DragLeave);
				m_SoftKeyArr[i].DragDrop += new DragEventHandler(SoftKeyArr_DragDrop);
				m_SoftKeyArr[i].DragOver += new DragEventHandler(SoftKeyArr_DragOver);
				// Events raised by each key are passed on through this box's own OnControlEvent.
				m_SoftKeyArr[i].OnControlEvent += new BladeSoftKey.ControlEvent(BladeSoftKeyBox_OnControlEvent);
			}
		}

		private void SoftKeyArr_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if(m_dtKeys == null)
			{
				return;
			}
			BladeSoftKey softKey = (BladeSoftKey)sender;

			// Reads the row noted at MouseDown, not the dragged data, so the drop fills the key
			// from that row.
			if(indexOfItemUnderMouseToDrag <0 || indexOfItemUnderMouseToDrag >m_dtKeys.Rows.Count)
			{
				return;
			}

			// An allocated key is left unchanged and the parent form shows a message, so
			// ParentForm must be set before drops happen.
			if( softKey.Allocated )
			{
				m_bParentForm.DisplayFormMessage(1939,1);
				return;
			}

			int index = indexOfItemUnderMouseToDrag;

			string sAppIndex;
			string sSoftId;
			string sMsgId;
			string sGraphFile;
			string sAppFile;
			string formattedString = m_dtKeys.Rows[index]["Key_Text"].ToString();
			GetKeyDetails(formattedString,out sAppIndex,out sSoftId,out sMsgId,out sGraphFile,out sAppFile);
			string imageFileName = IconPath+ "\\"+sGraphFile;
			//image file not there
			if(!System.IO.File.Exists(imageFileName))
			{
				string sKeyText=sMsgId;
				softKey.Text=sKeyText;
			}
			else
			{
				softKey.Image = Image.FromFile(imageFileName.Replace('\\', System.IO.Path.DirectorySeparatorChar));
			}

			softKey.ApplicationIndex = sAppIndex;
			softKey.SoftKeyIdentifier = sSoftId;
			softKey.TextMessageIndex = sMsgId;
			softKey.GraphicsFileName = sGraphFile;
			softKey.ExeFileName = sAppFile;
			// Records the Key row, which CanBeDeleted compares against the must-present list.
			softKey.SourceTableRecIndex = index;
				
			ControlEventArgs args = new ControlEventArgs("", "", softKey.ControlId, "", "", "");
			// Sends whatever FormattedString returns after the fields above have been set.
			args.Value = softKey.FormattedString;
			args.ControlId = softKey.ControlId;
			SendControlEventArgs(args);
			
		}

		private void SoftKeyArr_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			BladeSoftKey softKey = (BladeSoftKey)sender;
		}

		private void SoftKeyArr_DragLeave(object sender, System.EventArgs e)
		{
			BladeSoftKey softKey = (BladeSoftKey)sender;
		}

		private void SoftKeyArr_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			BladeSoftKey softKey = (BladeSoftKey)sender;
			// Both branches choose Copy, so the effect is Copy whenever the source allows it and
			// None otherwise.
			if((e.KeyState & 4) == 4 && (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
			{
					e.Effect = DragDropEffects.Copy;
					return;
			}
			if( (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
			{
				e.Effect = DragDropEffects.Copy;
				return;
			}
			
			e.Effect = DragDropEffects.None;
		}

		#endregion

		#region New Stuff
		/// <summary>
		/// Needs LoadSourceControl and CreateSoftKeys first, since both the list view and the key
		/// array are added here. ResizeControl also relies on the panel stored here.
		/// </summary>
		public void AddToPanel( System.Windows.Forms.Panel parentPanel )
		{
			m_ParentPanel = parentPanel;
			m_ParentPanel.Controls.Add(m_ListView);
			for( int i=0; i<SoftKeyCount; i++)
			{
				m_ParentPanel.Controls.Add(m_SoftKeyArr[i] );
			}
		}

		public void Dispose()
		{
			// Runs before anything is disposed, so must-present keys are written into the reserved
			// slots and reported while the keys still exist.
			VerifyMustPresentKeys();

			try
			{
				if( m_ListView != null )
				{
					m_ListView.Dispose();
				}
				for( int i=0; i<SoftKeyCount; i++)
				{
					m_SoftKeyArr[i].Dispose();
				}
			}
			catch(Exception e)
			{
				System.Console.WriteLine("BladeSoftKeyBox Dispose " + e.Message);
			}

		}

		private void BladeSoftKeyBox_OnControlEvent(object sender, ControlEventArgs e)
		{
			if( OnControlEvent != null )
			{
				OnControlEvent( this, e );
			}
		}
		/// <summary>
		/// Does nothing without an OnControlEvent handler. In index mode the value is read as a Key
		/// row number and replaced by the second item that FormFutils.RemoveDelimiter returns for
		/// that row's Key_Text, which is the soft id position in GetKeyDetails' order. A
		/// non-numeric value, an unknown row or a missing item sends "0".
		/// </summary>
		public void SendControlEventArgs(ControlEventArgs cEventArgs)
		{
			if( OnControlEvent != null  )
			{
					if( IndexBased )
					{
						try
						{
							string str = cEventArgs.Value;
							int index = Convert.ToInt32(str);
							str = m_dtKeys.Rows[index]["Key_Text"].ToString();
							StringCollection info = FormUtils.RemoveDelimiter( str, m_sSeperator );
							cEventArgs.Value = info[1];
						}
						catch( Exception )
						{
							cEventArgs.Value = "0";
						}
					}
					OnControlEvent( this, cEventArgs );
			}
		}

		/// <summary>
		/// clears the item at position and moves every following item one position further
		/// </summary>
		/// <param name="nPos">position of the item to clear</param>
		public void InsertAt( int nPos )
		{
			// Values A, B, C, D in slots 0 to 3 with InsertAt(1) become A, cleared, B, C; D leaves
			// the array. Each changed slot sends its own event.
			string sValue = "";
			string sTemp = "";
			sValue = m_SoftKeyArr[nPos].FormattedString;
			m_SoftKeyArr[nPos].InitStrings();
			ControlEventArgs e = new ControlEventArgs("", "", m_SoftKeyArr[nPos].ControlId, "", "", "");
			// Sends whatever FormattedString returns after InitStrings.
			e.Value = m_SoftKeyArr[nPos].FormattedString;
			e.ControlId = m_SoftKeyArr[nPos].ControlId; 
			SendControlEventArgs(e);

			for(int i=nPos+1; i<SoftKeyCount; i++)
			{
				sTemp = m_SoftKeyArr[i].FormattedString;
				m_SoftKeyArr[i].FormattedString = sValue;
				sValue = sTemp;

				ControlEventArgs ee = new ControlEventArgs("", "", m_SoftKeyArr[i].ControlId, "", "", "");
				ee.Value = m_SoftKeyArr[i].FormattedString;
				ee.ControlId = m_SoftKeyArr[i].ControlId;
				SendControlEventArgs(ee);
			}
		}

		public void ClearAllItems( )
		{
			// With control id "SK1" the event's control string is "LoadDefaultSoftKeys,SK1". The
			// event is raised with a null sender.
			string control = LOADDEFFUNC +","+m_sControlId;
			ButtonEventArgs e = new ButtonEventArgs("",control,"1","","");
			if(OnButtonClick != null)
			{
				OnButtonClick(null,e);
			}
		}
		#endregion

		public bool DisableOperations
		{
			get
			{
				return m_bDisableOperations;
			}
			set
			{
				m_bDisableOperations = value;
			}
		}
		public int SoftKeyPercentX
		{
			get
			{
				return m_nSoftKeyPercentX;
			}
			set
			{
				m_nSoftKeyPercentX = value;
			}
		}
		public int SourcePercentX
		{
			get
			{
				return m_nSourcePercentX;
			}
			set
			{
				m_nSourcePercentX = value;
			}
		}

		public int SourcePercentWidth
		{
			get
			{
				return m_nSourcePercentWidth;
			}
			set
			{
				m_nSourcePercentWidth = value;
			}
		}
		public int PercentKeyWidth
		{
			get
			{
				return m_nPercentKeyWidth;
			}
			set
			{
				m_nPercentKeyWidth = value;
			}
		}

		public int PercentHorizDiff
		{
			get
			{
				return m_nPercentHorizDiff;
			}
			set
			{
				m_nPercentHorizDiff = value;
			}
		}

		/// <summary>
		/// Needs AddToPanel first for the stored panel. Scales list view X and width, and soft key
		/// X, width and gaps, by the panel width, while Y and heights keep their values. With a
		/// panel 1000 wide, SoftKeyPercentX 40, PercentKeyWidth 10 and PercentHorizDiff 2, the
		/// first row sits at 400, 520, 640, 760 and 880, and key 5 returns to 400 one row lower.
		/// </summary>
		public void ResizeControl()
		{
			int nX = 0;
			int nY = 0;
			nX = SourcePercentX* m_ParentPanel.Width/100;
			m_ListView.Location = new Point(nX, m_ListView.Location.Y);

			nX = SourcePercentWidth* m_ParentPanel.Width/100;
			m_ListView.Size = new Size(nX, m_ListView.Size.Height);

			nX = SoftKeyPercentX* m_ParentPanel.Width/100;
			nY = SoftKeyStartPoint.Y;
			string sSoftKey;
			for( int i=0; i<SoftKeyCount; i++)
			{
				int nArrayRef = i + SoftKeySharedVariableStartPos;
				sSoftKey = SoftKeySharedVariable.Replace("##", nArrayRef.ToString("D2"));

				if(i!=0 && i%5 == 0)
				{
					nY = nY + SoftKeyDiff.Height + SoftKeySize.Height;
					nX = SoftKeyPercentX* m_ParentPanel.Width/100;
				}

				m_SoftKeyArr[i].Location = new Point(nX, nY);
				m_SoftKeyArr[i].Size = new Size(PercentKeyWidth*
					m_ParentPanel.Width/100,
					(m_SoftKeyArr[i].Size).Height);
				nX = nX + PercentHorizDiff*m_ParentPanel.Width/100 +
					PercentKeyWidth*m_ParentPanel.Width/100;
			}
		}
	}
}
