/*
 * Exposes ReasonGroup columns as query operands and lets queries walk from a group to the rows
 * that point at it. Column properties map ordinals 2 to 4 to Name, Text and ReasonGroupFunction
 * through GetProperty. The two relations run in reverse: the relation operand is the other
 * entity's ReasonGroupId column, and this instance is passed as the source. A forward foreign-key
 * navigation does the opposite, using a local column as the relation and null as the source.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    public partial class ReasonGroup
    {
        public class Operands : EntityOperands
        {
            public Operands() : this(false)
            {
            }

            internal Operands(bool isSingleton)
                : base(typeof(ReasonGroup), isSingleton)
            {
            }
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(ReasonGroup), relation, source, orNull)
            {
            }

            public override DataEntity CreateEntity()
            {
                return new ReasonGroup();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<ReasonGroup>();
            }
            public PropertyOperand Name
            {
                get
                {
                    return GetProperty(2);
                }

            }
            public PropertyOperand Text
            {
                get
                {
                    return GetProperty(3);
                }

            }
            public PropertyOperand ReasonGroupFunction
            {
                get
                {
                    return GetProperty(4);
                }

            }
            	
            /// <summary>
            /// Joins Contract2ReasonGroup rows whose ReasonGroupId refers to this group, using the
            /// shared Contract2ReasonGroup.Op only to get that column operand. The OrNull variant
            /// differs only by passing orNull as true, and the RegistrationReason pair below
            /// follows the same pattern.
            /// </summary>
            public Contract2ReasonGroup.Operands Contract2ReasonGroupByReasonGroup
            {
                get
                {
                    return new Contract2ReasonGroup.Operands(Contract2ReasonGroup.Op.ReasonGroupId, this, false);
                }
            }
            public Contract2ReasonGroup.Operands Contract2ReasonGroupOrNullByReasonGroup
            {
                get
                {
                    return new Contract2ReasonGroup.Operands(Contract2ReasonGroup.Op.ReasonGroupId, this, true);
                }
            }
            	
            public RegistrationReason.Operands RegistrationReasonByReasonGroup
            {
                get
                {
                    return new RegistrationReason.Operands(RegistrationReason.Op.ReasonGroupId, this, false);
                }
            }
            public RegistrationReason.Operands RegistrationReasonOrNullByReasonGroup
            {
                get
                {
                    return new RegistrationReason.Operands(RegistrationReason.Op.ReasonGroupId, this, true);
                }
            }
            public override EntityOperands Clone()
            {
              Operands result = new Operands(relation, source, orNull);
              return result;
            }

            /// <summary>
            /// Creates a fresh operand set from the same relation, source and orNull, lets the
            /// filter delegate build its condition against it, and stores that condition on the
            /// copy.
            /// </summary>
            public Operands WithFilter(JoinFilter<Operands> filter)
            {
              Operands result = new Operands(relation, source, orNull);
              result.SetFilter(filter(result));
              return result;
            }

            public Operands WithLock(TableLock lockHint)
            {
              Operands result = new Operands(relation, source, orNull);
              result.SetLockHint(lockHint);
              return result;
            }
        }
    }
}
