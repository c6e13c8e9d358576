/*
 * Picks a Style for each item by reading the property named by Path through reflection, turning
 * its value into text and looking that text up among the StyleCase Values declared as XAML
 * content. A value with no matching case gets null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Linq.Expressions;
using System.Linq;
using System.Windows.Shapes;

namespace LanvoTo.WebTime.ViewModels.Project
{
    [ContentProperty("Cases")]
    public class EnumStyleSelector : StyleSelector
    {
        public string Path { get; set; }
        public List<StyleCase> Cases { get { return cases; } }

        private List<StyleCase> cases = new List<StyleCase>();
        private Dictionary<string, Style> caseIndex;
        private Style empty = new Style();

        public override Style SelectStyle(object item, DependencyObject container)
        {
            #region Create Lookup index if Necissary
            // The index is built once, on the first selection, so Cases added afterwards are never
            // seen, and two cases with the same Value make ToDictionary throw.
            if (caseIndex == null)
                caseIndex = cases.ToDictionary(c => c.Value, c => c.Style);
            #endregion

            // Get Value 
            string value = item.GetType().GetProperty(Path).GetValue(item, null).ToString();

            Style style;
            if (caseIndex.TryGetValue(value, out style))
                return style;

            return null;
        }
    }

    public class StyleCase
    {
        public string Value { get; set; }
        public Style Style { get; set; }
    }
}
