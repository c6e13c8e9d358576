/*
 * Declares four shared static lookup tables, each mapping a string to an integer index.
 */
using System.Collections.Generic;

internal class ComparisonIndexTables
{
    internal static Dictionary<string, int> DescriptionIndexes;
    internal static Dictionary<string, int> SourceIndexes;
    internal static Dictionary<string, int> TargetIndexes;
    internal static Dictionary<string, int> ValueIndexes;
}
