// Stand-in for the BladeCommunication ActiveX control (the maker's serial communication control,
// wrapped by 001 AxBladeCommunication, interop 009), which cannot run here. It does the control's
// work with System.IO.Ports.SerialPort. On Mono the wrapper takes it through Blade.ActiveXStandIn
// (its Guid is the wrapper's CLSID) and hands it the wrapper's event multicaster, through which it
// raises OnComm and CommError.
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BLADECOMMUNICATIONLib;
using Blade;

namespace Stubs
{
	[Guid("79B6D0AE-FB7A-4FF3-B693-D702B2C820D8")]
	public class BladeCommunicationStandIn : _DBladeCommunication, ActiveXStandIn.IEventSource
	{
		// CommEvent after a receive (the value serial controls of this kind use).
		public const double EV_RECEIVE = 2;

		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
		private SerialPort m_Port = new SerialPort();
		private _DBladeCommunicationEvents m_Sink;
		private Thread m_Reader;
		private List<byte> m_Input = new List<byte>();
		private short m_nCommPort = 1;
		private string m_sSettings = "9600,N,8,1";
		private short m_nHandShake;
		private short m_nInputLength;
		private short m_nDataMode;
		private double m_dCommEvent;
		private int m_nErrorCode;
		private string m_sOutput = "";

		public BladeCommunicationStandIn()
		{
			m_Port.ErrorReceived += new SerialErrorReceivedEventHandler(OnPortError);
		}

		public void Advise(object sink)
		{
			m_Sink = (_DBladeCommunicationEvents)sink;
		}

		/// <summary>
		/// Opening takes CommPort (COMn; /dev/ttyS(n-1) on Unix), Settings and HandShake, and starts
		/// the thread that reads the port and raises OnComm.
		/// </summary>
		public bool PortOpen
		{
			get { return m_Port.IsOpen; }
			set
			{
				if (value == m_Port.IsOpen)
					return;
				if (value == false)
				{
					m_Port.Close();
					return;
				}
				string[] s = m_sSettings.Split(',');
				m_Port.PortName = (Environment.OSVersion.Platform == PlatformID.Unix) ? "/dev/ttyS" + (m_nCommPort - 1) : "COM" + m_nCommPort;
				m_Port.BaudRate = Convert.ToInt32(s[0]);
				m_Port.Parity = ParityOf(s[1].Trim().ToUpper()[0]);
				m_Port.DataBits = Convert.ToInt32(s[2]);
				m_Port.StopBits = (s[3].Trim() == "2") ? StopBits.Two : (s[3].Trim() == "1.5") ? StopBits.OnePointFive : StopBits.One;
				m_Port.Handshake = (Handshake)m_nHandShake;
				m_Port.Open();
				lock (m_Input)
					m_Input.Clear();
				m_Reader = new Thread(new ThreadStart(ReadPort));
				m_Reader.IsBackground = true;
				m_Reader.Start();
			}
		}

		private static Parity ParityOf(char c)
		{
			switch (c)
			{
				case 'E': return Parity.Even;
				case 'O': return Parity.Odd;
				case 'M': return Parity.Mark;
				case 'S': return Parity.Space;
			}
			return Parity.None;
		}

		private void ReadPort()
		{
			byte[] buffer = new byte[4096];
			SerialPort port = m_Port;
			while (port.IsOpen)
			{
				int n;
				try
				{
					n = port.BaseStream.Read(buffer, 0, buffer.Length);
				}
				catch (Exception ex)
				{
					if (port.IsOpen)
						RaiseCommError(Marshal.GetHRForException(ex));
					return;
				}
				if (n <= 0)
					continue;
				lock (m_Input)
				{
					for (int i = 0; i < n; i++)
						m_Input.Add(buffer[i]);
				}
				m_dCommEvent = EV_RECEIVE;
				if (m_Sink != null)
					m_Sink.OnComm();
			}
		}

