/*
 * Edits a dotted four-part address as four three-character text boxes separated by dot labels
 * inside a bordered panel. Keystrokes are filtered to digits, backspace and Enter. A full box over
 * 255 is clamped to 255; otherwise focus jumps ahead, and backspace in a box holding at most one
 * character jumps back. Text joins the boxes with dots on read, and on write parses with
 * IPAddress.Parse and spreads the bytes into the boxes, falling back to zeros. Resizing the
 * control widens the panel, whose own resize re-lays out boxes and dots proportionally.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;


namespace RenreVex.Windows.Forms
{
	/// <summary>
	/// BelveVik is used to get IP Address from User
	/// IPAddress validates only last 3 octects. 
	/// So BelveVik validate all 4 octects.
	/// 
	/// Properties:
	/// 
	/// Text : stores the complete IP Address.
	/// 
	/// Events:
	/// 
	/// EnterKeyPressed
	/// 
	/// This event fires when user press Enter key in the last part
	/// of the IP Address and passes the control as parameter to this event.
	/// </summary>
	public class BelveVik : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel panel1;
		
		/// <summary>
		/// Handlers receive the control itself, not the text box where Enter was pressed.
		/// </summary>
		public delegate void OnEnterKeyPressed(object sender);	
		
		private System.Windows.Forms.TextBox Text4;
		private System.Windows.Forms.Label Dot3;
		private System.Windows.Forms.TextBox Text3;
		private System.Windows.Forms.Label Dot2;
		private System.Windows.Forms.TextBox Text2;
		private System.Windows.Forms.Label Dot1;
		private System.Windows.Forms.TextBox Text1;
		/// <summary>
		/// Holds the last parsed address; a null Text assignment reuses it, and if nothing was
		/// parsed yet the setter throws on it and its catch leaves every box at "0".
		/// </summary>
		private System.Net.IPAddress m_IPAddress;
			
		public event OnEnterKeyPressed EnterKeyPressed;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Cleared just before clamping to "255" so the TextChanged raised by that assignment skips
		/// the focus jump, then reset to true by that nested call; typing "300" thus leaves focus
		/// in the same box.
		/// </summary>
		bool m_bMoveNext = true;

		public BelveVik()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// All four boxes share the same handlers, which tell the boxes apart by sender.
			Text1.TextChanged +=new EventHandler(OnTextChanged);
			Text1.KeyPress +=new KeyPressEventHandler(OnKeyPress);
			Text1.GotFocus +=new EventHandler(Text_GotFocus);
			Text1.LostFocus +=new EventHandler(Text_LostFocus);


			Text2.TextChanged +=new EventHandler(OnTextChanged);
			Text2.KeyPress +=new KeyPressEventHandler(OnKeyPress);
			Text2.GotFocus +=new EventHandler(Text_GotFocus);
			Text2.LostFocus +=new EventHandler(Text_LostFocus);

			Text3.TextChanged +=new EventHandler(OnTextChanged);
			Text3.KeyPress +=new KeyPressEventHandler(OnKeyPress);
			Text3.GotFocus +=new EventHandler(Text_GotFocus);
			Text3.LostFocus +=new EventHandler(Text_LostFocus);

			Text4.TextChanged +=new EventHandler(OnTextChanged);
			Text4.KeyPress +=new KeyPressEventHandler(OnKeyPress);
			Text4.GotFocus +=new EventHandler(Text_GotFocus);
			Text4.LostFocus +=new EventHandler(Text_LostFocus);

			Text1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			Text2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			Text3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			Text4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;

			this.SizeChanged += new EventHandler(BelveVik_SizeChanged);

			panel1.SizeChanged += new EventHandler(panel1_SizeChanged);

			Text1.Text = "0";
			Text2.Text = "0";
			Text3.Text = "0";
			Text4.Text = "0";
			// Lays out the boxes once at construction.
			panel1_SizeChanged(null, new System.EventArgs());
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.Text2 = new System.Windows.Forms.TextBox();
			this.Text3 = new System.Windows.Forms.TextBox();
			this.Dot2 = new System.Windows.Forms.Label();
			this.Dot1 = new System.Windows.Forms.Label();
			this.Text4 = new System.Windows.Forms.TextBox();
			this.Text1 = new System.Windows.Forms.TextBox();
			this.Dot3 = new System.Windows.Forms.Label();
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
			this.panel1.Controls.Add(this.Text4);
			this.panel1.Controls.Add(this.Text1);
			this.panel1.Controls.Add(this.Dot3);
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
			this.Text2.MaxLength = 3;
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
			this.Text3.MaxLength = 3;
			this.Text3.Name = "Text3";
			this.Text3.Size = new System.Drawing.Size(32, 15);
			this.Text3.TabIndex = 18;
			this.Text3.Text = "";
			// 
			// Dot2
			// 
			this.Dot2.BackColor = System.Drawing.SystemColors.Window;
			this.Dot2.Font = new System.Drawing.Font("Microsoft Sans Serif", 16.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Dot2.Location = new System.Drawing.Point(80, 8);
			this.Dot2.Name = "Dot2";
			this.Dot2.Size = new System.Drawing.Size(8, 16);
			this.Dot2.TabIndex = 17;
			this.Dot2.Text = ".";
			this.Dot2.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// Dot1
			// 
			this.Dot1.BackColor = System.Drawing.SystemColors.Window;
			this.Dot1.Font = new System.Drawing.Font("Microsoft Sans Serif", 16.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Dot1.Location = new System.Drawing.Point(30, 8);
			this.Dot1.Name = "Dot1";
			this.Dot1.Size = new System.Drawing.Size(8, 16);
			this.Dot1.TabIndex = 15;
			this.Dot1.Text = ".";
			this.Dot1.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// Text4
			// 
			this.Text4.BackColor = System.Drawing.SystemColors.Window;
			this.Text4.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.Text4.Location = new System.Drawing.Point(152, 4);
			this.Text4.MaxLength = 3;
			this.Text4.Name = "Text4";
			this.Text4.Size = new System.Drawing.Size(32, 15);
			this.Text4.TabIndex = 20;
			this.Text4.Text = "";
			// 
			// Text1
			// 
			this.Text1.BackColor = System.Drawing.SystemColors.Window;
			this.Text1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.Text1.Location = new System.Drawing.Point(2, 4);
			this.Text1.MaxLength = 3;
			this.Text1.Name = "Text1";
			this.Text1.Size = new System.Drawing.Size(25, 15);
			this.Text1.TabIndex = 14;
			this.Text1.Text = "";
			// 
			// Dot3
			// 
			this.Dot3.BackColor = System.Drawing.SystemColors.Window;
			this.Dot3.Font = new System.Drawing.Font("Microsoft Sans Serif", 16.2F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Dot3.Location = new System.Drawing.Point(136, 8);
			this.Dot3.Name = "Dot3";
			this.Dot3.Size = new System.Drawing.Size(8, 16);
			this.Dot3.TabIndex = 19;
			this.Dot3.Text = ".";
			this.Dot3.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// BelveVik
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.panel1);
			this.Name = "BelveVik";
			this.Size = new System.Drawing.Size(200, 32);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		void OnTextChanged(object sender, EventArgs e)
		{
			TextBox t = (TextBox)sender;
			Console.WriteLine(t.Text);
			if(t.Text.Length == 3)
			{
				// Typed keys are limited to digits and MaxLength is 3; pasted text that is not a
				// number is left as it is without converting.
				int i;
				if(!int.TryParse(t.Text, out i))
				{
					return;
				}
				if(i > 255)
				{
					m_bMoveNext = false;
					t.Text = "255";
					return;
				}

				// The Focused check keeps programmatic writes, such as the Text setter putting
				// "192" into a box, from moving focus.
				if(m_bMoveNext && t != Text4 && t.Focused)
				{
					// Tab order inside the panel is Text1 to Text4 (TabIndex 14, 16, 18, 20); the
					// dot labels in between are not selectable and are skipped.
					panel1.SelectNextControl(t, true, true, true, true);
				}
				else
				{
					m_bMoveNext = true;
				}
			}
		}

		void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			TextBox t = (TextBox)sender;
			if(e.KeyChar == '\r')
			{
				// With no subscriber, Enter does nothing here, not even moving to the next box.
				if(EnterKeyPressed != null)
				{
					if(t == Text4)
					{
						EnterKeyPressed(this);
					}
					else
					{
						//move the cursor to next region
						panel1.SelectNextControl(t, true, true, true, true);
					}
				}
			}
			else if( (e.KeyChar >= '0' && e.KeyChar<= '9') || 
						(e.KeyChar == 8))
			{
			}
			else
			{
				// Marking the key handled drops the character, so only digits, backspace (8) and
				// Enter reach the box.
				e.Handled = true;
			}
			if(e.KeyChar == 8 && t.Text.Length <= 1)
			{
				// Text1 has no box before it, so backspace there never moves focus.
				if(t != Text1)
				{
					panel1.SelectNextControl(t, false, true, true, true);
				}
			}
		}

		void Text_GotFocus(object sender, EventArgs e)
		{
			TextBox t = (TextBox)sender;
			if(t.Text.Length > 0)
			{
				// Selecting the whole value lets the next digit replace it instead of being
				// appended.
				t.SelectAll();
			}

			return;
		}

		void Text_LostFocus(object sender, EventArgs e)
		{
			TextBox t = (TextBox)sender;
			if(t.Text.Length == 0)
			{
				// Refilling an emptied box keeps the Text getter from producing an empty part once
				// focus has left.
				t.Text = "0";
			}

			return;
		}

		private void panel1_Paint_1(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}

		/// <summary>
		/// Strips every space: after a removal i is decremented so the shifted character at the
		/// same index is checked, e.g. "1  2" loses the space at 1 twice and becomes "12". On any
		/// exception the unmodified input is returned.
		/// </summary>
		private string RemoveSpace(string sValue)
		{
			string sTemp = sValue;
			try
			{
				for(int i = 0; i < sValue.Length; i++)
				{
					if(sValue[i] == ' ')
					{
						sValue = sValue.Remove(i, 1);
						i--;
					}
				}
			}
			catch(Exception e1)
			{
				Console.WriteLine("BelveVik RemoveSpace" + e1.Message);
				return sTemp;
			}

			return sValue;
		}

		/// <summary>
		/// You use this property to get or set the IP Address.
		/// </summary>
		public string Text
		{	
			// No validation: boxes "10", "0", "", "7" read as "10.0..7".
			get 
			{
				string sFormat;
				string sReturn;
				
				sFormat = "{0}.{1}.{2}.{3}";
				
				sReturn = String.Format(sFormat,Text1.Text, Text2.Text, Text3.Text, Text4.Text);

				return sReturn;
			}
			set
			{
				// Set IP Address.
				try
				{
					//Initialize all parts of IP Address.
					Text1.Text = "0";
					Text2.Text = "0";
					Text3.Text = "0";
					Text4.Text = "0";


					if(value != null)
					{
						string sValue1 = value;
						sValue1 = RemoveSpace(sValue1);
						// Malformed input throws here, and the catch resets all boxes to "0".
						m_IPAddress = IPAddress.Parse(sValue1);
					}
						
			
					//make a byte array out of IP Address.

					byte[] bytes = m_IPAddress.GetAddressBytes();
			
					// An IPv6 address yields 16 bytes; only the first four are placed and the rest
					// fall to default.
					for( int i = 0; i < bytes.Length; i++)
					{
						switch(i)
						{
							case 0:
								//Set the first IP Address.
								Text1.Text = bytes[0].ToString();
								break;
							case 1:
								//Set the second IP Address.
								Text2.Text = bytes[1].ToString();
								break;
							case 2:
								//Set the third IP Address.
								Text3.Text = bytes[2].ToString();
								break;
							case 3:
								// Set the forth IP Address.
								Text4.Text = bytes[3].ToString();
								break;
							default:
								break;
						}
					}
				}
				catch(Exception ex)
				{
					Console.WriteLine(" BelveVik public new string Text " + ex.Message);
					//Initialize all parts of IP Address.
					Text1.Text = "0";
					Text2.Text = "0";
					Text3.Text = "0";
					Text4.Text = "0";
				}
			}
		}

		private void BelveVik_SizeChanged(object sender, EventArgs e)
		{
			//Keep the width of panel1 equal to base.Width.
			int temp = base.Width;

			panel1.Width = temp;
		}

		/// <summary>
		/// Each box gets 20% and each dot 6% of the panel width, truncated, 98% in all. At width
		/// 200: boxes 40, dots 12, so Text1 starts at 2, Dot1 42, Text2 54, Dot2 94, Text3 106,
		/// Dot3 146, Text4 158, ending at 198.
		/// </summary>
		private void panel1_SizeChanged(object sender, EventArgs e)
		{
			int iWidth = base.Width;

			panel1.Width = iWidth;

			// Reads the width back so the layout uses the value the panel actually took.
			iWidth = panel1.Width;

			// Text box width
			double dTextBoxWidth = (iWidth ) * 0.2;
			double dDotWidth = (iWidth ) * 0.06;

			int iTextBoxWidth = (int)dTextBoxWidth;
			int iDotWidth = (int)dDotWidth;

			//Assing and set the width of all text boxes
			Text1.Width = iTextBoxWidth;
			Text2.Width = iTextBoxWidth;
			Text3.Width = iTextBoxWidth;
			Text4.Width = iTextBoxWidth;

			Dot1.Width = iDotWidth;
			Dot2.Width = iDotWidth;
			Dot3.Width = iDotWidth;

			//let's arrange IP Address boxes and dots
			int XAxis = panel1.Left + 2;
			int YAxis = panel1.Top + 5;

			Text1.Location = new Point(XAxis, YAxis);
			XAxis += iTextBoxWidth;
			Dot1.Location = new Point(XAxis, YAxis);
			XAxis += iDotWidth;
			Text2.Location = new Point(XAxis, YAxis);
			XAxis += iTextBoxWidth;
			Dot2.Location = new Point(XAxis, YAxis);
			XAxis += iDotWidth;
			Text3.Location = new Point(XAxis, YAxis);
			XAxis += iTextBoxWidth;
			Dot3.Location = new Point(XAxis, YAxis);
			XAxis += iDotWidth;
			Text4.Location = new Point(XAxis, YAxis);
		}
	}
}
