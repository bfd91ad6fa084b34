// The terminal stand-in's listener and the four models' protocols (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;

namespace Terminal
{
	/// <summary>
	/// Serves each connection on its own thread. IND560/IND780: text lines USER, PASS, READ, WRITE,
	/// QUIT answered with a two-digit code. IND310: binary read/write packets. IND130: STX..ETX
	/// commands on its memory, calibration and weight, answered with ACK/NAK or STX..ETX; out of
	/// service mode it sends its weight as continuous output and takes T, C and Z unframed.
	/// </summary>
	public class TerminalServer
	{
		// A new session is greeted this long after the connect: the program sets its connection
		// state once its connect has returned, and only then expects the terminal's first line.
		public const int GREETING_DELAY = 500;
		// The IND130's continuous output sends its weight this often.
		public const int CONTINUOUS_PERIOD = 500;
		private const byte STX = 0x02, ETX = 0x03, ACK = 0x06, LF = 0x0A, CR = 0x0D, NAK = 0x15;
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		public readonly string Model;
		public readonly VariableStore Store;
		private TcpListener m_Listener;
		private string m_sFactoryMemory;

		public TerminalServer(string sModel, VariableStore store)
		{
			Model = sModel.ToUpper();
			Store = store;
			switch (Model)
			{
				case "IND560":
				case "IND780":
					// Users: name (xuNN01), password (xuNN02), access level (xuNN03).
					Store.Default("xu0101", "admin");
					Store.Default("xu0102", "");
					Store.Default("xu0103", "4");
					Store.Default("xu0201", "anonymous");
					Store.Default("xu0202", "");
					Store.Default("xu0203", "1");
					// The product name, and every other terminal variable of the model's product
					// definition (embedded in the library beside this program) at its default.
					Store.Default("bd0102", Model);
					XmlDocument definition = new XmlDocument();
					definition.Load(Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Blade.Library.dll")).GetManifestResourceStream("Blade." + Model + "Data.xml"));
					// A variable of several instances (ID with "[XX]") is there once per instance of its group.
					foreach (XmlElement variable in definition.SelectNodes("//Variable"))
					{
						string sId = variable.GetAttribute("ID");
						int nInstances = sId.Contains("[XX]") ? Convert.ToInt32(((XmlElement)variable.ParentNode).GetAttribute("Instance")) : 1;
						for (int i = 1; i <= nInstances && Char.IsLetter(sId[0]); i++)
							Store.Default(sId.Replace("[XX]", i.ToString("D2")), ((XmlElement)variable.SelectSingleNode("Form")).GetAttribute("DefaultValue"));
					}
					break;
				case "IND310":
					Store.Default("xu0101", "Admin");
					Store.Default("xu0102", "Admin");
					Store.Default("xu0103", "4");
					// The setup switch.
					Store.Default("SWITCH", "SWITCH_ON");
					// Every terminal variable of the model's product definition at its default.
					XmlDocument definition310 = new XmlDocument();
					definition310.Load(Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Blade.Library.dll")).GetManifestResourceStream("Blade.IND310Data.xml"));
					foreach (XmlElement variable in definition310.SelectNodes("//Variable[not(contains(ID, '['))]"))
					{
						if (variable["Terminal"]["Type"].InnerText == "BY")
							m_Bytes310.Add(variable["ID"].InnerText);
						Store.Default(variable["ID"].InnerText, Byte310(variable["ID"].InnerText, variable["Form"]["DefaultValue"].InnerText));
					}
					break;
				case "IND130":
					// The non-volatile memory (hex, 256 bytes), the service switch (bit 0 closed), the
					// load cell count and the calibration (zero count, weight per count).
					Store.Default("memory", new string('0', 512));
					Store.Default("switch", "1");
					Store.Default("count", "0");
					Store.Default("zero", "0");
					Store.Default("span", "1");
					Store.Default("tare", "0");
					m_sFactoryMemory = Store.Get("memory");
					break;
				default:
					throw new ArgumentException("Unknown model " + sModel);
			}
		}

		public int Port
		{
			get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; }
		}

		/// <summary>
		/// Listens on 127.0.0.1 (port 0: any free port, see Port).
		/// </summary>
		public void Start(int nPort)
		{
			m_Listener = new TcpListener(IPAddress.Loopback, nPort);
			m_Listener.Start();
			Thread accept = new Thread(new ThreadStart(Accept));
			accept.IsBackground = true;
			accept.Start();
		}

		public void Stop()
		{
			m_Listener.Stop();
		}

		private void Accept()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = m_Listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				Thread session = new Thread(new ParameterizedThreadStart(Serve));
				session.IsBackground = true;
				session.Start(client);
			}
		}

