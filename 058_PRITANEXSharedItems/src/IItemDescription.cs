/*
 * Contract for getting an ItemDescription through a single method.
 */
namespace PRITANEX.Shared.Items
{
    public interface IItemDescription
    {
        #region METHODS

        ItemDescription GetItemDescription();

        #endregion
    }
}
