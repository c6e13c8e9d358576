/*
 * Zero is LockedByAttest, so an unset value of this enum reads as locked.
 */
using System.Web.UI.WebControls;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    public enum DefaultValueLockedByAttest
    {
        LockedByAttest = 0,
        NotLockedByAttest = 1
    }
}
