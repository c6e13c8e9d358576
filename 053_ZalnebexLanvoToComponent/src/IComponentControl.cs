namespace Zalnebex.LanvoTo.Component
{
   /// <summary>
   /// The control/management interface to IComponent.
   /// </summary>
   public interface IComponentControl
   {
      /// <summary>
      /// Setup your component after instantiation.
      /// </summary>
      /// <param name="master">The object you talk to to call back to the Master</param>
      /// <param name="cm">The component manager that owns you.</param>
      /// <param name="logLevel">The level of logging (CRITICAL, WARNING, etc.)</param>
      /// <param name="logMask">The logging mask.</param>
      void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask);

      /// <summary>
      /// Setup your component after instantiating. Same as that above, but with parameters.
      /// </summary>
      /// <param name="master">The object you talk to to call back to the Master</param>
      /// <param name="cm">The component manager that owns you.</param>
      /// <param name="logLevel">The level of logging (CRITICAL, WARNING, etc.)</param>
      /// <param name="logMask">The logging mask.</param>
      /// <param name="parameters">A string array of parameters that are defined in the solution file.</param>
      void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters);

      /// <summary>
      /// Starts the component registers it and generates a heart beat.
      /// </summary>
      void start();

      /// <summary>
      /// Stress testing
      /// </summary>
      void secondStart();

      /// <summary>
      /// Stops the component and sets runningState to false..
      /// </summary>
      /// <param name="forced">Indicates if the stop action was forced from the application</param>
      void stop(bool forced);

      /// <summary>
      /// Name of this component.
      /// </summary>
      string name { get; }
   }
}
