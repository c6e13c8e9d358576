/*
 * Collects license descriptions from DLLs and writes them to an XML file. The DLLs are either
 * every *.dll in the directory given after the argument "Directory", or the file names given as
 * arguments. Each file is loaded and its classes are checked for a license, and each license found
 * is added to one container. The program prints every collected description, then saves the XML
 * only if the container validates. It returns 1 when validation fails and 0 after saving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace PRITANEX.License.DescriptionGenerator
{
	class Program
	{
		static int Main( string[] args )
		{
			string processingDirectory = Environment.CurrentDirectory;
			List<string> dllFiles = new List<string>();

			if ( args.Length > 0 && args[0].Equals( "Directory" ) )
			{
				string filter = "*.dll";
				processingDirectory = args[ 1 ];

				DirectoryInfo di = new DirectoryInfo( processingDirectory );
				System.IO.FileInfo[] rgFiles = di.GetFiles( filter, SearchOption.TopDirectoryOnly );
				foreach ( System.IO.FileInfo fi in rgFiles )
				{
					// Only bare names are kept, and the full path is rebuilt below from
					// processingDirectory.
					dllFiles.Add( fi.Name );
				}
			}
			else
			{
				foreach ( string arg in args )
				{
					dllFiles.Add( arg );
				}
			}

			DescriptionLicenseSystemContainer dlsc = new DescriptionLicenseSystemContainer( "WebTime", new TSVersion() );
			string assemblyFullFileName;
			foreach ( string assemblyFileName in dllFiles )
			{
				try
				{
					// For example, "C:\work" and "A.dll" give "C:\work\A.dll". In argument mode
					// the base is the current directory.
					assemblyFullFileName = processingDirectory + "\\" + assemblyFileName;

					Console.WriteLine( "-------------------------------" );
					Console.WriteLine( "Checking file {0}", assemblyFileName );

					MyAssemblyLoader mal = new MyAssemblyLoader( assemblyFullFileName );
					Assembly assembly = mal.Load();

					Type[] types = assembly.GetTypes();
					bool licenseFound = false;
					foreach ( Type type in types )
					{
						if ( type.IsClass )
						{
							FindLicenseObject fo = new FindLicenseObject( type, assembly );
							LicenseAttribute license = fo.License;
							if ( license != null )
							{
								dlsc.Add( license.GetDescriptionLicenseObject() );
								licenseFound = true;
							}
						}
					}

					if ( ! licenseFound )
					{
						Console.WriteLine( "No licensed classes found in {0}.", assemblyFileName );
					}
				}
				catch ( Exception ex )
				{
					// A failing file is reported, and the loop goes on to the next file.
					Console.WriteLine( "Error reading assembly {0}.\r\n{1}", assemblyFileName, ex.Message );
				}
			}

			foreach ( DescriptionLicenseObject dlo in dlsc.List )
			{
				Console.WriteLine( "--- +++ ---" );
				dlo.ShowInfo();
			}

			// Validation runs after printing, so descriptions are shown even when no file is
			// written.
			if ( ! dlsc.IsValid() )
			{
				Console.WriteLine( " Not valid license objects. Unable to create description file." );
				return 1;
			}

			ObjectToXMLFile oXML = new ObjectToXMLFile( typeof( DescriptionLicenseSystemContainer ) );
			string outFileName = "DescriptionLicensedObjects.xml";
			oXML.Save( outFileName, dlsc );

			return 0;
		}
	}
}
