/*
 * A control that keeps a drop-down list of format strings, a height spinner and a preview label,
 * and reports user actions back to its host. The host fills the list through AddFormatString,
 * SetFormatString and RemoveFormatString, which all use the list's zero-based indexes. It draws
 * the preview through MemoryGraphics, and the label shows that drawing on its next paint. The host
 * learns of list picks and Customize clicks through two delegate fields that it assigns.
 */
namespace Blade
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// The host draws the preview into an off-screen bitmap the size of lblFormater, and each paint
	/// copies that bitmap onto the label.
	/// </summary>
	public class HeaderFooterView :System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.GroupBox groupBox1;
		public delegate void Customize();
		public delegate void OnSelectedIndexChanged(int nNewIndex);

		private System.Windows.Forms.Button btnCustomize;
		private System.Windows.Forms.NumericUpDown UpDownHeight;
		private System.Windows.Forms.Label lblFormater;
		private System.Windows.Forms.ComboBox cbnFormats;
		/// <summary>
		/// These are plain delegate fields, not events, so assigning one replaces any earlier
		/// handler; while null, the matching click or pick is silently dropped.
		/// </summary>
		public  HeaderFooterView.Customize	OnCustomizeClick;
		public	HeaderFooterView.OnSelectedIndexChanged  SelectedIndexChanged;

		private System.Drawing.Bitmap m_MemoryBmp;
		
	  private System.Windows.Forms.Label label2;
		private System.ComponentModel.Container components = null;
		string m_szGroupName = "";
		/// <summary>
		/// Changes only through the PrintHeight setter, so it can drift from the spinner value once
		/// the user edits the spinner.
		/// </summary>
		decimal m_fHeight = 0;
		

		public HeaderFooterView()
		{
			InitializeComponent();
			// Sized from the label's designer size of 464 by 88 before any layout;
			// lblFormater_SizeChanged replaces it when docking resizes the label.
			m_MemoryBmp = new Bitmap(lblFormater.Width, lblFormater.Height, lblFormater.CreateGraphics());
			Graphics pGraph = System.Drawing.Graphics.FromImage(m_MemoryBmp);
			pGraph.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White), lblFormater.ClientRectangle);
		}

		/// <summary>
		/// In the decimal arrays, 65536 in the last element sets a scale of 1, so {1,0,0,65536} is
		/// 0.1: the spinner starts at 0.1, steps by 0.1 and stops at 5.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnCustomize = new System.Windows.Forms.Button();
			this.UpDownHeight = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.lblFormater = new System.Windows.Forms.Label();
			this.cbnFormats = new System.Windows.Forms.ComboBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.UpDownHeight)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.Color.White;
			this.groupBox1.Controls.Add(this.btnCustomize);
			this.groupBox1.Controls.Add(this.UpDownHeight);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.lblFormater);
			this.groupBox1.Controls.Add(this.cbnFormats);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(480, 176);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "groupBox1";
			// 
			// btnCustomize
			// 
			this.btnCustomize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
			this.btnCustomize.BackColor = System.Drawing.Color.Navy;
			this.btnCustomize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCustomize.ForeColor = System.Drawing.Color.White;
			this.btnCustomize.Location = new System.Drawing.Point(368, 144);
			this.btnCustomize.Name = "btnCustomize";
			this.btnCustomize.Size = new System.Drawing.Size(96, 24);
			this.btnCustomize.TabIndex = 4;
			this.btnCustomize.Text = "Customize";
			this.btnCustomize.Click += new System.EventHandler(this.btnCustomize_Click);
			// 
			// UpDownHeight
			// 
			this.UpDownHeight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
			this.UpDownHeight.BackColor = System.Drawing.Color.White;
			this.UpDownHeight.DecimalPlaces = 1;
			this.UpDownHeight.Increment = new System.Decimal(new int[] {
																   1,
																   0,
																   0,
																   65536});
			this.UpDownHeight.Location = new System.Drawing.Point(120, 144);
			this.UpDownHeight.Maximum = new System.Decimal(new int[] {
															    5,
															    0,
															    0,
															    0});
			this.UpDownHeight.Name = "UpDownHeight";
			this.UpDownHeight.Size = new System.Drawing.Size(48, 22);
			this.UpDownHeight.TabIndex = 3;
			this.UpDownHeight.Value = new System.Decimal(new int[] {
														      1,
														      0,
														      0,
														      65536});
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
			this.label2.Location = new System.Drawing.Point(16, 144);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Height (Inches)";
			// 
			// lblFormater
			// 
			this.lblFormater.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
			this.lblFormater.BackColor = System.Drawing.Color.White;
			this.lblFormater.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblFormater.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblFormater.Location = new System.Drawing.Point(8, 48);
			this.lblFormater.Name = "lblFormater";
			this.lblFormater.Size = new System.Drawing.Size(464, 88);
			this.lblFormater.TabIndex = 1;
			this.lblFormater.SizeChanged += new System.EventHandler(this.lblFormater_SizeChanged);
			this.lblFormater.Paint += new System.Windows.Forms.PaintEventHandler(this.lblFormater_Paint);
			// 
			// cbnFormats
			// 
			this.cbnFormats.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
			this.cbnFormats.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbnFormats.Location = new System.Drawing.Point(8, 24);
			this.cbnFormats.Name = "cbnFormats";
			this.cbnFormats.Size = new System.Drawing.Size(464, 24);
			this.cbnFormats.TabIndex = 0;
			this.cbnFormats.SelectedIndexChanged += new System.EventHandler(this.cbnFormats_SelectedIndexChanged);
			// 
			// HeaderFooterView
			// 
			this.Controls.Add(this.groupBox1);
			this.Name = "HeaderFooterView";
			this.Size = new System.Drawing.Size(480, 176);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.UpDownHeight)).EndInit();
			this.ResumeLayout(false);

		}

		#region Public Members
		public string GroupName	
		{
			get
			{
				return m_szGroupName;
			}
			set
			{
				m_szGroupName = value;
				groupBox1.Text = m_szGroupName;
			}
		}

		/// <summary>
		/// The setter also moves the spinner, which throws outside 0 to 5; later edits in the
		/// spinner show only in DisplayHeight.
		/// </summary>
		public decimal PrintHeight
		{
			get
			{
				return m_fHeight;
			}
			set
			{
				m_fHeight = value;
				UpDownHeight.Value = m_fHeight;
			}
		}
		public Label	DrawLabel
		{
			get
			{
				return lblFormater;
			}
		}

		public int		TotalFormats
		{
			get
			{
				return cbnFormats.Items.Count;
			}
		}

		/// <summary>
		/// Each call returns a new Graphics that the caller must dispose; one taken before a resize
		/// still draws on the discarded bitmap.
		/// </summary>
		public Graphics	MemoryGraphics
		{
			get
			{
				return System.Drawing.Graphics.FromImage(m_MemoryBmp);
			}
		}

		public decimal	DisplayHeight
		{
			get
			{
				return	UpDownHeight.Value;
			}
			set
			{
				UpDownHeight.Value = value;
			}
		}


		#endregion

		#region Protected Members
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Event Handlers
		private void btnCustomize_Click(object sender, System.EventArgs e)
		{
			if( OnCustomizeClick != null )
			{
				OnCustomizeClick();
			}
		}

		private void lblFormater_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if( m_MemoryBmp == null )
			{
				return;
			}

			// Drawn at the origin at the bitmap's own size, which matches the label after every
			// successful resize.
			e.Graphics.DrawImage(m_MemoryBmp, 0, 0);
		}
		private void cbnFormats_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( SelectedIndexChanged != null )
			{
				// Passes the raw SelectedIndex, which is -1 when the list has no selection, so
				// handlers should allow for it.
				SelectedIndexChanged(cbnFormats.SelectedIndex);
			}
		}

		#endregion
		public int AddFormatString(string szFormat)
		{
			// The returned position is the index that SetFormatString, RemoveFormatString and
			// SelectFormatString expect.
			return( cbnFormats.Items.Add(szFormat));		
		}

		/// <summary>
		/// Indexes at or past the end are ignored; negative ones are not checked here.
		/// </summary>
		public void RemoveFormatString(int nPos)
		{
			if( nPos >= cbnFormats.Items.Count)
			{
				return;
			}
			cbnFormats.Items.RemoveAt(nPos);
		}

		public void SetFormatString(int index, string szFormat)
		{
			// As in RemoveFormatString, a negative index passes this check.
			if( index >= cbnFormats.Items.Count)
			{
				return;
			}

			cbnFormats.Items[index] = szFormat;
		}

		/// <summary>
		/// Choosing a different entry raises SelectedIndexChanged, so the host is notified of its
		/// own call.
		/// </summary>
		public void SelectFormatString(int nSelectIndex)
		{
			cbnFormats.SelectedIndex = nSelectIndex;
		}

		/// <summary>
		/// A resize replaces the bitmap with a blank white one, so the host must redraw the preview
		/// afterwards.
		/// </summary>
		private void lblFormater_SizeChanged(object sender, System.EventArgs e)
		{
			// A label shrunk to zero width or height keeps the old bitmap, because a Bitmap cannot
			// be created with a zero dimension.
			if( lblFormater.Width <= 0 || lblFormater.Height <= 0 )
			{
				return;
			}
			if( m_MemoryBmp != null )
			{
				m_MemoryBmp.Dispose();
			}
			m_MemoryBmp = new Bitmap(lblFormater.Width, lblFormater.Height, lblFormater.CreateGraphics());
			Graphics pGraph = System.Drawing.Graphics.FromImage(m_MemoryBmp);
			pGraph.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White), lblFormater.ClientRectangle);
		}
	}
}
