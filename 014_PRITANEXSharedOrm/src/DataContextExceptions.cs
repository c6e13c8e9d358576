#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace PRITANEX.Shared.Orm
{
  /// <summary>
  /// Represents an exception that occurs in a data context.
  /// </summary>
  [Serializable]
  public class DataContextException : Exception
  {
    #region Constructors

    /// <summary>
    /// Serializable exceptions in this file pair message-based constructors with the
    /// SerializationInfo constructor so they can be rebuilt on deserialization.
    /// </summary>
    public DataContextException()
      : base() { }
    public DataContextException(String message)
      : base(message) { }
    public DataContextException(String message, Exception innerException)
      : base(message, innerException) { }
    public DataContextException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }

  /// <summary>
  /// Represents an exception that occurs when trying to submit a changed entity.
  /// </summary>
  [Serializable]
  public class EntityChangedException : DataContextException
  {
    #region Constructors

    public EntityChangedException(String message)
      : base(message) { }
    public EntityChangedException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }

  /// <summary>
  /// Represents an exception that occurs when trying to delete an already deleted entity.
  /// </summary>
  [Serializable]
  public class EntityDeletedException : DataContextException
  {
	#region Constructors

  	/// <summary>
  	/// Only the message and serialization constructors are declared, so no inner exception can be
  	/// passed in here.
  	/// </summary>
  	public EntityDeletedException(String message)
  	  : base(message) { }
  	public EntityDeletedException(SerializationInfo info, StreamingContext context)
	    : base(info, context) { }
	    
	#endregion
  }
  /// <summary>
  /// Represents an exception that occurs when trying to submit a new entity.
  /// </summary>
  [Serializable]
  public class EntityNotPersistedException : DataContextException
  {
    #region Constructors

    public EntityNotPersistedException(String message)
      : base(message) { }
    public EntityNotPersistedException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }

  /// <summary>
  /// Represents an exception that occurs when a related object cannot be found.
  /// </summary>
  [Serializable]
  public class EntityNotFoundException : DataContextException
  {
    #region Constructors

    public EntityNotFoundException(String message)
      : base(message) { }
    public EntityNotFoundException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }

  /// <summary>
  /// Represents an exception that occurs when a delete fails because the entity is in use.
  /// </summary>
  [Serializable]
  public class EntityInUseException : DataContextException
  {
    #region Constructors

    public EntityInUseException(String message)
      : base(message) { }
    public EntityInUseException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }

  /// <summary>
  /// Represents an exception that occurs when an entity is not attached to a data context
  /// when it is required to be.
  /// </summary>
  [Serializable]
  public class EntityNotAttachedException : DataContextException
  {
    #region Constructors

    public EntityNotAttachedException(String message)
      : base(message) { }
    public EntityNotAttachedException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }

  /// <summary>
  /// Represents an exception that occurs when an entities definition does not match its table in the database.
  /// </summary>
  [Serializable]
  public class EntitySchemaMismatchException : DataContextException
  {
    /// <summary>
    /// Extra detail that Message appends to the base text; null means no detail.
    /// </summary>
    private String summary;

    #region Constructors

    /// <summary>
    /// With no summary, Message returns the base message unchanged.
    /// </summary>
    public EntitySchemaMismatchException(String message)
      : this(message, null) { }
    public EntitySchemaMismatchException(String message, String summary)
      : base(message)
    {
      this.summary = summary;
    }

    public EntitySchemaMismatchException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      // The key must match the one written in GetObjectData, or the summary is lost after a
      // serialization round trip.
      this.summary = info.GetString("summary");
    }

    #endregion

    /// <summary>
    /// Without this override the base class writes only its own fields and the summary would not
    /// survive serialization.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("summary", this.summary);
      // The summary goes in first; the base call then adds message, inner exception and stack
      // trace.
      base.GetObjectData(info, context);
    }

    public String Summary
    {
      get { return this.summary; }
    }

    public override string Message
    {
      // A message "A" with summary "B" yields "A B"; a null summary yields just "A".
      get { return (this.summary != null) ? base.Message + " " + this.summary : base.Message; }
    }
  }

  /// <summary>
  /// Represents an exception that occurs when a database operation runs into a deadlock.
  /// </summary>
  [Serializable]
  public class DeadlockException : DataContextException
  {
    #region Constructors

    /// <summary>
    /// Both arguments are required, so the original database error always travels as the inner
    /// exception.
    /// </summary>
    public DeadlockException(String message, Exception innerException)
      : base(message, innerException) { }
    public DeadlockException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    #endregion
  }
}
