/*
 * Declares delegate signatures mapping a resource object or Item to a string, child objects or a
 * TSValue.
 */
using System.Collections.Generic;

using PRITANEX.Shared.Items;

namespace LanvoTo.Items.Rubberband
{
    public delegate string CustomAction(string actionCmdKey, object resource);
    public delegate IEnumerable<object> GetChildValues(object resource);
    public delegate TSValue GetIdentity(Item item);
    public delegate TSValue GetIdentityFromResource(object resource);
}
