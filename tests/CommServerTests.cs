using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Blade;
using Terminal;
using Xunit;

namespace Tests
{
	/// <summary>
	/// ucCommServer over Ethernet: to the terminal stand-in, to no one, and to a bare socket
	/// that checks each frame's bytes both ways.
	/// </summary>
	public class CommServerTests
	{
		/// <summary>
		/// Code page 28591 maps each byte 0 to 255 to the char of the same value, so frames with
		/// bytes such as 0xFF or 0xD7 round-trip through strings unchanged.
		/// </summary>
		static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		// Replies as OnTerminalResponse raises them, with the raising thread.
		class Replies
		{
			public BlockingCollection<string> Texts = new BlockingCollection<string>();
			/// <summary>
			/// Holds only the thread of the latest reply; each raise overwrites it.
			/// </summary>
			public int ThreadId;

			public Replies(ucCommServer comm)
			{
				comm.OnTerminalResponse += delegate(int iEvent, byte[] data, int len)
				{
					ThreadId = Thread.CurrentThread.ManagedThreadId;
					Texts.Add(Latin1.GetString(data, 0, len));
				};
			}

			public string Next()
			{
				string text;
				// Waits up to 5000 ms, so a missing reply fails the test instead of hanging it.
				Assert.True(Texts.TryTake(out text, 5000), "no reply");
				return text;
			}
		}

		static ucCommServer Comm(int port, ucCommServer.enumStringFrame frame)
		{
			ucCommServer comm = new ucCommServer();
			comm.EthernetIPAddress = "127.0.0.1";
			comm.EthernetPortNumber = port;
			comm.StringFrame = frame;
			return comm;
		}

		[Fact]
		public void ReadFromTheTerminalArrivesAsOneReply()
		{
			TerminalServer terminal = new TerminalServer("IND560", new VariableStore(null));
			// Start(0) lets the system pick the port, which the test reads back from
			// terminal.Port.
			terminal.Start(0);
			ucCommServer comm = Comm(terminal.Port, ucCommServer.enumStringFrame.ieEx780Frame);
			Replies replies = new Replies(comm);
			try
			{
				Assert.True(comm.OpenPort(true));
				// The first reply comes on connect, before anything is sent, and starts with 53;
				// after USER admin the reply starts with 12.
				Assert.StartsWith("53", replies.Next());
				comm.SendDataToTerminal(Latin1.GetBytes("USER admin"));
				Assert.StartsWith("12", replies.Next());
				terminal.Store.Set("wt0101", "12.5 kg");
				comm.SendDataToTerminal(Latin1.GetBytes("READ wt0101"));
				// The stored value comes back whole in one reply, CR LF included, not split across
				// events.
				Assert.Equal("00R~12.5 kg~\r\n", replies.Next());
				// The event is raised on a thread other than the test's, so handlers can't assume
				// the calling thread.
				Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, replies.ThreadId);
				Assert.True(comm.ClosePort());
			}
			finally { terminal.Stop(); }
		}

