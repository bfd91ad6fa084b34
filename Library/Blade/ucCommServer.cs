using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using AxBLADECOMMUNICATIONLib;

namespace Blade
{
	/// <summary>
	/// The link to a terminal: serial through the BladeCommunication control (AxBladeCommunication),
	/// Ethernet through a TcpClient. Outgoing messages get the frame StringFrame names; incoming
	/// bytes are cut into whole replies, each raised through OnTerminalResponse. Replies are raised
	/// on the link's own thread (the TCP reader, or the control's OnComm), never through the UI
	/// thread, which waits in Thread.Join while the models wait for replies.
	/// </summary>
	public class ucCommServer : UserControl
	{
		public delegate void CommEventHandler(int iEvent, byte[] byData, int iLen);
		public delegate void EthServerNotFoundHandler();

		public event CommEventHandler OnTerminalResponse;
		public event EthServerNotFoundHandler OnEthServerNotFound;

		/// <summary>
		/// ieEx780Frame (IND780, IND560) and MTHardwareStringMode (the Template Editor): text lines
		/// ending in CR LF, replies cut after each LF. ieEx310Frame (IND310): the model's own binary
		/// packets pass unchanged, replies are cut into whole packets (FF.. STX len, len bytes,
		/// checksum); MTHardwareStringMode, the one frame the Template Editor sets for every model,
		/// does so too for a message or reply that starts as such a packet. ieEx680Frame (IND130): STX text ETX; replies are cut after ETX or CR, and a
		/// lone ACK or NAK is a reply of its own.
		/// </summary>
		public enum enumStringFrame
		{
			ieEx780Frame,
			ieEx310Frame,
			ieEx680Frame,
			MTHardwareStringMode
		}

		// The iEvent of OnTerminalResponse: data received.
		public const int EVENT_RECEIVE = 2;
		private const byte STX = 0x02, ETX = 0x03, ACK = 0x06, LF = 0x0A, CR = 0x0D, NAK = 0x15, FF = 0xFF;

		private AxBladeCommunication m_axComm;
		private TcpClient m_tcpClient;
		private NetworkStream m_tcpStream;
		private Thread m_tcpReader;
		private List<byte> m_RxBuffer = new List<byte>();

		private bool m_bSelectEthernet;
		private int m_nPortNumber = 1;
		private int m_nBaudRate = 9600;
		private char m_cParity = 'N';
		private int m_nDataBits = 8;
		private int m_nStopBits = 1;
		private string m_sIPAddress = "127.0.0.1";
		private int m_nEthernetPort;
		private bool m_bSerialEnable = true;
		private bool m_bSerialConfigurable = true;
		private bool m_bEthernetEnable = true;
		private bool m_bEthernetConfigurable = true;
		private bool m_bIPPortAlwaysDisabled = true;
		private enumStringFrame m_StringFrame = enumStringFrame.ieEx780Frame;
		private int m_nDataMode;
		private bool m_bValueChanged;
		private string m_sFTPUserName = "admin";
		private string m_sFTPPassword = "";

		public ucCommServer()
		{
			m_axComm = new AxBladeCommunication();
			((ISupportInitialize)m_axComm).BeginInit();
			m_axComm.Name = "m_axComm";
			m_axComm.OnComm += new EventHandler(evtCommOnComm);
			m_axComm.CommError += new _DBladeCommunicationEvents_CommErrorEventHandler(evtCommError);
			Controls.Add(m_axComm);
			((ISupportInitialize)m_axComm).EndInit();
		}

		#region Settings
		public bool SelectEthernet
		{
			get { return m_bSelectEthernet; }
			set { m_bSelectEthernet = value; }
		}

		public int PortNumber
		{
			get { return m_nPortNumber; }
			set { m_nPortNumber = value; }
		}

		public int BaudRate
		{
			get { return m_nBaudRate; }
			set { m_nBaudRate = value; }
		}

		public char Parity
		{
			get { return m_cParity; }
			set { m_cParity = value; }
		}

		public int DataBits
		{
			get { return m_nDataBits; }
			set { m_nDataBits = value; }
		}

		public int StopBits
		{
			get { return m_nStopBits; }
			set { m_nStopBits = value; }
		}

		public string EthernetIPAddress
		{
			get { return m_sIPAddress; }
			set { m_sIPAddress = value; }
		}

		public int EthernetPortNumber
		{
			get { return m_nEthernetPort; }
			set { m_nEthernetPort = value; }
		}

		// What the settings dialog offers: each link can be chosen (Enable) and edited (Configurable).
		public bool SerialEnable { set { m_bSerialEnable = value; } }
		public bool SerialConfigurable { set { m_bSerialConfigurable = value; } }
		public bool EthernetEnable { set { m_bEthernetEnable = value; } }
		public bool EthernetConfigurable { set { m_bEthernetConfigurable = value; } }
		public bool IPPortNumberAlwaysDisabled { set { m_bIPPortAlwaysDisabled = value; } }

		public enumStringFrame StringFrame
		{
			get { return m_StringFrame; }
			set { m_StringFrame = value; }
		}

