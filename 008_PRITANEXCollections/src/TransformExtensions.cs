using System;

namespace PRITANEX.Collections
{
    public static class TransformExtensions
    {
        /// <summary>
        /// The transform of a value, or null when the value is null.
        /// </summary>
        public static TResult? PTransformOrNull<T, TResult>(this T value, Func<T, TResult?> transform)
            where T : class
            where TResult : struct
        {
            return value == null ? null : transform(value);
        }
    }
}
