/*
 * Maps TSCompetency rows, which carry only a name besides the key and row version, and describes
 * them for queries. GetOperands returns the static Op. The single navigation reaches
 * ActivityResourceRequirementCompencyAssignment rows through that table's CompetencyId column. It
 * appears as a collection on the entity and as a pair of joinable operands in Operands.
 */
#pragma warning disable

using PRITANEX.Shared.Orm;
using PRITANEX.Shared.DateSet;



namespace LanvoTo.Entities
{
    [DataTable("TSCompetency")]
    public class Competency : DataEntity
    {
        static public readonly Operands Op = new Operands( true );

        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        static public string CName_pk => "pk";
        [DataColumn("pk", 0, typeof(int?), IsIdentity=true)]
        public override int? Id => GetValue<int?>( 0 );

        static public string CName_rowVersion => "rowVersion";
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion=true)]
        public override int? RowVersion => GetValue<int?>( 1 );

        static public string CName_name => "name";
        /// <summary>
        /// Ordinal 2 here, in Operands.Name and in the CName_name string must stay aligned. The
        /// name has no IsNullable flag and is at most 50 characters.
        /// </summary>
        [DataColumn("name", 2, typeof(string), MaxLength=50 )]
        public string Name { get => GetValue<string>( 2 ); set => SetValue( 2, value ); }


        #region Related Entities

        /// <summary>
        /// Hidden from the debugger, so inspecting a Competency does not run GetRelatedValues.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<ActivityResourceRequirementCompencyAssignment> ActivityResourceRequirementCompencyAssignmentByCompetency { get => GetRelatedValues<ActivityResourceRequirementCompencyAssignment, ActivityResourceRequirementCompencyAssignment.Operands>( ActivityResourceRequirementCompencyAssignment.Op.CompetencyId ); }
        #endregion


        public class Operands : EntityOperands
        {
            public Operands( )
            : this( false )
            {
            }

            /// <summary>
            /// Op is built with isSingleton true, while the public parameterless constructor passes
            /// false.
            /// </summary>
            internal Operands( bool isSingleton )
            : base( typeof( Competency ), isSingleton )
            {
            }

            public Operands( PropertyOperand relation, EntityOperands source, bool orNull )
            : base( typeof( Competency ), relation, source, orNull )
            {
            }

            public override DataEntity CreateEntity( )
            {
                return new Competency( );
            }

            public override IRelatedCollection CreateRelatedCollection( )
            {
                return new RelatedCollection<Competency>();
            }

            public PropertyOperand Name => GetProperty( 2 );

            #region Related Entities

            /// <summary>
            /// The orNull flag is the only difference between these two. Both use the assignment
            /// table's CompetencyId operand as relation and this instance as source.
            /// </summary>
            public ActivityResourceRequirementCompencyAssignment.Operands ActivityResourceRequirementCompencyAssignmentByCompetency => new ActivityResourceRequirementCompencyAssignment.Operands( ActivityResourceRequirementCompencyAssignment.Op.CompetencyId, this, false );
            public ActivityResourceRequirementCompencyAssignment.Operands ActivityResourceRequirementCompencyAssignmentOrNullByCompetency => new ActivityResourceRequirementCompencyAssignment.Operands( ActivityResourceRequirementCompencyAssignment.Op.CompetencyId, this, true );
            #endregion


            public override EntityOperands Clone( )
            {
                return new Operands( this.relation, this.source, this.orNull );
            }

            /// <summary>
            /// The filter callback receives the fresh copy, so the stored filter is built over the
            /// copy's own properties.
            /// </summary>
            new public Operands WithFilter( JoinFilter<Operands> filter )
            {
                var result = new Operands( this.relation, this.source, this.orNull );
                result.SetFilter( filter( result ) );
                return result;
            }

            /// <summary>
            /// Sets the lock hint on a new copy rather than on this instance, so a shared instance
            /// such as Op is not changed by this call.
            /// </summary>
            new public Operands WithLock( TableLock lockHint )
            {
                var result = new Operands( this.relation, this.source, this.orNull );
                result.SetLockHint( lockHint );
                return result;
            }
        }
    }
}
