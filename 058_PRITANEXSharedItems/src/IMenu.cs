/*
 * Read-only contract that returns the menu as a list of MenuEntry objects.
 */
using System.Collections.Generic;

namespace PRITANEX.Shared.Items
{
    public interface IMenu
    {
        #region READ

        List<MenuEntry> GetMenu();

        #endregion
    }
}
