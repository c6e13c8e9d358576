/*
 * Identifies one property of one entity type by pairing the operand's entity type with its
 * property index, with value equality and hashing so it can serve as a lookup key.
 */
using System;

namespace PRITANEX.Shared.Orm
{
    public struct PropertyKey
    {
        private Type type;
        private int propertyIndex;

        public PropertyKey(PropertyOperand property)
        {
            this.type = property.EntityOperands.GetEntityType();
            this.propertyIndex = property.PropertyIndex;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is PropertyKey))
                return false;
            PropertyKey other = (PropertyKey)obj;
            // Types are compared by reference, so keys match only for the same Type object and
            // index.
            return (object)this.type == (object)other.type && this.propertyIndex == other.propertyIndex;
        }

        public override int GetHashCode()
        {
            // Index 3 becomes 0x30000, which is XORed into the type's hash.
            return type.GetHashCode() ^ (propertyIndex << 16);
        }

        internal Type Type { get { return type; } }

        internal int PropertyIndex { get { return propertyIndex; } }
    }
}
