/*
 * Declares two static Hashtable fields shared across the LookupTables class.
 */
using System.Collections;

internal partial class LookupTables
{
	/// <summary>
	/// Without an initializer, this starts null until something assigns it.
	/// </summary>
	internal static Hashtable Buckets;

	internal static Hashtable Records;
}
