/*
 * An exception that can carry the PropertyOperand whose historic value was not unique, read back
 * through Property.
 */
using System;
using System.Runtime.Serialization;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
	[Serializable]
	public class HistoricValueNotUniqueException : Exception
	{
            private PropertyOperand property;
            
            /// <summary>
            /// This constructor passes no message to the base, so Exception supplies its default
            /// message.
            /// </summary>
            public HistoricValueNotUniqueException(PropertyOperand property)
            {
                this.property = property;
            }
            
            public HistoricValueNotUniqueException(string message) : base(message)
            {
            }
            
            public HistoricValueNotUniqueException(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }

            /// <summary>
            /// Only the PropertyOperand constructor sets this field; the others leave it null.
            /// </summary>
            public PropertyOperand Property
            {
                get
                {
                    return this.property;
                }
            }
            
	}
}
