/*
 * Value structs with int and handle fields laid out in declared order, named after Win32 records.
 */
using System;
using System.Windows.Forms;

namespace RenreVex.Win32 {
	public struct RECT 
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
	public struct CHARRANGE 
	{
		public int cpMin;
		public int cpMax;
	}

	/// <summary>
	/// Embeds RECT and CHARRANGE values inline, not as references.
	/// </summary>
	public struct FORMATRANGE 
	{
		public IntPtr hdc;
		public IntPtr hdcTarget;
		public RECT rc;
		public RECT rcPage;
		public CHARRANGE chrg;
	}

	public struct SIZE 
	{
		public int cx;
		public int cy;
	}

}
