/*
 * Manages UI text and culture for the client. Initialize records the thread's starting cultures
 * once and applies culture names saved in Preferences. It then loads text resource dictionaries
 * for the UI culture, falling back to Swedish. LoadServerResources later adds server-supplied
 * texts and languages. Loaded dictionaries sit in a static map keyed by URI template, or by a
 * fixed server key, so a reload replaces the earlier one; they are also merged into the WPF
 * application resources when an Application exists. GetString reads through application resources,
 * or through that map when there is no application.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using System.Windows;
using System.IO;
using LanvoTo.WebTime.Bocif;
using System.Threading;

namespace LanvoTo.WebTime.ViewModels
{
    public class Localization
    {
        /// <summary>
        /// Maps each URI template, not the formatted URI, to its current dictionary, so loading
        /// another language for the same template swaps out the previous one.
        /// </summary>
        static Dictionary<string, ResourceDictionary> loaded = new Dictionary<string, ResourceDictionary>();
        /// <summary>
        /// The {0} placeholder receives a culture name such as en-GB.
        /// </summary>
        static string[] libraryTextUris = new[] { "pack://application:,,,/LanvoTo.ViewModels;component/Localization/Texts.{0}.xaml" };
        static string applicationTextUri = "pack://application:,,,/Localization/Texts.{0}.xaml";
        static string serverKey = "server";

        public static readonly CultureInfo FallbackCulture = new CultureInfo("sv-SE");
        public static CultureInfo OriginalCulture { get; private set; }
        public static CultureInfo OriginalUICulture { get; private set; }

        public static string GetString(string key)
        {
            object resource = null;
            try
            {
                if (Application.Current != null)
                {
                    resource = Application.Current.FindResource(key);
                }
                else
                {
                    // Without a WPF application only the first library dictionary is consulted, so
                    // Initialize must have run first; if it has not, the lookup throws and the
                    // catch returns the placeholder.
                    var dictionary = loaded[libraryTextUris[0]];
                    resource = dictionary[key];
                }
                // A missing key or a resource that is not a string produces a visible marker, for
                // example "@@Save@@" for key Save, instead of an error.
                if (resource == null || !(resource is string))
                {
                    return "@@" + key + "@@";
                }
            }
            catch
            {
                return "@@" + key + "@@";
            }
            return (string)resource;
        }

        static CultureInfo[] availableCultures = new[] { new CultureInfo("sv-SE"), new CultureInfo("en-GB") };
        static CultureInfo[] serverCultures = new CultureInfo[0];

        public static CultureInfo[] AvailableCultures
        {
            get
            {
                // Built-in cultures come first, then those reported by the server; a new array is
                // built on every read.
                return availableCultures.Concat(serverCultures).ToArray();
            }
        }

        public static void InitializeWithSwedish()
        {
            var swedish = new CultureInfo("sv-SE");
            // The preferences must be written before Initialize, because ApplyRegionalSettings
            // reads them back from there.
            UiCultureSetting = swedish;
            CultureSetting = swedish;
            Initialize();
        }

        public static void Initialize()
        {
            // The first thread cultures are kept so that clearing a saved setting later can
            // restore them; repeated calls leave them unchanged.
            if (OriginalCulture == null)
            {
                OriginalCulture = Thread.CurrentThread.CurrentCulture;
            }
            if (OriginalUICulture == null)
            {
                OriginalUICulture = Thread.CurrentThread.CurrentUICulture;
            }
            ApplyRegionalSettings();
            var language = Thread.CurrentThread.CurrentUICulture.Name;
            foreach (var libraryTextUri in libraryTextUris)
            {
                LoadResourceOrDefault(language, libraryTextUri);
            }
            // Application texts are merged after library texts; WPF searches later merged
            // dictionaries first, so an application entry with the same key wins.
            LoadResourceOrDefault(language, applicationTextUri);
        }

        public static void LoadServerResources(LocalizedText localizedText)
        {
            if (localizedText == null)
            {
                return;
            }
            // The comma-separated list is filtered against the built-in cultures so
            // AvailableCultures lists those only once; the remaining names replace any earlier
            // server cultures.
            var localizedLanguages = localizedText.AvailableLanguages.Split(new[] { ',' });
            serverCultures = (from l in localizedLanguages
                              where !availableCultures.Any(c => l == c.Name)
                              select new CultureInfo(l, false))
                              .ToArray();
            var resourceDictionary = new ResourceDictionary();
            foreach (var text in localizedText.Text.EmptyIfNull())
            {
                resourceDictionary.Add(text.Name, text.Value);
            }
            if (Application.Current != null)
            {
                // The new dictionary is merged before the previous server dictionary is removed,
                // so the application never goes without server texts in between.
                Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
            }
            if (loaded.ContainsKey(serverKey))
            {
                if (Application.Current != null)
                {
                    Application.Current.Resources.MergedDictionaries.Remove(loaded[serverKey]);
                }
                loaded.Remove(serverKey);
            }
            loaded.Add(serverKey, resourceDictionary);
        }

        static void ApplyRegionalSettings()
        {
            var savedUICulture = Preferences.GetValueOrDefault("Client_UICulture", string.Empty);
            if (!string.IsNullOrEmpty(savedUICulture))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(savedUICulture);
            }
            else
            {
                // With no saved name, the culture reverts to the one captured in Initialize.
                Thread.CurrentThread.CurrentUICulture = OriginalUICulture;
            }
            var savedCulture = Preferences.GetValueOrDefault("Client_Culture", string.Empty);
            if (!string.IsNullOrEmpty(savedCulture))
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(savedCulture);
            }
            else
            {
                Thread.CurrentThread.CurrentCulture = OriginalCulture;
            }
        }

        public static CultureInfo CultureSetting
        {
            get
            {
                var currentCulture = Preferences.GetValueOrDefault("Client_Culture", string.Empty);
                if (string.IsNullOrEmpty(currentCulture))
                {
                    // Null means no choice is saved; the setter stores an empty string for null,
                    // which also reads back as null here.
                    return null;
                }
                return new CultureInfo(currentCulture);
            }
            set
            {
                if (value == null)
                {
                    Preferences.SetValue("Client_Culture", string.Empty);
                    return;
                }
                Preferences.SetValue("Client_Culture", value.Name);
            }
        }

        public static CultureInfo UiCultureSetting
        {
            get
            {
                var currentCulture = Preferences.GetValueOrDefault("Client_UICulture", string.Empty);
                if (string.IsNullOrEmpty(currentCulture))
                {
                    return null;
                }
                return new CultureInfo(currentCulture);
            }
            set
            {
                if (value == null)
                {
                    Preferences.SetValue("Client_UICulture", string.Empty);
                    return;
                }
                Preferences.SetValue("Client_UICulture", value.Name);
            }
        }

        public static bool UseDecimalHourDurationFormat
        {
            get { return Preferences.GetValueOrDefault("Client_UseDecimalHours", false); }
            set { Preferences.SetValue("Client_UseDecimalHours", value); }
        }

        /// <summary>
        /// Tries the requested language first; if the language is empty or its load throws
        /// IOException, it loads the Swedish fallback, whose own outcome is ignored. For example,
        /// de-DE with no Texts.de-DE.xaml ends up loading Texts.sv-SE.xaml.
        /// </summary>
        [DebuggerStepThrough]
        static void LoadResourceOrDefault(string language, string uri)
        {
            if (string.IsNullOrEmpty(language) || !TryLoadResourceOrDefault(language, uri))
            {
                TryLoadResourceOrDefault(FallbackCulture.Name, uri);
            }
        }

        [DebuggerStepThrough]
        static bool TryLoadResourceOrDefault(string language, string uriString)
        {
            try
            {
                // Assigning Source loads the dictionary at once, which is where an IOException can
                // arise; other exception types propagate to the caller.
                var uri = new Uri(string.Format(uriString, language), UriKind.Absolute);
                ResourceDictionary resourceDictionary = new ResourceDictionary();
                resourceDictionary.Source = uri;
                if (Application.Current != null)
                {
                    Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
                }
                // Replaces any dictionary loaded earlier for the same template, after the new one
                // has already been merged.
                if (loaded.ContainsKey(uriString))
                {
                    if (Application.Current != null)
                    {
                        Application.Current.Resources.MergedDictionaries.Remove(loaded[uriString]);
                    }
                    loaded.Remove(uriString);
                }
                loaded.Add(uriString, resourceDictionary);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
