/*
 * Describes one item field: the resource type that owns it, its name and its value type. The two
 * types are either passed in directly or resolved from full type names through the shared
 * QualifiedTypeNames lookup.
 */
using System;

namespace LanvoTo.Items.Rubberband {
    public class ItemFieldDescription {
        public Type ResourceType { get; private set; }
        public string FieldName { get; private set; }
        public Type TsValueType { get; private set; }

        public ItemFieldDescription(string resourceTypeName, string fieldName, string tsValueTypeName) {
            // A name that QualifiedTypeNames cannot resolve makes GetType throw, so the object is
            // never built with a missing type.
            ResourceType = qtn.GetType(resourceTypeName);
            FieldName = fieldName;
            TsValueType = qtn.GetType(tsValueTypeName);
        }

        public ItemFieldDescription(Type resourceType, string fieldName, Type tsValueType) {
            ResourceType = resourceType;
            FieldName = fieldName;
            TsValueType = tsValueType;
        }

        static QualifiedTypeNames qtn = QualifiedTypeNames.Get();
    }
}
