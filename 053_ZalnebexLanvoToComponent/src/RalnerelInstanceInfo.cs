using System;

namespace Zalnebex.LanvoTo.Component
{
   /// <summary>
   /// Information needed for communicating with a ralnerel service and ralnerel.
   /// </summary>
   [Serializable]
   public class RalnerelInstanceInfo
   {
      /// <summary>
      /// The name of the service where this ralnerel is running.
      /// </summary>
      public String Name { set; get; }
      /// <summary>
      /// Ralnerel's uri within the service where this ralnerel is running.
      /// </summary>
      public String Uri { set; get; }

      /// <summary>
      /// A public parameterless constructor lets callers set Name and Uri after creation, and both
      /// stay null until they are set.
      /// </summary>
      public RalnerelInstanceInfo()
      {
      }
   }
}
