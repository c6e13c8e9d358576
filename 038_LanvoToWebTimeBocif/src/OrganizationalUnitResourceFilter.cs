/*
 * Defines the filter for organizational-unit queries, made of three operands: an internal id, an
 * identifier and an include-descendants flag. Properties lists those operands, AssignFromString
 * fills only the internal id, and Apply turns the filter into an ORM condition on the unit entity.
 * Apply checks in a fixed order: the descendants flag first, then the internal id, then the
 * identifier. A null result adds no restriction.
 */
using System.Collections.Generic;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class OrganizationalUnitResourceFilter : ResourceFilter
    {
        public OrganizationalUnitResourceFilter()
        {
            this.InternalId = new ResourceInternalIdentifier();
            this.Identifier = new ResourceIdentifier();
            this.IncludeDescendants = new ResourceFlag();
        }

        protected override ResourceFilterPropertyOperand[] Properties
        {
            get
            {
                return new ResourceFilterPropertyOperand[]
                {
                    this.InternalId, 
                    this.Identifier,
                    this.IncludeDescendants
                };
            }
        }

        public ResourceInternalIdentifier InternalId { get; private set; }
        public ResourceIdentifier Identifier { get; private set; }
        public ResourceFlag IncludeDescendants { get; private set; }

        public List<int> DescendantHint { get; set; }

        public PRITANEX.Shared.Orm.Operand Apply(LanvoTo.Entities.OUOID.Operands op)
        {
            // The flag takes precedence over any id: when it is set, no condition is applied,
            // which is how GetOrganizationalUnitDescendantsWithInclude reads all units.
            if (IncludeDescendants.Value)
            {
                return null;
            }
            if (InternalId.HasValue)
            {
                return op.Id == InternalId.Value;
            }
            if (Identifier.Value != null)
            {
                // The requested unit is specified with an external id.
                // Determine if it is a LanvoTo external id or
                // an external id from legacy system.
                int? lanvoToId = IdentifierTransformations.ToInternalId(Identifier.Value);
                // For example, an identifier that converts to internal id 17 becomes op.Id == 17.
                // One that does not convert must match the external id by its Value and the
                // external system's name by its Source, and the & combination requires both.
                if (lanvoToId.HasValue)
                {
                    // TS External id
                    return op.Id == lanvoToId.Value;
                }
                else
                {
                    // Legacy external id
                    return op.OUExternalIdOrNullByOid_OUId.ExternalId == Identifier.Value.Value
                        & op.OUExternalIdOrNullByOid_OUId.ExternalSystemOrNull.Name == Identifier.Value.Source;
                }
            }
            return null;
        }

        public override void AssignFromString(string filter)
        {
            // Only the internal id is read from the string; the identifier and the flag keep their
            // current values.
            InternalId.TryParse(filter);
        }
    }
}
