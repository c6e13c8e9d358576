namespace Zalnebex.LanvoTo.Component
{
   /// <summary>
   /// The interface that defines how a ralnerel behaves amongst ralnerel services.
   /// </summary>
   public interface IRalnerelInstance
   {
      /// <summary>
      /// Returns ralnerel's name and uri as a RalnerelInstanceInfo.
      /// </summary>
      RalnerelInstanceInfo getRalnerelInfo();
   }
}
