/*
 * Contract for building a menu by adding MenuEntry objects or clearing them.
 */
namespace PRITANEX.Shared.Items
{
    public interface IMenuAdmin
    {
        #region METHODS

        void Add(MenuEntry entry);

        void Clear();

        #endregion
    }
}
