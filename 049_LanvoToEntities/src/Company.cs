/*
 * Maps rows of the TSCompany table to Company objects and describes the same columns as query
 * operands. For each column, the DataColumn attribute, the GetValue/SetValue calls and the
 * Operands GetProperty call share one ordinal, so ordinal 2 is name in the attribute, in the Name
 * property and in Operands.Name alike. GetOperands hands the static Op to the base class. The
 * nested Operands class also builds navigations to the four child tables that point back at a
 * company through their CompanyId column.
 */
#pragma warning disable

using PRITANEX.Shared.Orm;
using PRITANEX.Shared.DateSet;



namespace LanvoTo.Entities
{
    [DataTable("TSCompany")]
    public class Company : DataEntity
    {
        /// <summary>
        /// Built through the internal constructor with isSingleton true; GetOperands returns this
        /// same instance for every Company entity.
        /// </summary>
        static public readonly Operands Op = new Operands( true );

        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        /// <summary>
        /// The string has to match the first argument of the DataColumn attribute below, because
        /// nothing here ties the two together.
        /// </summary>
        static public string CName_pk_company => "pk_company";
        /// <summary>
        /// Ordinal 0 is the identity key and ordinal 1 the row version. The Operands class exposes
        /// no properties for these two and starts its list at ordinal 2.
        /// </summary>
        [DataColumn("pk_company", 0, typeof(int?), IsIdentity=true)]
        public override int? Id => GetValue<int?>( 0 );

        static public string CName_rowVersion => "rowVersion";
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion=true)]
        public override int? RowVersion => GetValue<int?>( 1 );

        static public string CName_name => "name";
        [DataColumn("name", 2, typeof(string), MaxLength=500 )]
        public string Name { get => GetValue<string>( 2 ); set => SetValue( 2, value ); }

        static public string CName_details => "details";
        /// <summary>
        /// Details is nullable while Name above is not.
        /// </summary>
        [DataColumn("details", 3, typeof(string), IsNullable=true , MaxLength=1073741823 )]
        public string Details { get => GetValue<string>( 3 ); set => SetValue( 3, value ); }

        static public string CName_organisationNr => "organisationNr";
        [DataColumn("organisationNr", 4, typeof(string), IsNullable=true , MaxLength=16 )]
        public string OrganisationNr { get => GetValue<string>( 4 ); set => SetValue( 4, value ); }


        #region Related Entities

        /// <summary>
        /// Children are found through CompanyExternalId.Op.CompanyId, the foreign key column on
        /// that table. DebuggerBrowsable Never keeps a debugger from evaluating this getter, and so
        /// from calling GetRelatedValues, when a Company is inspected. The three collections below
        /// follow the same pattern.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<CompanyExternalId> CompanyExternalIdByCompany { get => GetRelatedValues<CompanyExternalId, CompanyExternalId.Operands>( CompanyExternalId.Op.CompanyId ); }

        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<EmploymentOID> EmploymentOIDByCompany { get => GetRelatedValues<EmploymentOID, EmploymentOID.Operands>( EmploymentOID.Op.CompanyId ); }

        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<OUHistory> OUHistoryByCompany { get => GetRelatedValues<OUHistory, OUHistory.Operands>( OUHistory.Op.CompanyId ); }

        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<PersonnelLedger> PersonnelLedgerByCompany { get => GetRelatedValues<PersonnelLedger, PersonnelLedger.Operands>( PersonnelLedger.Op.CompanyId ); }
        #endregion


        public class Operands : EntityOperands
        {
            public Operands( )
            : this( false )
            {
            }

            internal Operands( bool isSingleton )
            : base( typeof( Company ), isSingleton )
            {
            }

            /// <summary>
            /// Used when a navigation reaches Company from another table. relation is the joining
            /// column, source is the operands the navigation starts from, and orNull is the flag
            /// that the OrNull-named navigations set to true.
            /// </summary>
            public Operands( PropertyOperand relation, EntityOperands source, bool orNull )
            : base( typeof( Company ), relation, source, orNull )
            {
            }

            public override DataEntity CreateEntity( )
            {
                return new Company( );
            }

            public override IRelatedCollection CreateRelatedCollection( )
            {
                return new RelatedCollection<Company>();
            }

            public PropertyOperand Name => GetProperty( 2 );
            public PropertyOperand Details => GetProperty( 3 );
            public PropertyOperand OrganisationNr => GetProperty( 4 );

            #region Related Entities

            /// <summary>
            /// Each pair differs only in orNull, which is false here and true in the OrNull form.
            /// The relation is the child's CompanyId operand and this instance is passed as the
            /// source.
            /// </summary>
            public CompanyExternalId.Operands CompanyExternalIdByCompany => new CompanyExternalId.Operands( CompanyExternalId.Op.CompanyId, this, false );
            public CompanyExternalId.Operands CompanyExternalIdOrNullByCompany => new CompanyExternalId.Operands( CompanyExternalId.Op.CompanyId, this, true );

            public EmploymentOID.Operands EmploymentOIDByCompany => new EmploymentOID.Operands( EmploymentOID.Op.CompanyId, this, false );
            public EmploymentOID.Operands EmploymentOIDOrNullByCompany => new EmploymentOID.Operands( EmploymentOID.Op.CompanyId, this, true );

            public OUHistory.Operands OUHistoryByCompany => new OUHistory.Operands( OUHistory.Op.CompanyId, this, false );
            public OUHistory.Operands OUHistoryOrNullByCompany => new OUHistory.Operands( OUHistory.Op.CompanyId, this, true );

            public PersonnelLedger.Operands PersonnelLedgerByCompany => new PersonnelLedger.Operands( PersonnelLedger.Op.CompanyId, this, false );
            public PersonnelLedger.Operands PersonnelLedgerOrNullByCompany => new PersonnelLedger.Operands( PersonnelLedger.Op.CompanyId, this, true );
            #endregion


            public override EntityOperands Clone( )
            {
                return new Operands( this.relation, this.source, this.orNull );
            }

            /// <summary>
            /// Creates the copy first and hands that copy to the filter callback, so the property
            /// operands the callback reads belong to the instance that receives the filter. The new
            /// modifier hides the base method, so callers keep the Company.Operands type.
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
