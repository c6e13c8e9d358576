/*
 * Builds a System.Collections.Generic.List whose element type is known only at run time. Entries
 * are added and a typed array is produced by calling the list's own Add and ToArray methods
 * through reflection. The Add method is looked up by the exact element type given to the
 * constructor.
 */
using System;

namespace LanvoTo.Items.Rubberband {
    public class GenericList {
        Type entryType;

        Type listType;
        System.Reflection.MethodInfo methodAdd;
        System.Reflection.MethodInfo methodToArray;
        
        object values;

        public GenericList(Type entryType) {
            this.entryType = entryType;

            listType = CreateGenericType("System.Collections.Generic.List", entryType);
            methodAdd = listType.GetMethod("Add", (new Type[] { entryType }));
            methodToArray = listType.GetMethod("ToArray");
            values = Activator.CreateInstance(listType);
        }

        public void Add(Object o) {
            methodAdd.Invoke(values, new object[] { o });
        }

        public object ToArray() {
            return methodToArray.Invoke(values, null);
        }

        private Type CreateGenericType(string name, params Type[] types) {
            // Generic type definitions carry a backtick and the count of type arguments in their
            // name, so a single argument gives "System.Collections.Generic.List`1".
            var tn = name + "`" + types.Length;

            Type ltype = System.Type.GetType(tn).MakeGenericType(types);
            return ltype;
        }
    }

}
