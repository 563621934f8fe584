/*
 * Holds two shared static string-to-int dictionaries, both starting as null.
 */
using System.Collections.Generic;
using System.Windows.Forms;

internal class CounterRegistry
{
    internal static Dictionary<string, int> KeyCounts = null;
    internal static Dictionary<string, int> KeyTallies = null;
}
