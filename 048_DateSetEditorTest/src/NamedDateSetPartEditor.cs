/*
 * Edits a named date-set item by choosing its set name from a drop-down list filled with the names
 * given to the constructor. Loading selects the item's current name, and saving writes the chosen
 * name back.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DateSetEditorTest
{
    public partial class NamedDateSetPartEditor : DateSetPartEditorControl
    {
        public NamedDateSetPartEditor(string[] namedSets)
        {
            InitializeComponent();
            namedSetComboBox.Items.AddRange(namedSets);
        }

        protected override void OnDateSetChanged()
        {
            NamedDateSetType.NamedDateSetItem item = (NamedDateSetType.NamedDateSetItem)(object)DateSet;
            namedSetComboBox.SelectedItem = item.SetName;
        }

        protected override void OnSave()
        {
            NamedDateSetType.NamedDateSetItem item = (NamedDateSetType.NamedDateSetItem)(object)DateSet;
            // When nothing is selected, SelectedItem is null, so the item keeps its previous name.
            if (namedSetComboBox.SelectedItem is string)
            {
                item.SetName = (string)namedSetComboBox.SelectedItem;
            }
        }

        public override string Description
        {
            get
            {
                return SR.GetText("Text_SelectNamedPeriod", new object[0]);
            }
        }

        public override int ActualHeight
        {
            get
            {
                // This matches the 44-pixel height set in the designer.
                return 44;
            }
        }
    }
}
