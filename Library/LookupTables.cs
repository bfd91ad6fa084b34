internal partial class LookupTables
{
	/// <summary>
	/// Like the fields below, this has no initializer, so it stays null until assigned, and being
	/// static it is one table shared by all code in the program.
	/// </summary>
	internal static System.Collections.Hashtable Entries;

	internal static System.Collections.Hashtable Names;

	internal static System.Collections.Hashtable Values;

	internal static System.Collections.Hashtable Keys;

	internal static System.Collections.Hashtable Aliases;

	internal static System.Collections.Hashtable Indexes;

	internal static System.Collections.Hashtable Mappings;

	internal static System.Collections.Hashtable Labels;

	internal static System.Collections.Hashtable Codes;

	/// <summary>
	/// A Hashtable indexer returns null for an absent key rather than throwing, and values come
	/// back as object, so readers must cast them.
	/// </summary>
	internal static System.Collections.Hashtable Options;
}
