/*
 * Holds a resource type and field path; the type can be read or set by full name through the
 * shared QualifiedTypeNames lookup.
 */
using System;

namespace LanvoTo.Items.Rubberband {
    public class FieldDescription {
        public Type ResourceType { get; set; }

        public string ResourceTypeName {
            get { return ResourceType.Name; }
            set { ResourceType = qtn.GetType(value); }
        }

        public string FieldPath { get; set; }

        static QualifiedTypeNames qtn = QualifiedTypeNames.Get();
    }
}