		[Fact]
		public void NoTerminalListeningRaisesServerNotFound()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			// Binding and at once releasing a listener yields a port that nothing listens on for
			// the connect below.
			free.Stop();
			ucCommServer comm = Comm(port, ucCommServer.enumStringFrame.ieEx780Frame);
			bool notFound = false;
			comm.OnEthServerNotFound += delegate { notFound = true; };
			Assert.False(comm.OpenPort(true));
			// Checked right after OpenPort without waiting, so the event is raised before OpenPort
			// returns false.
			Assert.True(notFound);
		}

		// A wrong password: the terminal answers 52 and closes the link, which ends the connect
		// through OnEthServerNotFound. A link the program closes raises nothing.
		[Fact]
		public void TerminalClosingTheLinkRaisesServerNotFound()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			ucCommServer comm = Comm(((IPEndPoint)listener.LocalEndpoint).Port, ucCommServer.enumStringFrame.ieEx780Frame);
			Replies replies = new Replies(comm);
			ManualResetEvent closed = new ManualResetEvent(false);
			comm.OnEthServerNotFound += delegate { closed.Set(); };
			try
			{
				// OpenPort succeeds before AcceptTcpClient, because the listener's backlog
				// completes the TCP connect.
				Assert.True(comm.OpenPort(true));
				using (TcpClient peer = listener.AcceptTcpClient())
				{
					byte[] reply = Latin1.GetBytes("52 Login failed\r\n");
					peer.GetStream().Write(reply, 0, reply.Length);
				}
				Assert.Equal("52 Login failed\r\n", replies.Next());
				Assert.True(closed.WaitOne(5000), "no OnEthServerNotFound");

				// Only an event raised by the second connection should count from here on.
				closed.Reset();
				Assert.True(comm.OpenPort(true));
				using (TcpClient peer = listener.AcceptTcpClient())
					Assert.True(comm.ClosePort());
				Assert.False(closed.WaitOne(500));
			}
			finally { listener.Stop(); }
		}

		// ieEx780Frame (MTHardwareStringMode takes the same path): a line with CR LF. ieEx310Frame:
		// the model's packet as it is; replies are whole packets. ieEx680Frame: STX..ETX; a lone
		// ACK is a reply.
		[Theory]
		[InlineData(ucCommServer.enumStringFrame.ieEx780Frame, "READ xu0101", "READ xu0101\r\n", "00R~admin~\r\n", "12 Access OK\r\n")]
		[InlineData(ucCommServer.enumStringFrame.ieEx310Frame, "\u00FF\u00FF\u00FF\u00FF\u00FF\u0002\u0008\u0001\u0001xu0101G", "\u00FF\u00FF\u00FF\u00FF\u00FF\u0002\u0008\u0001\u0001xu0101G",
			"\u00FF\u00FF\u00FF\u00FF\u00FF\u0002\u000D\u0000\u0001xu0101AdminZ", "\u00FF\u00FF\u00FF\u00FF\u00FF\u0002\u0008\u0000\u0001000000\u00D7")]
		[InlineData(ucCommServer.enumStringFrame.ieEx680Frame, "ER00,02", "\u0002ER00,02\u0003", "\u0002ABCD\u0003", "\u0006")]
		public void FrameWrapsMessagesAndCutsReplies(ucCommServer.enumStringFrame frame, string message, string sent, string reply1, string reply2)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			ucCommServer comm = Comm(((IPEndPoint)listener.LocalEndpoint).Port, frame);
			Replies replies = new Replies(comm);
			try
			{
				Assert.True(comm.OpenPort(true));
				using (TcpClient peer = listener.AcceptTcpClient())
				{
					NetworkStream stream = peer.GetStream();
					comm.SendDataToTerminal(Latin1.GetBytes(message));
					// Sized to the expected frame's char count, which equals its byte count in
					// Latin1.
					byte[] got = new byte[sent.Length];
					for (int n = 0; n < got.Length; )
						n += stream.Read(got, n, got.Length - n);
					Assert.Equal(sent, Latin1.GetString(got));

					// Two replies in one read.
					byte[] both = Latin1.GetBytes(reply1 + reply2);
					// Both replies go out in one write; the frame rule must cut them into two
					// events.
					stream.Write(both, 0, both.Length);
					Assert.Equal(reply1, replies.Next());
					Assert.Equal(reply2, replies.Next());

					// One reply over two reads.
					byte[] whole = Latin1.GetBytes(reply1);
					// For the ieEx780Frame row, "00R~admin~\r\n" is 12 bytes: 6 go first, no reply
					// may appear within 300 ms, and the other 6 complete a single reply.
					stream.Write(whole, 0, whole.Length / 2);
					string early;
					Assert.False(replies.Texts.TryTake(out early, 300));
					stream.Write(whole, whole.Length / 2, whole.Length - whole.Length / 2);
					Assert.Equal(reply1, replies.Next());
				}
				comm.ClosePort();
			}
			finally { listener.Stop(); }
		}

		[Fact]
		public void BinaryModePassesBytesUnchanged()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			ucCommServer comm = Comm(((IPEndPoint)listener.LocalEndpoint).Port, ucCommServer.enumStringFrame.ieEx780Frame);
			// With DataMode 1, bytes go out and come in without any frame added or cut.
			comm.DataMode = 1;
			Replies replies = new Replies(comm);
			try
			{
				Assert.True(comm.OpenPort(true));
				using (TcpClient peer = listener.AcceptTcpClient())
				{
					NetworkStream stream = peer.GetStream();
					comm.SendDataToTerminal(new byte[] { 0x43 });
					Assert.Equal(0x43, stream.ReadByte());
					byte[] block = Latin1.GetBytes("\u0002\u0001\u00FEab\ncd");
					stream.Write(block, 0, block.Length);
					Assert.Equal("\u0002\u0001\u00FEab\ncd", replies.Next());
					// Nothing follows the single byte, so no terminator was appended to it.
					Assert.False(stream.DataAvailable);
				}
				comm.ClosePort();
			}
			finally { listener.Stop(); }
		}
	}
}
