namespace LanvoTo.Entities
{
  using System;
  using System.Data;
  using System.Diagnostics;
  using PRITANEX.Shared;
  using PRITANEX.Shared.Converters;
  using PRITANEX.Shared.Orm;

  /// <summary>Represents an external identifier for a schedule.</summary>
  [DataTable("TSScheduleExternalId")]
  public class ScheduleExternalId : DataEntity, IExternalIdentifierEntity
  {
    /// <summary>Gets the shared operands for the type.</summary>
    public static readonly Operands Op = new Operands(true);

    /// <summary> Gets the operands.</summary>
    /// <returns>Returns an object containing metadata about the type.</returns>
    protected override EntityOperands GetOperands() { return Op; }

    /// <summary>pk_map</summary>
    public static string CName_pk_map { get { return "pk_map"; } }

    /// <summary>Key for entity. 'pk_map'</summary>
    [DataColumn("pk_map", 0, typeof(int?), IsIdentity = true)]
    public override int? Id { get { return GetValue<int?>(0); } }
    
    /// <summary>rowVersion</summary>
    public static string CName_rowVersion { get { return "rowVersion"; } }

    /// <summary>Optimistic lock for entity. 'rowVersion'</summary>
    [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
    public override int? RowVersion { get { return GetValue<int?>(1); } }
    
    /// <summary>fk_externalSystem</summary>
    public static string CName_fk_externalSystem { get { return "fk_externalSystem"; } }

    /// <summary>ExternalSystemId. 'fk_externalSystem'</summary>
    [DataColumn("fk_externalSystem", 2, typeof(int), IsForeign = true, ForeignType = typeof(ExternalSystem))]
    public int ExternalSystemId 
    {
      // The index 2 matches the DataColumn ordinal of fk_externalSystem; reading and writing must
      // use the same ordinal or the value lands in another column.
      get { return GetValue<int>(2); }
      set { SetValue(2, value); }
    }

    /// <summary>externalId</summary>
    public static string CName_externalId { get { return "externalId"; } }

    /// <summary>ExternalId. 'externalId'</summary>
    [DataColumn("externalId", 3, typeof(string), MaxLength = 50)]
    public string ExternalId 
    {
      // ExternalId is limited to 50 characters by the column's MaxLength.
      get { return GetValue<string>(3); }
      set { SetValue(3, value); }
    }

    /// <summary>fk_Schedule</summary>
    public static string CName_fk_Schedule { get { return "fk_Schedule"; } }

    /// <summary>ScheduleId. 'fk_Schedule'</summary>
    [DataColumn("fk_Schedule", 4, typeof(int), IsForeign = true, ForeignType = typeof(Schedule))]
    public int ScheduleId 
    {
      // ScheduleId shares ordinal 4 with the Schedule navigation property, so setting one affects
      // what the other reads.
      get { return GetValue<int>(4); }
      set { SetValue(4, value); }
    }

    /// <summary>Gets or sets the related ExternalSystem.</summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ExternalSystem ExternalSystem
    {
      // The related entity is resolved through ordinal 2, the same slot as ExternalSystemId, so
      // the id and the navigation property stay tied to one column.
      get { return GetRelatedValue<ExternalSystem, ExternalSystem.Operands>(2); }
      set { SetRelatedValue(2, value); }
    }

    /// <summary>Gets or sets the related Schedule.</summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public Schedule Schedule
    {
      // The Schedule navigation property reads through ordinal 4, which it shares with ScheduleId.
      get { return GetRelatedValue<Schedule, Schedule.Operands>(4); }
      set { SetRelatedValue(4, value); }
    }

    /// <summary>Represents operands on the type ScheduleExternalId and its properties.</summary>
    public new class Operands : EntityOperands, IExternalIdentifierOperands
    {
      /// <summary>Initializes a new instance of the Operands class.</summary>
      public Operands()
        : this(false) 
      {
      }

      /// <summary>
      /// The singleton form is used only for the shared static Op field, which GetOperands returns
      /// for every instance.
      /// </summary>
      internal Operands(bool isSingleton)
        : base(typeof(ScheduleExternalId), isSingleton) 
      {
      }

      /// <summary>Initializes a new instance of the Operands class.</summary>
      /// <param name="relation">The relation.</param>
      /// <param name="source">The source.</param>
      /// <param name="orNull">Nullable if true.</param>
      public Operands(PropertyOperand relation, EntityOperands source, bool orNull) 
        : base(typeof(ScheduleExternalId), relation, source, orNull) 
      {
      }

      /// <summary>Creates an instance of ScheduleExternalId.</summary>
      /// <returns>A new instance of DataEntity.</returns>
      public override DataEntity CreateEntity() { return new ScheduleExternalId(); }

      /// <summary>Creates an instance of ScheduleExternalId.RelatedCollection.</summary>
      /// <returns>A new instance of IRelatedCollection.</returns>
      public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<ScheduleExternalId>(); }

      /// <summary>ExternalSystemId.</summary>
      public PropertyOperand ExternalSystemId { get { return GetProperty(2); } }
      /// <summary>ExternalId.</summary>
      public PropertyOperand ExternalId { get { return GetProperty(3); } }
      /// <summary>ScheduleId.</summary>
      public PropertyOperand ScheduleId { get { return GetProperty(4); } }

      /// <summary>Gets the operands for the related ExternalSystem.</summary>
      public ExternalSystem.Operands ExternalSystem { get { return new ExternalSystem.Operands(GetProperty(2), null, false); } }
      /// <summary>Gets the operands for the related ExternalSystem.</summary>
      public ExternalSystem.Operands ExternalSystemOrNull { get { return new ExternalSystem.Operands(GetProperty(2), null, true); } }
      /// <summary>Gets the operands for the related Schedule.</summary>
      public Schedule.Operands Schedule { get { return new Schedule.Operands(GetProperty(4), null, false); } }
      /// <summary>Gets the operands for the related Schedule.</summary>
      public Schedule.Operands ScheduleOrNull { get { return new Schedule.Operands(GetProperty(4), null, true); } }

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
        // A new Operands is built from the same relation, source and orNull, so the filter never
        // changes this instance or the shared Op.
        var operands = new Operands(relation, source, orNull);
        // The filter delegate receives the new operands, so the predicate is built against the
        // copy and not the original.
        operands.SetFilter(filter(operands));
        return operands;
      }

      /// <summary>Gets a new operands with a specified lock hint.</summary>
      /// <param name="lockHint">Type of the lock.</param>
      /// <returns>Returns a new opertands with the new lock hint.</returns>
      new public Operands WithLock(TableLock lockHint)
      {
        // The lock hint is set on a fresh copy, so the shared Op keeps no lock hint.
        var operands = new Operands(relation, source, orNull);
        operands.SetLockHint(lockHint);
        return operands;
      }
    }
  }
}
