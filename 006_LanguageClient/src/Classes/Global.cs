using System.Collections.Generic;
using System.Linq;
using TsMasterConfig;

namespace LanguageClient.Classes
{
    /// <summary>
    /// What the tool's parts share: the server configuration (the database it works on) and the
    /// texts mapped from the product's assemblies.
    /// </summary>
    public class Global
    {
        private static readonly Global instance = new Global();

        public static Global Instance
        {
            get { return instance; }
        }

        public ConfigurationState MasterConfiguration { get; set; }

        public List<ResourceResult> MappedResources { get; set; }

        /// <summary>
        /// The texts of the mapped resources; empty before mapping.
        /// </summary>
        public List<TextClone> AllTexts
        {
            get
            {
                if (MappedResources == null)
                    return new List<TextClone>();
                return SyncHelper.GetTextClonesFromResources(MappedResources).ToList();
            }
        }
    }
}
