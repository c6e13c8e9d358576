using System.Collections.Generic;

namespace Zalnebex.LanvoTo.Component
{
   public interface IComponentManager
   {
      /// <summary>
      /// Host name of the computer calling this member.
      /// </summary>
      /// <returns>host name of computer.</returns>
      string computerName();

      /// <summary>
      /// This command will ask the remote object, the ComponentManager, to load a component provided by the DLL
      /// represented by assemblyFile argument. This call will search for the correct object type that implements
      /// IComponent, instantiate that object, and call setup() on the instantiated object and pass the logLevel
      /// and the logMask. The ComponentManager will also register the instantiated object with Master.
      /// </summary>
      void load(string assemblyFile, LogObject.Level logLevel, ulong logMask, string[] parameters);
      /// <summary>
      /// Only the signature is visible here, so nothing about when a caller should invoke this is
      /// shown.
      /// </summary>
      void loadComplete();

      /// <summary>
      /// Tells the manager to close its application. Different from stop() on a component.
      /// </summary>
      void terminate();

      /// <summary>
      /// Resolve a relative uri.  Used for IRalnerelInstances.
      /// </summary>
      string resolveComponentUri(string relativeUri);

      /// <summary>
      /// Return a collection of components based on name. Mostly useful for IDataServers.
      /// </summary>
      IEnumerable<object> getComponents(string name);

      /// <summary>
      /// Return a collection of components of a specified type. Mostly useful for IBorders.
      /// </summary>
      IEnumerable<T> getComponents<T>();

      /// <summary>
      /// Return a component by name that is castable to T. More of a convenience than a need for multiple components
      /// with the same name.  It would be too complicated to implement a list of only castable components.
      /// </summary>
      T getComponent<T>(string name);
      /// <summary>
      /// The name suggests it returns null when no component matches, unlike
      /// getComponent&lt;T&gt;(), but the behavior comes from the implementing manager.
      /// </summary>
      T getComponentFirstOrNull<T>();

      /// <summary>
      /// Return a component of a specified type. Should not be used for bobis or data servers.
      /// </summary>
      object getComponent(System.Type componentType);
      /// <summary>
      /// The generic counterpart of getComponent(System.Type), with the same guidance against using
      /// it for bobis or data servers.
      /// </summary>
      T getComponent<T>();
   }
}
