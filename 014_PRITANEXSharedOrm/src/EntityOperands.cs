/*
 * Builds and caches the set of column operands for an entity type. The constructor creates one
 * PropertyOperand per non-null column of the type's TableDescription, gathers them into a
 * ValueOperandCollection and picks the key and version operands by column index. An instance built
 * with isSingleton set registers itself in a static index, and the generic static helpers look
 * entities up there by type. Each instance also carries a relation, a source chain, an outer-join
 * flag, a filter and a lock hint; equality and hashing are based on these rather than on the
 * operands.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Shared.Orm
{
  public abstract class EntityOperands
  {
    /// <summary>
    /// Filled only by the constructor when isSingleton is true; a later registration for the same
    /// type replaces the earlier one.
    /// </summary>
    private static Dictionary<Type, EntityOperands> index = new Dictionary<Type, EntityOperands>();
    protected Type type;
    protected PropertyOperand relation;
    protected EntityOperands source;
    protected bool orNull;

    private TableDescription tableDescription;

    private PropertyOperand idOperand;
    private PropertyOperand versionOperand;

    private PropertyOperand[] operands;
    private ValueOperandCollection valueOperands;

    private Operator filter;
    private TableLock lockHint;

    public abstract EntityOperands Clone();
    public abstract DataEntity CreateEntity();
    public abstract IRelatedCollection CreateRelatedCollection();

    public static EntityOperands Get<T>()
    {
      // The dictionary indexer throws KeyNotFoundException when no singleton was registered for T,
      // and every static helper below shares this behaviour.
      return index[typeof(T)];
    }

    public static ValueOperandCollection Star<T>()
    {
      return index[typeof(T)].valueOperands;
    }

    public static ValueOperandCollection StarWithLock<T>(TableLock @lock)
    {
      // The hint is set on whatever Clone returns, not directly on the registered instance.
      EntityOperands op = index[typeof(T)].Clone();
      op.SetLockHint(@lock);
      return op.valueOperands;
    }

    public static PropertyOperand Identity<T>()
    {
      return index[typeof(T)].idOperand;
    }

    public static int Count<T>()
    {
      // This is the array length, which equals the column count, so null column slots are counted
      // too.
      return index[typeof(T)].operands.Length;
    }

    protected EntityOperands(Type type)
      : this(type, null, null, false)
    { }

    protected EntityOperands(Type type, bool isSingleton)
      : this(type, null, null, false)
    {
      if (isSingleton)
      {
        index[type] = this;
      }
    }

    protected EntityOperands(Type type, PropertyOperand relation, EntityOperands source, bool orNull)
    {
      this.type = type;
      this.relation = relation;
      this.source = source;
      this.orNull = orNull;

      this.tableDescription = TableDescription.Get(type);

      // Operands are indexed by column position; a null column leaves a null slot, so GetProperty
      // and GetAll can return nulls.
      operands = new PropertyOperand[tableDescription.Columns.Length];
      for (int i = 0; i < tableDescription.Columns.Length; i++)
      {
        if (tableDescription.Columns[i] != null)
        {
          operands[i] = new PropertyOperand(i, this, tableDescription.Columns[i]);
        }
      }

      valueOperands = new ValueOperandCollection(operands.Length);
      // The whole array is passed in, null slots included.
      valueOperands.AddRange(operands);

      // Key and Version indices point into the same array, so if either column slot is null, Id or
      // RowVersion is null.
      idOperand = operands[tableDescription.Key.Index];
      versionOperand = operands[tableDescription.Version.Index];
    }

    /// <summary>
    /// No range check: an index outside the column count throws IndexOutOfRangeException.
    /// </summary>
    public PropertyOperand GetProperty(int index)
    {
      return operands[index];
    }

    #region Accessors

    internal TableDescription GetTableDescription()
    {
      return this.tableDescription;
    }

    internal PropertyOperand GetRelation()
    {
      return relation;
    }

    internal EntityOperands GetSource()
    {
      return source;
    }

    internal Type GetEntityType()
    {
      return type;
    }

    /// <summary>
    /// Returns the internal array itself, so changes made by callers affect this instance.
    /// </summary>
    public PropertyOperand[] GetAll()
    {
      return this.operands;
    }

    public bool IsOuterJoin()
    {
      return orNull;
    }

    public ValueOperandCollection GetValueOperands()
    {
      return valueOperands;
    }

    public PropertyOperand Id
    {
      get { return idOperand; }
    }

    public PropertyOperand RowVersion
    {
      get { return versionOperand; }
    }

    public Operator GetFilter()
    {
      return filter;
    }

    public void SetFilter(Operator filter)
    {
      this.filter = filter;
    }

    public TableLock GetLockHint()
    {
      return lockHint;
    }

    public void SetLockHint(TableLock lockHint)
    {
      this.lockHint = lockHint;
    }

    #endregion

    #region Equals

    private bool isComparing = false;
    public override bool Equals(object obj)
    {
      EntityOperands that = obj as EntityOperands;
      // A nested Equals on this instance, made while an outer comparison is running, skips the
      // filter check and so cannot recurse into it again.
      if (isComparing)
      {
        return !Object.ReferenceEquals(that, null)
          && type == that.type
          && lockHint == that.lockHint
          && ComparePropertyOperand(relation, that.relation)
          && this.source == that.source;
      }
      try
      {
        // The finally block clears the flag even when a comparison throws, so later calls compare
        // filters again.
        isComparing = true;
        return !Object.ReferenceEquals(that, null)
          && type == that.type
          && lockHint == that.lockHint
          && ComparePropertyOperand(relation, that.relation)
          && CompareOperator(filter, that.filter)
          && this.source == that.source;
      }
      finally
      {
        isComparing = false;
      }
    }
    
    public override int GetHashCode()
    {
      // Null relation, source or filter is left out of the XOR; the lock hint and type are always
      // mixed in.
      int hash = typeof(EntityOperands).GetHashCode();
      if (!Object.ReferenceEquals(relation, null))
      {
        hash ^= relation.GetHashCode();
      }
      if (!Object.ReferenceEquals(source, null))
      {
        hash ^= source.GetHashCode();
      }
      if (!Object.ReferenceEquals(filter, null))
      {
        hash ^= filter.GetHashCode();
      }
      return lockHint.GetHashCode() ^ type.GetHashCode() ^ hash;
    }
    
    /// <summary>
    /// Two nulls or the same reference match; a null first argument with a non-null second does
    /// not; otherwise the first argument's Equals decides.
    /// </summary>
    private static bool ComparePropertyOperand(PropertyOperand that, PropertyOperand other)
    {
      if (Object.ReferenceEquals(that, other))
      {
        return true;
      }
      if (Object.ReferenceEquals(that, null))
      {
        return false;
      }
      return that.Equals(other);
    }
    
    private static bool CompareOperator(Operator that, Operator other)
    {
      if (Object.ReferenceEquals(that, other))
      {
        return true;
      }
      if (Object.ReferenceEquals(that, null))
      {
        return false;
      }
      return that.Equals(other);
    }
    
    /// <summary>
    /// Reference equality first, so two nulls are equal and Equals is never called on a null left
    /// operand.
    /// </summary>
    public static bool operator ==(EntityOperands that, EntityOperands other)
    {
      if (Object.ReferenceEquals(that, other))
      {
        return true;
      }
      if (Object.ReferenceEquals(that, null))
      {
        return false;
      }
      return that.Equals(other);
    }
    
    public static bool operator !=(EntityOperands that, EntityOperands other)
    {
      return !(that == other);
    }

    #endregion

    #region Operators

    /// <summary>
    /// Puts left, then right, into a new collection, for example a &amp; b gives [a, b].
    /// </summary>
    public static EntityOperandsCollection operator &(EntityOperands left, EntityOperands right)
    {
      return new EntityOperandsCollection()
      { 
        left, 
        right
      };
    }

    /// <summary>
    /// Lets a single instance be passed wherever a collection is expected, wrapped as a one-item
    /// collection.
    /// </summary>
    public static implicit operator EntityOperandsCollection(EntityOperands item)
    {
      return new EntityOperandsCollection() 
      { 
        item
      };
    }

    #endregion

    public override string ToString()
    {
      // The relation and source are formatted through their own ToString, so a source chain is
      // printed recursively.
      return string.Format("Type: {0}, Relation:[{1}], Source:[{2}], HasFilter: {3}",
          type.Name, relation, source, !Object.ReferenceEquals(filter, null));
    }
  }
}
