/*
 * Loads an assembly from a file path, unless an assembly with the same simple name is already in
 * the current application domain, in which case that one is returned instead. The constructor
 * takes a snapshot of the loaded assemblies, keyed by simple name, and Load checks against that
 * snapshot.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace PRITANEX.License.DescriptionGenerator
{
	public class MyAssemblyLoader
	{
		private string fullAssemblyName;
		private string assemblyFileName;
		private Dictionary<string, Assembly> loadedAssemblies;

		public MyAssemblyLoader( string fullAssemblyName )
		{ 
			this.fullAssemblyName = fullAssemblyName;
			// Strips the directory and extension so the name can match an assembly simple name,
			// e.g. "C:\bin\Foo.dll" becomes "Foo".
			this.assemblyFileName = Path.GetFileNameWithoutExtension( Path.GetFileName( fullAssemblyName ) );

			loadedAssemblies = new Dictionary<string, Assembly>();

			Assembly[] curentAssemblys = AppDomain.CurrentDomain.GetAssemblies();
			AssemblyName an;
			foreach ( Assembly currentAssembly in curentAssemblys )
			{
				an = new AssemblyName( currentAssembly.FullName );
				// Only the first assembly seen for each simple name is kept.
				if ( ! loadedAssemblies.ContainsKey( an.Name ) )
				{
					loadedAssemblies.Add( an.Name, currentAssembly );
				}
			}
		}

		public Assembly Load()
		{
			// Matching is by file name only, so any loaded assembly with that name is returned.
			if ( loadedAssemblies.ContainsKey( assemblyFileName ) )
			{
				Console.WriteLine( "Assembly {0} allready loaded.", this.fullAssemblyName );
				return loadedAssemblies[ assemblyFileName ];
			}

			Console.WriteLine( "Loading: {0}", this.fullAssemblyName );
			Assembly assembly = Assembly.LoadFrom( fullAssemblyName );

			return assembly;
		}
	}
}
