/*
 * Edits a three-part dotted value held in single-digit boxes inside a bordered panel that
 * stretches to the control's width. Key filtering lets only digits and backspace into a box. A
 * filled box passes focus forward, emptying a box by backspace passes it back, and Enter advances
 * or, in the last box, raises EnterKeyPressed. The Text property joins or splits the parts, and
 * while the middle box is disabled its value is derived from the first box whenever the first
 * loses focus.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace RenreVex.Windows.Forms
{
	/// <summary>
	/// Three single-digit boxes separated by dots; Text reads and writes them as "a.b.c".
	/// </summary>
	public class BladeDiscreteEditCtrl : System.Windows.Forms.UserControl
	{
		public delegate void OnEnterKeyPressed(object sender);
		/// <summary>
		/// Raised only by Enter in Text3; having any subscriber is also what makes Enter advance
		/// from the first two boxes.
		/// </summary>
		public event OnEnterKeyPressed EnterKeyPressed;

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox Text3;
		private System.Windows.Forms.Label Dot2;
		private System.Windows.Forms.TextBox Text2;
		private System.Windows.Forms.Label Dot1;
		private System.Windows.Forms.TextBox Text1;

		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public BladeDiscreteEditCtrl()
		{
			InitializeComponent();

			// Handlers are attached after InitializeComponent because the boxes are created there;
			// all three boxes share the same handlers and are told apart by sender.
			Text1.TextChanged += new EventHandler(OnTextChanged);
			Text1.KeyPress += new KeyPressEventHandler(OnKeyPress);
			Text1.GotFocus += new EventHandler(Text_GotFocus);
			Text1.LostFocus += new EventHandler(Text_LostFocus);

			Text2.TextChanged += new EventHandler(OnTextChanged);
			Text2.KeyPress += new KeyPressEventHandler(OnKeyPress);
			Text2.GotFocus += new EventHandler(Text_GotFocus);
			Text2.LostFocus += new EventHandler(Text_LostFocus);

			Text3.TextChanged += new EventHandler(OnTextChanged);
			Text3.KeyPress += new KeyPressEventHandler(OnKeyPress);
			Text3.GotFocus += new EventHandler(Text_GotFocus);
			Text3.LostFocus += new EventHandler(Text_LostFocus);

			Text1.TextAlign = HorizontalAlignment.Center;
			Text2.TextAlign = HorizontalAlignment.Center;
			Text3.TextAlign = HorizontalAlignment.Center;

			SizeChanged += new EventHandler(BladeDiscreteEditCtrl_SizeChanged);

			panel1.SizeChanged += new EventHandler(panel1_SizeChanged);

			// These assignments fire OnTextChanged, but no box is focused yet, so focus does not
			// move.
			Text1.Text = "0";
			Text2.Text = "0";
			Text3.Text = "0";
		}

		/// <summary>
		/// Gates the forward focus move in OnTextChanged.
		/// </summary>
		private bool m_bMoveNext = true;

		#region 必需的辅助变量

		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#endregion

		#region 代码

		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.Text2 = new System.Windows.Forms.TextBox();
			this.Text3 = new System.Windows.Forms.TextBox();
			this.Dot2 = new System.Windows.Forms.Label();
			this.Dot1 = new System.Windows.Forms.Label();
			this.Text1 = new System.Windows.Forms.TextBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Window;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.Text2);
			this.panel1.Controls.Add(this.Text3);
			this.panel1.Controls.Add(this.Dot2);
			this.panel1.Controls.Add(this.Dot1);
			this.panel1.Controls.Add(this.Text1);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(416, 32);
			this.panel1.TabIndex = 0;
			this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint_1);
			// 
			// Text2
			// 
			this.Text2.BackColor = System.Drawing.SystemColors.Window;
			this.Text2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.Text2.Location = new System.Drawing.Point(40, 4);
			this.Text2.MaxLength = 1;
			this.Text2.Name = "Text2";
			this.Text2.Size = new System.Drawing.Size(32, 15);
			this.Text2.TabIndex = 16;
			this.Text2.Text = "";
			// 
			// Text3
			// 
			this.Text3.BackColor = System.Drawing.SystemColors.Window;
			this.Text3.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.Text3.Location = new System.Drawing.Point(96, 4);
			this.Text3.MaxLength = 1;
			this.Text3.Name = "Text3";
			this.Text3.Size = new System.Drawing.Size(32, 15);
			this.Text3.TabIndex = 18;
			this.Text3.Text = "";
			// 
			// Dot2
			// 
			this.Dot2.BackColor = System.Drawing.SystemColors.Window;
			this.Dot2.Font = new System.Drawing.Font("Microsoft Sans Serif", 16.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.Dot2.Location = new System.Drawing.Point(80, 8);
			this.Dot2.Name = "Dot2";
			this.Dot2.Size = new System.Drawing.Size(8, 16);
			this.Dot2.TabIndex = 17;
			this.Dot2.Text = ".";
			this.Dot2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Dot1
			// 
			this.Dot1.BackColor = System.Drawing.SystemColors.Window;
			this.Dot1.Font = new System.Drawing.Font("Microsoft Sans Serif", 16.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
			this.Dot1.Location = new System.Drawing.Point(30, 8);
			this.Dot1.Name = "Dot1";
			this.Dot1.Size = new System.Drawing.Size(8, 16);
			this.Dot1.TabIndex = 15;
			this.Dot1.Text = ".";
			this.Dot1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Text1
			// 
			this.Text1.BackColor = System.Drawing.SystemColors.Window;
			this.Text1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.Text1.Location = new System.Drawing.Point(2, 4);
			this.Text1.MaxLength = 1;
			this.Text1.Name = "Text1";
			this.Text1.Size = new System.Drawing.Size(25, 15);
			this.Text1.TabIndex = 14;
			this.Text1.Text = "";
			// 
			// BladeDiscreteEditCtrl
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.panel1);
			this.Name = "BladeDiscreteEditCtrl";
			this.Size = new System.Drawing.Size(200, 32);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private void OnTextChanged(object sender, System.EventArgs e)
		{
			TextBox ctrl = (TextBox)sender;
			Console.WriteLine(ctrl.Text);

			if( ctrl.Text.Length == 1)
			{
				// The Focused test keeps digits written in code, such as by the Text setter, from
				// moving focus. The tab order goes by TabIndex 14, 16, 18 (Text1, Text2, Text3);
				// the dot labels cannot take focus and are skipped.
				if(m_bMoveNext == true && ctrl != this.Text3 && ctrl.Focused)
				{
					// Wrap is on, so Text3 is excluded; otherwise its last digit would send focus
					// back to Text1.
					panel1.SelectNextControl(ctrl, true, true, true, true);
				}
				else
				{
					m_bMoveNext = true;
				}
			}
		}

		private void panel1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}

		private void Text1_TextChanged_1(object sender, System.EventArgs e)
		{
		}

		private void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			TextBox ctrl = (TextBox)sender;
			if( e.KeyChar == '\r' )
			{
				// Enter does nothing, not even advance, unless someone subscribes to
				// EnterKeyPressed.
				if(EnterKeyPressed != null)
				{
					if(ctrl == Text3)
					{
						EnterKeyPressed(this);
					}
					else
					{
						// Text3 is handled above, so this moves Text1 to Text2 or Text2 to Text3;
						// a disabled Text2 is skipped.
						panel1.SelectNextControl(ctrl, true, true, true, true);
					}
				}
				return;
			}
			else if( e.KeyChar < '0' || e.KeyChar > '9')
			{
				// Backspace (0x08) must pass through so it still deletes; every other non-digit is
				// swallowed.
				if( e.KeyChar != 0X08)
				{
					// Handled stops the character from reaching the box; digits stay unhandled,
					// and MaxLength 1 then caps what typing can add.
					e.Handled = true;
				}
			}

			// Backspace 0X08
			if( e.KeyChar == 0X08 && ctrl.Text.Length <= 1 && ctrl != Text1 )
			{
				// The length is checked before the backspace is applied, so one left character
				// means this box is being emptied.
				panel1.SelectNextControl(ctrl, false, true, true, true);
			}
		}

		private void Text_GotFocus(object sender, System.EventArgs e)
		{
			TextBox ctrl = (TextBox)sender;
			if(ctrl.Text.Length > 0)
			{
				// Selecting the digit lets the next keystroke replace it; MaxLength 1 would
				// otherwise block typing.
				ctrl.SelectAll();
			}
		}

		private void Text_LostFocus(object sender, System.EventArgs e)
		{
			TextBox ctrl = (TextBox)sender;
			if( ctrl.Text.Length == 0 )
			{
				// An empty part becomes "0" so Text never returns an empty segment.
				ctrl.Text = "0";
			}

			// While the middle box is locked, it follows Text1: 0 gives "1", anything else gives
			// "0". Non-numeric text leaves it unchanged.
			if( ctrl == Text1 && EnableSlot == false)
			{
				try
				{
				int i = Convert.ToInt32(Text1.Text);

					if( i == 0)
					{
						DefaultSlot = "1";
					}
					else
						DefaultSlot = "0";
				}
				catch(Exception)
				{
				}
			}
		}

		private void panel1_Paint_1(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		
		}

		public string Text
		{
			get
			{
				// An empty box gives an empty segment, for example "1..3" while a blanked Text2
				// still has focus.
				return string.Format("{0}.{1}.{2}", Text1.Text, Text2.Text, Text3.Text);
			}

			set
			{
				// Defaults are set first so parts missing from value stay "0".
				Text1.Text ="0";
                // The middle box is reset only when it is blank, so a locked default survives.
                if(DefaultSlot.Trim().Length<=0)
                {
				    Text2.Text = "0";
                }
				Text3.Text = "0";

				string text = value;
				for(int i = 0; i < 3; i++)
				{
					switch(i)
					{
						case 0:
							int nIndex1 = text.IndexOf(".");
							// Parts fill left to right until a dot is missing. "2.1" sets Text1 to
							// 2 and leaves Text3 at "0". A null value throws here.
							if(nIndex1 == -1)
								return;

							Text1.Text = text.Substring(0, nIndex1);
							text = text.Substring(nIndex1 + 1);
							break;
						case 1:
							int nIndex2 = text.IndexOf(".");
							if(nIndex2 == -1)
								return;

							// Writes Text2 even while it is disabled, replacing a locked default.
							Text2.Text = text.Substring(0, nIndex2);
							text = text.Substring(nIndex2 + 1);
							break;
						case 2:
							Text3.Text = text;
							break;
					}
				}
			}
		}

		private void BladeDiscreteEditCtrl_SizeChanged(object sender, System.EventArgs e)
		{
			int width = this.Width;
			// Stretching the panel raises panel1_SizeChanged, which lays out the boxes.
			panel1.Width = width;
		}

		private void panel1_SizeChanged(object sender, System.EventArgs e)
		{
			int width = this.Width;
			// Repeats the stretch so a panel resized on its own still matches the control;
			// assigning an unchanged width raises no further SizeChanged.
			panel1.Width = width;

			width = panel1.Width;

			// Widths are 28% per box and 6% per dot, 96% in all. At 200 px each box is 56 and each
			// dot 12, and Text3 spans 138 to 194.
			int nTextWidth = (int)((width) * 0.28);
			int nDotWidth = (int)((width) * 0.06);

			Text1.Width = nTextWidth;
			Text2.Width = nTextWidth;
			Text3.Width = nTextWidth;
			Dot1.Width = nDotWidth;
			Dot2.Width = nDotWidth;

			int nLeft = panel1.Left + 2;
			int nTop = panel1.Top + 5;

			Text1.Location = new System.Drawing.Point(nLeft, nTop);
			nLeft += nTextWidth;
			Dot1.Location = new System.Drawing.Point(nLeft, nTop);
			nLeft += nDotWidth;
			Text2.Location = new System.Drawing.Point(nLeft, nTop);
			nLeft += nTextWidth;
			Dot2.Location = new System.Drawing.Point(nLeft, nTop);
			nLeft += nDotWidth;
			Text3.Location = new System.Drawing.Point(nLeft, nTop);
			nLeft += nTextWidth;
		}

		public bool EnableSlot
		{
			get
			{
				// Only the middle box can be disabled; Text_LostFocus reads this to decide whether
				// to derive Text2 from Text1.
				return Text2.Enabled;
			}

			set
			{
				Text2.Enabled = value;
			}
		}

		public string DefaultSlot
		{
			get
			{
				// Reads and writes Text2 directly with no digit check; the Text setter uses it to
				// decide whether to reset the middle box.
				return Text2.Text;
			}

			set
			{
				Text2.Text = value;
			}
		}
	}
}
