/*
 * Builds localized text and text-domain resources from stored Text rows. TextEntityHandler loads
 * rows for one domain, or for all domains, in the server default language and the thread's UI
 * culture. It groups the rows by domain and orders each group with TextEntityComparer. It then
 * pairs each domain with a comma-joined list of every language that domain has. The server
 * settings and the comparer are static and are filled only by the constructor while a query
 * context exists, so a handler must be built inside a context before GetQuery or result
 * enumeration use them. TextDomainEntityHandler groups rows by domain and then by language, with
 * no language filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using LanvoTo.Entities;

using PRITANEX.Shared.Orm;
using PRITANEX.Logger;
using PRITANEX.Collections;
using LanvoTo.Bocif.Server;
using BinaryQuery = PRITANEX.Shared.Orm.Predicate<LanvoTo.Entities.Text.Operands>;
using System.Threading;

namespace LanvoTo.WebTime.Bocif
{
    public class TextEntityHandler : ManagedEntityHandler<string, LocalizedText, NameResourceFilter>
    {
        private static readonly Log log = LogHandler.CreateLogger("resource.text");

        /// <summary>
        /// Shared by all instances; set once, when a handler is first built while a query context
        /// exists, and never reset afterwards.
        /// </summary>
        private static ServerSettings serverSettings;
        private static TextEntityComparer textComparer;

        public TextEntityHandler() 
        {
            EnsureDefaultLanguage();
        }

        /// <summary>
        /// Does nothing once settings are set, or when there is no current query context; in that
        /// case both statics stay as they were.
        /// </summary>
        private static void EnsureDefaultLanguage()
        {
            if (serverSettings == null && QueryContext.GetCurrentContext() != null)
            {
                serverSettings = EntityHandlerExtensions.GetFirstResourceOrNull<LanvoTo.Entities.Settings, ServerSettings, ResourceFilter>(Resource.ServerSetting.GetQuery());
                if (serverSettings == null)
                {
                    // Used when no settings resource is found, so the comparer and the language
                    // filters still get a default language.
                    serverSettings = new ServerSettings { DefaultLanguage = "sv" };
                    log.Warn("Could not read server settings, default language set to \"{0}\"", serverSettings.DefaultLanguage);
                }
                // The comparer is created only here, so its default language always matches
                // serverSettings.
                textComparer = new TextEntityComparer(serverSettings.DefaultLanguage);
            }        
        }

        public class TextEntityQuery : EntityQuery
        {
            public IEnumerable<LanvoTo.Entities.Text> Query { get; set; }
            public IEnumerable<KeyValuePair<string, string>> AvailableLanguagesQuery { get; set; }

            protected override IEnumerable<System.Collections.Generic.KeyValuePair<string, LocalizedText>> GetResultsInternal()
            {
                // Groups rows by DomainId; each key maps to a list of that domain's rows, in query
                // order.
                ListDictionary<string, Entities.Text> language = new ListDictionary<string, LanvoTo.Entities.Text>();

                foreach (Entities.Text v in Query)
                {
                    language.Add(v.DomainId, v);
                }

                foreach (KeyValuePair<string, List<LanvoTo.Entities.Text>> a in language)
                {
                    // Within a domain, default-language rows come first, then non-custom before
                    // custom, then by TextId.
                    a.Value.Sort(textComparer);
                }
                Comparison<KeyValuePair<string, List<LanvoTo.Entities.Text>>> comparison = delegate(KeyValuePair<string, List<LanvoTo.Entities.Text>> p, KeyValuePair<string, List<LanvoTo.Entities.Text>> q) { return StringComparer.CurrentCulture.Compare(p.Key, q.Key); };
                // Domains are emitted in current-culture order of their keys.
                language.Sort(comparison);
                ListDictionary<string, string> nameValue = new ListDictionary<string, string>();

                // Pairs are (domain, language), so pairs (menu, sv) and (menu, en) collect both
                // languages under menu, in the order the query returns them.
                foreach (KeyValuePair<string, string> q in AvailableLanguagesQuery)
                {
                    nameValue.Add(q.Key, q.Value);
                }

                foreach (KeyValuePair<string, List<LanvoTo.Entities.Text>> a in language)
                {
                    LocalizedText b = new LocalizedText();

                    b.Domain = a.Key;
                    b.AvailableLanguages = string.Join(",", nameValue[b.Domain]);
                    // Only Name and Value are copied. A TextId stored in both languages therefore
                    // appears twice, with the default-language copy first.
                    b.Text =
                        (from t in a.Value
                         select new Text()
                         {
                             Name = t.TextId,
                             Value = t.TextValue
                         }).ToArray();

                    // Results are produced lazily, so both queries run only when the results are
                    // enumerated.
                    yield return new KeyValuePair<string, LocalizedText>(b.Domain, b);
                }
            }
        }


        public override EntityHandler<string, LocalizedText, NameResourceFilter>.EntityQuery GetQuery()
        {
            TextEntityQuery query = new TextEntityQuery();
            // The culture name is compared directly with LanguageId; if it equals the default
            // language, only one language's rows are loaded.
            string queryLanguage = Thread.CurrentThread.CurrentUICulture.Name;

            if (Filter.Name.HasValue)
            {
                // Loads rows of the named domain in either the default or the UI language.
                query.Query = QueryContext.Entities.Text.Load(t => t.DomainId == Filter.Name.Value & t.LanguageId.In(serverSettings.DefaultLanguage,queryLanguage));

                // Selects DomainId and LanguageId for the named domain only, and turns each result
                // row's two columns into a key/value pair.
                query.AvailableLanguagesQuery = QueryContext.Entities.Text.Load<KeyValuePair<string, string>>
                ((s => s.DomainId | s.LanguageId), t => t.DomainId == Filter.Name.Value, (Sort<Entities.Text.Operands>)null, null, ((t => t.DomainId | t.LanguageId)), d => KeyValuePair.New((string)d[0], (string)d[1]));
            }
            else
            {
                // Without a name filter, rows of every domain are loaded, still limited to the two
                // languages, while the language list below covers every language found.
                query.Query = QueryContext.Entities.Text.Load(t => t.LanguageId.In(serverSettings.DefaultLanguage, queryLanguage));

                query.AvailableLanguagesQuery = QueryContext.Entities.Text.Load<KeyValuePair<string, string>>
                                 ((s => s.DomainId | s.LanguageId), null, null, null, ((t => t.DomainId | t.LanguageId)), d => KeyValuePair.New((string)d[0], (string)d[1]));
            }

            return query;
        }
    }

    public class TextEntityComparer : IComparer<Entities.Text>
    {		
        private string defaultLanguage;

        public TextEntityComparer(string defaultLanguage)
        {
            this.defaultLanguage = defaultLanguage;
        }

        public int Compare(Entities.Text a, Entities.Text b)
        {
            // When languages differ, a row in the default language sorts before the other row.
            if (a.LanguageId != b.LanguageId)
            {
                if (a.LanguageId == this.defaultLanguage) { return -1; } 
                return 1;
            }

            // Within one language, non-custom rows precede custom ones.
            if (a.IsCustoom != b.IsCustoom)
            {
                if (a.IsCustoom == false) { return -1; } 
                return 1;
            }

            // Final tie-break is ordinal, so TextId "B" sorts before "a" (66 < 97).
            return StringComparer.Ordinal.Compare(a.TextId, b.TextId);
        }
    };


    /// <summary>
    /// Returns texts of all languages, grouped by domain and then by language, with each text's
    /// custom flag.
    /// </summary>
    public class TextDomainEntityHandler : EntityHandler<string, TextDomain, NameResourceFilter>
    {
        public TextDomainEntityHandler() { }

        public override EntityHandler<string, TextDomain, NameResourceFilter>.EntityQuery GetQuery()
        {
            TextDomainEntityQuery query = new TextDomainEntityQuery();

            // No language filter is applied here, unlike TextEntityHandler.
            if (this.Filter.Name.HasValue)
                query.Query = QueryContext.Entities.Text.Load(t => t.DomainId == this.Filter.Name.Value);
            else
                query.Query = QueryContext.Entities.Text.Load();

            return query;
        }

        public class TextDomainEntityQuery : EntityQuery
        {
            public IEnumerable<LanvoTo.Entities.Text> Query { get; set; }

            protected override IEnumerable<KeyValuePair<string, TextDomain>> GetResultsInternal()
            {
                ListDictionary<string, LanvoTo.Entities.Text> language = new ListDictionary<string, LanvoTo.Entities.Text>();
                foreach (Entities.Text v in Query)
                {
                    language.Add(v.DomainId, v);
                }

                language.Sort((a, b) => StringComparer.CurrentCulture.Compare(a.Key, b.Key));

                foreach (var v in language)
                {
                    // Regroups one domain's rows by LanguageId; languages are then sorted in
                    // current-culture order.
                    ListDictionary<string, LanvoTo.Entities.Text> languageText = new ListDictionary<string, LanvoTo.Entities.Text>();
                    foreach (Entities.Text t in v.Value)
                    {
                        languageText.Add(t.LanguageId, t);
                    }
                    languageText.Sort((a, b) => StringComparer.CurrentCulture.Compare(a.Key, b.Key));

                    TextLanguage[] textLanguage =
                        (from l in languageText
                         select new TextLanguage
                         {
                             Name = l.Key,
                             Text = (from s in l.Value
                                     select new Text
                                     {
                                         // IsCustomSpecified receives the same flag, so it is true
                                         // only for custom rows.
                                         IsCustomSpecified = s.IsCustoom,
                                         IsCustom = s.IsCustoom,
                                         Name = s.TextId,
                                         Value = s.TextValue
                                     }).ToList().ToArray()
                         }).ToArray();

                    TextDomain text = new TextDomain { Name = v.Key, Language = textLanguage };
                    // Each domain is yielded keyed by its name.
                    yield return new KeyValuePair<string, TextDomain>(text.Name, text);
                }
            }
        }
    }
}
