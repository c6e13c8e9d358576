using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZenvoVo
{
	/// <summary>
	/// State exception
	/// </summary>
	[Serializable]
	public class StateException : Exception
	{
		/// <summary>
		/// Associates an informative description with an exception type.
		/// </summary>
		/// <param name="exceptionType">The type of exception to describe</param>
		/// <param name="message">The description to associate with the given exception type</param>
		/// <remarks>Note that this method attaches the description to the given exception <see name="Type"/> and not to a particular instance
		/// of the exception's <see name="Type"/>.</remarks>
		public static void AddExceptionDescription(Type exceptionType, string message) { lock (descriptions) { descriptions[exceptionType] = message; } }
		/// <summary>
		/// Static fields are not serialized, so after crossing a process boundary the descriptions
		/// come from the receiving process's registrations.
		/// </summary>
		private static Dictionary<Type, string> descriptions = new Dictionary<Type, string>();

		/// <summary>
		/// Initializes a new <see name="StateException"/> instance.
		/// </summary>
		/// <param name="innerException">Exception that caused this to be thrown</param>
		public StateException(Exception innerException) : base(null, innerException) { }

		/// <summary>
		/// Initializes a new <see name="StateException"/> instance.
		/// </summary>
		/// <param name="info">Serialization information</param>
		/// <param name="context">Streaming context for serialization/deserialization</param>
		public StateException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// Gets a brief description of why this exception was thrown.
		/// </summary>
		public string Description
		{
			get
			{
				if (InnerException != null)
				{
						// Registration may run on another thread, and Dictionary does not support
						// reading during a write.
						lock (descriptions)
						{
							string message;
							// Matches the exact runtime type only, so a subclass of a registered
							// type finds no description.
							if (descriptions.TryGetValue(InnerException.GetType(), out message))
								return message;
						}
				}
				// Also reached when there is no inner exception.
				return null;
			}
		}
	}
}
