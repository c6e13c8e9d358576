namespace LanvoTo.Entities
{
  using System;
  using System.Data;
  using PRITANEX.Shared;
  using PRITANEX.Shared.Converters;
  using PRITANEX.Shared.Orm;

  /// <summary>Represents an entity with SystemParameters.</summary>
  [DataTable("TSSystemParameters")]
  public class SystemParameters : DataEntity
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
    
    /// <summary>Key</summary>
    public static string CName_Key { get { return "Key"; } }

    /// <summary>Key. 'Key'</summary>
    [DataColumn("Key", 2, typeof(string), MaxLength = 400)]
    public string Key 
    {
      // Key is limited to 400 characters.
      get { return GetValue<string>(2); }
      set { SetValue(2, value); }
    }
    
    /// <summary>Value</summary>
    public static string CName_Value { get { return "Value"; } }

    /// <summary>Value. 'Value'</summary>
    [DataColumn("Value", 3, typeof(string), MaxLength = 1073741823)]
    public string Value 
    {
      // Unlike Settings.SettingsValue, Value is not marked nullable, even though it has the same
      // 1073741823 length limit.
      get { return GetValue<string>(3); }
      set { SetValue(3, value); }
    }
    
    /// <summary>IntValue</summary>
    public static string CName_IntValue { get { return "IntValue"; } }

    /// <summary>IntValue. 'IntValue'</summary>
    [DataColumn("IntValue", 4, typeof(int?), IsNullable = true)]
    public int? IntValue 
    {
      // IntValue is an optional integer alongside the string Value; the two columns are read and
      // written independently.
      get { return GetValue<int?>(4); }
      set { SetValue(4, value); }
    }

    /// <summary>Represents operands on the type SystemParameters and its properties.</summary>
    public new class Operands : EntityOperands
    {
      /// <summary>Initializes a new instance of the Operands class.</summary>
      public Operands()
        : this(false) 
      {
      }

      /// <summary>
      /// The singleton form is used only for the shared static Op field.
      /// </summary>
      internal Operands(bool isSingleton)
        : base(typeof(SystemParameters), isSingleton) 
      {
      }

      /// <summary>Initializes a new instance of the Operands class.</summary>
      /// <param name="relation">The relation.</param>
      /// <param name="source">The source.</param>
      /// <param name="orNull">Nullable if true.</param>
      public Operands(PropertyOperand relation, EntityOperands source, bool orNull) 
        : base(typeof(SystemParameters), relation, source, orNull) 
      {
      }

      /// <summary>Creates an instance of SystemParameters.</summary>
      /// <returns>A new instance of DataEntity.</returns>
      public override DataEntity CreateEntity() { return new SystemParameters(); }

      /// <summary>Creates an instance of SystemParameters.RelatedCollection.</summary>
      /// <returns>A new instance of IRelatedCollection.</returns>
      public override IRelatedCollection CreateRelatedCollection() { return new RelatedCollection<SystemParameters>(); }
      /// <summary>Key.</summary>
      public PropertyOperand Key { get { return GetProperty(2); } }
      /// <summary>Value.</summary>
      public PropertyOperand Value { get { return GetProperty(3); } }
      /// <summary>IntValue.</summary>
      public PropertyOperand IntValue { get { return GetProperty(4); } }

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
        // The filter is built against a copy, so the shared Op stays unfiltered.
        var operands = new Operands(relation, source, orNull);
        operands.SetFilter(filter(operands));
        return operands;
      }

      /// <summary>Gets a new operands with a specified lock hint.</summary>
      /// <param name="lockHint">Type of the lock.</param>
      /// <returns>Returns a new opertands with the new lock hint.</returns>
      new public Operands WithLock(TableLock lockHint)
      {
        // A fresh copy carries the lock hint, keeping Op free of locks.
        var operands = new Operands(relation, source, orNull);
        operands.SetLockHint(lockHint);
        return operands;
      }
    }
  }
}
