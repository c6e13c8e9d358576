namespace LanvoTo.Entities
{
  using System;
  using System.Data;
  using System.Diagnostics;
  using PRITANEX.Shared;
  using PRITANEX.Shared.Converters;
  using PRITANEX.Shared.Orm;

  /// <summary>Represents a swap for a resource-to-schedule assignment on one or more dates.</summary>
  [DataTable("TSScheduleSwap")]
  public class ScheduleSwap : DataEntity
  {
    /// <summary>Gets the shared operands for the type.</summary>
    public static readonly Operands Op = new Operands(true);

    /// <summary> Gets the operands.</summary>
    /// <returns>Returns an object containing metadata about the type.</returns>
    protected override EntityOperands GetOperands() { return Op; }

    /// <summary>pk</summary>
    public static string CName_pk { get { return "pk"; } }

    /// <summary>Key for entity. 'pk'</summary>
    [DataColumn("pk", 0, typeof(int?), IsIdentity = true)]
    public override int? Id { get { return GetValue<int?>(0); } }
    
    /// <summary>rowVersion</summary>
    public static string CName_rowVersion { get { return "rowVersion"; } }

    /// <summary>Optimistic lock for entity. 'rowVersion'</summary>
    [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
    public override int? RowVersion { get { return GetValue<int?>(1); } }
    
    /// <summary>from</summary>
    public static string CName_from { get { return "from"; } }

    /// <summary>From. 'from'</summary>
    [DataColumn("from", 2, typeof(int), ValueConverterType = typeof(NullableDateTimeConverter))]
    public DateTime From 
    {
      // The column is an int, and NullableDateTimeConverter maps it to and from DateTime on every
      // get and set.
      get { return GetConvertedValue<DateTime>(2); }
      set { SetConvertedValue(2, value); }
    }
    
    /// <summary>to</summary>
    public static string CName_to { get { return "to"; } }

    /// <summary>To. 'to'</summary>
    [DataColumn("to", 3, typeof(int), ValueConverterType = typeof(NullableDateTimeConverter))]
    public DateTime To 
    {
      // To is stored as an int in the same way as From, through NullableDateTimeConverter.
      get { return GetConvertedValue<DateTime>(3); }
      set { SetConvertedValue(3, value); }
    }
    
    /// <summary>fk_oid_ResourceMembershipId</summary>
    public static string CName_fk_oid_ResourceMembershipId { get { return "fk_oid_ResourceMembershipId"; } }

    /// <summary>Oid_ResourceMembershipId. 'fk_oid_ResourceMembershipId'</summary>
    [DataColumn("fk_oid_ResourceMembershipId", 4, typeof(int), IsForeign = true, ForeignType = typeof(ResourceMembershipOID))]
    public int Oid_ResourceMembershipId 
    {
      // Oid_ResourceMembershipId is required; ordinal 4 is also read by the Oid_ResourceMembership
      // navigation property.
      get { return GetValue<int>(4); }
      set { SetValue(4, value); }
    }
    
    /// <summary>fk_scheduleIdRegular</summary>
    public static string CName_fk_scheduleIdRegular { get { return "fk_scheduleIdRegular"; } }

    /// <summary>ScheduleIdRegularId. 'fk_scheduleIdRegular'</summary>
    [DataColumn("fk_scheduleIdRegular", 5, typeof(int), IsForeign = true, ForeignType = typeof(Schedule))]
    public int ScheduleIdRegularId 
    {
      // The regular schedule is required because the column is a non-nullable int.
      get { return GetValue<int>(5); }
      set { SetValue(5, value); }
    }
    
    /// <summary>fk_scheduleIdSupplemental</summary>
    public static string CName_fk_scheduleIdSupplemental { get { return "fk_scheduleIdSupplemental"; } }

    /// <summary>ScheduleIdSupplementalId. 'fk_scheduleIdSupplemental'</summary>
    [DataColumn("fk_scheduleIdSupplemental", 6, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(Schedule))]
    public int? ScheduleIdSupplementalId 
    {
      // The supplemental schedule is optional: the column is nullable and the property is int?.
      get { return GetValue<int?>(6); }
      set { SetValue(6, value); }
    }
    
    /// <summary>fk_oid_ResourceMembershipIdReplaced</summary>
    public static string CName_fk_oid_ResourceMembershipIdReplaced { get { return "fk_oid_ResourceMembershipIdReplaced"; } }

    /// <summary>Oid_ResourceMembershipIdReplacedId. 'fk_oid_ResourceMembershipIdReplaced'</summary>
    [DataColumn("fk_oid_ResourceMembershipIdReplaced", 7, typeof(int?), IsNullable = true, IsForeign = true, ForeignType = typeof(ResourceMembershipOID))]
    public int? Oid_ResourceMembershipIdReplacedId 
    {
      // The replaced membership is optional and references the same ResourceMembershipOID type as
      // ordinal 4.
      get { return GetValue<int?>(7); }
      set { SetValue(7, value); }
    }
    
    /// <summary>reason</summary>
    public static string CName_reason { get { return "reason"; } }

    /// <summary>Reason. 'reason'</summary>
    [DataColumn("reason", 8, typeof(int), ValueConverterType = typeof(EnumEntityValueConverter<SwapReason>))]
    public SwapReason Reason 
    {
      // Reason is stored as an int and converted to SwapReason by EnumEntityValueConverter.
      get { return GetConvertedValue<SwapReason>(8); }
      set { SetConvertedValue(8, value); }
    }

    /// <summary>Gets or sets the related Oid_ResourceMembership.</summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceMembershipOID Oid_ResourceMembership
    {
      // Ordinal 4 is the required membership; do not confuse it with the replaced membership at
      // ordinal 7.
      get { return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(4); }
      set { SetRelatedValue(4, value); }
    }

    /// <summary>Gets or sets the related Oid_ResourceMembershipIdReplaced.</summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ResourceMembershipOID Oid_ResourceMembershipIdReplaced
    {
      // This reads ordinal 7, the nullable replaced membership, so it may return no entity.
      get { return GetRelatedValue<ResourceMembershipOID, ResourceMembershipOID.Operands>(7); }
      set { SetRelatedValue(7, value); }
    }

    /// <summary>Gets or sets the related ScheduleIdRegular.</summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Schedule ScheduleIdRegular
    {
      // Two Schedule relations exist here; this one uses ordinal 5, the regular schedule.
      get { return GetRelatedValue<Schedule, Schedule.Operands>(5); }
      set { SetRelatedValue(5, value); }
    }

    /// <summary>Gets or sets the related ScheduleIdSupplemental.</summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Schedule ScheduleIdSupplemental
    {
      // Ordinal 6 is nullable, so the supplemental schedule may be absent.
      get { return GetRelatedValue<Schedule, Schedule.Operands>(6); }
      set { SetRelatedValue(6, value); }
    }

    /// <summary>Represents operands on the type ScheduleSwap and its properties.</summary>
    public new class Operands : EntityOperands, IHistoryOperands
    {
      /// <summary>Initializes a new instance of the Operands class.</summary>
      public Operands()
        : this(false) 
      {
      }

      /// <summary>
      /// The singleton form backs only the shared static Op returned by GetOperands.
      /// </summary>
      internal Operands(bool isSingleton)
        : base(typeof(ScheduleSwap), isSingleton) 
      {
      }

      /// <summary>Initializes a new instance of the Operands class.</summary>
      /// <param name="relation">The relation.</param>
      /// <param name="source">The source.</param>
      /// <param name="orNull">Nullable if true.</param>
      public Operands(PropertyOperand relation, EntityOperands source, bool orNull) 
        : base(typeof(ScheduleSwap), relation, source, orNull) 
      {
      }

      /// <summary>Creates an instance of ScheduleSwap.</summary>
      /// <returns>A new instance of DataEntity.</returns>
      public override DataEntity CreateEntity() { return new ScheduleSwap(); }

      /// <summary>Creates an instance of ScheduleSwap.RelatedCollection.</summary>
      /// <returns>A new instance of IRelatedCollection.</returns>
      public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<ScheduleSwap>(); }
      /// <summary>From.</summary>
      public PropertyOperand From { get { return GetProperty(2); } }
      /// <summary>To.</summary>
      public PropertyOperand To { get { return GetProperty(3); } }
      /// <summary>Oid_ResourceMembershipId.</summary>
      public PropertyOperand Oid_ResourceMembershipId { get { return GetProperty(4); } }
      /// <summary>ScheduleIdRegularId.</summary>
      public PropertyOperand ScheduleIdRegularId { get { return GetProperty(5); } }
      /// <summary>ScheduleIdSupplementalId.</summary>
      public PropertyOperand ScheduleIdSupplementalId { get { return GetProperty(6); } }
      /// <summary>Oid_ResourceMembershipIdReplacedId.</summary>
      public PropertyOperand Oid_ResourceMembershipIdReplacedId { get { return GetProperty(7); } }
      /// <summary>Reason.</summary>
      public PropertyOperand Reason { get { return GetProperty(8); } }

      /// <summary>Gets the operands for the related Oid_ResourceMembership.</summary>
      public ResourceMembershipOID.Operands Oid_ResourceMembership { get { return new ResourceMembershipOID.Operands(GetProperty(4), null, false); } }
      /// <summary>Gets the operands for the related Oid_ResourceMembership.</summary>
      public ResourceMembershipOID.Operands Oid_ResourceMembershipOrNull { get { return new ResourceMembershipOID.Operands(GetProperty(4), null, true); } }
      /// <summary>Gets the operands for the related Oid_ResourceMembershipIdReplaced.</summary>
      public ResourceMembershipOID.Operands Oid_ResourceMembershipIdReplaced { get { return new ResourceMembershipOID.Operands(GetProperty(7), null, false); } }
      /// <summary>Gets the operands for the related Oid_ResourceMembershipIdReplaced.</summary>
      public ResourceMembershipOID.Operands Oid_ResourceMembershipIdReplacedOrNull { get { return new ResourceMembershipOID.Operands(GetProperty(7), null, true); } }
      /// <summary>Gets the operands for the related ScheduleIdRegular.</summary>
      public Schedule.Operands ScheduleIdRegular { get { return new Schedule.Operands(GetProperty(5), null, false); } }
      /// <summary>Gets the operands for the related ScheduleIdRegular.</summary>
      public Schedule.Operands ScheduleIdRegularOrNull { get { return new Schedule.Operands(GetProperty(5), null, true); } }
      /// <summary>Gets the operands for the related ScheduleIdSupplemental.</summary>
      public Schedule.Operands ScheduleIdSupplemental { get { return new Schedule.Operands(GetProperty(6), null, false); } }
      /// <summary>Gets the operands for the related ScheduleIdSupplemental.</summary>
      public Schedule.Operands ScheduleIdSupplementalOrNull { get { return new Schedule.Operands(GetProperty(6), null, true); } }

      /// <summary>Creates an Operands instance that is identical to this one.</summary>
      /// <returns>Returns a new set of operands.</returns>
      public override EntityOperands Clone() { return new Operands(relation, source, orNull); }

      /// <summary>
      /// Adds a filter to this set of operands.
      /// </summary>
      /// <param name="filter">The filter.</param>
      /// <returns>Returns a new set of operands.</returns>
      new public Operands WithFilter(JoinFilter<Operands> filter)
      {
        // The copy keeps relation, source and orNull, so joined operands stay joined after
        // filtering.
        var operands = new Operands(relation, source, orNull);
        operands.SetFilter(filter(operands));
        return operands;
      }

      /// <summary>Gets a new operands with a specified lock hint.</summary>
      /// <param name="lockHint">Type of the lock.</param>
      /// <returns>Returns a new opertands with the new lock hint.</returns>
      new public Operands WithLock(TableLock lockHint)
      {
        // The lock hint is applied to a copy, never to the shared Op.
        var operands = new Operands(relation, source, orNull);
        operands.SetLockHint(lockHint);
        return operands;
      }
    }
  }
}
