using System;
using System.Windows.Forms;
using System.Drawing;

namespace Blade
{
	using AxBLADEWEIGHTDISPLAYLib;

	/// <summary>
	/// Summary description for BladeWeightDisplayCtrl.
	/// </summary>
	public class BladeWeightDisplayCtrl: AxBladeWeightDisplay
	{
		/// <summary>
		/// Set by AddToPanel; it is the panel both this control and its label buddy are added to.
		/// </summary>
		private Panel m_ParentPanel;
		private string m_sControlId;
		private ControlEventArgs m_GotFocusArgs;
		private ControlEventArgs m_LostFocusArgs;
		private Label m_LabelBuddy = null;
		/// <summary>
		/// Stays -1 until the owner assigns a position; it is copied into the focus event args.
		/// </summary>
		private int m_nArrayIndex = -1;

		public delegate void ControlEvent(object sender, ControlEventArgs btnEventArgs);
		
		public event ControlEvent OnControlEvent;
		public delegate void WeightTimeOutEvent(object sender);
		public event WeightTimeOutEvent OnWeightTimeOutEvent;

		private System.Threading.Timer	m_WgtTimer;
		private bool m_bWgtTimerEnabled = false;
		private BladeForm m_BladeForm;
		private bool m_bRefreshAllValues = true;

		/// <summary>
		/// Last decoded unit code; the unit text is rewritten only when the code changes or on the
		/// first frame.
		/// </summary>
		private byte prevcUnit = 0;

		// added for Percent and location properties
		private int m_nPercentLabelX = 0;
		private int m_nPercentX = 0;
		private int m_nPercentWidth = 0;
	
		private string m_sAction;
		private string m_sCondition;



		/// <summary>
		/// The weight timer starts armed for 10 seconds as a one-shot (period 0), so a control that
		/// never gets a frame still times out once.
		/// </summary>
		public BladeWeightDisplayCtrl() : base()
		{
			m_sControlId = "";	
			
			System.Threading.TimerCallback timerDelegate = new System.Threading.TimerCallback(WgtTimerOnTick);
			// This callback runs on a thread-pool thread, not the UI thread.
			m_WgtTimer = new System.Threading.Timer(timerDelegate, null, 10000, 0);
		}

		public Label LabelBuddy
		{
			get { return m_LabelBuddy; }

			set { m_LabelBuddy = value; }
		}

		/// <summary>
		/// The label buddy is added before the control, so it goes into the panel's Controls
		/// collection first.
		/// </summary>
		public void AddToPanel(Panel parentPanel)
		{
			m_ParentPanel = parentPanel;

			if (m_LabelBuddy != null)
			{
				m_ParentPanel.Controls.Add(m_LabelBuddy);
			}

			m_ParentPanel.Controls.Add(this);	
		}

		public string ControlId 
		{ 
			get { return m_sControlId; }
			set	{ m_sControlId = value;}
		}

		public ControlEventArgs GotFocusArgs 
		{ 
			get 
			{
				// The shared args object is refreshed on every read, so callers always get the
				// current id, text and index, and earlier holders of the same object see them
				// change too.
				if (m_GotFocusArgs != null)
				{				
					m_GotFocusArgs.ControlId = ControlId;
					// Text always reads as an empty string here, so Value is always empty.
					m_GotFocusArgs.Value = this.Text;
					m_GotFocusArgs.ArrayIndex = ArrayIndex;
				}

				return m_GotFocusArgs;
			}

			set	{ m_GotFocusArgs = value;}
		}

		public ControlEventArgs LostFocusArgs 
		{ 
			get 
			{

				if (m_LostFocusArgs != null)
				{				
					m_LostFocusArgs.ControlId = ControlId;
					m_LostFocusArgs.Value = this.Text;
					m_LostFocusArgs.ArrayIndex = ArrayIndex;
				}

				return m_LostFocusArgs;
			}

			set	{ m_LostFocusArgs = value;}
		}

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

		public void SetParentForm(BladeForm bladeForm)
		{
			m_BladeForm = bladeForm;
		}

		public void InitKeys()
		{
			this.OnKeyPress += new _DBladeWeightDisplayEvents_OnKeyPressEventHandler(this.WgtDisplay_OnKeyPress);
		}

