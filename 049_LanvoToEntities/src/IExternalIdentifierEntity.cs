/*
 * Pairs an entity contract carrying an external id and its external system with an operands
 * contract that exposes the same fields, plus the system's key and an OrNull form, for filters and
 * joins.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    public interface IExternalIdentifierEntity
    {
        string ExternalId { get; set; }
        ExternalSystem ExternalSystem { get; set; }
    }
    public interface IExternalIdentifierOperands
    {
        PropertyOperand ExternalId { get; }
        PropertyOperand ExternalSystemId { get; }
        ExternalSystem.Operands ExternalSystem { get; }
        ExternalSystem.Operands ExternalSystemOrNull { get; }
    }
}
