/*
 * Maps enum values to localized display strings and back, in per-type tables filled by
 * RegisterType. Every table read and write happens under tableLock. Lookups for types or values
 * that were never registered fall back to the plain enum names.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;

namespace LanvoTo.Items.Rubberband
{
    public static class LocalizedEnum
    {
        // Tables sensitive to typename
        private static Dictionary<Type, Dictionary<object, string>> enumToLocal = new Dictionary<Type, Dictionary<object, string>>();
        private static Dictionary<Type, Dictionary<string, object>> localToEnum = new Dictionary<Type, Dictionary<string, object>>();
        private static object tableLock = new Object();

        /// <summary>
        /// Registering a type replaces both of its tables. Forward keys are stored as boxed enum
        /// values, and lookups by a boxed value match by value equality.
        /// </summary>
        public static void RegisterType<T>(Dictionary<T, string> values)
        {
            lock (tableLock)
            {
                enumToLocal[typeof(T)] = values.IndexDistinct<object, string, KeyValuePair<T, string>>(e => e.Key, t => t.Value);
                localToEnum[typeof(T)] = values.IndexDistinct<string, object, KeyValuePair<T, string>>(t => t.Value, e => e.Key);
            }
        }

        /// <summary>
        /// The localized text is tried first. Otherwise the string is treated as the declared
        /// member name, so Enum.Parse throws when neither matches.
        /// </summary>
        public static object Parse(Type enumType, string value)
        {
            object result;
            lock (tableLock)
            {
                if (localToEnum.ContainsKey(enumType) && localToEnum[enumType].ContainsKey(value))
                    result = localToEnum[enumType][value];
                else
                    result = Enum.Parse(enumType, value);
            }
            return result;
        }

        /// <summary>
        /// Returns only the members that have a registered localized name, as
        /// "Namespace.Type.Member", sorted. The type must already be registered, because the
        /// indexer throws KeyNotFoundException for unknown types.
        /// </summary>
        public static string[] GetIdentifiers(Type enumType)
        {
            string[] result;
            var typeName = enumType.ToString();
            lock (tableLock)
            {
                var names = enumToLocal[enumType];

                result = Enum.GetNames(enumType).Where(e => names.ContainsKey(Enum.Parse(enumType, e))).Select(i => string.Format("{0}.{1}", typeName, i)).OrderBy((a, b) => a.CompareTo(b)).ToList().ToArray();
            }
            return result;
        }

        public static string GetIdentifier(Type enumType, object enumConstant)
        {
            return string.Format("{0}.{1}", enumType.ToString(), Enum.GetName(enumType, enumConstant));
        }

        /// <summary>
        /// Registered types give their localized strings in sorted order. Unregistered types give
        /// the declared names in declaration order.
        /// </summary>
        public static string[] GetNames(Type enumType)
        {
            string[] result;
            lock (tableLock)
            {
                if (localToEnum.ContainsKey(enumType))
                {
                    result = localToEnum[enumType].Keys.OrderBy((a, b) => a.CompareTo(b)).ToList().ToArray();
                }
                else
                {
                    result = Enum.GetNames(enumType);
                }
            }
            return result;
        }

        /// <summary>
        /// The table is chosen by the static type T, so a value passed as object looks in the
        /// object table and falls back to ToString.
        /// </summary>
        public static string GetName<T>(T value)
        {
            string result;
            lock (tableLock)
            {
                if (enumToLocal.ContainsKey(typeof(T)) && enumToLocal[typeof(T)].ContainsKey(value))
                    result = enumToLocal[typeof(T)][value];
                else
                    result = value.ToString();
            }
            return result;
        }

        /// <summary>
        /// The table is chosen by the runtime type of the value, so boxed enums find their
        /// registration.
        /// </summary>
        public static string GetName(Object value)
        {
            string result;
            lock (tableLock)
            {
                if (enumToLocal.ContainsKey(value.GetType()) && enumToLocal[value.GetType()].ContainsKey(value))
                    result = enumToLocal[value.GetType()][value];
                else
                    result = value.ToString();
            }
            return result;
        }
    }
}