		private void WgtDisplay_OnKeyPress(object sender, _DBladeWeightDisplayEvents_OnKeyPressEvent e) 
		{
			// The key index is mapped to a one-letter command sent to the device without framing;
			// any other index sends nothing.
			if (e.index == 0)	//TARE
			{
				m_BladeForm.SendDataToDevWithoutFrame("T");
			}
			else if (e.index == 1)	//CRAZE
			{
				m_BladeForm.SendDataToDevWithoutFrame("C");
			}
			else if (e.index == 2)	//ZERO
			{
				m_BladeForm.SendDataToDevWithoutFrame("Z");
			}
		}

		/// <summary>
		/// The status message is shown only when the timer goes from stopped to running, not on
		/// every frame that rearms it.
		/// </summary>
		private void StartWgtTimer(int time)
		{
			if (m_bWgtTimerEnabled == false)
			{
				m_BladeForm.DisplayFormStatusMessage(33);
			}
			// A period of 0 keeps it one-shot; each valid frame pushes the deadline out again.
			m_WgtTimer.Change(time, 0);
			m_bWgtTimerEnabled = true;
		}

		private void StopWgtTimer()
		{
			// -1 for both due time and period stops the timer without disposing it.
			m_WgtTimer.Change(-1, -1);
			m_bWgtTimerEnabled = false;
		}

		private void WgtTimerOnTick(object state)
		{
			// The timer fires on a thread-pool thread; the control is used on its own thread.
			if (InvokeRequired)
			{
				BeginInvoke(new System.Threading.TimerCallback(WgtTimerOnTick), new object[] { state });
				return;
			}
			// The timer is stopped first, so the status message shows again when the next valid
			// frame restarts it.
			StopWgtTimer();

			// The timeout is reported only while the control is visible, and it raises the event
			// before marking the weight invalid.
			if (Visible == true)
			{
				if (OnWeightTimeOutEvent != null)
				{
					OnWeightTimeOutEvent(this);
				}
				// 0 - Normal
				// 1 - Overload
				// 2 - Underload
				this.SetInvalidWeight(0);
			}
		}
		

