/*
 * Declares delegate signatures that build object arrays from resources, deserialize a string
 * through a SimpleClientEditor, or produce a byte array from items.
 */
using System.Collections.Generic;

using Zalnebex.LanvoTo.Component;

using PRITANEX.Shared.Items;

namespace LanvoTo.Items.Rubberband
{
    public delegate object[] ServiceParametersAdd(object resource);
    public delegate object[] ServiceParametersDelete(object resource);
    public delegate object[] ServiceParametersGet(object resourcePredicate);
    public delegate object[] ServiceParametersPrint(object resourcePredicate);
    /// <summary>
    /// The only object-array builder here that also receives an Item alongside the resource.
    /// </summary>
    public delegate object[] ServiceParametersUpdate(Item item, object resource);
    public delegate object TryUpgradeDeserialize(SimpleClientEditor editor, string s);
    public delegate byte[] ItemToPdf(IComponentManager componentManager, ItemDescription itemDescription, List<Item> items);
}
