// Stand-in for a weighing terminal (the device can't be had here): listens on 127.0.0.1 and answers
// as one model, IND560, IND780, IND310 or IND130, what the program's model classes send over
// Ethernet, from a variable store it keeps (optionally in a file of id=value lines). Lines typed on
// its standard input (id=value) set a variable, e.g. the IND130's load cell "count".
//   mono out/Terminal.exe IND560 4001 [store.txt]
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Terminal
{
	public class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("Terminal.exe IND560|IND780|IND310|IND130 PORT [STOREFILE]");
				return 1;
			}
			TerminalServer server = new TerminalServer(args[0], new VariableStore(args.Length > 2 ? args[2] : null));
			server.Start(Convert.ToInt32(args[1]));
			Console.WriteLine("{0} terminal on 127.0.0.1:{1}", server.Model, server.Port);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				int n = line.IndexOf('=');
				if (n > 0)
					server.Store.Set(line.Substring(0, n).Trim(), line.Substring(n + 1));
			}
			// Without standard input it serves until it is stopped.
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}

	/// <summary>
	/// The terminal's variables by id (case-insensitive). With a file, it starts from the file's
	/// id=value lines and writes every change back.
	/// </summary>
	public class VariableStore
	{
		private Dictionary<string, string> m_Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string m_sFile;

		public VariableStore(string sFile)
		{
			m_sFile = sFile;
			if (sFile == null || !File.Exists(sFile))
				return;
			foreach (string line in File.ReadAllLines(sFile))
			{
				int n = line.IndexOf('=');
				if (n > 0)
					m_Values[line.Substring(0, n)] = line.Substring(n + 1);
			}
		}

		/// <summary>
		/// The value, or null for a variable the terminal doesn't have.
		/// </summary>
		public string Get(string sId)
		{
			lock (m_Values)
			{
				string sValue;
				return m_Values.TryGetValue(sId, out sValue) ? sValue : null;
			}
		}

		public void Set(string sId, string sValue)
		{
			lock (m_Values)
			{
				m_Values[sId] = sValue;
				if (m_sFile == null)
					return;
				List<string> lines = new List<string>();
				foreach (KeyValuePair<string, string> pair in m_Values)
					lines.Add(pair.Key + "=" + pair.Value);
				File.WriteAllLines(m_sFile, lines.ToArray());
			}
		}

		/// <summary>
		/// Gives a variable its factory value unless the store already holds one.
		/// </summary>
		public void Default(string sId, string sValue)
		{
			if (Get(sId) == null)
				Set(sId, sValue);
		}
	}
}
