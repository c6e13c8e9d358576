/*
 * An exception carrying only a message, with a constructor that rebuilds it from serialized data.
 */
using System;

namespace LanvoTo.Contracts
{
     [Serializable()]
     public class RejectedRegistrationException : Exception
     {
          public RejectedRegistrationException(string message) :
               base(message)
          {

          }

          /// <summary>
          /// Deserialization calls this to restore the base Exception state.
          /// </summary>
          public RejectedRegistrationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
               : base(info, context){}
     }
}
