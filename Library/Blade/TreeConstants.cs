/*
 * Holds the text tokens for node refresh, navigation, comparison and repeat delimiters, plus one
 * byte access value.
 */
namespace Blade {
	public class TreeConstants {
		/// <summary>
		/// Being const, these values are copied into each calling assembly when it compiles, so
		/// changing one requires rebuilding those callers.
		/// </summary>
		public const string NodeRefreshShow = "show";
		public const string NodeRefreshHide = "hide";
		public const string NodeRefreshEnable = "enable";
		public const string NodeRefreshDisable = "disable";
		public const string NodeRefreshReload = "reload";
		public const string NodeNavigateFirst = "first";
		public const string NodeNavigateNext = "next";
		public const string NodeNavigatePrev = "prev";
		public const string NodeNavigateLast = "last";
		public const string EqualityOperator = "=";
		public const string InEqualityOperator = "!=";
		public const string NodeRepeatBegin = "{";
		public const string NodeRepeatEnd = "}";
		public const byte ADMIN_ACCESS = (byte)(4);
	}
}
