using PRITANEX.Shared.Items;
using System;

namespace LanvoTo.Items.Rubberband
{
    /// <summary>
    /// Field description 
    /// which is necessary for entering a value on the client side in the SimpleClientEditor
    /// </summary>
    [Serializable]
    public class SimpleClientEditorFieldDescription
    {
        private ValueDescription valueDescription;

        [System.Xml.Serialization.XmlIgnore]
        public Type ResourceType { get; set; }

        public string FieldName { get; set; }

        public string FieldName_IsSpecified { get; set; }

        public string FieldName_ReferenceMapCollection { get; set; }

        public string FieldName_ReferenceMap { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Type TSValueType { get; private set; }

        [System.Xml.Serialization.XmlIgnore]
        public GetParentValue parentValue { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public GetChildValues GetChildValues { get; set; }

        public SetChildValue SetChildValue { get; set; }

        public SimpleClientEditor ChildEditor { get; set; }

        public bool ResetIdentityOnNewFrom { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public ValueDescription ValueDescription
        { get { if (valueDescription != null) valueDescription.Key = Key; return valueDescription; } set { valueDescription = value; } }

        public string KeyValueList { get; set; }

        public string KeyCount { get; set; }

        public string Key
        {
            // KeyValueList takes precedence over FieldName; an empty or null KeyValueList falls
            // back to FieldName.
            get { return string.IsNullOrEmpty(KeyValueList) ? FieldName : KeyValueList; }
        }

        /// <summary>
        /// Used by serialization; leaves the types and value description unset until the name
        /// setters are called.
        /// </summary>
        public SimpleClientEditorFieldDescription() 
        {
            IsReadonly = false;
            ResetIdentityOnNewFrom = true;
        }

        /// <summary>
        /// Both type names are resolved through the shared qtn lookup before the typed constructor
        /// runs.
        /// </summary>
        public SimpleClientEditorFieldDescription(string resourceTypeName, string fieldName, string tsValueTypeName, ValueDescription valueDescription)
                        : this(qtn.GetType(resourceTypeName), fieldName, qtn.GetType(tsValueTypeName), valueDescription)
        {
        }

        public SimpleClientEditorFieldDescription(Type resourceType, string fieldName, Type tsValueType, ValueDescription valueDescription)
        {
            ResourceType    = resourceType;
            FieldName       = fieldName;
            TSValueType     = tsValueType;
            ValueDescription= valueDescription;
            IsReadonly      = false;
            ResetIdentityOnNewFrom = true;
        }

        /// <summary>
        /// This name can just be set at one time. 
        /// It can´t be changed later.
        /// </summary>
        public string ResourceTypeName 
        { 
            // Throws if ResourceType was never set, for example on a description built by the
            // parameterless constructor.
            get { return ResourceType.Name; }
            set { ResourceType = qtn.GetType(value);  }
        }

        /// <summary>
        /// This name can just be set at one time. 
        /// It can´t be changed later.
        /// </summary>
        public string TSValueTypeName 
        { 
            // Throws if TSValueType was never set; TSValueType has a private setter, so this name
            // setter is the only public way to assign it.
            get { return TSValueType.Name; }
            set { TSValueType = qtn.GetType(value);  }
        }

        /// <summary>
        /// Property is true when user is not able to change the value.
        /// The field must be greyed out.
        /// </summary>
        public bool IsReadonly { get; set; }

        /// <summary>
        /// Static initialisation runs once per process; every name-based constructor and setter
        /// depends on it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private static QualifiedTypeNames qtn = QualifiedTypeNames.Get();
    }
}
