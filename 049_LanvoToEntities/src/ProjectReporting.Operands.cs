/*
 * Describes ProjectReporting columns and relations as query operands rather than values. Each
 * column property asks the base EntityOperands for the PropertyOperand at that column's ordinal,
 * and each navigation property wraps a foreign-key operand in the target entity's Operands. The
 * ordinals 2 to 10 match the DataColumn ordinals declared on the entity, so if an ordinal changes
 * there it must change here too. The entity's static Op is built through the internal singleton
 * constructor, while the public constructors create standalone or relation-based operand sets.
 * Clone, WithFilter and WithLock each return a new instance rather than altering the current one.
 */
using PRITANEX.Shared.Orm;
using System.Diagnostics;

namespace LanvoTo.Entities
{
    public partial class ProjectReporting
    {
        public class Operands : EntityOperands
        {
            /// <summary>
            /// Chains to the internal constructor with isSingleton false, which gives a standalone
            /// operand set separate from the shared Op instance.
            /// </summary>
            public Operands() : this(false)
            {
            }

            internal Operands(bool isSingleton)
                : base(typeof(ProjectReporting), isSingleton)
            {
            }
            /// <summary>
            /// Used when this entity is reached through another entity's property: relation is the
            /// joining column, source is the operand set it starts from, and orNull is passed to
            /// the base unchanged.
            /// </summary>
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(ProjectReporting), relation, source, orNull)
            {
            }

            public override DataEntity CreateEntity()
            {
                return new ProjectReporting();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<ProjectReporting>();
            }
            /// <summary>
            /// Ordinal 2 is the from column, the first one after pk at 0 and rowVersion at 1.
            /// </summary>
            public PropertyOperand From
            {
                get
                {
                    return GetProperty(2);
                }

            }
            public PropertyOperand To
            {
                get
                {
                    return GetProperty(3);
                }

            }
            public PropertyOperand ActivityId
            {
                get
                {
                    return GetProperty(4);
                }

            }
            public PropertyOperand TimeAmount
            {
                get
                {
                    return GetProperty(5);
                }

            }
            public PropertyOperand UnitAmount
            {
                get
                {
                    return GetProperty(6);
                }

            }
            public PropertyOperand Percentage
            {
                get
                {
                    return GetProperty(7);
                }

            }
            public PropertyOperand ResourceMembershipOId
            {
                get
                {
                    return GetProperty(8);
                }

            }
            public PropertyOperand SecondUnitAmount
            {
                get
                {
                    return GetProperty(9);
                }

            }
            public PropertyOperand IsManualTransaction
            {
                get
                {
                    return GetProperty(10);
                }

            }
            	
            /// <summary>
            /// Navigates to Activity through ordinal 4, the fk_activity column, and passes null as
            /// the source. ActivityOrNull builds the same operand but passes orNull as true.
            /// </summary>
            public Activity.Operands Activity
            {
                get
                {
                    return new Activity.Operands(GetProperty(4), null, false);
                }
            }
            public Activity.Operands ActivityOrNull
            {
                get
                {
                    return new Activity.Operands(GetProperty(4), null, true);
                }
            }
            	
            public ResourceMembershipOID.Operands ResourceMembershipO
            {
                get
                {
                    return new ResourceMembershipOID.Operands(GetProperty(8), null, false);
                }
            }
            public ResourceMembershipOID.Operands ResourceMembershipOOrNull
            {
                get
                {
                    return new ResourceMembershipOID.Operands(GetProperty(8), null, true);
                }
            }
            public override EntityOperands Clone()
            {
              Operands result = new Operands(relation, source, orNull);
              return result;
            }

            /// <summary>
            /// The filter delegate receives the new instance, so the column operands it picks refer
            /// to the copy that then stores the filter. The current instance is left unchanged.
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
