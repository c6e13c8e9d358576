namespace Zalnebex.LanvoTo.Component
{
   /// <summary>
   /// Master's interface that components can use to talk to Master.
   /// </summary>
   public interface IMaster
   {
      // A ComponentManager registers itself with Master using this call.
      void registerComponentManager(string computerId);

      // Called by ComponentManager.load(). Master will add this component to its registry. 
      int registerComponent(object component, string computerId, string componentName);
      /// <summary>
      /// All components after a setup and a register must call this after starting. Keep-alives must be implemented by
      /// the component and heartBeat must be called.
      /// </summary>
      /// <param name="id">The id returned from the call to registerComponent</param>
      /// <param name="heartBeat">The pulse interval in milliseconds</param>
      void started(int id, uint heartBeat, uint shutdownTime, ComponentType componentType);
      /// <summary>
      /// This overload passes no ComponentType, so Master does not receive the kind of component
      /// from this call.
      /// </summary>
      void started(int id, uint heartBeat, uint shutdownTime);

      /// <summary>
      /// Keep alive for Master. Your component manager does this for you.
      /// </summary>
      /// <param name="id">The id returned from the call to registerComponent</param>
      void heartBeat(int id);

      /// <summary>
      /// Tells Master that the component with 'id' has stopped.
      /// </summary>
      /// <param name="id">The id returned from the call to registerComponent</param>
      void stopped(int id);

      /// <summary>
      /// This method will log a message to the Master log.
      /// </summary>
      /// <param name="id">component id</param>
      void log(int id, LogObject logObj);

      /// <summary>
      /// Log Master's log.
      /// </summary>
      void log(LogObject log);

      /// <summary>
      /// These getters expose settings held by Master, so components read database, port and user
      /// configuration from it instead of their own files.
      /// </summary>
      string getBaseUri();
      string getDbConnectionString();
      bool getDbValidationOption();
      string getHttpPort();
      bool getIsDomainAuth();
      string getServiceUser();

      /// <summary>
      /// This returns the logging configuration as a string, and its format is decided by Master.
      /// </summary>
      string getLogConfiguration();
   }
}
