/*
 * Kinds of value error an editor reports through SetValueError.
 */
namespace ZenvoVo
{
    public enum ValueError
    {
        Null = 0,
        TooSmall = 1,
        TooLarge = 2,
        Format = 3,
        Custom = 4,
        Updated = 5
    }
}
