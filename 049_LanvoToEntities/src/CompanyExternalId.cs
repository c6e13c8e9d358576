/*
 * Maps TSCompanyExternalId rows, each linking one company to an external system by an external id
 * string, and gives their query operands. Ordinals tie each column's attribute, accessor and
 * GetProperty call together: 2 is fk_externalSystem, 3 is externalId and 4 is fk_company. The
 * Company and ExternalSystem properties work through those same foreign key ordinals.
 * Company.CompanyExternalIdByCompany finds these rows through Op.CompanyId.
 */
#pragma warning disable

using PRITANEX.Shared.Orm;
using PRITANEX.Shared.DateSet;



namespace LanvoTo.Entities
{
    [DataTable("TSCompanyExternalId")]
    public class CompanyExternalId : DataEntity, IExternalIdentifierEntity
    {
        static public readonly Operands Op = new Operands( true );

        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        static public string CName_pk_map => "pk_map";
        [DataColumn("pk_map", 0, typeof(int?), IsIdentity=true)]
        public override int? Id => GetValue<int?>( 0 );

        static public string CName_rowVersion => "rowVersion";
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion=true)]
        public override int? RowVersion => GetValue<int?>( 1 );

        static public string CName_fk_externalSystem => "fk_externalSystem";
        /// <summary>
        /// Typed int rather than int? and lacking IsNullable, so every row names an external
        /// system. Ordinal 2 is also the slot the ExternalSystem navigation reads and writes.
        /// </summary>
        [DataColumn("fk_externalSystem", 2, typeof(int), IsForeign=true, ForeignType=typeof(ExternalSystem) )]
        public int ExternalSystemId { get => GetValue<int>( 2 ); set => SetValue( 2, value ); }

        static public string CName_externalId => "externalId";
        /// <summary>
        /// The company's identifier inside the external system: not nullable, at most 50
        /// characters.
        /// </summary>
        [DataColumn("externalId", 3, typeof(string), MaxLength=50 )]
        public string ExternalId { get => GetValue<string>( 3 ); set => SetValue( 3, value ); }

        static public string CName_fk_company => "fk_company";
        [DataColumn("fk_company", 4, typeof(int), IsForeign=true, ForeignType=typeof(Company) )]
        public int CompanyId { get => GetValue<int>( 4 ); set => SetValue( 4, value ); }


        #region Related Entities

        /// <summary>
        /// Goes through ordinal 4, the fk_company slot, so it works on the same column as
        /// CompanyId.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public Company Company { get => GetRelatedValue<Company, Company.Operands>( 4 ); set => SetRelatedValue( 4, value ); }

        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public ExternalSystem ExternalSystem { get => GetRelatedValue<ExternalSystem, ExternalSystem.Operands>( 2 ); set => SetRelatedValue( 2, value ); }

        #endregion


        public class Operands : EntityOperands, IExternalIdentifierOperands
        {
            public Operands( )
            : this( false )
            {
            }

            internal Operands( bool isSingleton )
            : base( typeof( CompanyExternalId ), isSingleton )
            {
            }

            public Operands( PropertyOperand relation, EntityOperands source, bool orNull )
            : base( typeof( CompanyExternalId ), relation, source, orNull )
            {
            }

            public override DataEntity CreateEntity( )
            {
                return new CompanyExternalId( );
            }

            public override IRelatedCollection CreateRelatedCollection( )
            {
                return new RelatedCollection<CompanyExternalId>();
            }

            public PropertyOperand ExternalSystemId => GetProperty( 2 );
            public PropertyOperand ExternalId => GetProperty( 3 );
            public PropertyOperand CompanyId => GetProperty( 4 );

            #region Related Entities

            /// <summary>
            /// Forward navigations start from this table's own foreign key operand with a null
            /// source. This is the reverse of Company.Operands, which passes the child's column and
            /// itself as source. The OrNull forms differ only by passing orNull true.
            /// </summary>
            public Company.Operands Company => new Company.Operands( GetProperty( 4 ), null, false );
            public Company.Operands CompanyOrNull => new Company.Operands( GetProperty( 4 ), null, true );
            public ExternalSystem.Operands ExternalSystem => new ExternalSystem.Operands( GetProperty( 2 ), null, false );
            public ExternalSystem.Operands ExternalSystemOrNull => new ExternalSystem.Operands( GetProperty( 2 ), null, true );
            #endregion


            public override EntityOperands Clone( )
            {
                return new Operands( this.relation, this.source, this.orNull );
            }

            /// <summary>
            /// Builds the copy before calling the filter, so the callback's operands are the
            /// copy's. Returns the typed Operands in place of the base result.
            /// </summary>
            new public Operands WithFilter( JoinFilter<Operands> filter )
            {
                var result = new Operands( this.relation, this.source, this.orNull );
                result.SetFilter( filter( result ) );
                return result;
            }

            new public Operands WithLock( TableLock lockHint )
            {
                var result = new Operands( this.relation, this.source, this.orNull );
                result.SetLockHint( lockHint );
                return result;
            }
        }
    }
}