		private void Serve(object oClient)
		{
			TcpClient client = (TcpClient)oClient;
			client.NoDelay = true;
			try
			{
				NetworkStream stream = client.GetStream();
				if (Model == "IND310")
					Serve310(stream);
				else if (Model == "IND130")
					Serve130(stream);
				else
					ServeText(stream);
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			client.Close();
		}

		private static void Write(Stream stream, byte[] data)
		{
			// A reply and the IND130's continuous output are not mixed.
			lock (stream)
				stream.Write(data, 0, data.Length);
		}

		#region IND560, IND780
		private void ServeText(NetworkStream stream)
		{
			Thread.Sleep(GREETING_DELAY);
			Reply(stream, "53 User name required");
			string sUserSlot = null;
			bool bLoggedIn = false;
			string sLine;
			while ((sLine = ReadLine(stream)) != null)
			{
				if (sLine.Trim() == "")
					continue;
				int n = sLine.IndexOf(' ');
				string sCommand = (n < 0 ? sLine : sLine.Substring(0, n)).ToUpper();
				string sRest = (n < 0) ? "" : sLine.Substring(n + 1);
				switch (sCommand)
				{
					case "USER":
						sUserSlot = FindUser(sRest);
						if (sUserSlot != null && Store.Get("xu" + sUserSlot + "02") == "")
						{
							bLoggedIn = true;
							Reply(stream, "12 Access OK");
						}
						else
							Reply(stream, "51 Password required");
						break;
					case "PASS":
						if (sUserSlot == null || Store.Get("xu" + sUserSlot + "02") != sRest)
						{
							Reply(stream, "52 Login failed");
							return;
						}
						bLoggedIn = true;
						Reply(stream, "12 Access OK");
						break;
					case "QUIT":
						Reply(stream, "52 Closing connection");
						return;
					case "READ":
					case "WRITE":
						if (!bLoggedIn)
						{
							Reply(stream, "93 Access denied");
							break;
						}
						if (sRest.Trim() == "")
						{
							Reply(stream, "81 Syntax error");
							break;
						}
						n = sRest.IndexOf(' ');
						string sId = (n < 0) ? sRest.Trim() : sRest.Substring(0, n);
						if (sCommand == "WRITE")
						{
							// The program sends "~" for a blank value.
							string sValue = (n < 0) ? "" : sRest.Substring(n + 1);
							Store.Set(sId, sValue == "~" ? "" : sValue);
							Reply(stream, "00W~" + Store.Get(sId) + "~");
						}
						else if (Store.Get(sId) == null)
							Reply(stream, "00V Unknown variable " + sId);
						else
							Reply(stream, "00R~" + Store.Get(sId) + "~");
						break;
					default:
						Reply(stream, "83 Command not recognized");
						break;
				}
			}
		}

		// The slot number ("01".."20") of the user of that name, or null.
		private string FindUser(string sName)
		{
			for (int i = 1; i <= 20; i++)
			{
				string sSlot = i.ToString("D2");
				if (string.Compare(Store.Get("xu" + sSlot + "01"), sName.Trim(), true) == 0)
					return sSlot;
			}
			return null;
		}

		private static string ReadLine(Stream stream)
		{
			StringBuilder line = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) != LF)
			{
				if (b < 0)
					return null;
				if (b != CR)
					line.Append((char)b);
			}
			return line.ToString();
		}

		private static void Reply(Stream stream, string sReply)
		{
			Write(stream, Latin1.GetBytes(sReply + "\r\n"));
		}
		#endregion

		#region IND310
		// Request: FF.. STX len dest r/w(1 read, 2 write) data checksum, with len = data length + 2
		// and data = the 6-character variable id, followed by the value when writing.
		private void Serve310(NetworkStream stream)
		{
			int b;
			while ((b = stream.ReadByte()) >= 0)
			{
				if (b != STX)
					continue;
				int nLen = stream.ReadByte();
				if (nLen < 2)
					return;
				byte[] body = new byte[nLen + 1];
				for (int nRead = 0, n; nRead < body.Length; nRead += n)
				{
					if ((n = stream.Read(body, nRead, body.Length - nRead)) <= 0)
						return;
				}
				string sData = Latin1.GetString(body, 2, nLen - 2);
				string sId = (sData.Length > 6) ? sData.Substring(0, 6) : sData;
				if (body[1] == 2)
					Store.Set(sId, Byte310(sId, (sData.Length > 6) ? sData.Substring(6) : ""));
				string sValue = Store.Get(sId);
				// An id the terminal doesn't have is answered as "000000".
				Send310(stream, (sValue == null) ? "000000" : sId + sValue);
			}
		}

		// A byte variable (type BY) holds one byte, written as a number or as one character, and
		// read back as its decimal number: "A" is kept as "65".
		private readonly HashSet<string> m_Bytes310 = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		private string Byte310(string sId, string sValue)
		{
			if (m_Bytes310.Contains(sId) && sValue.Length == 1 && !Char.IsDigit(sValue[0]))
				return ((int)sValue[0]).ToString();
			return sValue;
		}

		// Reply: FF FF FF FF FF STX len dest(0, the host) status(1) data checksum; the checksum is
		// the two's complement of the sum from len to the last data byte.
		private static void Send310(Stream stream, string sData)
		{
			byte[] packet = new byte[sData.Length + 10];
			for (int i = 0; i < 5; i++)
				packet[i] = 0xFF;
			packet[5] = STX;
			packet[6] = (byte)(sData.Length + 2);
			packet[8] = 1;
			Latin1.GetBytes(sData).CopyTo(packet, 9);
			byte bySum = 0;
			for (int i = 6; i < packet.Length - 1; i++)
				bySum += packet[i];
			packet[packet.Length - 1] = (byte)(0 - bySum);
			Write(stream, packet);
		}
		#endregion

		#region IND130
		private void Serve130(NetworkStream stream)
		{
			bool bServiceMode = false;
			int nCalState = 0;
			string sCommand;
			// Continuous output runs out of service mode, until the connection is closed. The
			// program takes a frame as a command's reply while one is pending: all but TE and
			// TX are sent in service mode, and those two look for ACK/NAK only.
			Timer output = null;
			output = new Timer(delegate
			{
				try
				{
					if (!bServiceMode)
						Continuous(stream);
				}
				catch (Exception)
				{
					output.Dispose();
				}
			}, null, CONTINUOUS_PERIOD, CONTINUOUS_PERIOD);
			while ((sCommand = ReadFrame(stream)) != null)
			{
				string sCode = (sCommand.Length >= 2) ? sCommand.Substring(0, 2).ToUpper() : sCommand;
				string sArgs = (sCommand.Length > 2) ? sCommand.Substring(2) : "";
				try
				{
					switch (sCode)
					{
						case "TE":
						case "TX":
							bServiceMode = (sCode == "TE");
							Write(stream, new byte[] { ACK });
							break;
						case "ER":
						{
							// ERaa,nn: nn bytes from address aa (hex), answered as hex text.
							string[] s = sArgs.Split(',');
							byte[] memory = Memory();
							int nStart = Convert.ToInt32(s[0], 16), nCount = Convert.ToInt32(s[1], 16);
							if (!bServiceMode || nStart + nCount > memory.Length)
							{
								Write(stream, new byte[] { NAK });
								break;
							}
							Frame(stream, BitConverter.ToString(memory, nStart, nCount).Replace("-", ""));
							break;
						}
						case "EW":
						{
							// EWaa,hh..: bytes written from address aa; one ACK for the command,
							// one when written.
							string[] s = sArgs.Split(',');
							byte[] memory = Memory();
							int nStart = Convert.ToInt32(s[0], 16);
							if (!bServiceMode || nStart + s[1].Length / 2 > memory.Length)
							{
								Write(stream, new byte[] { NAK });
								break;
							}
							Write(stream, new byte[] { ACK });
							Console.WriteLine("EW" + sArgs);
							for (int i = 0; i < s[1].Length / 2; i++)
								memory[nStart + i] = Convert.ToByte(s[1].Substring(2 * i, 2), 16);
							Store.Set("memory", BitConverter.ToString(memory).Replace("-", ""));
							Write(stream, new byte[] { ACK });
							break;
						}
						case "LE":
							// Factory defaults: the memory as the terminal started.
							Write(stream, new byte[] { ACK });
							Store.Set("memory", m_sFactoryMemory);
							Write(stream, new byte[] { ACK });
							break;
						case "RI":
							Frame(stream, Store.Get("switch"));
							break;
						case "CE":
							nCalState = 1;
							Write(stream, new byte[] { ACK });
							break;
						case "CZ":
							// Zero: the present count.
							Store.Set("zero", Store.Get("count"));
							nCalState = 2;
							Write(stream, new byte[] { ACK });
							break;
						case "CF":
						{
							// CF,nnnnnn: the span weight in display digits; 0 completes a zero.
							long nWeight = Convert.ToInt64(sArgs.TrimStart(','));
							long nNet = Convert.ToInt64(Store.Get("count")) - Convert.ToInt64(Store.Get("zero"));
							if (nWeight == 0)
								nCalState = 9;
							else if (nNet == 0)
								nCalState = 7;
							else
							{
								Store.Set("span", ((double)nWeight / nNet).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
								nCalState = 9;
							}
							Write(stream, new byte[] { ACK });
							break;
						}
						case "RS":
							// The calibration state is in characters 4-5: 1 busy, 2 zero done,
							// 9 done, 7 failed.
							Frame(stream, "0000" + nCalState.ToString("D2"));
							break;
						case "RA":
							Frame(stream, Weight().ToString().PadLeft(8));
							break;
						case "RL":
						{
							// The weight in 6 characters, then the count as 24-bit two's complement
							// hex.
							string sWeight = Weight().ToString().PadLeft(6);
							int nCount = Convert.ToInt32(Store.Get("count")) & 0xFFFFFF;
							Frame(stream, sWeight.Substring(sWeight.Length - 6) + nCount.ToString("X6"));
							break;
						}
						// The keys of the program's weight display, unanswered: tare the weight,
						// clear the tare, zero the scale.
						case "T":
							Store.Set("tare", Weight().ToString());
							break;
						case "C":
							Store.Set("tare", "0");
							break;
						case "Z":
							Store.Set("zero", Store.Get("count"));
							break;
						default:
							Write(stream, new byte[] { NAK });
							break;
					}
				}
				catch (Exception ex) when (!(ex is IOException))
				{
					// A command it can't read.
					Write(stream, new byte[] { NAK });
				}
			}
			output.Dispose();
		}

		// One frame of continuous output: STX, status bytes A (x1 increment, no decimals), B (kg;
		// net, sign, over/under range) and C, the net weight and the tare in 6 digits, CR; the
		// program keeps the 15 characters before CR (IND130.ProcessDataFromTerminal).
		private void Continuous(Stream stream)
		{
			long nTare = Convert.ToInt64(Store.Get("tare"));
			long nNet = Weight() - nTare;
			int nStatusB = 0x30 | (nTare != 0 ? 0x01 : 0) | (nNet < 0 ? 0x02 : 0) | (Math.Abs(nNet) > 999999 ? 0x04 : 0);
			string sNet = Math.Min(Math.Abs(nNet), 999999).ToString().PadLeft(6);
			string sTare = Math.Min(Math.Abs(nTare), 999999).ToString().PadLeft(6);
			Write(stream, Latin1.GetBytes((char)STX + "*" + (char)nStatusB + " " + sNet + sTare + (char)CR));
		}

		private byte[] Memory()
		{
			string sHex = Store.Get("memory");
			byte[] memory = new byte[sHex.Length / 2];
			for (int i = 0; i < memory.Length; i++)
				memory[i] = Convert.ToByte(sHex.Substring(2 * i, 2), 16);
			return memory;
		}

		// The weight in display digits: (count - zero) x span.
		private long Weight()
		{
			long nNet = Convert.ToInt64(Store.Get("count")) - Convert.ToInt64(Store.Get("zero"));
			return (long)Math.Round(nNet * Convert.ToDouble(Store.Get("span"), System.Globalization.CultureInfo.InvariantCulture));
		}

		// The text between STX and ETX, a key (T, C, Z) sent unframed, or null at the end of the
		// connection.
		private static string ReadFrame(Stream stream)
		{
			int b;
			while ((b = stream.ReadByte()) != STX)
			{
				if (b < 0)
					return null;
				if (b == 'T' || b == 'C' || b == 'Z')
					return ((char)b).ToString();
			}
			StringBuilder frame = new StringBuilder();
			while ((b = stream.ReadByte()) != ETX)
			{
				if (b < 0)
					return null;
				frame.Append((char)b);
			}
			return frame.ToString();
		}

		private static void Frame(Stream stream, string sText)
		{
			byte[] text = Latin1.GetBytes(sText);
			byte[] frame = new byte[text.Length + 2];
			frame[0] = STX;
			text.CopyTo(frame, 1);
			frame[frame.Length - 1] = ETX;
			Write(stream, frame);
		}
		#endregion
	}
}
