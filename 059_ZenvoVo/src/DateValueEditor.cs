/*
 * Edits a date value with a date picker bounded by the description's minimum and maximum. Picker
 * changes go into the TSDate value, and value changes go back into the picker, under the shared
 * event lock.
 */
using System;
using System.Windows.Forms;
using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    public class DateValueEditor : ValueEditor
    {
        DateTimePicker picker;

        protected override Control CreateEditor()
        {
            DateValueDescription valueDescription = (DateValueDescription)description;

            picker = new DateTimePicker();
            // Shows today until a value is pushed in through OnValueChangedInternal.
            picker.Value = DateTime.Now.Date;
            picker.MinDate = valueDescription.MinValue.CurrentVal;
            picker.MaxDate = valueDescription.MaxValue.CurrentVal;

            picker.ValueChanged += new EventHandler(picker_ValueChanged);

            ApplyTooltip(picker);

            return picker;
        }

        private void picker_ValueChanged(object sender, EventArgs e)
        {
            eventLock.Take(delegate
            {
                ((TSDate)value).CurrentVal = picker.Value;
                OnValueChanged();
            });
        }

        protected override void OnValueChangedInternal()
        {
            eventLock.Take(delegate
            {
                if (value.IsNull)
                {
                    // The picker has no empty state, so a null value is shown as the minimum date.
                    picker.Value = picker.MinDate;
                }
                else
                {
                    picker.Value = ((TSDate)value).CurrentVal;
                }
            });
        }
    }
}
