/*
 * Works the same way as the style selector but returns DataTemplates. The text of the Path
 * property selects a TemplateCase, and a value with no match falls back to one shared blank
 * DataTemplate.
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
    public class EnumTemplateSelector: DataTemplateSelector
    {
        public string Path { get; set; }
        public List<TemplateCase> Cases { get { return cases; } }

        private List<TemplateCase> cases = new List<TemplateCase>();
        private Dictionary<string, DataTemplate> caseIndex;
        private DataTemplate empty = new DataTemplate();

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            #region Create Lookup index if Necissary
            // Built only on the first call, so later edits to Cases are ignored.
            if (caseIndex == null)
                caseIndex = cases.ToDictionary(c => c.Value, c=>c.Template);
            #endregion

            // Get Value 
            string value = item.GetType().GetProperty(Path).GetValue(item, null).ToString();

            DataTemplate template;
            if (caseIndex.TryGetValue(value, out template))
                return template;

            return empty;
        }
    }

    public class TemplateCase
    {
        public string Value { get; set; }
        public DataTemplate Template { get; set; }
    }
}
