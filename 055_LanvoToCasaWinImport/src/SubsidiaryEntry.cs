/*
 * Describes one company entry, keyed by its company key, and turns it into a
 * WebTime.Bocif.Subsidiary. Until it is defined, the name defaults to "Company - " followed by the
 * key, and the organisation number is empty.
 */
using Zalnebex.LanvoTo.Component;

namespace LanvoTo.CasaWin.Import
{
    public class SubsidiaryEntry
    {
        private string key;
        private string name;
        private string orgnr;
        private bool isDefined;

        public SubsidiaryEntry(string key)
        {
            isDefined = false;
            this.key = key;
            name = "Company - " + key;
            orgnr = "";
        }

        public string Key
        {
            get
            {
                return key;
            }
        }

        public string Name
        {
            get { return name; }
        }

        public string Orgnr
        {
            get { return orgnr; }
        }

        /// <summary>
        /// Both branches identify the subsidiary by a "Company" identifier with the key. When
        /// isDefined is set, only that identifier is sent; otherwise the name and orgnr are
        /// included as well.
        /// </summary>
        public WebTime.Bocif.Subsidiary CreateSubsidiary()
        {
            if (isDefined)
            {
                return new WebTime.Bocif.Subsidiary(new WebTime.Bocif.Identifier[] { new WebTime.Bocif.Identifier("Company", key) }, null, null, null, null);
            }
            else
            {
                return new WebTime.Bocif.Subsidiary(new WebTime.Bocif.Identifier[] { new WebTime.Bocif.Identifier("Company", key) }, name, null, null, orgnr);
            }
        }
    }
}
