using System;
using System.Xml.Serialization;

namespace LanvoTo.Items.Rubberband
{
   /// <summary>
   /// Base desciption for services.
   /// </summary>
   [Serializable]
   public class ServiceDescriptionBase 
   {
      /// <summary>
      /// The type of the interface to use when calling the service. 
      /// </summary>
      [XmlIgnore]
      public Type Interface { get; set; }
      
      /// <summary>
      ///  Name of the method to call in the specified interface type.
      /// </summary>
      public string MethodName { get; set; }

      /// <summary>
      /// How the service is reached; the editors name Online.
      /// </summary>
      public OperationMode Mode { get; set; }
   }

   /// <summary>
   /// How a service description's call is made.
   /// </summary>
   public enum OperationMode { Online }

   /// <summary>
   /// Describes the Get web service, used for making a GetResources call.
   /// </summary>
   public class ServiceDescriptionGet
      : ServiceDescriptionBase
   {
      /// <summary>
      /// Parameters for the getting of data.
      /// </summary>
      public ServiceParametersGet Parameters { get; set; }

      /// <summary>
      /// Paging, making it possible to call the web service for another set of data.
      /// </summary>
      public GetIterator GetIterator { get; set; }

      /// <summary>
      /// Used to get a predicate filter, to use when limiting the result set.
      /// </summary>
      public GetIteratorPredicate GetIteratorPredicate { get; set; }

      /// <summary>
      /// The FieldDescription of the query to send to the web service.
      /// </summary>
      public FieldDescription FieldPath { get; set; }

      /// <summary>
      /// Any field descriptions, i.e. fields needed by the web service in calls.
      /// </summary>
      public SimpleClientEditorFieldDescription[] ArgumentFieldDescriptions { get; set; }

      /// <summary>
      /// Setting to true in ServiceDescriptionGet makes the list use a Single item browser component instead of a Multi Item Browser component
      /// </summary>
      public bool IsReadOnly { get; set; }
   }

   /// <summary>
   /// Describes an Update web service.
   /// </summary>
   public class ServiceDescriptionUpdate
      : ServiceDescriptionBase
   {
      /// <summary>
      /// Parameters for the updating... i.e. what field in the object to update.
      /// </summary>
      public ServiceParametersUpdate Parameters { get; set; }
   }

   /// <summary>
   /// Describes an Add web service.
   /// </summary>
   [Serializable]
   public class ServiceDescriptionAdd
      : ServiceDescriptionBase
   {
      /// <summary>
      /// Parameters for the addition of objects.
      /// </summary>
      [XmlIgnore]
      public ServiceParametersAdd Parameters { get; set; }

      /// <summary>
      /// Makes it possible to take control while building the identity of an object.
      /// </summary>
      public GetIdentityFromResource GetIdentity { get; set; }
   }

   /// <summary>
   /// Describes an Custom actions(for example "Stäng", Allokera").
   /// </summary>
   [Serializable] 
    public class ServiceDescriptionCustom
      : ServiceDescriptionBase
   {
      /// <summary>
      /// Defines the custom action.
      /// </summary>
      public CustomAction CustomAction { get; set; }
   }

   /// <summary>
   /// Describes a Delete web service call.
   /// </summary>
   public class ServiceDescriptionDelete
      : ServiceDescriptionBase
   {
      /// <summary>
      /// Parameters for the deletion of objects.
      /// </summary>
      public ServiceParametersDelete Parameters { get; set; }
   }
   /// <summary>
   /// Describes a print call, with ItemToPdf supplying what is printed.
   /// </summary>
   public class ServiceDescriptionPrint : ServiceDescriptionBase
   {
      /// <summary>
      /// Not marked XmlIgnore, so it takes part in XML serialization of this description.
      /// </summary>
      public ItemToPdf ItemToPdf { get; set; }
   }

}
