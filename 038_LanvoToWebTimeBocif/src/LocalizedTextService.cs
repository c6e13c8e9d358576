/*
 * Serves localized texts from the data store. On start the service picks a default language from
 * the server settings and publishes itself as the static Instance. AddDefaultText syncs the
 * non-custom texts of a domain and language to a given dictionary. GetText returns a domain's
 * texts for the default language and the current UI culture. The internal Localization class
 * builds, on first use, a LocalizedTextCache over that Instance for this component's domain, with
 * built-in Swedish resources.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Logger;
using PRITANEX.Shared.Orm;
using LanvoTo.Bocif;
using LanvoTo.Bocif.Server;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    public class LocalizedTextService : BocifService, ILocalizedTextProvider
    {
        /// <summary>
        /// Used when settings cannot be read, have no default language, or say just "sv".
        /// </summary>
        private static readonly string fallbackLanguage = "sv-SE";
        private static Log log = LogHandler.CreateLogger("text");

        private static LocalizedTextService instance;
        /// <summary>
        /// Null until OnStart has run.
        /// </summary>
        public static LocalizedTextService Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Pairs count as equal only when both key and value match. A text whose value changed
        /// therefore shows up as one removed pair and one added pair.
        /// </summary>
        private class TextComparer : IEqualityComparer<KeyValuePair<string, string>>
        {
            public bool Equals(KeyValuePair<string, string> x, KeyValuePair<string, string> y)
            {
                return x.Key == y.Key && x.Value == y.Value;
            }

            public int GetHashCode(KeyValuePair<string, string> obj)
            {
                return obj.Key.GetHashCode() ^ obj.Value.GetHashCode();
            }
        }

        private string defaultLanguage;
        private TextEntityComparer textComparer;

        public LocalizedTextService()
            : base("LanvoTo.zalnebex.se/Bocif/ILocalizedTextService")
        {
        }

        /// <summary>
        /// A failure to load settings is only logged; the service still starts with the fallback
        /// language.
        /// </summary>
        protected override void OnStart()
        {
            ServerSettings settings = null;
            try
            {
                settings = DataContext.Settings.Load<ServerSettings>(
                    v => v.SettingsValue,
                    o => o.Name == ServerSettingsEntityHandler.SettingsKey,
                    null,
                    1,
                    null,
                    d => new ResourceSerializer().Deserialize<ServerSettings>((string)d[0]),
                    null)
                    .FirstOrNull();
            }
            catch (Exception ex)
            {
                log.Warn("Could not read server settings, using default values.", ex);
            }
            this.defaultLanguage = fallbackLanguage;
            // "sv" is treated like no setting. A stored "sv" gives "sv-SE", while "en-GB" is kept
            // as is.
            if (settings != null && !String.IsNullOrEmpty(settings.DefaultLanguage) &&
                settings.DefaultLanguage != "sv")
            {
                this.defaultLanguage = settings.DefaultLanguage;
            }
            // Built from the chosen default language; GetText orders rows with it.
            this.textComparer = new TextEntityComparer(defaultLanguage);

            // Set last, so Instance is published only after defaultLanguage and textComparer are
            // assigned.
            instance = this;
        }

        /// <summary>
        /// The work runs on a thread-pool thread while the caller blocks on the event. Any
        /// exception is captured there and rethrown on the calling thread with its original stack
        /// trace.
        /// </summary>
        public void AddDefaultText(string domain, string language, IDictionary<string, string> text)
        {
            using (var done = new AutoResetEvent(false))
            {
                ExceptionDispatchInfo error = null;
                ThreadPool.QueueUserWorkItem(new WaitCallback(s =>
                {
                    try
                    {
                    // Compares the stored non-custom rows, projected to (TextId, TextValue), with
                    // the given dictionary. Stored {A:"x"} against given {A:"y"} yields removed
                    // A:"x" and added A:"y"; an identical pair is left alone. Custom rows are
                    // never loaded, so they are never touched.
                    var diff = SetComparer.Create(
                        DataContext.Text.Load(o =>
                            o.DomainId == domain &
                            o.LanguageId == language &
                            o.IsCustoom == false
                        ),
                        text, e => KeyValuePair.New(e.TextId, e.TextValue), t => t, new TextComparer(), DuplicatePolicy.Replace);
                    foreach (var old in diff.Removed)
                    {
                        old.Delete();
                    }
                    foreach (var add in diff.Added)
                    {
                        // Each added pair becomes a new non-custom row for this domain and
                        // language.
                        LanvoTo.Entities.Text entity = DataContext.Text.New();
                        entity.DomainId = domain;
                        entity.LanguageId = language;
                        entity.IsCustoom = false;
                        entity.TextId = add.Key;
                        entity.TextValue = add.Value;
                        entity.Save();
                    }
                    }
                    catch (Exception ex)
                    {
                        error = ExceptionDispatchInfo.Capture(ex);
                    }
                    finally
                    {
                        // Always signals, so the caller does not wait forever on WaitOne.
                        done.Set();
                    }
                }));
                done.WaitOne();
                if (error != null)
                {
                    error.Throw();
                }
            }
        }

        /// <summary>
        /// Loads rows in both the default language and the current UI culture and orders them with
        /// the language-aware comparer. IndexDistinct then keys them by TextId, so the ordering
        /// decides which language's row backs each key when both exist.
        /// </summary>
        public IDictionary<string, string> GetText(string domain)
        {
            string currentLangugage = CultureInfo.CurrentUICulture.Name;
            return DataContext.Text
                .Load(t => t.DomainId == domain & t.LanguageId.In(this.defaultLanguage, currentLangugage))
                .OrderBy(new Comparison<LanvoTo.Entities.Text>(this.textComparer.Compare))
                .IndexDistinct(t => t.TextId, t => t.TextValue);
        }
    }

    /// <summary>
    /// Static access point to localized texts for one fixed domain, backed by one lazily created
    /// cache.
    /// </summary>
    internal static class Localization
    {
        private static string domain = "LanvoTo.Component.Organization";
        private static object loaderLock = new object();
        private static LocalizedTextCache textCache;

        /// <summary>
        /// The text's ToString() is the lookup key; the terms go to the cache with it.
        /// </summary>
        public static string GetText(this Texts text, params object[] terms)
        {
            return Localization.TextCache.GetText(text.ToString(), terms);
        }

        public static string ExpandTerm(string term)
        {
            return Localization.TextCache.ExpandTerm(term);
        }

        /// <summary>
        /// Double-checked lazy creation under loaderLock. The cache keeps the Instance current at
        /// first use, so first use must come after OnStart. The DefaultTexts resources are
        /// registered as the sv-SE texts.
        /// </summary>
        private static LocalizedTextCache TextCache
        {
            get
            {
                if (Localization.textCache == null)
                {
                    lock (loaderLock)
                    {
                        if (Localization.textCache == null)
                        {
                            Localization.textCache = new LocalizedTextCache(domain, LocalizedTextService.Instance);
                            textCache.AddLanguageResources("sv-SE", DefaultTexts.ResourceManager);
                        }
                    }
                }
                return Localization.textCache;
            }
        }
    }
}
