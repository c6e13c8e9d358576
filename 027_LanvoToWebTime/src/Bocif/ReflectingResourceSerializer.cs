/*
 * Builds a table from CLR classes in this assembly to the global element names of an XML schema
 * set, and hands out XmlSerializer instances that write each class under its schema element name.
 * The constructor fills the table once, treating an element whose complex type is only a repeated
 * item as an array of that item's class. GetSerializer then creates one serializer per type on
 * demand and caches it, with every cache access made under a lock.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Reflection;
using System;
namespace LanvoTo.WebTime.Bocif
{
    
    public class ReflectingResourceSerializer : XmlSerializerImplementation
    {
        
        /// <summary>
        /// Written only in the constructor and read afterwards without locking; each CLR type may
        /// appear only once.
        /// </summary>
        private Dictionary<Type, string> typeToElement = new Dictionary<Type, string>();
        
        private Dictionary<Type, XmlSerializer> typeToSerializer = new Dictionary<Type, XmlSerializer>();
        
        public ReflectingResourceSerializer(System.Xml.Schema.XmlSchemaSet schema)
        {
            // GlobalElements and ElementSchemaType are filled in by schema compilation, so the set
            // must be compiled before it is passed here. Two global elements that resolve to the
            // same CLR type make Add throw ArgumentException.
            foreach (DictionaryEntry entry in schema.GlobalElements)
            {
                XmlSchemaElement element = ((XmlSchemaElement)(entry.Value));
                XmlSchemaType itemType;
                if (IsArray(element, out itemType))
                {
                    // For example, a global element Organizations whose type is a sequence of one
                    // Organization element with minOccurs 0 and maxOccurs unbounded maps
                    // typeof(Organization[]) to the name Organizations.
                    typeToElement.Add(GetSchemaType(itemType.Name).MakeArrayType(), element.Name);
                }
                else
                {
                    typeToElement.Add(GetSchemaType(element.ElementSchemaType.Name), element.Name);
                }
            }
        }
        
        public System.Collections.Generic.IEnumerable<KeyValuePair<Type, string>> SerializableTypes
        {
            get
            {
                return this.typeToElement;
            }
        }
        
        public override XmlSerializer GetSerializer(Type type)
        {
            XmlSerializer serializer;
            lock(this.typeToSerializer)
            {
                if (this.typeToSerializer.TryGetValue(type, out serializer))
                {
                    return this.typeToSerializer[type];
                }
            }
            // The serializer is built outside the lock, so two threads that miss the cache for the
            // same type may each build one. The indexer store below lets the later one replace the
            // earlier without an exception.
            string elementName = null;
            if (this.typeToElement.TryGetValue(type, out elementName))
            {
                System.Xml.Serialization.XmlRootAttribute rootAttribute = new System.Xml.Serialization.XmlRootAttribute();
                rootAttribute.ElementName = elementName;
                // The root element takes its name from the schema and its namespace from
                // ResourceSerializer.RootNamespace, overriding any XmlRoot attribute on the class.
                rootAttribute.Namespace = ResourceSerializer.RootNamespace;
                serializer = new System.Xml.Serialization.XmlSerializer(type, rootAttribute);
            }
            else
            {
                throw new System.ArgumentException("Unsupported type.");
            }
            lock(this.typeToSerializer)
            {
                this.typeToSerializer[type] = serializer;
            }
            return serializer;
        }
        
        private static System.Type GetSchemaType(string name)
        {
            // Schema type names must match class names in the LanvoTo.WebTime.Bocif namespace of
            // this assembly exactly; with throwOnError true, a missing class throws instead of
            // returning null.
            return Assembly.GetExecutingAssembly().GetType(("LanvoTo.WebTime.Bocif." + name), true);
        }
        
        /// <summary>
        /// Recognises two schema shapes as collections and reports the item type: a sequence
        /// holding exactly one element with minOccurs "0" and maxOccurs "unbounded", or a choice
        /// that is itself optional and unbounded. Occurrence values are compared as the literal
        /// strings from the schema, so an omitted minOccurs or a maxOccurs of 100 does not count.
        /// </summary>
        public static bool IsArray(System.Xml.Schema.XmlSchemaElement element, out System.Xml.Schema.XmlSchemaType collectionItemType)
        {
            System.Xml.Schema.XmlSchemaType elementType = element.ElementSchemaType;
            if ((elementType is System.Xml.Schema.XmlSchemaComplexType))
            {
                System.Xml.Schema.XmlSchemaComplexType complexType = ((System.Xml.Schema.XmlSchemaComplexType)(elementType));
                if ((complexType.ContentTypeParticle is System.Xml.Schema.XmlSchemaSequence))
                {
                    System.Xml.Schema.XmlSchemaSequence sequence = ((System.Xml.Schema.XmlSchemaSequence)(complexType.ContentTypeParticle));
                    if ((sequence.Items.Count == 1))
                    {
                        XmlSchemaElement sequenceElement = (sequence.Items[0] as System.Xml.Schema.XmlSchemaElement);
                        if ((sequenceElement != null)
                                    && (sequenceElement.MinOccursString == "0") 
                                    && (sequenceElement.MaxOccursString == "unbounded"))
                        {
                            collectionItemType = sequenceElement.ElementSchemaType;
                            return true;
                        }
                    }
                }
                if ((complexType.ContentTypeParticle is System.Xml.Schema.XmlSchemaChoice))
                {
                    System.Xml.Schema.XmlSchemaChoice sequence = ((System.Xml.Schema.XmlSchemaChoice)(complexType.ContentTypeParticle));
                    if ((sequence.MinOccursString == "0") 
                                && (sequence.MaxOccursString == "unbounded"))
                    {
                        if (((sequence.Items.Count == 1) 
                                    && (sequence.Items[0] is System.Xml.Schema.XmlSchemaElement)))
                        {
                            collectionItemType = ((System.Xml.Schema.XmlSchemaElement)(sequence.Items[0])).ElementSchemaType;
                            return true;
                        }
                        else
                        {
                            // With several choices, the item type is their common base type: every
                            // element that has a base type must share its name, and the first
                            // mismatch ends the loop with no result. Items that are not elements
                            // are skipped.
                            if ((sequence.Items.Count > 1))
                            {
                                System.Xml.Schema.XmlSchemaType baseType = null;
                                foreach (System.Xml.Schema.XmlSchemaObject item in sequence.Items)
                                {
                                    System.Xml.Schema.XmlSchemaElement baseTypeElement = (item as System.Xml.Schema.XmlSchemaElement);
                                    if (((baseTypeElement != null) 
                                                && (baseTypeElement.ElementSchemaType.BaseXmlSchemaType != null)))
                                    {
                                        if ((baseType == null))
                                        {
                                            baseType = baseTypeElement.ElementSchemaType.BaseXmlSchemaType;
                                        }
                                        else
                                        {
                                            if ((baseType.Name != baseTypeElement.ElementSchemaType.BaseXmlSchemaType.Name))
                                            {
                                                baseType = null;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if ((baseType != null))
                                {
                                    collectionItemType = baseType;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            collectionItemType = null;
            return false;
        }
    }
}
