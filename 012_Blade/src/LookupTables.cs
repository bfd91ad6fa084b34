using System.Collections;

/// <summary>
/// Static fields stay null until assigned; Hashtable stores untyped object keys.
/// </summary>
internal class LookupTables
{
	internal static Hashtable Entries;

	internal static Hashtable Mappings;

	internal static Hashtable Buckets;

	internal static Hashtable Records;
}
