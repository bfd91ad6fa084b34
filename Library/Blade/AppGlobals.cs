/*
 * Holds settings shared across the program: two enums whose extra names are aliases of their
 * primary members, a title string, two status codes, and a text encoding that is created on first
 * read and then reused.
 */
using System;
using System.Text;
using Microsoft.Win32;

namespace Blade {
	/// <summary>
	/// Primary members run from 0 to 14 in order; each alias below reuses one of those values, so a
	/// switch allows one case label per value and ToString on an aliased value may print any of its
	/// names.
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
		DisableAndReload,

		// The names the tree, the forms engine and the program use.
		RefreshNone = None, NO_CHANGE = None, REFRESH_NONE = None,
		SHOW = Show, REFRESH_SHOW = Show, REFRESHTYPE_VISABLE = Show,
		HIDE = Hide, REFRESH_HIDE = Hide, REFRESHTYPE_INVISABLE = Hide,
		ENABLE = Enable, REFRESH_ENABLE = Enable, REFRESHTYPE_ENABLE = Enable,
		DISABLE = Disable, REFRESH_DISABLE = Disable, REFRESHTYPE_DISABLE = Disable,
		SHOW_AND_ENABLE = ShowAndEnable, REFRESH_ENABLEANDSHOW = ShowAndEnable, REFRESHTYPE_SHOW = ShowAndEnable,
		SHOW_AND_DISABLE = ShowAndDisable, REFRESH_SHOWANDDISABLE = ShowAndDisable, REFRESHTYPE_HIDE = ShowAndDisable,
		HIDE_AND_ENABLE = HideAndEnable, REFRESH_HIDEANDENABLE = HideAndEnable, REFRESHTYPE_INVISABLEENABLE = HideAndEnable,
		HIDE_AND_DISABLE = HideAndDisable, REFRESH_HIDEANDDISABLE = HideAndDisable, REFRESHTYPE_INACTIVE = HideAndDisable,
		REFRESH_RELOAD = Reload, REFRESHTYPE_RELOAD = Reload,
		REFRESH_SHOWANDRELOAD = ShowAndReload, REFRESHTYPE_VISABLERELOAD = ShowAndReload,
		REFRESH_SHOWANDENABLEANDRELOAD = ShowEnableAndReload, REFRESHTYPE_SHOWRELOAD = ShowEnableAndReload,
		REFRESH_SHOWANDDISABLEANDRELOAD = ShowDisableAndReload, REFRESHTYPE_HIDERELOAD = ShowDisableAndReload,
		REFRESH_ENABLEANDRELOAD = EnableAndReload, REFRESHTYPE_ENABLERELOAD = EnableAndReload,
		REFRESH_DISABLEANDRELOAD = DisableAndReload, REFRESHTYPE_DISABLERELOAD = DisableAndReload
	};

	/// <summary>
	/// Numbering starts at 1, so default(TreeNavigation), which is 0, matches no named member.
	/// </summary>
	public enum TreeNavigation {
		FIRST_NODE = 1,
		NEXT_NODE,
		PREV_NODE,
		LAST_NODE,
		PAGEUP_NODE,
		PAGEDOWN_NODE,

		// The names the tree and the program use.
		TOP_NODE = FIRST_NODE, TREE_NODE_POSITION_TOP = FIRST_NODE,
		PREVIOUS_NODE = PREV_NODE, TREE_NODE_POSITION_BOTTOM = LAST_NODE
	};

	public class AppGlobals {
		public static string APPTITLE = "InSite";

		public static int NO_ERROR = 0;
		public static int PRODUCT_MISMATCH = 1;

		public static System.Text.Encoding m_InSiteEncoding;

		/// <summary>
		/// Looks up ISO-8859-1 on the first get and caches it; if that throws, the message goes to
		/// the console and ASCII is cached instead, so later gets never retry.
		/// </summary>
		public static System.Text.Encoding InSiteEncoding {
			get {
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
