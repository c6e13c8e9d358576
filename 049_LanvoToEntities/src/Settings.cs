namespace LanvoTo.Entities
{
  using System;
  using System.Data;
  using PRITANEX.Shared;
  using PRITANEX.Shared.Converters;
  using PRITANEX.Shared.Orm;

  /// <summary>Represents a settings entity.</summary>
  [DataTable("TSSettings")]
  public class Settings : DataEntity
  {
    /// <summary>Gets the shared operands for the type.</summary>
    public static readonly Operands Op = new Operands(true);

    /// <summary> Gets the operands.</summary>
    /// <returns>Returns an object containing metadata about the type.</returns>
    protected override EntityOperands GetOperands() { return Op; }

    /// <summary>pk_settings</summary>
    public static string CName_pk_settings { get { return "pk_settings"; } }

    /// <summary>Key for entity. 'pk_settings'</summary>
    [DataColumn("pk_settings", 0, typeof(int?), IsIdentity = true)]
    public override int? Id { get { return GetValue<int?>(0); } }
    
    /// <summary>rowVersion</summary>
    public static string CName_rowVersion { get { return "rowVersion"; } }

    /// <summary>Optimistic lock for entity. 'rowVersion'</summary>
    [DataColumn("rowVersion", 1, typeof(int?), IsRowVersion = true)]
    public override int? RowVersion { get { return GetValue<int?>(1); } }
    
    /// <summary>name</summary>
    public static string CName_name { get { return "name"; } }

    /// <summary>Name. 'name'</summary>
    [DataColumn("name", 2, typeof(string), MaxLength = 500)]
    public string Name 
    {
      // Name is required and limited to 500 characters.
      get { return GetValue<string>(2); }
      set { SetValue(2, value); }
    }
    
    /// <summary>settings</summary>
    public static string CName_settings { get { return "settings"; } }

    /// <summary>SettingsValue. 'settings'</summary>
    [DataColumn("settings", 3, typeof(string), IsNullable = true, MaxLength = 1073741823)]
    public string SettingsValue 
    {
      // The settings value is nullable and allows up to 1073741823 characters, the same limit used
      // for SystemParameters.Value.
      get { return GetValue<string>(3); }
      set { SetValue(3, value); }
    }

    /// <summary>Represents operands on the type Settings and its properties.</summary>
    public new class Operands : EntityOperands
    {
      /// <summary>Initializes a new instance of the Operands class.</summary>
      public Operands()
        : this(false) 
      {
      }

      /// <summary>
      /// The singleton form exists only for the shared static Op field.
      /// </summary>
      internal Operands(bool isSingleton)
        : base(typeof(Settings), isSingleton) 
      {
      }

      /// <summary>Initializes a new instance of the Operands class.</summary>
      /// <param name="relation">The relation.</param>
      /// <param name="source">The source.</param>
      /// <param name="orNull">Nullable if true.</param>
      public Operands(PropertyOperand relation, EntityOperands source, bool orNull) 
        : base(typeof(Settings), relation, source, orNull) 
      {
      }

      /// <summary>Creates an instance of Settings.</summary>
      /// <returns>A new instance of DataEntity.</returns>
      public override DataEntity CreateEntity() { return new Settings(); }

      /// <summary>Creates an instance of Settings.RelatedCollection.</summary>
      /// <returns>A new instance of IRelatedCollection.</returns>
      public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<Settings>(); }
      /// <summary>Name.</summary>
      public PropertyOperand Name { get { return GetProperty(2); } }
      /// <summary>SettingsValue.</summary>
      public PropertyOperand SettingsValue { get { return GetProperty(3); } }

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
        // Filtering returns a new instance, so the static Op is never modified by a query.
        var operands = new Operands(relation, source, orNull);
        operands.SetFilter(filter(operands));
        return operands;
      }

      /// <summary>Gets a new operands with a specified lock hint.</summary>
      /// <param name="lockHint">Type of the lock.</param>
      /// <returns>Returns a new opertands with the new lock hint.</returns>
      new public Operands WithLock(TableLock lockHint)
      {
        // The lock hint is set on a new instance, so a lock requested for one query is not carried
        // into others.
        var operands = new Operands(relation, source, orNull);
        operands.SetLockHint(lockHint);
        return operands;
      }
    }
  }
}
