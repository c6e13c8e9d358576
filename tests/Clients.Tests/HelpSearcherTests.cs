/*
 * Builds a temporary folder of XHTML help pages, indexes it with HelpSearcher in the background,
 * and then checks the search results. Swedish inflected forms match by stem, case is ignored,
 * every query word must match, and a keyword: prefix searches the page keywords. Each test builds
 * and indexes its own folder, polling IsIndexing until it clears.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PRITANEX.Help;
using Xunit;

namespace Clients.Tests
{
    public class HelpSearcherTests
    {
        /// <summary>
        /// Writes a page with title, keywords meta tag, heading and body; the values are inserted
        /// unescaped, so they must not contain markup characters.
        /// </summary>
        static void Page(string dir, string name, string title, string keywords, string body)
        {
            File.WriteAllText(Path.Combine(dir, name),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\n" +
                "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>" + title + "</title><meta name=\"keywords\" content=\"" + keywords + "\" /></head>" +
                "<body><h1>" + title + "</h1><p>" + body + "</p></body></html>");
        }

        // A folder of help pages (one in a subfolder), indexed in the background.
        static HelpSearcher Indexed()
        {
            string dir = Path.Combine(Path.GetTempPath(), "help-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "lon"));
            Page(dir, "arbetstid.html", "Arbetstider", "schema", "Arbetstider och raster. Arbetstider planeras i schemat.");
            Page(dir, "flex.html", "Flextid", "flex", "Flextiden räknas mot arbetstider i schemat.");
            Page(Path.Combine(dir, "lon"), "lon.html", "Lön", "lön", "Lönen betalas ut varje månad.");
            // Not well-formed XML, so indexing has to get past it; no test expects it among the
            // results.
            File.WriteAllText(Path.Combine(dir, "broken.html"), "<html><body>inte xml");
            HelpSearcher searcher = new HelpSearcher { DocumentBase = dir };
            // Reindex returns at once; IsIndexing is then polled every 50 ms for up to 30 seconds.
            searcher.Reindex();
            Stopwatch watch = Stopwatch.StartNew();
            while (searcher.IsIndexing && watch.Elapsed < TimeSpan.FromSeconds(30))
                Thread.Sleep(50);
            // Fails if indexing did not finish within the wait.
            Assert.False(searcher.IsIndexing);
            return searcher;
        }

        [Fact]
        public void Search_InflectedSwedishFormFindsThePagesOfTheStemByScore()
        {
            HelpSearcher searcher = Indexed();
            searcher.SearchText = "arbetstiden";
            HelpDocument[] hits = searcher.SearchResults.ToArray();
            Assert.True(searcher.HasResults);
            Assert.Equal(new[] { "Arbetstider", "Flextid" }, hits.Select(h => h.Title));
            // Results come ordered by score, highest first.
            Assert.True(hits[0].Score > hits[1].Score);
            // Keyword carries the page's meta keywords.
            Assert.Equal("schema", hits[0].Keyword);
            Assert.True(File.Exists(hits[0].Filename));
        }

        [Fact]
        public void Search_CapitalisedWordFindsTheSamePagesAsLowerCase()
        {
            HelpSearcher searcher = Indexed();
            searcher.SearchText = "Raster";
            // The capitalised Raster matches the lower-case raster, which appears only in the
            // first page's body.
            Assert.Equal(new[] { "Arbetstider" }, searcher.SearchResults.Select(h => h.Title));
        }

        [Fact]
        public void Search_EveryWordMustMatchAndKeywordQueriesTakeTheTermAsIs()
        {
            HelpSearcher searcher = Indexed();
            searcher.SearchText = "arbetstiderna raster";
            // Every word must match: flex.html contains arbetstider but not raster, so only one
            // page is returned.
            Assert.Equal(new[] { "Arbetstider" }, searcher.SearchResults.Select(h => h.Title));
            searcher.SearchText = "keyword:lön";
            // lon.html sits in a subfolder, so this hit also shows that indexing descends into
            // subfolders.
            Assert.Equal(new[] { "Lön" }, searcher.SearchResults.Select(h => h.Title));
            searcher.SearchText = "semester";
            // No page contains semester, so the results are empty and HasResults is false.
            Assert.Empty(searcher.SearchResults);
            Assert.False(searcher.HasResults);
        }
    }
}
