/*
 * Declares process-wide static hashtables on an internal class. None is created here, so each
 * stays null until some code assigns it.
 */
using System.Collections;

internal class Generic
{
	internal static Hashtable BladeGenericTypeConverter;
	internal static Hashtable BladeResizeGenericTypeConverter;
	internal static Hashtable Table3;
	internal static Hashtable Table4;
	internal static Hashtable Table5;
	internal static Hashtable Table6;
	internal static Hashtable Table7;
	internal static Hashtable Table8;
	internal static Hashtable Table9;
	internal static Hashtable Table10;
	internal static Hashtable Table11;
	internal static Hashtable Table12;
	internal static Hashtable Table13;
	internal static Hashtable Table14;
}//end class
