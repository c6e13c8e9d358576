/*
 * Maps TSContract rows and exposes them both as entities and as query operands. Columns run from
 * ordinal 0 to 6, and each ordinal is used in the attribute, in GetValue/SetValue and in
 * Operands.GetProperty. A Contract refers to one SalaryPeriods row through the nullable
 * fk_salaryPeriod column. Eight child tables refer to it through their ContractId columns; each
 * appears as a related collection on the entity and as a pair of navigations, normal and OrNull,
 * in Operands.
 */
#pragma warning disable

using PRITANEX.Shared.Orm;
using PRITANEX.Shared.DateSet;



namespace LanvoTo.Entities
{
    [DataTable("TSContract")]
    public class Contract : DataEntity
    {
        /// <summary>
        /// GetOperands returns this same instance for every Contract entity.
        /// </summary>
        static public readonly Operands Op = new Operands( true );

        protected override EntityOperands GetOperands()
        {
            return Op;
        }

        static public string CName_pk_contract => "pk_contract";
        [DataColumn("pk_contract", 0, typeof(int?), IsIdentity=true)]
        public override int? Id => GetValue<int?>( 0 );

        static public string CName_rowVersion => "rowVersion";
        [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion=true)]
        public override int? RowVersion => GetValue<int?>( 1 );

        static public string CName_name => "name";
        /// <summary>
        /// Has no IsNullable flag and is at most 450 characters.
        /// </summary>
        [DataColumn("name", 2, typeof(string), MaxLength=450 )]
        public string Name { get => GetValue<string>( 2 ); set => SetValue( 2, value ); }

        static public string CName_config => "config";
        /// <summary>
        /// Config is nullable, but UriConfig below is not, although both are strings. Config also
        /// has a much larger MaxLength than UriConfig's 1024.
        /// </summary>
        [DataColumn("config", 3, typeof(string), IsNullable=true , MaxLength=1073741823 )]
        public string Config { get => GetValue<string>( 3 ); set => SetValue( 3, value ); }

        static public string CName_uriConfig => "uriConfig";
        [DataColumn("uriConfig", 4, typeof(string), MaxLength=1024 )]
        public string UriConfig { get => GetValue<string>( 4 ); set => SetValue( 4, value ); }

        static public string CName_fk_salaryPeriod => "fk_salaryPeriod";
        /// <summary>
        /// The only nullable foreign key here: it is int? and flagged IsNullable, so a contract may
        /// have no salary period. The SalaryPeriod property below works through the same ordinal 5.
        /// </summary>
        [DataColumn("fk_salaryPeriod", 5, typeof(int?), IsNullable=true , IsForeign=true, ForeignType=typeof(SalaryPeriods) )]
        public int? SalaryPeriodId { get => GetValue<int?>( 5 ); set => SetValue( 5, value ); }

        static public string CName_isHidden => "isHidden";
        /// <summary>
        /// Typed bool without IsNullable, so the accessor never yields null.
        /// </summary>
        [DataColumn("isHidden", 6, typeof(bool) )]
        public bool IsHidden { get => GetValue<bool>( 6 ); set => SetValue( 6, value ); }


        #region Related Entities

        /// <summary>
        /// Reads and writes through ordinal 5, the fk_salaryPeriod slot, so it acts on the same
        /// column as SalaryPeriodId.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public SalaryPeriods SalaryPeriod { get => GetRelatedValue<SalaryPeriods, SalaryPeriods.Operands>( 5 ); set => SetRelatedValue( 5, value ); }

        /// <summary>
        /// Each collection below is keyed by the child table's ContractId operand, taken from that
        /// table's static Op. All of them are hidden from the debugger, so inspecting a Contract
        /// calls none of these GetRelatedValues getters.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<RalnerelInstance> RalnerelInstanceByContract { get => GetRelatedValues<RalnerelInstance, RalnerelInstance.Operands>( RalnerelInstance.Op.ContractId ); }

        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<Contract2Account> Contract2AccountByContract { get => GetRelatedValues<Contract2Account, Contract2Account.Operands>( Contract2Account.Op.ContractId ); }

        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<Contract2IntervalSubType> Contract2IntervalSubTypeByContract { get => GetRelatedValues<Contract2IntervalSubType, Contract2IntervalSubType.Operands>( Contract2IntervalSubType.Op.ContractId ); }

        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<Contract2NamedDateSet> Contract2NamedDateSetByContract { get => GetRelatedValues<Contract2NamedDateSet, Contract2NamedDateSet.Operands>( Contract2NamedDateSet.Op.ContractId ); }

        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<Contract2ReasonGroup> Contract2ReasonGroupByContract { get => GetRelatedValues<Contract2ReasonGroup, Contract2ReasonGroup.Operands>( Contract2ReasonGroup.Op.ContractId ); }

        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<Contract2RegistrationReason> Contract2RegistrationReasonByContract { get => GetRelatedValues<Contract2RegistrationReason, Contract2RegistrationReason.Operands>( Contract2RegistrationReason.Op.ContractId ); }

        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<ContractExternalId> ContractExternalIdByContract { get => GetRelatedValues<ContractExternalId, ContractExternalId.Operands>( ContractExternalId.Op.ContractId ); }

