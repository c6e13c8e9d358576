using System.Windows.Controls;

namespace LanvoTo.Client.Advanced
{
    /// <summary>
    /// A list of a model's properties (name and value rows) in the detail views.
    /// </summary>
    public class PropertyList : ItemsControl
    {
    }
}
