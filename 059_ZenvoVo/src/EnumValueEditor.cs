/*
 * Edits an enumerated value with a drop-down list of the description's allowed values. The
 * selected text goes into the value and the value's text goes back into the selection, with the
 * event lock stopping each direction from echoing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    public class EnumValueEditor : ValueEditor
    {
        ComboBox comboBox;

        protected override Control CreateEditor()
        {
            comboBox = new ComboBox();
            comboBox.Height = 24;
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // For a nullable value a placeholder entry comes first and stands for null, so index 0
            // then means null rather than the first real value.
            if (description.Nullable)
            {
                comboBox.Items.Add(LocalizedStrings.OptionNotSelected);
            }

            comboBox.Items.AddRange(((EnumValueDescription)description).Values.ToArray());
            // Set before the handler is attached, so this first selection writes nothing into the
            // value.
            comboBox.SelectedIndex = 0;

            comboBox.SelectedIndexChanged += new EventHandler(comboBox_SelectedIndexChanged);

            return comboBox;
        }

        void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            eventLock.Take(delegate
            {
                // Null is chosen by matching the item text against the placeholder text; any other
                // text is parsed into the value by SetCurrentValue.
                if ((string)comboBox.SelectedItem == LocalizedStrings.OptionNotSelected)
                {
                    value.IsNull = true;
                }
                else
                {
                    value.SetCurrentValue((string)comboBox.SelectedItem);
                }

                OnValueChanged();
            });
        }

        protected override void OnValueChangedInternal()
        {
            eventLock.Take(delegate
            {
                if (value.IsNull)
                {
                    comboBox.SelectedItem = LocalizedStrings.OptionNotSelected;
                }
                else
                {
                    comboBox.SelectedItem = value.ToString();
                }
            });
        }
    }
}
