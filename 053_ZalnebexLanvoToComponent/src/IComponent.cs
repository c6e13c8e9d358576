namespace Zalnebex.LanvoTo.Component
{
   /// <summary>
   /// This is the runtime view of a loaded component, and setup, start and stop come through
   /// IComponentControl.
   /// </summary>
   public interface IComponent
   {
      /// <summary>
      /// Indicates when this component is up and running.
      /// </summary>
      /// <returns>Running state of this component.</returns>
      bool running();
   }
}
