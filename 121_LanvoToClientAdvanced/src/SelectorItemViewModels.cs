using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using PRITANEX.Shared.Items;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// The Settings workspace: the server's menu (039) of settings, each entry opened in 059's
    /// item editor through ItemServices' address resolver.
    /// </summary>
    public class SettingsViewModel : ViewModel
    {
        private List<MenuEntry> entries;

        public SettingsViewModel(ViewModel parent)
            : base(parent)
        {
        }

        public string Name
        {
            get { return Localization.GetString("Text-Settings"); }
        }

        /// <summary>
        /// The menu entries, read from the server the first time.
        /// </summary>
        public List<MenuEntry> Entries
        {
            get { return entries ?? (entries = ItemServices.Menu.GetMenu() ?? new List<MenuEntry>()); }
        }
    }

    /// <summary>
    /// The Item workspace: 059's item editor over the item at an address the resolver serves.
    /// </summary>
    public class ItemViewModel : ViewModel
    {
        public ItemViewModel(ViewModel parent)
            : base(parent)
        {
        }

        public string Name
        {
            get { return Localization.GetString("Text-Items"); }
        }

        /// <summary>
        /// The remote object of the given type at the relative address.
        /// </summary>
        public T GetItem<T>(string relativeUri)
        {
            return (T)ItemServices.AddressResolver.GetObject(typeof(T), relativeUri);
        }
    }
}
