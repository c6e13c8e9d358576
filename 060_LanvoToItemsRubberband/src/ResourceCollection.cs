using System;
using System.Collections.Generic;
using System.Reflection;
using System.CodeDom.Compiler;

// Implements the Singleton pattern

namespace LanvoTo.Items.Rubberband
{
   /// <summary>
   /// A single shared index of generated service types, keyed by Type and by full type name. It is
   /// filled lazily on first use.
   /// </summary>
   public class ResourceCollection
   {
      private static ResourceCollection theInstance;
      private Dictionary<Type, ResourceEntry> collection;
      private Dictionary<string, ResourceEntry> nameIndex;

      /// <summary>
      /// Initializes a new instance of the ResourceCollection type
      /// </summary>
      /// <returns></returns>
      public static ResourceCollection Create()
      {
         // Create never returns a second instance; later calls hand back the first one.
         if (theInstance == null)
         {
            theInstance = new ResourceCollection();

         }
         return theInstance;
      }

      /// <summary>
      /// Initializes a new instance of the ResourceCollection type.
      /// </summary>
      protected ResourceCollection()
      {

      }

      /// <summary>
      /// Returns a fieldinfo of the given resource
      /// </summary>
      /// <param name="resourceType">
      /// Name (type) of the resource, e.g. Account.
      /// </param>
      /// <param name="fieldName">
      /// Name of the property/field. e.g. Name
      /// </param>
      /// <returns>
      /// An instance of FieldInfo
      /// </returns>
      public FieldInfo GetFieldInfo(Type resourceType, string fieldName)
      {
         // Make sure the resources are populated
         Populate();
         if (!this.collection.ContainsKey(resourceType))
         {
            throw new ArgumentException(string.Format("Type {0} missing in collection.", resourceType.ToString()));
         }
         ResourceEntry entry = collection[resourceType];
         // A trailing "[]" is stripped, so "Items[]" is looked up as "Items". Only public fields
         // are searched here, not properties.
         return entry.FieldInfo((fieldName.EndsWith("[]")) ? fieldName.Substring(0, fieldName.Length - 2) : fieldName);
      }

      /// <summary>
      /// Returns a resource by the name of resource type.
      /// </summary>
      /// <param name="key">
      /// Name of the resource.
      /// </param>
      /// <returns></returns>
      public ResourceEntry this[string key]
      {
         get
         {
            // Make sure the resources are populated
            Populate();
            return this.nameIndex[key];
         }
      }

      /// <summary>
      /// Returns true if the collection is populated.
      /// </summary>
      private bool IsPopulated
      {
         get
         {
            // The dictionaries being non-null is the only marker that population has happened.
            return !(collection == null);
         }
      }

      /// <summary>
      /// Populates the resource collection with the added resources.
      /// </summary>
      private void Populate()
      {
         if (IsPopulated)
         {
            return;
         }
         // Both dictionaries are assigned before the loop. Add calls Populate, and that nested
         // call must see IsPopulated as true and return instead of recursing.
         this.collection = new Dictionary<Type, ResourceEntry>();
         this.nameIndex = new Dictionary<string, ResourceEntry>();

         Assembly assembly = Assembly.Load("LanvoTo.Bocif");
         foreach (Type type in assembly.GetTypes())
         {
            Object[] attributes = type.GetCustomAttributes(typeof(GeneratedCodeAttribute), false);
            foreach (var attribute in attributes)
            {
               var attr = attribute as GeneratedCodeAttribute;
               // Only types made by the named generator tool in this exact namespace are indexed.
               // Other types in the assembly are ignored.
               if ((attr.Tool.Equals("PRITANEX.ServiceTypeGenerator") || attr.Tool.Equals("M3.ServiceTypeGenerator")) && type.Namespace.Equals("LanvoTo.WebTime.Bocif"))
               {
                  this.Add(type);
               }
            }
         }
      }

      /// <summary>
      /// Adds a resource to the resource collection.
      /// </summary>
      /// <param name="resourceType">
      /// Type of the resource, e.g. Account.
      /// </param>
      public void Add(Type resourceType)
      {
         Populate();
         if (!this.collection.ContainsKey(resourceType))
         {
            ResourceEntry entry = new ResourceEntry(resourceType);
            this.collection.Add(resourceType, entry);
            // Keyed by FullName, so lookups through the indexer need the namespace-qualified name.
            this.nameIndex.Add(resourceType.FullName, entry);
         }
      }

      /// <summary>
      /// Displays the contents of the resource collection.
      /// </summary>
      public void View()
      {
         Populate();
         foreach (ResourceEntry entry in collection.Values)
         {
            Console.WriteLine("{0}", entry.ToString());
         }
      }

      public void ViewInterfaces()
      {
         // Loads the assembly independently and does not touch the populated index.
         Assembly assembly = Assembly.Load("LanvoTo.Bocif");
         foreach (Type type in assembly.GetTypes())
         {
            if (type.IsInterface)
            {
               Console.WriteLine("Interface: {0}", type.Name);
               MethodInfo[] methods = type.GetMethods();
               foreach (MethodInfo info in methods)
               {
                  Console.WriteLine("\t{0}", info.Name);
                  foreach (var param in info.GetParameters())
                  {
                     Console.WriteLine("\t\t{0} - {1}", param.Name, param.ParameterType);
                  }
               }
            }
         }
      }
   }
}
