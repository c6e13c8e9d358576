/*
 * Lazily built single instance that maps full type names to Types. At creation it loads every type
 * from the PRITANEX.Shared.Items and LanvoTo.Bocif assemblies; Add and ExtraAssembly can register
 * more types later. Descriptions and field definitions resolve their type names through GetType.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace LanvoTo.Items.Rubberband
{
    public class QualifiedTypeNames
    {
        private static QualifiedTypeNames qtn;

        private Dictionary<string, Type> dictionary;

        private QualifiedTypeNames(string[] assemblies)
        {
            dictionary = new Dictionary<string, Type>();
            foreach (string a in assemblies)
            {
                RegistrateAssembly(a);
            }
        }

        private void RegistrateAssembly(string assembly)
        {
            Assembly a = Assembly.Load(assembly);
            foreach (Type t in a.GetTypes())
            {
                // Dictionary.Add throws on a repeated full name, so registering an assembly whose
                // types are already present fails at the first duplicate.
                dictionary.Add(t.FullName, t);
            }
        }

        private static QualifiedTypeNames Create(string[] assemblies)
        {
            if (qtn == null)
            {
                qtn = new QualifiedTypeNames(assemblies);
            }
            return qtn;
        }

        public static QualifiedTypeNames Get()
        {
            if (qtn == null)
            {
                qtn = Create(new string[] { "PRITANEX.Shared.Items", "LanvoTo.Bocif" });
            }
            return qtn;
        }

        public static void Add(Type t)
        {
            if (qtn == null)
            {
                qtn = Create(new string[] { "PRITANEX.Shared.Items", "LanvoTo.Bocif" });
            }
            // Unlike assembly registration, single types are skipped when their name is already
            // known.
            if (!qtn.dictionary.ContainsKey(t.FullName))
            {
                qtn.dictionary.Add(t.FullName, t);
            }
        }

        public void ExtraAssembly(string assembly)
        {
            RegistrateAssembly(assembly);
        }

        public Type GetType(string typeName)
        {
            // Descriptions still name the item types by the framework's former root M3.
            if (!dictionary.ContainsKey(typeName) && typeName.StartsWith("M3."))
                typeName = "PRITANEX." + typeName.Substring(3);
            // For example, "M3.Shared.Items.Item" that is not known directly is retried as
            // "PRITANEX.Shared.Items.Item". A name that still has no match throws
            // NotImplementedException with that name in the message.
            if (dictionary.ContainsKey(typeName))
            {
                return dictionary[typeName];
            }
            else
            {
                string s = string.Format("Type '{0}' not found.", typeName);
                throw new NotImplementedException(s);
            }
        }
    }
}
