/*
 * Implements IEntityValueConverter for the enum type T by unboxing values to int. Only
 * ConvertFromEntity validates, passing null through and rejecting values that are not defined
 * members of T.
 */
using System;

namespace PRITANEX.Shared.Orm
{
    public class EnumEntityValueConverter<T> : IEntityValueConverter
    {
        /// <summary>
        /// A new converter is created on each read.
        /// </summary>
        public static EnumEntityValueConverter<T> Instance { get { return new EnumEntityValueConverter<T>(); } }

        public object ConvertToEntity(object value)
        {
            return (int)value;
        }

        public object ConvertFromEntity(object value)
        {
            if (value == null)
                return null;

            // Undefined numeric values are rejected here rather than stored.
            if (!Enum.IsDefined(typeof(T), value))
            {
                throw new ArgumentOutOfRangeException(
                    "value",
                    string.Format(
                        "The specified value is not a valid {0}.",
                        typeof(T).Name));
            }
            return (int)value;
        }
    }
}
