/*
 * Declares six named values for choosing how duplicates are handled.
 */
namespace PRITANEX.Collections
{
    public enum DuplicatePolicy
    {
        Ignore,
        ThrowException,
        MarkAsRemoved,
        Replace,
        Last,
        Separate
    }
}