		/// <summary>
		/// 0 text: messages framed and cut by StringFrame; 1 binary: bytes pass both ways unchanged,
		/// as they arrive (XMODEM table transfer). Takes effect at the next OpenPort.
		/// </summary>
		public int DataMode
		{
			get { return m_nDataMode; }
			set { m_nDataMode = value; }
		}

		public string FTPUserName
		{
			get { return m_sFTPUserName; }
		}

		public string FTPPassword
		{
			get { return m_sFTPPassword; }
		}

		/// <summary>
		/// Whether the last OpenPropertyPage ended with OK and a changed value.
		/// </summary>
		public bool ValueChanged
		{
			get { return m_bValueChanged; }
		}

		/// <summary>
		/// The communication settings dialog: serial or Ethernet, and each link's values.
		/// </summary>
		public void OpenPropertyPage()
		{
			frmCommSettings dlg = new frmCommSettings();
			dlg.SetValues(m_bSelectEthernet, m_nPortNumber, m_nBaudRate, m_cParity, m_nDataBits, m_nStopBits, m_sIPAddress, m_nEthernetPort, m_sFTPUserName, m_sFTPPassword);
			dlg.SetAccess(m_bSerialEnable, m_bSerialConfigurable, m_bEthernetEnable, m_bEthernetConfigurable, m_bIPPortAlwaysDisabled);
			m_bValueChanged = false;
			if (dlg.ShowDialog() != DialogResult.OK)
				return;
			m_bValueChanged = dlg.IsEthernet != m_bSelectEthernet || dlg.PortNumber != m_nPortNumber || dlg.BaudRate != m_nBaudRate
				|| dlg.Parity != m_cParity || dlg.DataBits != m_nDataBits || dlg.StopBits != m_nStopBits || dlg.IPAddress != m_sIPAddress
				|| dlg.EthernetPort != m_nEthernetPort || dlg.FTPUserName != m_sFTPUserName || dlg.FTPPassword != m_sFTPPassword;
			m_bSelectEthernet = dlg.IsEthernet;
			m_nPortNumber = dlg.PortNumber;
			m_nBaudRate = dlg.BaudRate;
			m_cParity = dlg.Parity;
			m_nDataBits = dlg.DataBits;
			m_nStopBits = dlg.StopBits;
			m_sIPAddress = dlg.IPAddress;
			m_nEthernetPort = dlg.EthernetPort;
			m_sFTPUserName = dlg.FTPUserName;
			m_sFTPPassword = dlg.FTPPassword;
		}
		#endregion

		#region Port
		/// <summary>
		/// Opens the Ethernet link (EthernetIPAddress, EthernetPortNumber) or the serial port
		/// (PortNumber and the serial values). A terminal that can't be reached over Ethernet raises
		/// OnEthServerNotFound. Returns whether the link is open.
		/// </summary>
		public bool OpenPort(bool bEthernet)
		{
			ClosePort();
			lock (m_RxBuffer)
				m_RxBuffer.Clear();
			if (bEthernet)
			{
				try
				{
					m_tcpClient = new TcpClient();
					m_tcpClient.NoDelay = true;
					m_tcpClient.Connect(m_sIPAddress, m_nEthernetPort);
					m_tcpStream = m_tcpClient.GetStream();
				}
				catch (Exception ex)
				{
					Console.WriteLine("ucCommServer OpenPort " + ex.Message);
					m_tcpClient.Close();
					m_tcpClient = null;
					if (OnEthServerNotFound != null)
						OnEthServerNotFound();
					return false;
				}
				m_tcpReader = new Thread(new ParameterizedThreadStart(ReadEthernet));
				m_tcpReader.IsBackground = true;
				m_tcpReader.Start(m_tcpStream);
				return true;
			}
			try
			{
				m_axComm.CommPort = (short)m_nPortNumber;
				m_axComm.Settings = string.Format("{0},{1},{2},{3}", m_nBaudRate, m_cParity, m_nDataBits, m_nStopBits);
				m_axComm.DataMode = (short)m_nDataMode;
				m_axComm.PortOpen = true;
				return m_axComm.PortOpen;
			}
			catch (Exception ex)
			{
				Console.WriteLine("ucCommServer OpenPort " + ex.Message);
				return false;
			}
		}

