/*
 * Maps values between two enum types by matching member names, with one lookup built per direction
 * in the constructor. Enum.Parse throws when a name in either enum is missing from the other, so
 * both must share every name; Translate throws KeyNotFoundException for values that are not
 * defined members.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.Collections
{
    /// <summary>
    /// Provides an easy way to translate values between two enumerators based
    /// on the enumeration's names.
    /// </summary>
    public class EnumTranslator<T1,T2>
    {
        Dictionary<T1, T2> right;
        Dictionary<T2, T1> left;

        public EnumTranslator()
        {
            right = BuildLookup<T1, T2>();
            left = BuildLookup<T2, T1>();
        }

        static Dictionary<E1, E2> BuildLookup<E1, E2>()
        {
            var results = new Dictionary<E1, E2>();
            foreach (E1 v1 in Enum.GetValues(typeof(E1)))
            {
                var name = Enum.GetName(typeof(E1), v1);
                var v2 = (E2)Enum.Parse(typeof(E2), name);
                results[v1] = v2;
            }

            return results;       
        }

        public T2 Translate(T1 value)
        {
            return right[value];
        }

        public T1 Translate(T2 value)
        {
            return left[value];
        }
    }
}
