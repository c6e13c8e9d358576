/*
 * Serves localized text from one shared cache, whose static constructor registers a resource set
 * as the fallback language before any lookup; GetText forwards the id and format arguments.
 */
using System.Resources;
using PRITANEX.Localization;

namespace DateSetEditorTest
{
    public static class SR
    {
        private static LocalizedTextCache cache = new LocalizedTextCache("DateSetEditor", LocalizedTextCache.DefaultProvider);

        static SR()
        {
            cache.FallbackLanguage = "sv-SE";
            cache.AddLanguageResources("sv-SE", new ResourceManager("LanvoTo.DateSet.Editor.Resources.Text", typeof(SR).Assembly));
        }

        public static string GetText(string id, params object[] args)
        {
            return cache.GetText(id, args);
        }
    }
}
