/*
 * Reads localized texts out of resource assemblies and checks them against database texts. Folders
 * yield assemblies, and each manifest resource becomes a ResourceResult: XAML resources become
 * dictionaries, and culture-suffixed .resources become resource sets. These results are flattened
 * into TextClone records. CompareResources reports the clones that have no database match.
 * Everything except CompareResources is a lazy iterator, so files are loaded and parsed only as
 * callers enumerate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using System.Globalization;
using LanvoTo.Entities;

namespace LanguageClient.Classes
{
    public static class SyncHelper
    {
        #region Public functions

        /// <summary>
        /// Scans the whole dbEntities list once per resource clone, so the cost is resources times
        /// database rows. A clone is reported only when no Text matches all four keys. Differing
        /// TextValue is never compared, and a duplicated clone is added once per occurrence.
        /// </summary>
        public static CompareResult CompareResources(List<Text> dbEntities, List<TextClone> resources)
        {
            CompareResult result = new CompareResult();
            foreach (TextClone text in resources)
            {
                IEnumerable<Text> results = dbEntities.Where(
                    (Text t) =>
                        t.TextId == text.TextId
                        && t.LanguageId == text.LanguageId
                        && t.DomainId == text.DomainId
                        && t.IsCustoom == text.IsCustom);
                if(results.Count() == 0)
                {
                    result.SyncDiff.Add(text);
                }
            }
            return result;
        }

        /// <summary>
        /// Expects a non-null ResourceSet, unlike the list overload, which falls back to
        /// ResourceDictionary. Values pass through ToString, and IsCustom is false because these
        /// come from resources, not user edits.
        /// </summary>
        public static IEnumerable<TextClone> GetTextClonesFromResources(ResourceResult resource)
        {
            foreach (DictionaryEntry entry in resource.ResourceSet)
            {
                TextClone clone = new TextClone();
                clone.DomainId = resource.DomainId;
                clone.LanguageId = resource.LanguageId;
                clone.TextId = entry.Key.ToString();
                clone.TextValue = entry.Value.ToString();
                clone.IsCustom = false;

                yield return clone;
            }
        }

        /// <summary>
        /// Both branches copy the same fields. The flag only decides whether each clone also gets a
        /// fresh empty TextCloneTranslation. Because tsTexts is non-generic, foreach casts every
        /// element to Text, so any other element type throws InvalidCastException.
        /// </summary>
        public static IEnumerable<TextClone> GetTextClonesFromDbText(IEnumerable tsTexts, bool instantiateTranslations)
        {
            if (instantiateTranslations)
            {
                foreach (Text text in tsTexts)
                {
                    TextClone clone = new TextClone();
                    clone.DomainId = text.DomainId;
                    clone.LanguageId = text.LanguageId;
                    clone.TextId = text.TextId;
                    clone.TextValue = text.TextValue;
                    clone.IsCustom = text.IsCustoom;
                    clone.Translation = new TextCloneTranslation();
                    yield return clone;
                }
            }
            else
            {
                foreach (Text text in tsTexts)
                {
                    TextClone clone = new TextClone();
                    clone.DomainId = text.DomainId;
                    clone.LanguageId = text.LanguageId;
                    clone.TextId = text.TextId;
                    clone.TextValue = text.TextValue;
                    clone.IsCustom = text.IsCustoom;
                    yield return clone;
                }
            }
        }

        /// <summary>
        /// XAML results carry only ResourceDictionary, and .resources results carry only
        /// ResourceSet, so the null check picks whichever source the result was built with.
        /// </summary>
        public static IEnumerable<TextClone> GetTextClonesFromResources(List<ResourceResult> resources)
        {
            foreach (ResourceResult result in resources)
            {
                if (result.ResourceSet != null)
                    foreach (DictionaryEntry entry in result.ResourceSet)
                    {
                        TextClone clone = new TextClone();
                        clone.DomainId = result.DomainId;
                        clone.LanguageId = result.LanguageId;
                        clone.TextId = entry.Key.ToString();
                        clone.TextValue = entry.Value.ToString();
                        clone.IsCustom = false;

                        yield return clone;
                    }
                else
                    foreach (DictionaryEntry entry in result.ResourceDictionary)
                    {
                        TextClone clone = new TextClone();
                        clone.DomainId = result.DomainId;
                        clone.LanguageId = result.LanguageId;
                        clone.TextId = entry.Key.ToString();
                        clone.TextValue = entry.Value.ToString();
                        clone.IsCustom = false;

                        yield return clone;
                    }
            }
        }

        /// <summary>
        /// Only top-level files are loaded, not subfolders. A file that is not an assembly makes
        /// LoadFrom throw when that file is reached during enumeration.
        /// </summary>
        public static IEnumerable<Assembly> GetAssembliesInFolder(string path)
        {
            string[] files = Directory.GetFiles(path);
            foreach(string file in files)
            {
                Assembly assembly = Assembly.LoadFrom(file);
                yield return assembly;
            }
        }

        public static IEnumerable<ResourceResult> GetResourcesFromAssembly(string culture, Assembly assembly)
        {
            string[] resourceNames = assembly.GetManifestResourceNames();
            // Built before the loop, so an invalid culture name throws on first enumeration even
            // if the assembly has no resources.
            CultureInfo cultureInfo = new CultureInfo(culture);

            foreach (string resourceName in resourceNames)
            {
                if (resourceName.EndsWith(".xaml"))
                {
                    // Example: "App.Strings.xaml" gives the domain "App.Strings". XAML resources
                    // are yielded for every culture argument, since their names are not checked
                    // against it.
                    string domainId = resourceName.Replace(".xaml", "");
                    Stream xamlStream = assembly.GetManifestResourceStream(resourceName);
                    using (xamlStream)
                    using (XmlReader xamlReader = new XmlTextReader(xamlStream) { DtdProcessing = DtdProcessing.Prohibit })
                    {
                        // The cast throws if the XAML root is not a ResourceDictionary.
                        ResourceDictionary inRes = (ResourceDictionary)XamlReader.Load(xamlReader);

                        yield return new ResourceResult
                        {
                            DomainId = domainId,
                            ResourceDictionary = inRes,
                            LanguageId = culture
                        };
                    }
                }
                else
                {
                    // Example with culture "de-DE": "App.Strings.de-DE.resources" gives the base
                    // name "App.Strings.de-DE" and the domain "App.Strings".
                    string baseName = resourceName.Replace(".resources", "");
                    string domainId = baseName.Replace("." + culture, "");

                    // This takes the last five characters, so it only matches five-character
                    // culture names, compared case-sensitively. A base name shorter than five
                    // characters makes Substring throw ArgumentOutOfRangeException.
                    if (baseName.Substring(baseName.Length - 5) == culture)
                    {
                        // The ResourceManager receives the base name with the culture suffix still
                        // attached. GetResourceSet is asked for cultureInfo with both the create
                        // and try-parents flags set.
                        ResourceManager rm = new ResourceManager(baseName, assembly);
                        yield return new ResourceResult
                        {
                            DomainId = domainId,
                            ResourceSet = rm.GetResourceSet(cultureInfo, true, true),
                            LanguageId = culture
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Concatenates the per-assembly results in assembly order.
        /// </summary>
        public static IEnumerable<ResourceResult> GetResourcesFromAssembly(string culture, IEnumerable<Assembly> assemblies)
        {
            foreach(Assembly assembly in assemblies)
            {
                foreach (ResourceResult result in GetResourcesFromAssembly(culture, assembly))
                {
                    yield return result;
                }
                
            }
        }

        /// <summary>
        /// Chains the folder's lazy assembly loading into resource extraction, so nothing is read
        /// until the result is enumerated.
        /// </summary>
        public static IEnumerable<ResourceResult> GetResourcesFromFolder(string culture, string path)
        {
            return GetResourcesFromAssembly(culture, GetAssembliesInFolder(path));
        }

        public static IEnumerable<ResourceResult> GetResourcesFromFolder(string culture, string[] paths)
        {
            foreach (string path in paths)
            {
                foreach (ResourceResult result in GetResourcesFromFolder(culture, path))
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Depth-first pre-order walk: each directory comes before its own subdirectories. The
        /// starting directory itself is never yielded.
        /// </summary>
        public static IEnumerable<string> GetDirectoryTree(string strDir)
        {
            foreach (string directory in Directory.GetDirectories(strDir))
            {
                yield return directory;
                foreach (string s in GetDirectoryTree(directory))
                {
                    yield return s;
                }
            }
        }

        /// <summary>
        /// Walks the full tree again for every culture, so results are grouped by culture, and a
        /// directory is listed once per culture it matches.
        /// </summary>
        public static IEnumerable<string> GetLanguageDirectories(string strDir, string[] cultures)
        {
            foreach(string culture in cultures)
            {
                foreach (string directory in GetDirectoryTree(strDir))
                {
                    // Case-insensitive match on the path's last five characters. For example,
                    // "C:\app\fr-FR" matches the culture "fr-fr".
                    if (directory.Substring(directory.Length - 5).ToLower() == culture.ToLower())
                    {
                        yield return directory;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
        }
        #endregion
    }
}
