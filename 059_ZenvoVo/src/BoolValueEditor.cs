/*
 * Edits a boolean value with a check box and keeps the control and the TSBool value in step both
 * ways. A click goes through checkBox_CheckStateChanged into the value and then to OnValueChanged.
 * An outside change comes back through OnValueChangedInternal into the check box. The shared event
 * lock lets each direction ignore the control event that it raises itself.
 */
using System;
using System.Windows.Forms;
using PRITANEX.Shared.Items;

namespace ZenvoVo
{
    public class BoolValueEditor : ValueEditor
    {
        CheckBox checkBox;

        protected override Control CreateEditor()
        {
            BoolValueDescription valueDecription = (BoolValueDescription)description;

            checkBox = new CheckBox();
            // Only a nullable value gets the third, indeterminate state, which is how null is
            // shown and how the user enters it.
            checkBox.ThreeState = valueDecription.Nullable;
            checkBox.CheckStateChanged += new EventHandler(checkBox_CheckStateChanged);

            ApplyTooltip(checkBox);

            return checkBox;
        }

        private void checkBox_CheckStateChanged(object sender, EventArgs e)
        {
            eventLock.Take(delegate
            {
                TSBool ret = (TSBool)value;

                if (checkBox.CheckState == CheckState.Indeterminate)
                {
                    ret.IsNull = true;
                }
                else
                {
                    ret.CurrentVal = checkBox.Checked;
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
                    checkBox.CheckState = CheckState.Indeterminate;
                }
                else
                {
                    // Setting CheckState leaves Indeterminate and raises CheckStateChanged; the lock
                    // stops that from writing back into the value.
                    checkBox.CheckState = ((TSBool)value).CurrentVal ? CheckState.Checked : CheckState.Unchecked;
                }
            });
        }
    }
}
