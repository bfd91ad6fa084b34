/*
 * Draws a gradient caption strip that holds a product combo and a template combo, each with a
 * caption label, plus an info button and a notes picture box at the right edge. The constructor
 * creates the child controls, parents them to the strip and hooks their events. OnSizeChanged then
 * places them in two rows for the current size, so the constructor's positions only last until the
 * first resize. Combo selection changes and clicks are not handled here but passed on through
 * public delegate fields, which the owner must assign; each call is skipped while its field is
 * null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace TemplateEditor
{
	public class CaptionbarLabel : System.Windows.Forms.Label
	{
		/// <summary>
		/// Delegate types for the callbacks the owner plugs into the public fields; none take
		/// arguments, so a handler must read the combos itself to learn what changed.
		/// </summary>
		public delegate bool			OnTemplateValidation();
		public delegate void			OnTemplateSelecionChanged();
		public delegate void			OnProductSelectionChanged();
		public delegate void			OnShowInfo();
		public delegate void			OnShowNotes();

		// Complex Items
		public ComboBox		m_TemplateCombo;
		public ComboBox		m_ProductCombo;

		public InfoButton		m_InfoButton;
		public PictureBox		m_NotesPictureBox;

		// Simple Items
		public Label				m_ProductLabel;
		public Label				m_TemplateLabel;
		private String			m_szRecordStatus;	// Indicates that device recordname has been sucessfuly chosen

		public OnTemplateValidation	TemplateValidate;
		public OnShowInfo			ShowInfo;
		public OnShowNotes			ShowNotes;
		public ToolTip				InfoTooltip;
		public ToolTip				NotesTooltip;

		///******************************************************************
		/// Constructor
		///******************************************************************
		public CaptionbarLabel()
		{
			m_szRecordStatus = "";

			m_TemplateCombo = new ComboBox();
			m_ProductCombo	= new ComboBox();
			m_InfoButton = new InfoButton();
			m_NotesPictureBox = new PictureBox();

			m_ProductLabel = new System.Windows.Forms.Label();
			m_TemplateLabel = new System.Windows.Forms.Label();

			// m_TemplateLabel
			this.m_TemplateLabel.Location = new System.Drawing.Point(ClientRectangle.Left, ClientRectangle.Top+ClientRectangle.Height/2 );
			this.m_TemplateLabel.Size = new System.Drawing.Size(150, 100);
			// Assigning Parent adds the control to this label's Controls collection, so it is
			// drawn inside the strip and moves with it.
			this.m_TemplateLabel.Parent = this;
			this.m_TemplateLabel.Font = new Font("Arial", 10, FontStyle.Bold);
			this.m_TemplateLabel.BackColor = Color.Transparent;
			this.m_TemplateLabel.TextAlign = ContentAlignment.MiddleRight;

			// Template Combo Box
			this.m_TemplateCombo.Location = new System.Drawing.Point(ClientRectangle.Right - 200, ClientRectangle.Top+3);
			this.m_TemplateCombo.Size = new System.Drawing.Size(150, 100);
			// DropDownList blocks free typing, so SelectedIndexChanged only fires for items the
			// owner has added to the list.
			this.m_TemplateCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.m_TemplateCombo.Parent = this;
			this.m_TemplateCombo.Font = new Font("Arial", 10, FontStyle.Bold);
			this.m_TemplateCombo.SelectedIndexChanged += new EventHandler(TemplateCombo_SelectionChanged);

			// m_ProductLabel
			this.m_ProductLabel.Location = new System.Drawing.Point(ClientRectangle.Left, ClientRectangle.Top+ClientRectangle.Height/2 );
			this.m_ProductLabel.Size = new System.Drawing.Size(150, 100);
			this.m_ProductLabel.Parent = this;
			this.m_ProductLabel.Font = new Font("Arial", 10, FontStyle.Bold);
			this.m_ProductLabel.BackColor = Color.Transparent;
			this.m_ProductLabel.TextAlign = ContentAlignment.MiddleRight;


			// Product Combo Box
			this.m_ProductCombo.Location = new System.Drawing.Point(ClientRectangle.Right - 200, ClientRectangle.Top+3);
			this.m_ProductCombo.Size = new System.Drawing.Size(150, 100);
			this.m_ProductCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.m_ProductCombo.Parent = this;
			this.m_ProductCombo.Font = new Font("Arial", 10, FontStyle.Bold);
			// Selection changes on either combo are passed on through ProductSelectionChanged or
			// TemplateSelectionChanged, declared further down.
			this.m_ProductCombo.SelectedIndexChanged += new EventHandler(ProductCombo_SelectionChanged);
										

			// Information Button
			this.m_InfoButton.Location = new System.Drawing.Point( ClientRectangle.Right - 2*(ClientRectangle.Height - 10), ClientRectangle.Top);
			this.m_InfoButton.Size = new System.Drawing.Size(ClientRectangle.Height, ClientRectangle.Height);
			this.m_InfoButton.Parent=this;
			this.m_InfoButton.Font = new Font("Courier New", 18, FontStyle.Bold);
			this.m_InfoButton.BackColor=Color.FromArgb(24, 52, 135);
			this.m_InfoButton.Click += new System.EventHandler(this.OnInfoClicked);
			this.m_InfoButton.Text = "i";

			// Notes PictureBox
			this.m_NotesPictureBox.Location = new System.Drawing.Point( ClientRectangle.Right - ClientRectangle.Height - 10, ClientRectangle.Top);
			this.m_NotesPictureBox.Size = new System.Drawing.Size(ClientRectangle.Height, ClientRectangle.Height);
			this.m_NotesPictureBox.Parent=this;
			this.m_NotesPictureBox.BackColor = Color.Transparent;
			this.m_NotesPictureBox.Click += new System.EventHandler(this.OnNotesClicked);

			// Loads the bitmap from a manifest resource found through this type's assembly and
			// scoped by its namespace; the constructor throws if that resource is missing.
			Bitmap FileBmp = new Bitmap(GetType(), "FILE.bmp");
			// The colour at pixel (1,1) is taken as the image background and made transparent, so
			// the icon shows over the gradient.
			FileBmp.MakeTransparent(FileBmp.GetPixel(1,1));
			this.m_NotesPictureBox.Image = FileBmp;

			InfoTooltip = new ToolTip();
			NotesTooltip = new ToolTip();

		}

		/// <summary>
		/// Lays out two rows: the product row at the top edge and the template row starting at half
		/// the height. Labels sit 1 px in from the left and combos start at x=110, just past the
		/// 100 px wide labels.
		/// </summary>
		protected override void OnSizeChanged( System.EventArgs e )
		{
			base.OnSizeChanged( e );

			this.m_ProductLabel.Location = new System.Drawing.Point( 1+ClientRectangle.Left, 1+ClientRectangle.Top);
			this.m_ProductLabel.Size = new System.Drawing.Size(100,20);
			this.m_ProductCombo.Location = new System.Drawing.Point(110,ClientRectangle.Top);
			this.m_ProductCombo.Size = new System.Drawing.Size(200,100);

			this.m_TemplateLabel.Location = new System.Drawing.Point( 1+ClientRectangle.Left, 1+ClientRectangle.Top+ClientRectangle.Height/2);
			this.m_TemplateLabel.Size = new System.Drawing.Size(100,20);
			this.m_TemplateCombo.Location = new System.Drawing.Point(110,ClientRectangle.Top+ClientRectangle.Height/2);
			this.m_TemplateCombo.Size = new System.Drawing.Size(150,100);

			// Place the controls along the sides of the strip
			int nCtrlWidth = 32;
			m_InfoButton.Location = new System.Drawing.Point( this.ClientRectangle.Right-65, this.ClientRectangle.Top+this.ClientRectangle.Height/4);
			m_InfoButton.Size = new System.Drawing.Size(nCtrlWidth, nCtrlWidth);

			m_NotesPictureBox.Location = new System.Drawing.Point( ClientRectangle.Right-30, ClientRectangle.Top+ClientRectangle.Height/4);
			m_NotesPictureBox.Size = new System.Drawing.Size(nCtrlWidth, nCtrlWidth);
		}

		/// <summary>
		/// Get or Set the device's recordtype (empty "" if no device chosen)
		/// </summary>
		public string RecordStatus
		{
			get { return m_szRecordStatus; }
			set 
			{ 
				m_szRecordStatus = value; 
			}
		}
		///******************************************************************
		/// OnPaint
		///******************************************************************
		protected override void OnPaint(PaintEventArgs e)
		{
			// Fills the whole client area with a horizontal gradient, from BackColor on the left
			// to white on the right.
			Rectangle r = ClientRectangle;

			LinearGradientBrush lgBrush = new LinearGradientBrush( r, this.BackColor, Color.White, LinearGradientMode.Horizontal );

			Graphics g = e.Graphics;
			g.FillRectangle(lgBrush, r);

			// DrawRectangle outlines one pixel wider and taller than the rectangle it is given, so
			// shrinking by one keeps the right and bottom edges inside the client area.
			r.Width -= 1; r.Height -= 1;
			g.DrawRectangle( Pens.Black, r );
		}

		public void OnInfoClicked(object Sender, System.EventArgs BtnEventArgs)
		{
			if(ShowNotes!=null)
				ShowNotes();
		}
		public void OnNotesClicked(object Sender, System.EventArgs BtnEventArgs)
		{
			if(ShowInfo !=null)
				ShowInfo();
		}

		public OnTemplateSelecionChanged TemplateSelectionChanged;

		public OnProductSelectionChanged ProductSelectionChanged;

		/// <summary>
		/// Passes the combo's change on with no arguments; nothing happens while
		/// TemplateSelectionChanged is null.
		/// </summary>
		void TemplateCombo_SelectionChanged(object sender, EventArgs e)
		{
			if (TemplateSelectionChanged != null)
				TemplateSelectionChanged();
		}

		/// <summary>
		/// Same forwarding for the product combo; it runs whether or not the selection change came
		/// from the user.
		/// </summary>
		void ProductCombo_SelectionChanged(object sender, EventArgs e)
		{
			if (ProductSelectionChanged != null)
				ProductSelectionChanged();
		}

		private void ProductLabel_Paint(object sender, PaintEventArgs e)
		{
			LinearGradientBrush lgb = new LinearGradientBrush(
				m_ProductLabel.ClientRectangle,
				this.BackColor, Color.White, LinearGradientMode.Horizontal );

			e.Graphics.FillRectangle( lgb, m_ProductLabel.ClientRectangle );

			StringFormat sf = new StringFormat();
			sf.LineAlignment = StringAlignment.Center;
			sf.Alignment = StringAlignment.Far;

			SolidBrush ForeBr = new SolidBrush( this.ForeColor );
			e.Graphics.DrawString( m_ProductLabel.Text, this.Font, ForeBr, m_ProductLabel.ClientRectangle, sf );
		}
		///******************************************************************
		// Special paint routine for the template name label.
		///******************************************************************
		private void TemplateLabel_Paint(object sender, PaintEventArgs e)
		{
			LinearGradientBrush lgb = new LinearGradientBrush(
				m_TemplateLabel.ClientRectangle,
				this.BackColor, Color.White, LinearGradientMode.Horizontal );

			e.Graphics.FillRectangle( lgb, m_TemplateLabel.ClientRectangle );

			StringFormat sf = new StringFormat();
			sf.LineAlignment = StringAlignment.Center;
			sf.Alignment = StringAlignment.Far;

			SolidBrush ForeBr = new SolidBrush( this.ForeColor );
			e.Graphics.DrawString( m_TemplateLabel.Text, this.Font, ForeBr, m_TemplateLabel.ClientRectangle, sf );
		}
	}		
}