		private void OnPortError(object sender, SerialErrorReceivedEventArgs e)
		{
			RaiseCommError((int)e.EventType);
		}

		private void RaiseCommError(int nErrorCode)
		{
			m_nErrorCode = nErrorCode;
			if (m_Sink != null)
				m_Sink.CommError(nErrorCode);
		}

		public short CommPort
		{
			get { return m_nCommPort; }
			set { m_nCommPort = value; }
		}

		/// <summary>
		/// "baud,parity,data bits,stop bits", e.g. "9600,N,8,1".
		/// </summary>
		public string Settings
		{
			get { return m_sSettings; }
			set { m_sSettings = value; }
		}

		/// <summary>
		/// 0 none, 1 XON/XOFF, 2 RTS/CTS, 3 both (the values of System.IO.Ports.Handshake).
		/// </summary>
		public short HandShake
		{
			get { return m_nHandShake; }
			set { m_nHandShake = value; }
		}

		/// <summary>
		/// How many characters one read of Input takes; 0 takes all.
		/// </summary>
		public short InputLength
		{
			get { return m_nInputLength; }
			set { m_nInputLength = value; }
		}

		/// <summary>
		/// Received bytes not yet taken; setting 0 discards them.
		/// </summary>
		public short InputBufferCount
		{
			get { lock (m_Input) return (short)m_Input.Count; }
			set { lock (m_Input) m_Input.RemoveRange(value, m_Input.Count - value); }
		}

		/// <summary>
		/// Takes received bytes (InputLength of them, or all) as ISO-8859-1 text.
		/// </summary>
		public string Input
		{
			get
			{
				short nCount = m_nInputLength;
				return Latin1.GetString(Take(ref nCount));
			}
			set
			{
				lock (m_Input)
				{
					m_Input.Clear();
					m_Input.AddRange(Latin1.GetBytes(value));
				}
			}
		}

		/// <summary>
		/// Setting sends the text as ISO-8859-1 bytes.
		/// </summary>
		public string Output
		{
			get { return m_sOutput; }
			set
			{
				byte[] data = Latin1.GetBytes(value);
				m_Port.Write(data, 0, data.Length);
				m_sOutput = value;
			}
		}

		/// <summary>
		/// Bytes still waiting to go out; setting 0 discards them.
		/// </summary>
		public short OutputBufferCount
		{
			get { return (short)(m_Port.IsOpen ? m_Port.BytesToWrite : 0); }
			set { if (value == 0 && m_Port.IsOpen) m_Port.DiscardOutBuffer(); }
		}

		public double CommEvent
		{
			get { return m_dCommEvent; }
			set { m_dCommEvent = value; }
		}

		/// <summary>
		/// 0 text, 1 binary: the caller reads Input or GetBinOutput accordingly.
		/// </summary>
		public short DataMode
		{
			get { return m_nDataMode; }
			set { m_nDataMode = value; }
		}

		public int ErrorCode
		{
			get { return m_nErrorCode; }
			set { m_nErrorCode = value; }
		}

		/// <summary>
		/// Sends Count bytes of the byte array Data; returns the count sent.
		/// </summary>
		public short SetBinOutput(object Data, short Count)
		{
			m_Port.Write((byte[])Data, 0, Count);
			return Count;
		}

		/// <summary>
		/// Takes up to Count received bytes (all when Count is 0) as a byte array; Count becomes the
		/// number taken.
		/// </summary>
		public object GetBinOutput(ref short Count)
		{
			return Take(ref Count);
		}

		private byte[] Take(ref short nCount)
		{
			lock (m_Input)
			{
				if (nCount <= 0 || nCount > m_Input.Count)
					nCount = (short)m_Input.Count;
				byte[] data = m_Input.GetRange(0, nCount).ToArray();
				m_Input.RemoveRange(0, nCount);
				return data;
			}
		}

		public void AboutBox()
		{
			MessageBox.Show("BladeCommunication stand-in: serial port " + m_Port.PortName, "About");
		}
	}
}
