/*
 * Edits an interval date-set item by loading its length, selected week and start into the controls
 * and writing them back on save. The length handler keeps the week selector's maximum equal to the
 * length.
 */
using System;
using System.Windows.Forms;

namespace DateSetEditorTest
{
    public partial class IntervalDateSetPartEditor : DateSetPartEditorControl
    {
        public IntervalDateSetPartEditor()
        {
            InitializeComponent();
        }

        protected override void OnDateSetChanged()
        {
            IntervalDateSetType.IntervalDateSetItem item = (IntervalDateSetType.IntervalDateSetItem)(object)DateSet;
            lengthUpDown.Value = item.Length;
            // This is needed even though the length handler does the same thing, because
            // ValueChanged does not fire when the length is unchanged. For example, loading length
            // 2 leaves the designed maximum of 52. It must also precede the next line, since a
            // Value above Maximum throws.
            selectorUpDown.Maximum = lengthUpDown.Value;
            selectorUpDown.Value = item.Index;
            startDateTimePicker.Value = item.Start;
        }

        protected override void OnSave()
        {
            IntervalDateSetType.IntervalDateSetItem item = (IntervalDateSetType.IntervalDateSetItem)(object)DateSet;
            // Only the date part is stored, so any time of day is dropped.
            item.Start = startDateTimePicker.Value.Date;
            item.Length = (int)lengthUpDown.Value;
            item.Index = (int)selectorUpDown.Value;
        }

        public override int ActualHeight
        {
            get
            {
                return 75;
            }
        }

        public override string Description
        {
            get
            {
                return SR.GetText("Text_EditWeekInterval", new object[0]);
            }
        }

        private void lengthUpDown_ValueChanged(object sender, EventArgs e)
        {
            // For example, lowering the length from 5 to 3 caps the selector at 3.
            selectorUpDown.Maximum = lengthUpDown.Value;
        }
    }
}
