namespace LanvoTo.Entities
{
  using System;
  using System.Data;
  using System.Diagnostics;
  using PRITANEX.Shared;
  using PRITANEX.Shared.Converters;
  using PRITANEX.Shared.Orm;

  /// <summary>Maps the specified intervalSubType to a scheduleIntervalType, which decides what intervalType the schedule actuall have in the database</summary>
  [DataTable("TSScheduleIntervalType2IntervalSubType")]
  public class ScheduleIntervalType2IntervalSubType : DataEntity
  {
    /// <summary>Gets the shared operands for the type.</summary>
    public static readonly Operands Op = new Operands(true);

    /// <summary> Gets the operands.</summary>
    /// <returns>Returns an object containing metadata about the type.</returns>
    protected override EntityOperands GetOperands() { return Op; }

    /// <summary>pk_scheduleI2I</summary>
    public static string CName_pk_scheduleI2I { get { return "pk_scheduleI2I"; } }

    /// <summary>Key for entity. 'pk_scheduleI2I'</summary>
    [DataColumn("pk_scheduleI2I", 0, typeof(int?), IsIdentity = true)]
    public override int? Id { get { return GetValue<int?>(0); } }
    
    /// <summary>rowVersion</summary>
    public static string CName_rowVersion { get { return "rowVersion"; } }

    /// <summary>Optimistic lock for entity. 'rowVersion'</summary>
    [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
    public override int? RowVersion { get { return GetValue<int?>(1); } }
    
    /// <summary>scheduleIntervalType</summary>
    public static string CName_scheduleIntervalType { get { return "scheduleIntervalType"; } }

    /// <summary>ScheduleIntervalType. 'scheduleIntervalType'</summary>
    [DataColumn("scheduleIntervalType", 2, typeof(int))]
    public int ScheduleIntervalType 
    {
      // ScheduleIntervalType is a plain int column with no converter, so any integer is stored as
      // given.
      get { return GetValue<int>(2); }
      set { SetValue(2, value); }
    }
    
    /// <summary>fk_intervalSubType</summary>
    public static string CName_fk_intervalSubType { get { return "fk_intervalSubType"; } }

    /// <summary>IntervalSubTypeId. 'fk_intervalSubType'</summary>
    [DataColumn("fk_intervalSubType", 3, typeof(int), IsForeign = true, ForeignType = typeof(IntervalSubType))]
    public int IntervalSubTypeId 
    {
      // IntervalSubTypeId uses ordinal 3, the same slot that the IntervalSubType navigation
      // property reads.
      get { return GetValue<int>(3); }
      set { SetValue(3, value); }
    }

    /// <summary>Gets or sets the related IntervalSubType.</summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public IntervalSubType IntervalSubType
    {
      // The navigation property and IntervalSubTypeId share ordinal 3, so assigning either one
      // changes the same column.
      get { return GetRelatedValue<IntervalSubType, IntervalSubType.Operands>(3); }
      set { SetRelatedValue(3, value); }
    }

    /// <summary>Represents operands on the type ScheduleIntervalType2IntervalSubType and its properties.</summary>
    public new class Operands : EntityOperands
    {
      /// <summary>Initializes a new instance of the Operands class.</summary>
      public Operands()
        : this(false) 
      {
      }

      /// <summary>
      /// Only the static Op field uses the singleton form; the public parameterless constructor
      /// passes false.
      /// </summary>
      internal Operands(bool isSingleton)
        : base(typeof(ScheduleIntervalType2IntervalSubType), isSingleton) 
      {
      }

      /// <summary>Initializes a new instance of the Operands class.</summary>
      /// <param name="relation">The relation.</param>
      /// <param name="source">The source.</param>
      /// <param name="orNull">Nullable if true.</param>
      public Operands(PropertyOperand relation, EntityOperands source, bool orNull) 
        : base(typeof(ScheduleIntervalType2IntervalSubType), relation, source, orNull) 
      {
      }

      /// <summary>Creates an instance of ScheduleIntervalType2IntervalSubType.</summary>
      /// <returns>A new instance of DataEntity.</returns>
      public override DataEntity CreateEntity() { return new ScheduleIntervalType2IntervalSubType(); }

      /// <summary>Creates an instance of ScheduleIntervalType2IntervalSubType.RelatedCollection.</summary>
      /// <returns>A new instance of IRelatedCollection.</returns>
      public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<ScheduleIntervalType2IntervalSubType>(); }

      /// <summary>ScheduleIntervalType.</summary>
      public PropertyOperand ScheduleIntervalType { get { return GetProperty(2); } }
      /// <summary>IntervalSubTypeId.</summary>
      public PropertyOperand IntervalSubTypeId { get { return GetProperty(3); } }

      /// <summary>Gets the operands for the related IntervalSubType.</summary>
      public IntervalSubType.Operands IntervalSubType { get { return new IntervalSubType.Operands(GetProperty(3), null, false); } }
      /// <summary>Gets the operands for the related IntervalSubType.</summary>
      public IntervalSubType.Operands IntervalSubTypeOrNull { get { return new IntervalSubType.Operands(GetProperty(3), null, true); } }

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
        // The filter is applied to a copy, so the shared Op and any other holders of this instance
        // stay unfiltered.
        var operands = new Operands(relation, source, orNull);
        operands.SetFilter(filter(operands));
        return operands;
      }

      /// <summary>Gets a new operands with a specified lock hint.</summary>
      /// <param name="lockHint">Type of the lock.</param>
      /// <returns>Returns a new opertands with the new lock hint.</returns>
      new public Operands WithLock(TableLock lockHint)
      {
        // The lock hint goes onto a new instance built from the same relation, source and orNull.
        var operands = new Operands(relation, source, orNull);
        operands.SetLockHint(lockHint);
        return operands;
      }
    }
  }
}
