/*
 * Adds no members; its internal constructor just hands collection and item to the base.
 */
using PRITANEX.Shared.Items;

namespace ZenvoVo
{
	public class InlineItemContainer : ItemContainer
	{
		internal InlineItemContainer(ItemContainerCollection sourceCollection, Item item)
			: base(sourceCollection, item)
		{
		}
	}
}
