/*
 * Serves application logo images as query results, with the filter's name choosing the source.
 * Logo settings are first read from the default configuration file, if one is set, and otherwise
 * default to custom logos being off. The name "custom" returns the configured custom logo file
 * when custom logos are enabled. Any other name is read as a path under the application base
 * directory and is accepted only if it resolves inside that directory and the file exists. With no
 * filter, or with "custom" while custom logos are off, the query yields no results.
 */
using System;
using System.Collections.Generic;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;
using LanvoTo.Component;
using LanvoTo.Entities;
using LanvoTo.Transformations;
using System.Xml;
using System.IO;

namespace LanvoTo.WebTime.Bocif
{
    public class ApplicationLogoEntityHandler : ManagedEntityHandler<object, ApplicationLogo, NameResourceFilter>
    {
        /// <summary>
        /// Hands back a list built in advance by GetQuery; keys are null because a logo has no
        /// backing entity.
        /// </summary>
        public class ApplicationLogoEntityQuery : EntityQuery
        {
            public IEnumerable<KeyValuePair<object, ApplicationLogo>> Query { get; set; }

            protected override IEnumerable<KeyValuePair<object, ApplicationLogo>> GetResultsInternal()
            {
                return Query;
            }
        }

        public override EntityQuery GetQuery()
        {
            var query = new ApplicationLogoEntityQuery();
            // Starting with an empty list means the query yields nothing when no branch below
            // replaces it.
            query.Query = new List<KeyValuePair<object, ApplicationLogo>>();

            TsMasterConfig.LogoSettings logoSettings = new TsMasterConfig.LogoSettings() { UseCustomLogo = false };
            if (TsMasterConfig.ConfigurationState.DefaultFilename != null)
            {
                try
                {
                    using (XmlTextReader reader = new XmlTextReader(TsMasterConfig.ConfigurationState.DefaultFilename))
                    {
                        // A null XmlResolver stops the reader from resolving external resources
                        // named in the configuration file.
                        reader.XmlResolver = null;
                        logoSettings = TsMasterConfig.ConfigurationState.Load(reader).LogoSettings;
                        // A configuration without logo settings would leave this null, and the
                        // later UseCustomLogo read depends on it not being null.
                        if (logoSettings == null)
                        {
                            logoSettings = new TsMasterConfig.LogoSettings() { UseCustomLogo = false };
                        }
                    }
                }
                catch (Exception)
                {
                    // Any read or parse failure surfaces as this one generic exception, without
                    // the original error attached.
                    throw new Exception("Could not read server settings for Logo");
                }
            }

            if (Filter.HasValue && Filter.Name.Value == "custom")
            {
                // An empty FileName leaves the result empty instead of throwing.
                if (logoSettings.UseCustomLogo && logoSettings.FileName != string.Empty)
                {
                    if (File.Exists(logoSettings.FileName))
                    {
                        query.Query = new[] 
                        { 
                            new KeyValuePair<object, ApplicationLogo>(null, new ApplicationLogo() 
                                                                        { 
                                                                            Image = File.ReadAllBytes(logoSettings.FileName) 
                                                                        })
                        };
                    }
                    else
                    {
                        throw new ValueMissingException("File dosn't exist: " + logoSettings.FileName);
                    }
                }
            }
            else if (Filter.HasValue)
            {
                // The filter name is appended as is, so "images/logo.png" becomes that file under
                // the base directory.
                string baseDirectoryAndFilename = AppDomain.CurrentDomain.BaseDirectory + Filter.Name.Value;
                // Both checks must pass, so a name that resolves outside the base directory, for
                // example through "..", is reported the same way as a missing file.
                if (IsInsideBaseDirectory(baseDirectoryAndFilename, AppDomain.CurrentDomain.BaseDirectory) && File.Exists(baseDirectoryAndFilename))
                {
                    query.Query = new[] 
                    { 
                        new KeyValuePair<object, ApplicationLogo>(null, new ApplicationLogo() 
                                                                        { 
                                                                            Image = File.ReadAllBytes(baseDirectoryAndFilename) 
                                                                        })
                    };
                }
                else
                {
                    throw new ValueMissingException("File dosn't exist: " + baseDirectoryAndFilename);
                }
            }

            return query;
        }

        /// <summary>
        /// Both paths are resolved to absolute form and compared by prefix, ignoring case. The
        /// trailing separator keeps a base of "C:\app" from matching "C:\app2\x.png". Any exception
        /// from GetFullPath, such as one caused by invalid characters, yields false.
        /// </summary>
        private static bool IsInsideBaseDirectory(string path, string baseDirectory)
        {
            try
            {
                string fullBase = Path.GetFullPath(baseDirectory);
                if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    fullBase += Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
