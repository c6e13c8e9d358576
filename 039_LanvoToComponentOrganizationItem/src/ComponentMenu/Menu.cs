/*
 * Keeps a flat list of menu entries that callers can add to or clear, and hands out a copy of it
 * for each UI culture with entry names replaced by localized text. During setup the object is
 * published for remoting under the admin URI, and that same URI is registered with the master,
 * which returns the id used in every log call. GetMenu builds a culture's list once, on the first
 * request for that culture, and caches it. Text is looked up through one LocalizedTextCache per
 * text domain, each created on first use from the ILocalizedTextProvider component.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Remoting;
using Zalnebex.LanvoTo.Component;
using Zalnebex.LanvoTo.ComponentBase;
using PRITANEX.Shared.Items;
using PRITANEX.Localization;
using System.Security.Principal;
using System.Threading;

namespace ComponentMenu
{
    internal class Menu : ComponentBase, IMenu, IMenuAdmin, IComponentControl
    {
        /// <summary>
        /// Unlocalized source entries in the order they were added. GetMenu reads this list only
        /// while building a list for a culture it has not cached yet.
        /// </summary>
        private List<MenuEntry> menuList;
        /// <summary>
        /// Localized lists keyed by UI culture name, for example "sv-SE". Once a culture is cached,
        /// later Add or Clear calls do not change that culture's list.
        /// </summary>
        private Dictionary<string, List<MenuEntry>> localizedMenuLists;
        /// <summary>
        /// One text cache per text domain. It is only touched inside the lock on
        /// localizedMenuLists, so it shares that lock's protection.
        /// </summary>
        private Dictionary<string, LocalizedTextCache> textCaches;
        private string uriMenuAdmin = "LanvoTo.zalnebex.se/MenuAdmin";


        public Menu() :
            base("LanvoTo.zalnebex.se/Menu", ComponentBase.Type.Essential, 1000, 1000)
        {
            menuList = new List<MenuEntry>();
            localizedMenuLists = new Dictionary<string, List<MenuEntry>>();
            textCaches = new Dictionary<string, LocalizedTextCache>();
        }

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);

            RemotingServices.Marshal(this, uriMenuAdmin);
            m_id = m_master.registerComponent(this, Environment.MachineName, uriMenuAdmin);
            m_master.log(m_id, new LogObject("Created"));
            m_master.log(m_id, new LogObject("CurrentDirectory: <" + Environment.CurrentDirectory + ">"));
        }

        /// <summary>
        /// Returnerar menyn.
        /// </summary>
        public List<MenuEntry> GetMenu()
        {
            IIdentity user = Thread.CurrentPrincipal.Identity;
            m_master.log(m_id, new LogObject(string.Format("GetMenu(), Authenticated: {0}, Name: {1}, Type: {2}",
                user.IsAuthenticated, user.Name, user.AuthenticationType)));

            string ci = CultureInfo.CurrentUICulture.Name;

            // The check and the Add happen under one lock. Without it, two concurrent first
            // requests for the same culture could both build a list, and the second Dictionary.Add
            // would throw on the duplicate key.
            lock (localizedMenuLists)
            {
                if (!localizedMenuLists.ContainsKey(ci))
                {
                    // Sparar den inlästa menyn på korrekt språk.
                    List<MenuEntry> loc = new List<MenuEntry>();
                    foreach (MenuEntry me in menuList)
                    {
                        // Each entry is cloned so that setting Name below changes the culture's
                        // copy and not the entry held in menuList.
                        MenuEntry tempME = (MenuEntry)me.Clone();

                        // Läser in rätt textsträng för menypunkten
                        if (!string.IsNullOrEmpty(tempME.TextId) && !string.IsNullOrEmpty(tempME.TextDomain))
                        {
                            if (!textCaches.ContainsKey(tempME.TextDomain))
                            {
                                // Add a cache for the textdomain.
                                ILocalizedTextProvider ltp = (ILocalizedTextProvider)m_cm.getComponent(
                                    typeof(ILocalizedTextProvider));
                                textCaches.Add(tempME.TextDomain, new LocalizedTextCache(tempME.TextDomain, ltp));
                            }

                            LocalizedTextCache ptc = textCaches[tempME.TextDomain];
                            String t = ptc.GetText(tempME.TextId);
                            // If no text is found, or the text is empty, the entry keeps the Name
                            // it was added with.
                            if (t != null && t != "")
                            {
                                tempME.Name = t;
                            }
                        }
                        loc.Add(tempME);
                    }

                    localizedMenuLists.Add(ci, loc);
                }
            }

            // Every caller asking for the same culture gets the same list instance, so a change
            // made by one caller is seen by all the others.
            return localizedMenuLists[ci];
        }

        /// <summary>
        /// Lägger till en menypost.
        /// </summary>
        /// <param name="entry"></param>
        public void Add(MenuEntry entry)
        {
            // Only the source list changes. Cultures already cached keep their old entries.
            menuList.Add(entry);
        }

        /// <summary>
        /// Rensar innehållet i menylistan.
        /// </summary>
        public void Clear()
        {
            // Already cached localized lists are left as they are.
            menuList.Clear();
        }
    }
}