		//Disabling interactive control, don't need this for 
		public new string Text
		{
			get 
			{
				return "";	
			}
			// Setting Text feeds one raw device frame into the display; the getter always returns
			// an empty string.
			set 
			{
				try
				{
					byte cDec = 0;

					byte[] bData = AppGlobals.InSiteEncoding.GetBytes(value);

					//First any message that comes from the device which is non standard will be ignored
					//We are expecting at least 16 bytes and the byte at index 15 must be 0
					if (bData.Length < 16 || bData[15] != 0)
					{
						// Frames that are too short or lack a 0 at index 15 are dropped without
						// touching the timer or the display.
						return;
					}
					
					System.Console.WriteLine(AppGlobals.InSiteEncoding.GetString(bData));

					//Enable the weight timeout timer - every time a valid weight comes in
					StartWgtTimer(10000);

					
					//	cDataFlg Status:
					//	Bit 0 is used to indicate that weight is shut of.
					//	Bit 1 is used to indicate the sign of the weight (1=Negative, 0=Positive)
					//	Bit 2 is used to indicate that weight is valid
					//	Bit 3 is set while the weighing platform is in motion, clear when it is stable
					//	Bit 4 is used to indicate that the weight is shown in kg. If bit is 0, weight is in Ib
					//	Bit 5 reserved for another type of unit
					//	Bit 6 reserved for another type of unit
					//	Bit 7 is just a filler so that the last filler isn?t 2.
					

					// Sign and Weight Validness
					bool bSign = ((bData[1] & 0x02) == 0x02);
					// Bit 2 with bit 1 set means invalid; bit 2 with bit 1 clear means overload.
					bool bInValid = ((bData[1] & 0x04) == 0x04) && ((bData[1] & 0x02) == 0x02);
					bool bOverLoad = ((bData[1] & 0x04) == 0x04) && ((bData[1] & 0x02) != 0x02);

					// Get the current display unit
					byte cUnit = (byte)(bData[2] & 0x07);

					// The unit is rewritten on the first frame and whenever the 3-bit unit code
					// changes, which avoids updating it on every frame.
					if (m_bRefreshAllValues == true || prevcUnit != cUnit)
					{
						string sUnit = "";
		
						// Get the scale factor dependent on the shown weight 
						switch(cUnit)
						{
							//	UNIT_TYPE values:
							//	0 - kg(02h) /lb(02h)		cDataFlg, Bit 4 is used to indicate that the weight is shown in kg. If bit is 0, weight is in lb
							//	1 - g(03h)
							//	2 - t(04h)
							//	3 - oz(05h)
							//	4 - ozt(06h)
							//	5 - dwt(07h)
							//	6 - ton(08h)
							//	7 - dir? (08h)  
							case 0:
								// Only unit code 0 looks at bit 4 of byte 1 to choose between kg
								// and lb.
								if ((bData[1] & 0x10) == 0x10)
								{
									sUnit = "kg ";
								}
								else
								{
									sUnit = "lb ";
								}
								break;
							case 1:
								// Every unit string is padded to three characters so the unit
								// field keeps a fixed width.
								sUnit = "g  ";
								break;
							case 2:
								sUnit = "t  ";
								break;
							case 3:
								sUnit = "oz ";
								break;
							case 4:
								sUnit = "ozt";
								break;
							case 5:
								sUnit = "dwt";
								break;
							case 6:
								sUnit = "ton";
								break;
							case 7:
								sUnit = "   ";
								break;
						}

						this.Unit = sUnit;
						m_bRefreshAllValues = false;
						prevcUnit = cUnit;
					}

					if (bOverLoad == true)
					{
						// 0 - Normal
						// 1 - Overload
						// 2 - Underload
						this.SetInvalidWeight(1);
					}
					else if (bInValid == true)
					{
						// 0 - Normal
						// 1 - Overload
						// 2 - Underload
						this.SetInvalidWeight(2);
					}
					else
					{
						// i indexes the net digits, which may begin with a sign; j indexes the
						// tare digits.
						int i = 0, j = 0;

						// 11 bytes hold an optional sign, 6 digits and a terminating 0.
						byte[] temp = new byte[11];
						byte[] temp1 = new byte[11];

						// start index of digit byte addresses
						int StartIndex = 3;
						// Net digits come from bytes 3 to 8 and tare digits from bytes 9 to 14, so
						// byte 15 is the terminator checked above.
						int sharePos = 9;

						//We have actual weight, so set the format string accordingly 
						if (bSign)
						{
							temp[i] = (byte)'-'; //0x2d;
							i++;
						}
		    
						for(j = 0; j < 6; j++)
						{
							// Get shown weight
							temp[i] = bData[StartIndex + j];
							if (temp[i] == ' ')
							{
								temp[i] = 0x30;
							}
					
							// Get share value
							temp1[j] = bData[sharePos + j];
							if (temp1[j] == ' ')  temp1[j] = 0x30;//reset first empty space
							
							i++;
						}
						temp[i] = 0;
						// The trailing 0 bytes are decoded along with the digits.
						temp1[j] = 0;
		   
						// Get scale factor
						double dFactor = 1;	
						// The low 3 bits of byte 0 select the scale factor and the number of
						// decimals shown.
						byte ucDataFlg = (byte)(bData[0] & 0x07);

						switch(ucDataFlg)
						{
							//	Bit 0 1 2 are used to indicate the scale factor
							//	Bit Number  SF
							//	000			*    100
							//	001			*    10
							//	010			*    1
							//	011			/    10
							//	100			/    100
							//	101			/    1000
							case 0:
								dFactor	= 100.0;
								cDec = 0;
								break;
							case 1:
								dFactor	= 10.0;
								cDec = 0;
								break;
							case 2:
								dFactor	= 1.0;
								cDec = 0;
								break;
							case 3:
								dFactor	= 0.1;
								cDec = 1;
								break;
							case 4:
								dFactor	= 0.01;
								cDec = 2;
								break;
							case 5:
								dFactor	= 0.001;
								cDec = 3;
								break;
							case 6:
								dFactor = 0.0001;
								cDec = 4;
								break;
							case 7:
								dFactor = 0.00001;
								cDec = 5;
								break;
						}
			
						//This is needed otherwise format expression will cause error
						double dTareWeight = System.Convert.ToDouble(AppGlobals.InSiteEncoding.GetString(temp1));
						double dNetWeight = Convert.ToDouble(AppGlobals.InSiteEncoding.GetString(temp));
						// Factors of 1 or more are never multiplied in; they only set how many
						// zeros stand for a zero weight.
						if (dFactor < 1.0)
						{
							dTareWeight *= dFactor;
							dNetWeight *= dFactor;
						}

						if (cDec == 0)
						{
							if (dNetWeight == 0)
							{
								// A zero weight is shown as one zero per power of ten, for example
								// factor 100 gives "000".
								if ( dFactor == 100.0)
									NetWeight = "000";
								else if (dFactor == 10.0)
									NetWeight = "00";
								else
									NetWeight = "0";
							}
							else
								NetWeight = dNetWeight.ToString("F0");

							if (dTareWeight == 0)
							{
								if ( dFactor == 100.0)
									TareWeight = "000";
								else if (dFactor == 10.0)
									TareWeight = "00";
								else
									TareWeight = "0";
							}
							else
								TareWeight = dTareWeight.ToString("F0");	
						}
						else
						{
							// For example, code 4 gives "F2", so a raw 1234 times 0.01 is shown as
							// "12.34".
							string szNum = "F" + cDec.ToString();
							NetWeight = dNetWeight.ToString(szNum);
							TareWeight = dTareWeight.ToString(szNum);
							System.Console.WriteLine(dNetWeight);
						}

						// The net indicator is switched on only when there is a positive tare.
						ShowNet = (dTareWeight > 0);

						//	cDataFlg Status:
						//	Bit 0 is used to indicate that weight is shut of.
						//	Bit 1 is used to indicate the sign of the weight (1=Negative, 0=Positive)
						//	Bit 2 is used to indicate that weight is valid
						//	Bit 3 is set while the weighing platform is in motion, clear when it is stable
						//	Bit 4 is used to indicate that the weight is shown in kg. If bit is 0, weight is in Ib
						if ((bData[1] & 0x08) == 0x08)
							ShowStable = false;
						else
							ShowStable = true;
					}
				}
				catch(Exception e)
				{
					// A malformed frame is only logged; the timer has already been restarted by
					// then.
					System.Console.WriteLine("BladeWeightDisplay Text " + e.Message);
				}
			}// Set
		}

		
		private void BladeTextBox_GotFocus(object sender, System.EventArgs e)
		{			
			System.Console.WriteLine("BladeTextBox_GotFocus");

			if (OnControlEvent != null)
			{
				OnControlEvent(this, GotFocusArgs);
			}
		}

