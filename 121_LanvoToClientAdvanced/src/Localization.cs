/*
 * Sends string lookups to the shared WebTime localization and installs a provider that merges
 * bundled text with text fetched from the server for each domain. Initialize sets that provider as
 * the default, so it has to run before any domain text is asked for. LoadServerText fetches the
 * "AdvancedClient" text on a pool thread and passes it back through the caller's dispatcher. Each
 * TextDomain starts its server fetch when it is created, and GetText blocks until that fetch ends.
 * Server entries override local ones with the same name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows.Threading;
using PRITANEX.Localization;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using WebTimeLoc = LanvoTo.WebTime.ViewModels.Localization;

namespace LanvoTo.Client.Advanced {
  internal static class Localization {
    [DebuggerStepThrough]
    public static string GetString(string key) {
      return WebTimeLoc.GetString(key);
    }
    public static bool UseDecimalHourDurationFormat {
      get { return WebTimeLoc.UseDecimalHourDurationFormat; }
    }
    public static void Initialize() {
      WebTimeLoc.Initialize();
      LocalizedTextCache.DefaultProvider = new ClientLocalizedTextProvider(WebTimeLoc.FallbackCulture);
    }
    public static void LoadServerText() {
      // Captured on the calling thread, so the loaded text is applied only if that thread runs its
      // dispatcher.
      var dispatcher = Dispatcher.CurrentDispatcher;
      ThreadPool.QueueUserWorkItem(o => {
        try {
          // Any failure is swallowed, and the server text is then simply never applied.
          var text = BocifModel.Current.LocalizedText.Get("AdvancedClient");
          dispatcher.BeginInvoke((Action<LocalizedText>)OnServerTextLoaded, text);
        } catch (Exception) {
        }
      }, null);
    }
    static void OnServerTextLoaded(LocalizedText text) {
      WebTimeLoc.LoadServerResources(text);
    }
  }

  internal class ClientLocalizedTextProvider : ILocalizedTextProvider {
    public class TextDomain {
      private ManualResetEventSlim finished;
      private LocalizedText serverText;
      private string domain;
      private Dictionary<string, IDictionary<string, string>> localText = new Dictionary<string, IDictionary<string, string>>();

      public TextDomain(string domain) {
        this.domain = domain;
        finished = new ManualResetEventSlim(false);
        // If queuing fails, the event is set at once so GetText does not wait forever, and the
        // domain uses local text only.
        if (!ThreadPool.QueueUserWorkItem(LoadText, CultureInfo.CurrentUICulture)) {
          finished.Set();
        }
      }
      void LoadText(object o) {
        try {
          // The constructing thread's UI culture is passed in so that the server request uses it
          // instead of the pool thread's culture.
          Thread.CurrentThread.CurrentUICulture = (CultureInfo)o;
          serverText = BocifModel.Current.LocalizedText.Get(domain);
        } catch (Exception) {
        } finally {
          finished.Set();
        }
      }
      public void AddLocalText(string language, IDictionary<string, string> text) {
        // A later call for the same language replaces the earlier dictionary.
        localText[language] = text;
      }
      public IDictionary<string, string> GetText(CultureInfo fallbackCulture) {
        // Waits for the server fetch to succeed or fail. Because the provider calls this inside
        // its lock, lookups for other domains wait as well.
        finished.Wait();
        IDictionary<string, string> dict;
        // Tries the exact current UI culture name, then the fallback culture, then an empty
        // dictionary. The copy keeps server entries out of the stored local text.
        if (localText.TryGetValue(CultureInfo.CurrentUICulture.Name, out dict)) {
          dict = new Dictionary<string, string>(dict);
        } else if (localText.TryGetValue(fallbackCulture.Name, out dict)) {
          dict = new Dictionary<string, string>(dict);
        } else {
          dict = new Dictionary<string, string>();
        }
        // Assume that the server text is backwards compatible.
        if (serverText != null) {
          foreach (var text in serverText.Text) {
            dict[text.Name] = text.Value;
          }
        }
        // Returns null, not an empty dictionary, when neither source had any entries.
        return dict.Count > 0 ? dict : null;
      }
    }

    private CultureInfo fallbackCulture;
    private Dictionary<string, TextDomain> domains = new Dictionary<string, TextDomain>();
    public ClientLocalizedTextProvider(CultureInfo fallbackCulture) {
      this.fallbackCulture = fallbackCulture;
    }
    public void AddDefaultText(string domain, string language, IDictionary<string, string> text) {
      TextDomain d;
      lock (domains) {
        if (!domains.TryGetValue(domain, out d)) {
          // The first text added for a domain creates it and starts its server fetch under the UI
          // culture current at that moment.
          domains[domain] = d = new TextDomain(domain);
        }
        d.AddLocalText(language, text);
      }
    }
    public IDictionary<string, string> GetText(string domain) {
      lock (domains) {
        TextDomain d;
        if (domains.TryGetValue(domain, out d)) {
          return d.GetText(fallbackCulture);
        }
      }
      return null;
    }
  }
}
