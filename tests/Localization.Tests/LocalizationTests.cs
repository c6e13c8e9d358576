using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using PRITANEX.Localization;
using Xunit;

namespace Localization.Tests
{
    public class LocalizationTests
    {
        /// <summary>A file-based ResourceManager with Texts.sv-SE and Texts.en-US sets.</summary>
        static ResourceManager Resources()
        {
            var dir = Path.Combine(Path.GetTempPath(), "loc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Write(dir, "sv-SE", "Hello", "Hej {0}", "Term_Qty", "Antal", "Bad", "{0} {1}");
            Write(dir, "en-US", "Hello", "Hello {0}", "Term_Qty", "Quantity");
            Write(dir, null);
            return ResourceManager.CreateFileBasedResourceManager("Texts", dir, null);
        }

        static void Write(string dir, string culture, params string[] pairs)
        {
            using (var w = new ResourceWriter(Path.Combine(dir, culture == null ? "Texts.resources" : "Texts." + culture + ".resources")))
                for (int i = 0; i < pairs.Length; i += 2)
                    w.AddResource(pairs[i], pairs[i + 1]);
        }

        class Provider : ILocalizedTextProvider
        {
            public List<string> Added = new List<string>();
            public int Reads;
            public IDictionary<string, string> Text = new Dictionary<string, string> { { "Hello", "Hallo {0}" } };
            public void AddDefaultText(string domain, string language, IDictionary<string, string> text) { Added.Add(domain + "/" + language + "/" + text["Hello"]); }
            public IDictionary<string, string> GetText(string domain) { Reads++; return Text; }
        }

        [Fact]
        public void GetText_LooksUpAndFormatsTextPerLanguage()
        {
            var cache = new LocalizedTextCache("Domain");
            var rm = Resources();
            cache.AddLanguageResources("sv-SE", rm);
            cache.AddLanguageResources("en-US", rm);
            Assert.Equal("Hej Anna", cache.GetText("sv-SE", "Hello", "Anna"));
            Assert.Equal("Hello Anna", cache.GetText("en-US", "Hello", "Anna"));
        }

        [Fact]
        public void GetText_UnknownLanguageUsesFallbackElseMarksUnknown()
        {
            var cache = new LocalizedTextCache("Domain");
            cache.AddLanguageResources("sv-SE", Resources());
            Assert.Equal("@@UNKNOWN@@", cache.GetText("fi-FI", "Hello", "Anna"));
            cache.FallbackLanguage = "sv-SE";
            Assert.Equal("Hej Anna", cache.GetText("fi-FI", "Hello", "Anna"));
            Assert.Equal("@@UNKNOWN@@", cache.GetText("sv-SE", "Missing"));
            Assert.Equal("@@INVALID FORMAT@@", cache.GetText("sv-SE", "Bad", "only one"));
        }

        [Fact]
        public void Provider_ReceivesResourcesAndServesTheDomainOncePerLanguage()
        {
            var provider = new Provider();
            var cache = new LocalizedTextCache("Domain", provider);
            cache.AddLanguageResources("sv-SE", Resources());
            Assert.Equal(new[] { "Domain/sv-SE/Hej {0}" }, provider.Added);
            Assert.Equal("Hallo Bo", cache.GetText("de-DE", "Hello", "Bo"));
            Assert.Equal("Hallo Bo", cache.GetText("de-DE", "Hello", "Bo"));
            Assert.Equal(1, provider.Reads);
        }

        // Keeps the default texts per domain and language and answers in the caller's UI language,
        // as 038's LocalizedTextService does.
        class UiLanguageProvider : ILocalizedTextProvider
        {
            public Dictionary<string, IDictionary<string, string>> Texts = new Dictionary<string, IDictionary<string, string>>();
            public void AddDefaultText(string domain, string language, IDictionary<string, string> text) { Texts[domain + "/" + language] = text; }
            public IDictionary<string, string> GetText(string domain)
            {
                IDictionary<string, string> text;
                Texts.TryGetValue(domain + "/" + CultureInfo.CurrentUICulture.Name, out text);
                return text;
            }
        }

        [Fact]
        public void Provider_ServesTheRequestedLanguageAndTheFallback()
        {
            var cache = new LocalizedTextCache("Domain", new UiLanguageProvider());
            var rm = Resources();
            cache.AddLanguageResources("sv-SE", rm);
            cache.AddLanguageResources("en-US", rm);
            cache.FallbackLanguage = "sv-SE";
            var saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Hej Bo", cache.GetText("sv-SE", "Hello", "Bo"));
                Assert.Equal("Hello Bo", cache.GetText("en-US", "Hello", "Bo"));
                Assert.Equal("Hej Bo", cache.GetText("fi-FI", "Hello", "Bo"));
                Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }

        [Fact]
        public void ExpandTerm_UsesTermTextOfTheCurrentUiLanguage()
        {
            var cache = new LocalizedTextCache("Domain");
            var rm = Resources();
            cache.AddLanguageResources("sv-SE", rm);
            cache.AddLanguageResources("en-US", rm);
            var saved = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("sv-SE");
                Assert.Equal("Antal", cache.ExpandTerm("Qty"));
                Assert.Equal("Hej 5", cache.GetText("Hello", 5));
                Assert.Equal("Other", cache.ExpandTerm("Other"));
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("Quantity", cache.ExpandTerm("Qty"));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }
    }
}
