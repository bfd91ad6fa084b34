/*
 * Declares three overloads of the user32 SendMessage call, differing only in whether wParam and
 * lParam pass as int or IntPtr; the private constructor blocks creating instances.
 */
using System;
using System.Runtime.InteropServices;

namespace RenreVex.Win32
{
	/// <summary>
	/// A library of pInvoke calls.
	/// </summary>
	public class WindowsAPI
	{
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam); 

		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam); 

		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam); 
 
		private WindowsAPI() {}
	}
}
