namespace PRITANEX.Collections
{
    /// <summary>
    /// Trailing optional parameter of the helpers whose signature System.Linq also has: where a
    /// file imports both namespaces, System.Linq's method wins instead of an ambiguous call.
    /// </summary>
    public sealed class LinqFirst
    {
        LinqFirst() { }
    }
}
