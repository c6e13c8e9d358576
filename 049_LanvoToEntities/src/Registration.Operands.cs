/*
 * Declares query operands for Registration rows, keyed by the same column ordinals as the entity:
 * 2 for the employee key, 3 for time, 4 for the source key, 5 for the deleted flag, 6 for the
 * work-pass key, 7 for the reason key and 8 for direction. Four navigation pairs wrap the
 * foreign-key operands at 7, 6, 2 and 4 in the Operands of RegistrationReason, Workpass,
 * EmployeeOID and RegistrationSource. In each pair, the plain form and the OrNull form differ only
 * in the orNull flag passed to the target constructor. Copies made by Clone, WithFilter and
 * WithLock keep the relation, source and orNull of the original.
 */
using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities
{
    public partial class Registration
    {
        public class Operands : EntityOperands
        {
            public Operands() : this(false)
            {
            }

            /// <summary>
            /// Reachable only from within the assembly. The entity's static Op is created through
            /// it with isSingleton true.
            /// </summary>
            internal Operands(bool isSingleton)
                : base(typeof(Registration), isSingleton)
            {
            }
            public Operands(PropertyOperand relation, EntityOperands source, bool orNull)
                : base(typeof(Registration), relation, source, orNull)
            {
            }

            public override DataEntity CreateEntity()
            {
                return new Registration();
            }

            public override IRelatedCollection CreateRelatedCollection()
            {
                return new RelatedCollection<Registration>();
            }
            public PropertyOperand EmpId
            {
                get
                {
                    return GetProperty(2);
                }

            }
            public PropertyOperand Time
            {
                get
                {
                    return GetProperty(3);
                }

            }
            public PropertyOperand SourceId
            {
                get
                {
                    return GetProperty(4);
                }

            }
            /// <summary>
            /// Ordinal 5 is the bool deleted column, exposed like any other column operand so
            /// filters can use it.
            /// </summary>
            public PropertyOperand Deleted
            {
                get
                {
                    return GetProperty(5);
                }

            }
            public PropertyOperand WorkPassId
            {
                get
                {
                    return GetProperty(6);
                }

            }
            public PropertyOperand ReasonId
            {
                get
                {
                    return GetProperty(7);
                }

            }
            public PropertyOperand Direction
            {
                get
                {
                    return GetProperty(8);
                }

            }
            	
            /// <summary>
            /// Goes from a registration to its RegistrationReason through the fk_reason operand at
            /// ordinal 7 and passes null as the source. The reverse relations of ReasonGroup pass
            /// this instead.
            /// </summary>
            public RegistrationReason.Operands Reason
            {
                get
                {
                    return new RegistrationReason.Operands(GetProperty(7), null, false);
                }
            }
            public RegistrationReason.Operands ReasonOrNull
            {
                get
                {
                    return new RegistrationReason.Operands(GetProperty(7), null, true);
                }
            }
            	
            public Workpass.Operands WorkPass
            {
                get
                {
                    return new Workpass.Operands(GetProperty(6), null, false);
                }
            }
            public Workpass.Operands WorkPassOrNull
            {
                get
                {
                    return new Workpass.Operands(GetProperty(6), null, true);
                }
            }
            	
            /// <summary>
            /// Emp navigates through ordinal 2, the EmpId column, which the entity declares as a
            /// non-nullable foreign key to EmployeeOID.
            /// </summary>
            public EmployeeOID.Operands Emp
            {
                get
                {
                    return new EmployeeOID.Operands(GetProperty(2), null, false);
                }
            }
            public EmployeeOID.Operands EmpOrNull
            {
                get
                {
                    return new EmployeeOID.Operands(GetProperty(2), null, true);
                }
            }
            	
            public RegistrationSource.Operands Source
            {
                get
                {
                    return new RegistrationSource.Operands(GetProperty(4), null, false);
                }
            }
            public RegistrationSource.Operands SourceOrNull
            {
                get
                {
                    return new RegistrationSource.Operands(GetProperty(4), null, true);
                }
            }
            public override EntityOperands Clone()
            {
              Operands result = new Operands(relation, source, orNull);
              return result;
            }

            public Operands WithFilter(JoinFilter<Operands> filter)
            {
              Operands result = new Operands(relation, source, orNull);
              result.SetFilter(filter(result));
              return result;
            }

            /// <summary>
            /// Returns a copy that carries the lock hint. The original instance, including the
            /// shared Op, gets no hint from this call.
            /// </summary>
            public Operands WithLock(TableLock lockHint)
            {
              Operands result = new Operands(relation, source, orNull);
              result.SetLockHint(lockHint);
              return result;
            }
        }
    }
}
