/*
 * Gives entities an optional From and To date, with matching operands for use in filters.
 */
using System;
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    public interface IHistoryEntity
    {
        DateTime? From { get; set; }
        DateTime? To { get; set; }
    }
    public interface IHistoryOperands
    {
        PropertyOperand From { get; }
        PropertyOperand To { get; }
    }
}
