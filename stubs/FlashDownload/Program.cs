// Stand-in for the maker's flash-download program (another program, not to be had here). InSite's
// Tools > Flash download starts it as FlashDownload.exe beside InSite.exe. It flashes nothing: it
// shows what it was asked to download (the file and port arguments it got, if any) and exits.
using System;
using System.Windows.Forms;

namespace FlashDownload
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			string sAsked = args.Length == 0 ? "no file or port given" : string.Join(" ", args);
			Console.WriteLine("FlashDownload stand-in: " + sAsked);
			MessageBox.Show("Asked to download: " + sAsked + "\r\nThis stand-in flashes nothing.", "FlashDownload (stand-in)");
		}
	}
}
