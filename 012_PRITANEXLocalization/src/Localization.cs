/*
 * Holds per-language string tables for one domain and formats messages from them. Tables are read
 * from resource sets and either kept locally or handed to a provider. When a provider is used, it
 * is asked for a language's text under a switched UI culture the first time that language is
 * needed. GetText and ExpandTerm both resolve their language through GetLanguage, which caches
 * each answer and falls back to FallbackLanguage when no table is found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace PRITANEX.Localization
{
    public interface ILocalizedTextProvider
    {
        void AddDefaultText(string domain, string language, IDictionary<string, string> text);
        IDictionary<string, string> GetText(string domain);
    }

    public class LocalizedTextCache
    {
        string domain;
        ILocalizedTextProvider provider;
        Dictionary<string, IDictionary<string, string>> text;

        public static ILocalizedTextProvider DefaultProvider { get; set; }

        /// <summary>
        /// With no provider, tables come only from AddLanguageResources.
        /// </summary>
        public LocalizedTextCache(string domain) : this(domain, null) { }
        public LocalizedTextCache(string domain, ILocalizedTextProvider provider)
        {
            this.domain = domain;
            this.provider = provider;
            this.text = new Dictionary<string, IDictionary<string, string>>();
        }

        public string FallbackLanguage { get; set; }

        public void AddLanguageResources(string language, ResourceManager resources)
        {
            // Because tryParents is set, a missing culture can yield a parent culture's set. A
            // null set adds nothing.
            ResourceSet set = resources.GetResourceSet(new CultureInfo(language), true, true);
            if (set != null)
            {
                Dictionary<string, string> cache = new Dictionary<string, string>();
                foreach (System.Collections.DictionaryEntry entry in set)
                {
                    cache[(string)entry.Key] = (string)entry.Value;
                }
                // With a provider, the table goes to it instead of the local cache, so later
                // lookups for this language reach it only through the provider.
                if (provider != null)
                {
                    provider.AddDefaultText(domain, language, cache);
                }
                else
                {
                    text[language] = cache;
                }
            }
        }

        IDictionary<string, string> GetLanguage(string language)
        {
            IDictionary<string, string> cache;
            if (!text.TryGetValue(language, out cache) && provider != null)
            {
                // The provider answers in the caller's UI language, so it is asked under the
                // requested one. A null result is stored too, so the provider is not asked again
                // for this language.
                CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(language);
                try
                {
                    text[language] = cache = provider.GetText(domain);
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = uiCulture;
                }
            }
            // The inequality check stops the fallback from recursing into itself. The fallback
            // result is not stored under the requested language, so each call for that language
            // repeats this step.
            if (cache == null && FallbackLanguage != null && FallbackLanguage != language)
            {
                // The fallback is looked up as any other language, from the provider when there
                // is one.
                cache = GetLanguage(FallbackLanguage);
            }
            return cache;
        }

        public string GetText(string id, params object[] args)
        {
            return GetText(System.Globalization.CultureInfo.CurrentUICulture.Name, id, args);
        }

        public string GetText(string cultureInfoName, string id, params object[] args)
        {
            string pattern;
            IDictionary<string, string> cache = GetLanguage(cultureInfoName);
            // A missing table and a missing id both give the unknown marker. A pattern whose
            // placeholder indexes exceed the arguments, such as "{1}" with one argument, throws
            // FormatException and gives the format marker.
            if (cache != null && cache.TryGetValue(id, out pattern))
            {
                try
                {
                    return string.Format(pattern, args);
                }
                catch (FormatException)
                {
                    return "@@INVALID FORMAT@@";
                }
            }
            else
            {
                return "@@UNKNOWN@@";
            }
        }

        public string ExpandTerm(string term)
        {
            string text;
            IDictionary<string, string> cache = GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.Name);
            // Terms are stored under a prefixed key, so "Save" is looked up as "Term_Save". When
            // it is absent, the term itself is returned.
            if (cache != null && cache.TryGetValue("Term_" + term, out text))
            {
                return text;
            }
            else
            {
                return term;
            }
        }
    }
}
