/*
 * Declares the operations and usage conditions for account coding rules; the term editor localizes
 * both usage values.
 */
namespace LanvoTo.Rule.AccountCoding
{
    public enum AccountCodingOperation
    {
        Increase,
        Decrease,
        IncreaseIfGreaterThanValue,
        IncreaseIfLessThanValue,
        DecreaseIfGreaterThanValue,
        DecreaseIfLessThanValue
    }

    public enum AccountCodingTermUsage
    {
        IfLessThanZero,
        IfGreaterThanZero
    }
}
