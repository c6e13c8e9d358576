using System;
using System.Collections.Generic;
using System.Reflection;

namespace LanvoTo.Items.Rubberband
{
   /// <summary>
   /// Reflection cache of one resource type's public fields and properties, looked up by member
   /// name.
   /// </summary>
   public class ResourceEntry
   {
      private Type resourceType;
      private Dictionary<string, FieldInfo> fieldInfos;
      private Dictionary<string, PropertyInfo> propertyInfos;

      /// <summary>
      /// Initializes a new instance of the ResourceEntry type.
      /// </summary>
      /// <param name="resourceType">
      /// Type of the resource e.g. Account.
      /// </param>
      public ResourceEntry(Type resourceType)
      {
         this.resourceType = resourceType;

         GetFieldInfo();
      }

      /// <summary>
      /// Fills the list fieldInfos with public fields.
      /// </summary>
      private void GetFieldInfo()
      {
         fieldInfos = new Dictionary<string, FieldInfo>();
         // GetFields and GetProperties without binding flags return only public members. Names are
         // unique keys, so a repeated name makes Dictionary.Add throw.
         foreach (FieldInfo info in resourceType.GetFields())
         {
            fieldInfos.Add(info.Name, info);
         }
         propertyInfos = new Dictionary<string, PropertyInfo>();
         foreach (PropertyInfo info in resourceType.GetProperties())
         {
            propertyInfos.Add(info.Name, info);
         }

      }

      /// <summary>
      /// Returns a memberinfo instance of the given field/property.
      /// </summary>
      /// <param name="fieldName">
      /// Name of the field or property, e.g. Name.
      /// </param>
      /// <returns>
      /// A MemberInfo instance, throws an ArgumentException if the field was not found.
      /// </returns>
      private MemberInfo MemberInfo(string fieldName)
      {
         // A field wins over a property of the same name.
         if (fieldInfos.ContainsKey(fieldName))
         {
            return fieldInfos[fieldName];
         }
         else if (propertyInfos.ContainsKey(fieldName))
         {
            return propertyInfos[fieldName];
         }
         else
         {
            throw new ArgumentException(string.Format("Field/Property {0} missing in resource {1}.", fieldName, resourceType.ToString()));
         }

      }

      /// <summary>
      /// Returns a fieldinfo instance of the given field.
      /// </summary>
      /// <param name="fieldName">
      /// Name of the field, e.g. Name.
      /// </param>
      /// <returns>
      /// A FieldInfo instance, throws an ArgumentException if the field was not found.
      /// </returns>
      public FieldInfo FieldInfo(string fieldName)
      {
         if (!fieldInfos.ContainsKey(fieldName))
         {
            throw new ArgumentException(string.Format("Field {0} missing in resource {1}.", fieldName, resourceType.ToString()));
         }
         return fieldInfos[fieldName];
      }

      /// <summary>
      /// Returns a PropertyInfo instance of the given "field".
      /// </summary>
      /// <param name="fieldName">
      /// Name of the property, in the client editor "based internals spec", 
      /// this is sometimes used in place of fields.
      /// </param>
      /// <returns>
      /// A PropertyInfo instance, throws an ArgumentException if the property was not found.
      /// </returns>
      public PropertyInfo PropertyInfo(string fieldName)
      {
         if (!propertyInfos.ContainsKey(fieldName))
         {
            throw new ArgumentException(string.Format("Property {0} missing in resource {1}.", fieldName, resourceType.ToString()));
         }
         return propertyInfos[fieldName];
      }

      /// <summary>
      /// Returns the type of the current resource.
      /// </summary>
      public Type ResourceType
      {
         get
         {
            return resourceType;
         }
      }

      public override string ToString()
      {
         string result = string.Format("Name: {0}", this.resourceType.ToString());
         // Only fields are listed. Since GetFields returned public fields only, the flag always
         // reads Public.
         foreach (FieldInfo info in fieldInfos.Values)
         {
            result += "\n";
            result += string.Format("\t{0} - {1} ({2})", info.Name, info.FieldType.ToString(), (info.IsPublic) ? "Public" : "-");
         }
         return result;
      }
   }
}
