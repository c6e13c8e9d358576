/*
 * Finds plug-in components by scanning a directory's DLLs in a separate AppDomain that is thrown
 * away afterwards, using reflection-only loading. FindComponents creates the domain, creates
 * ComponentEnumerator inside it and calls RemoteFindComponents through the returned proxy. The
 * ComponentInfo result crosses back by value because it is serializable, and then the domain is
 * unloaded. The enumerator collects concrete classes that implement an interface given by its full
 * name, plus assembly-level attributes that name log sources. Its resolve handler supplies
 * dependencies from the same directory. DiscoveredComponents and DiscoveredLogSources read the
 * stored result, so they need FindComponents to have completed first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security;
using System.Security.Permissions;

namespace TsMasterConfig
{
    /// <summary>
    /// Captures a type's name and its assembly's identity, file path and versions as plain strings
    /// at construction, so the description can be marshaled out of the enumeration domain by value.
    /// </summary>
    [Serializable]
    public class ComponentDescription
    {
        private string typename;
        private string componentName;
        private string assemblyFullName;
        private string filename;
        private string assemblyVersion;
        private string fileVersion;

        public ComponentDescription(Type type)
        {
            this.typename = type.FullName;
            this.componentName = type.Assembly.GetName().Name;
            this.assemblyFullName = type.Assembly.FullName;
            this.filename = type.Assembly.Location;
            this.assemblyVersion = type.Assembly.GetName().Version.ToString();

            // The file version comes from the version resource of the file on disk, and can differ
            // from the assembly version read above.
            System.Diagnostics.FileVersionInfo fileInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(type.Assembly.Location);
            this.fileVersion = fileInfo.FileVersion;
        }

        public string Typename
        {
            get
            {
                return typename;
            }
        }

        public string ComponentName
        {
            get
            {
                return componentName;
            }
        }

        public string AssemblyFullName
        {
            get
            {
                return assemblyFullName;
            }
        }

        public string Filename
        {
            get
            {
                return filename;
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return assemblyVersion;
            }
        }

        public string FileVersion
        {
            get
            {
                return fileVersion;
            }
        }

        /// <summary>
        /// Lower-cased bare file name of the assembly: a Filename of C:\bin\Foo.Plugin.DLL gives
        /// foo.plugin.dll. Host uses this same form as its dictionary key, so two component types
        /// from one DLL share one key.
        /// </summary>
        public string ComponentKey
        {
            get
            {
                return Path.GetFileName(filename).ToLower();
            }
        }
    }

    public class Components
    {
        /// <summary>
        /// Result container returned across the AppDomain boundary. It is serializable and not a
        /// MarshalByRefObject, so the caller gets a copy, and the lists survive the unload of the
        /// domain that filled them.
        /// </summary>
        [Serializable]
        public class ComponentInfo
        {
            private List<ComponentDescription> components = new List<ComponentDescription>();
            private List<string> logSources = new List<string>();

            public List<ComponentDescription> Components
            {
                get
                {
                    return components;
                }
                set
                {
                    components = value;
                }
            }
            public List<string> LogSources
            {
                get
                {
                    return logSources;
                }
                set
                {
                    logSources = value;
                }
            }
        }

        /// <summary>
        /// Derives from MarshalByRefObject so the instance lives in the child domain and the caller
        /// holds only a proxy. All assembly loading done by its methods therefore happens in that
        /// domain.
        /// </summary>
        public class ComponentEnumerator : MarshalByRefObject
        {
            private string searchPath;
            public ComponentInfo RemoteFindComponents(string directory)
            {
                ComponentInfo info = new ComponentInfo();
                
                // Stored for the resolve handler, which has no other way to know which directory
                // to search for dependencies.
                searchPath = directory;

                ResolveEventHandler resolveEvent = new ResolveEventHandler(CurrentDomain_ReflectionOnlyAssemblyResolve);

                // Reflection-only loads do not resolve dependencies by themselves. Without this
                // handler, GetTypes fails for any assembly whose references are not already in the
                // reflection-only context.
                AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += resolveEvent;

                try
                {
                    foreach (string filename in Directory.GetFiles(directory, "*.dll"))
                    {
                        try
                        {
                            Assembly assembly = Assembly.ReflectionOnlyLoadFrom(filename);

                            // AddRange enumerates the lazy iterators here, inside the try. Errors
                            // raised while walking types or attributes are caught by the per-file
                            // handler, and the scan moves on to the next file.
                            info.Components.AddRange(GetComponents(assembly));
                            info.LogSources.AddRange(GetLogSources(assembly));
                        }
                        catch
                        {
                            // Ignore any file that isn't a DLL
                        }
                    }
                }
                finally
                {
                    // Removing the handler in finally also covers the case where
                    // Directory.GetFiles throws, for example for a missing directory.
                    AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= resolveEvent;
                }

                return info;
            }

            /// <summary>
            /// Yields a description for each concrete class whose type reports the
            /// component-control interface, matched by its full name. Matching by name needs no
            /// Type object for the interface in this reflection-only context.
            /// </summary>
            private static IEnumerable<ComponentDescription> GetComponents(Assembly assembly)
            {
                Type[] exportedTypes;

                try
                {
                    // When GetTypes throws (for example, a type load failure caused by an
                    // unresolved reference), exportedTypes stays null and the assembly contributes
                    // no components.
                    exportedTypes = assembly.GetTypes();
                }
                catch
                {
                    // Couldn't load the types, likely a shared assembly that failed to load. Dependencies will
                    // be loaded on demand during ReflectionOnly access to the assembly by the ResolveEvent.
                    exportedTypes = null;
                }

                if (exportedTypes != null)
                {
                    foreach (Type type in exportedTypes)
                    {
                        Type componentType = null;

                        if (type.IsClass && !type.IsAbstract)
                        {
                            // This may cause a failure when a subordinate assembly is missing
                            try
                            {
                                // Passing false makes the name match case-sensitive. A type that
                                // cannot be inspected is skipped and does not end the scan.
                                componentType = type.GetInterface("Zalnebex.LanvoTo.Component.IComponentControl", false);
                            }
                            catch
                            {
                                // Ignore this error for now, the appropriate dependency failure will be handled
                                // when the user attempts to add the component
                            }
                        }

                        if (componentType != null)
                            yield return new ComponentDescription(type);
                    }
                }
            }

            /// <summary>
            /// Reflection-only assemblies must be read through CustomAttributeData, because
            /// attribute instances cannot be created in that context. Each assembly-level attribute
            /// whose type has the given full name yields its first constructor argument as a log
            /// source name.
            /// </summary>
            private static IEnumerable<string> GetLogSources(Assembly assembly)
            {
                foreach (CustomAttributeData attribute in CustomAttributeData.GetCustomAttributes(assembly))
                {
                    if (attribute.Constructor.DeclaringType.FullName == "PRITANEX.Logger.RegisterAttribute")
                        yield return (string)attribute.ConstructorArguments[0].Value;
                }
            }

            private Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
            {
                if (searchPath != null)
                {
                    string resolveFilename = Path.Combine(searchPath, args.Name.Split(',')[0] + ".dll");

                    if (File.Exists(resolveFilename))
                        return Assembly.ReflectionOnlyLoadFrom(resolveFilename);

                    // Try resolve of full binding name (e.g., yyyy, Version=#.#.#.#, Culture, PublicKeyToken=####)
                    try
                    {
                        return Assembly.ReflectionOnlyLoad(args.Name);
                    }
                    catch
                    {
                        // Fail dependency load if binding lookup fails
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Null until FindComponents returns; the two Discovered properties dereference it
        /// directly.
        /// </summary>
        private ComponentInfo componentInfo;

        public Components()
        {
        }

        public IEnumerable<ComponentDescription> DiscoveredComponents
        {
            get
            {
                return componentInfo.Components;
            }
        }

        public IEnumerable<string> DiscoveredLogSources
        {
            get
            {
                return componentInfo.LogSources;
            }
        }


        /// <summary>
        /// Finds the components in a directory and returns a list of the component signatures.
        /// </summary>
        /// <param name="directory">The directory to search for components in.</param>
        public void FindComponents(string directory)
        {
            // Declared outside the try so the finally can unload whatever domain was created, even
            // if instance creation or the scan throws.
            AppDomain domain = null;

            try
            {
                domain = AppDomain.CreateDomain("ComponentEnumerator");
                // Unload AppDomain for components when then are discovered to ensure that config host can examine
                // a potentially changing composite of external components given delivery and configuration edits

                ObjectHandle handle = domain.CreateInstance(
                    typeof(ComponentEnumerator).Assembly.FullName,
                    typeof(ComponentEnumerator).FullName);

                // Unwrap returns a proxy, so the call below runs in the child domain.
                ComponentEnumerator componentEnumerator = (ComponentEnumerator)handle.Unwrap();

                // Components will be enumerated by reflection-only type loading in the new AppDomain
                componentInfo = componentEnumerator.RemoteFindComponents(directory);
            }
            finally
            {
                // Unloading removes every assembly the scan loaded. When the scan throws,
                // componentInfo keeps its previous value.
                if (domain != null)
                    AppDomain.Unload(domain);
            }
        }
    }
}
