using System.Collections;
using System.IO.Ports;
using System.Windows.Forms;
using Blade;

//Lib
using Insite.Authority;

/// <summary>
/// 不得不用的全局变量。
/// </summary>
internal class HashtableRegistry
{
    /// <summary>
    /// All ten tables start null, so each must be created before first use. Being static, they are
    /// shared across every form and thread without any locking.
    /// </summary>
    internal static System.Collections.Hashtable PrimaryTable = null;
    internal static System.Collections.Hashtable SecondaryTable = null;
    internal static System.Collections.Hashtable TertiaryTable = null;
    internal static System.Collections.Hashtable QuaternaryTable = null;
    internal static System.Collections.Hashtable QuinaryTable = null;
    internal static System.Collections.Hashtable SenaryTable = null;
    internal static System.Collections.Hashtable SeptenaryTable = null;
    internal static System.Collections.Hashtable OctonaryTable = null;
    internal static System.Collections.Hashtable NonaryTable = null;
    internal static System.Collections.Hashtable DenaryTable = null;
}
