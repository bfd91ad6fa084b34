/*
 * Holds process-wide Hashtable references as static fields that all start null. Nothing in this
 * class creates or fills them, so any code reading a table must run after that table has been
 * assigned.
 */
using System.Collections;
using System.IO.Ports;
using System.Windows.Forms;
using Blade;

//Lib

/// <summary>
/// 不得不用的全局变量。
/// </summary>
internal class HashtableRegistry
{
    /// <summary>
    /// Each field is one shared static reference, so a single assignment replaces the table for
    /// every user, and calling a member on a table before assignment throws NullReferenceException.
    /// </summary>
    internal static System.Collections.Hashtable PrimaryTable = null;
    internal static System.Collections.Hashtable SecondaryTable = null;
    internal static System.Collections.Hashtable TertiaryTable = null;
    internal static System.Collections.Hashtable SetVariableCases = null;
    internal static System.Collections.Hashtable ResponseCommands = null;
    internal static System.Collections.Hashtable DataTypes = null;
    internal static System.Collections.Hashtable SeptenaryTable = null;
    internal static System.Collections.Hashtable OctonaryTable = null;
    internal static System.Collections.Hashtable FunctionCases = null;
    internal static System.Collections.Hashtable DenaryTable = null;

    // The IND560 model's tables; InSiteTerminal names this class LookupCaches.
    internal static Hashtable MapCache = null;
    /// <summary>
    /// These seven share the null start and global scope of the tables above; Hashtable is
    /// non-generic, so stored values come back as object and need casting.
    /// </summary>
    internal static Hashtable IndexCache = null;
    internal static Hashtable ValueLookup = null;
    internal static Hashtable ScaleCache = null;
    internal static Hashtable MessageCache = null;
    internal static Hashtable ParamCache = null;
    internal static Hashtable StateCache = null;
}
