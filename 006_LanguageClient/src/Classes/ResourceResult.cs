using System.Collections;
using System.Resources;

namespace LanguageClient.Classes
{
    /// <summary>
    /// The texts of one resource of an assembly for one language: a .resources set, or a XAML
    /// text dictionary (held as the dictionary it is).
    /// </summary>
    public class ResourceResult
    {
        public string DomainId { get; set; }
        public string LanguageId { get; set; }
        public ResourceSet ResourceSet { get; set; }
        public IDictionary ResourceDictionary { get; set; }
    }
}
