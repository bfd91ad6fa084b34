using System;
using System.Text;
using Microsoft.Win32;

namespace Blade {
	/// <summary>
	/// Combined values list each mix of visibility, enabled state and reload as its own member.
	/// </summary>
	public enum RefreshType {
		None = 0,
		Show,
		Hide,
		Enable,
		Disable,
		ShowAndEnable,
		ShowAndDisable,
		HideAndEnable,
		HideAndDisable,
		Reload,
		ShowAndReload,
		ShowEnableAndReload,
		ShowDisableAndReload,
		EnableAndReload,
		DisableAndReload
	};

	/// <summary>
	/// Numbering starts at one, so zero means no navigation.
	/// </summary>
	public enum TreeNavigation {
		FIRST_NODE = 1,
		NEXT_NODE,
		PREV_NODE,
		LAST_NODE,
		PAGEUP_NODE,
		PAGEDOWN_NODE
	};

	public class AppGlobals {
		public static string APPTITLE = "InSite";

		public static int NO_ERROR = 0;
		public static int PRODUCT_MISMATCH = 1;

		public static System.Text.Encoding m_InSiteEncoding;

		public static System.Text.Encoding InSiteEncoding {
			get {
				// Built lazily on first read; if ISO-8859-1 is unavailable, ASCII is kept instead,
				// so later reads never retry the lookup.
				if( null == m_InSiteEncoding ) {
					try {
						m_InSiteEncoding = System.Text.Encoding.GetEncoding( "ISO-8859-1" );
					}
					catch( Exception e ) {
						System.Console.WriteLine( "Globals InSiteEncoding " + e.Message );
						m_InSiteEncoding = System.Text.Encoding.ASCII;
					}
				}
				return m_InSiteEncoding;
			}
		}
	}
}
