using System;
using System.Collections.Generic;

namespace PRITANEX.Collections
{
    /// <summary>
    /// Maps enumeration names to values, optionally ignoring case.
    /// </summary>
    public class EnumParser<T>
    {
        Dictionary<string, T> names;
        List<T> values = new List<T>();

        public EnumParser(bool ignoreCase)
        {
            names = new Dictionary<string, T>(ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
            foreach (T value in Enum.GetValues(typeof(T)))
                values.Add(value);
            foreach (var name in Enum.GetNames(typeof(T)))
                names[name] = (T)Enum.Parse(typeof(T), name);
        }

        /// <summary>
        /// Only member names parse; on failure value is default(T).
        /// </summary>
        public bool TryParse(string name, out T value)
        {
            value = default(T);
            return name != null && names.TryGetValue(name, out value);
        }

        public IEnumerable<T> Values
        {
            get { return values; }
        }
    }
}