        [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
        public IRelatedCollection<Employment> EmploymentByContract { get => GetRelatedValues<Employment, Employment.Operands>( Employment.Op.ContractId ); }
        #endregion


        public class Operands : EntityOperands
        {
            public Operands( )
            : this( false )
            {
            }

            internal Operands( bool isSingleton )
            : base( typeof( Contract ), isSingleton )
            {
            }

            /// <summary>
            /// Navigation constructor: relation names the joining column, source is the operands
            /// the navigation came from, and orNull is the flag that the OrNull-named properties
            /// set to true.
            /// </summary>
            public Operands( PropertyOperand relation, EntityOperands source, bool orNull )
            : base( typeof( Contract ), relation, source, orNull )
            {
            }

            public override DataEntity CreateEntity( )
            {
                return new Contract( );
            }

            public override IRelatedCollection CreateRelatedCollection( )
            {
                return new RelatedCollection<Contract>();
            }

            public PropertyOperand Name => GetProperty( 2 );
            public PropertyOperand Config => GetProperty( 3 );
            public PropertyOperand UriConfig => GetProperty( 4 );
            /// <summary>
            /// Ordinals 2 to 6 here mirror the DataColumn ordinals above. Moving a column means
            /// changing the attribute, the accessor and this list together.
            /// </summary>
            public PropertyOperand SalaryPeriodId => GetProperty( 5 );
            public PropertyOperand IsHidden => GetProperty( 6 );

            #region Related Entities

            /// <summary>
            /// A forward navigation, built from this table's own fk_salaryPeriod operand with a
            /// null source. The reverse navigations below instead pass the child's ContractId
            /// operand and this instance.
            /// </summary>
            public SalaryPeriods.Operands SalaryPeriod => new SalaryPeriods.Operands( GetProperty( 5 ), null, false );
            public SalaryPeriods.Operands SalaryPeriodOrNull => new SalaryPeriods.Operands( GetProperty( 5 ), null, true );
            public RalnerelInstance.Operands RalnerelInstanceByContract => new RalnerelInstance.Operands( RalnerelInstance.Op.ContractId, this, false );
            public RalnerelInstance.Operands RalnerelInstanceOrNullByContract => new RalnerelInstance.Operands( RalnerelInstance.Op.ContractId, this, true );

            public Contract2Account.Operands Contract2AccountByContract => new Contract2Account.Operands( Contract2Account.Op.ContractId, this, false );
            public Contract2Account.Operands Contract2AccountOrNullByContract => new Contract2Account.Operands( Contract2Account.Op.ContractId, this, true );

            public Contract2IntervalSubType.Operands Contract2IntervalSubTypeByContract => new Contract2IntervalSubType.Operands( Contract2IntervalSubType.Op.ContractId, this, false );
            public Contract2IntervalSubType.Operands Contract2IntervalSubTypeOrNullByContract => new Contract2IntervalSubType.Operands( Contract2IntervalSubType.Op.ContractId, this, true );

            public Contract2NamedDateSet.Operands Contract2NamedDateSetByContract => new Contract2NamedDateSet.Operands( Contract2NamedDateSet.Op.ContractId, this, false );
            public Contract2NamedDateSet.Operands Contract2NamedDateSetOrNullByContract => new Contract2NamedDateSet.Operands( Contract2NamedDateSet.Op.ContractId, this, true );

            public Contract2ReasonGroup.Operands Contract2ReasonGroupByContract => new Contract2ReasonGroup.Operands( Contract2ReasonGroup.Op.ContractId, this, false );
            public Contract2ReasonGroup.Operands Contract2ReasonGroupOrNullByContract => new Contract2ReasonGroup.Operands( Contract2ReasonGroup.Op.ContractId, this, true );

            public Contract2RegistrationReason.Operands Contract2RegistrationReasonByContract => new Contract2RegistrationReason.Operands( Contract2RegistrationReason.Op.ContractId, this, false );
            public Contract2RegistrationReason.Operands Contract2RegistrationReasonOrNullByContract => new Contract2RegistrationReason.Operands( Contract2RegistrationReason.Op.ContractId, this, true );

            public ContractExternalId.Operands ContractExternalIdByContract => new ContractExternalId.Operands( ContractExternalId.Op.ContractId, this, false );
            public ContractExternalId.Operands ContractExternalIdOrNullByContract => new ContractExternalId.Operands( ContractExternalId.Op.ContractId, this, true );

            /// <summary>
            /// The pattern ends with Employment. In each pair the two members differ only in the
            /// orNull argument.
            /// </summary>
            public Employment.Operands EmploymentByContract => new Employment.Operands( Employment.Op.ContractId, this, false );
            public Employment.Operands EmploymentOrNullByContract => new Employment.Operands( Employment.Op.ContractId, this, true );
            #endregion


            /// <summary>
            /// Passes relation, source and orNull into a new Operands of this type.
            /// </summary>
            public override EntityOperands Clone( )
            {
                return new Operands( this.relation, this.source, this.orNull );
            }

            /// <summary>
            /// The copy is created before filter runs and is handed to it. The filter is therefore
            /// built from the copy's own properties and then stored on the copy, not on this
            /// instance.
            /// </summary>
            new public Operands WithFilter( JoinFilter<Operands> filter )
            {
                var result = new Operands( this.relation, this.source, this.orNull );
                result.SetFilter( filter( result ) );
                return result;
            }

            /// <summary>
            /// Returns a new Operands with the lock hint set. The new modifier hides the base
            /// WithLock, so the Contract.Operands type is kept for further navigation.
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