		public bool ClosePort()
		{
			try
			{
				if (m_tcpClient != null)
				{
					m_tcpStream = null;
					m_tcpClient.Close();
					m_tcpClient = null;
				}
				if (m_axComm.PortOpen)
					m_axComm.PortOpen = false;
			}
			catch (Exception ex)
			{
				Console.WriteLine("ucCommServer ClosePort " + ex.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sends the message in the frame StringFrame names (in DataMode 1 unchanged).
		/// </summary>
		public bool SendDataToTerminal(byte[] byData)
		{
			if (m_nDataMode == 1)
				return Send(byData);
			switch (m_StringFrame)
			{
				case enumStringFrame.ieEx310Frame:
					return Send(byData);
				case enumStringFrame.ieEx680Frame:
					return Send(Join(new byte[] { STX }, byData, new byte[] { ETX }));
				case enumStringFrame.MTHardwareStringMode:
					if (byData.Length > 0 && byData[0] == FF)
						goto case enumStringFrame.ieEx310Frame;
					goto default;
				default:
					return Send(Join(new byte[0], byData, new byte[] { CR, LF }));
			}
		}

		public bool SendDataToTerminalWithoutFrame(string sData)
		{
			return Send(AppGlobals.InSiteEncoding.GetBytes(sData));
		}

		private static byte[] Join(byte[] head, byte[] body, byte[] tail)
		{
			byte[] data = new byte[head.Length + body.Length + tail.Length];
			head.CopyTo(data, 0);
			body.CopyTo(data, head.Length);
			tail.CopyTo(data, head.Length + body.Length);
			return data;
		}

		private bool Send(byte[] byData)
		{
			try
			{
				if (m_tcpStream != null)
				{
					lock (m_tcpStream)
						m_tcpStream.Write(byData, 0, byData.Length);
					return true;
				}
				if (m_axComm.PortOpen)
				{
					m_axComm.SetBinOutput(byData, (short)byData.Length);
					return true;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("ucCommServer Send " + ex.Message);
			}
			return false;
		}
		#endregion

		#region Receive
		// The Ethernet reader thread: ends when the link is closed. A link the terminal closed (not
		// ClosePort, which clears m_tcpStream first) raises OnEthServerNotFound.
		private void ReadEthernet(object stream)
		{
			byte[] buffer = new byte[4096];
			while (true)
			{
				int n;
				try
				{
					n = ((NetworkStream)stream).Read(buffer, 0, buffer.Length);
				}
				catch (Exception)
				{
					n = 0;
				}
				if (n <= 0)
					break;
				Received(buffer, n);
			}
			if (stream == m_tcpStream && OnEthServerNotFound != null)
				OnEthServerNotFound();
		}

		// The serial control's thread: a receive event takes the bytes waiting.
		private void evtCommOnComm(object sender, EventArgs e)
		{
			if (m_axComm.CommEvent != EVENT_RECEIVE)
				return;
			short nCount = 0;
			byte[] data = (byte[])m_axComm.GetBinOutput(ref nCount);
			Received(data, nCount);
		}

		private void evtCommError(object sender, _DBladeCommunicationEvents_CommErrorEvent e)
		{
			Console.WriteLine("ucCommServer serial error " + e.nErrorCode);
		}

		/// <summary>
		/// Cuts the bytes received so far into whole replies and raises each. A reply's handler runs
		/// before the next is cut; an exception in it is logged so the link keeps reading.
		/// </summary>
		private void Received(byte[] byData, int iLen)
		{
			List<byte[]> replies = new List<byte[]>();
			lock (m_RxBuffer)
			{
				for (int i = 0; i < iLen; i++)
					m_RxBuffer.Add(byData[i]);
				int nEnd;
				while ((nEnd = ReplyLength()) > 0)
				{
					replies.Add(m_RxBuffer.GetRange(0, nEnd).ToArray());
					m_RxBuffer.RemoveRange(0, nEnd);
				}
			}
			foreach (byte[] reply in replies)
			{
				try
				{
					if (OnTerminalResponse != null)
						OnTerminalResponse(EVENT_RECEIVE, reply, reply.Length);
				}
				catch (Exception ex)
				{
					Console.WriteLine("ucCommServer OnTerminalResponse " + ex);
				}
			}
		}

		/// <summary>
		/// The length of the first whole reply in m_RxBuffer by the frame, or 0 while it is incomplete.
		/// </summary>
		private int ReplyLength()
		{
			int nCount = m_RxBuffer.Count;
			if (nCount == 0)
				return 0;
			if (m_nDataMode == 1)
				return nCount;
			switch (m_StringFrame)
			{
				case enumStringFrame.ieEx310Frame:
				{
					int nStx = m_RxBuffer.IndexOf(STX);
					if (nStx < 0 || nStx + 1 >= nCount)
						return 0;
					// STX, len, len bytes (destination, status, data), checksum.
					int nEnd = nStx + 3 + m_RxBuffer[nStx + 1];
					return (nEnd <= nCount) ? nEnd : 0;
				}
				case enumStringFrame.MTHardwareStringMode:
					if (m_RxBuffer[0] == FF || m_RxBuffer[0] == STX)
						goto case enumStringFrame.ieEx310Frame;
					goto default;
				case enumStringFrame.ieEx680Frame:
				{
					if (m_RxBuffer[0] == ACK || m_RxBuffer[0] == NAK)
						return 1;
					for (int i = 0; i < nCount; i++)
					{
						if (m_RxBuffer[i] == ETX || m_RxBuffer[i] == CR)
							return i + 1;
					}
					return 0;
				}
				default:
				{
					int nLf = m_RxBuffer.IndexOf(LF);
					return nLf + 1;
				}
			}
		}
		#endregion
	}
}
