using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using LanvoTo.Client.Advanced;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// Help search through 020 over the Help folder beside the program.
    /// </summary>
    public class HelpTests
    {
        [Fact]
        public void Help_IsOfferedWhenThePagesAreThere_AndSearchesThem()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help");
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Assert.False(HelpViewModel.IsHelpAvailable);
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "tidkorrigering.html"),
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>Tidkorrigering</title></head>" +
                    "<body><p>Registreringar och attest korrigeras per dag.</p></body></html>");
                Assert.True(HelpViewModel.IsHelpAvailable);
                // The model indexes the pages itself; the end of indexing is sent to the dispatcher no one runs here.
                var searcher = new HelpViewModel(null).Searcher;
                searcher.SearchText = "attest";
                var watch = Stopwatch.StartNew();
                while (!searcher.SearchResults.Any() && watch.Elapsed < TimeSpan.FromSeconds(30))
                    Thread.Sleep(50);
                Assert.Equal(new[] { "Tidkorrigering" }, searcher.SearchResults.Select(h => h.Title));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
