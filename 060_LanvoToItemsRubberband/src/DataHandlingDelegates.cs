/*
 * Declares delegate signatures that read values, iterate results and build defaults from untyped
 * resource objects.
 */
using System.Collections.Generic;

using PRITANEX.Shared.Items;

namespace LanvoTo.Items.Rubberband
{
    public delegate IEnumerable<object> GetIterator(object result);
    /// <summary>
    /// Differs from GetIterator only in also receiving the predicate object alongside the result.
    /// </summary>
    public delegate IEnumerable<object> GetIteratorPredicate(object resourcePredicate, object result);
    public delegate TSValue GetParentValue(object parent, object resource);
    public delegate IEnumerable<object> LocalGetItems(PredicateItem predicate);
    public delegate object NewDefaultValues(object resource);
    public delegate object SetChildValue(object resource);
    public delegate TSValue ToItemIsHidden(object resource);
    public delegate TSValue ToItemName(object resource);
}