		private void BladeTextBox_LostFocus(object sender, System.EventArgs e)
		{
			if (OnControlEvent != null)
			{
				OnControlEvent(this, LostFocusArgs);
			}
		}

		/// <summary>
		/// Visible and Enabled are passed on to the label buddy so the pair always shows and hides
		/// together.
		/// </summary>
		public new bool Visible //Using new means that we are hiding the function of the base call
		{
			get
			{
				return base.Visible;
			}
			set	
			{
				base.Visible = value;
				if (LabelBuddy != null)
				{
					LabelBuddy.Visible = value;
				}
			}
		}

		public new bool Enabled //Using new means that we are hiding the function of the base call
		{
			get
			{
				return base.Enabled;
			}
			set	
			{
				base.Enabled = value;
				if (LabelBuddy != null)
				{
					LabelBuddy.Enabled = value;
				}
			}
		}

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
		/// This hides the base Dispose; callers must hold this type for the timer and label buddy
		/// to be released.
		/// </summary>
		public new void Dispose()
		{
			if (m_LabelBuddy != null)
			{
				m_LabelBuddy.Dispose();
			}

			// The timer is stopped before it is disposed so no callback is raised once teardown
			// starts.
			StopWgtTimer();
			m_WgtTimer.Dispose();
			base.Dispose();
		} 
		// added for Percent and location properties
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


		// added for Percent and location properties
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

		// added for Percent and location properties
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

		// added for Percent and location properties
		public void ResizeControl()
		{
			Point tempPoint = new Point();

			// added for Percent and location properties
			if (LabelBuddy != null)
			{
				// The X positions and the width are percentages of the parent's width; for
				// example, 25 on a 400-pixel parent gives 100. Parent must not be null.
				tempPoint.X = (this.PercentLabelX  * Parent.Width) / 100;
				tempPoint.Y = LabelBuddy.Location.Y;
				LabelBuddy.Location = tempPoint;
			}

			tempPoint.X = (this.PercentX  * Parent.Width) / 100;
			tempPoint.Y = Location.Y;
			Location = tempPoint;
			Width = (this.PercentWidth  * Parent.Width) / 100;
		}
	}
}
