/*
 * Edits a weekday date set item with a weekday drop-down and a TimeOfDay control for the start and
 * duration. The constructor fills the drop-down only after InitializeComponent has created it.
 * OnDateSetChanged loads the item's weekday index and times into the controls, and OnSave writes
 * them back onto the same item.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


namespace DateSetEditorTest
{
    public class WeekdayDateSetPartEditor : DateSetPartEditorControl
    {
        IContainer components = null;

        ComboBox dayComboBox;
        TimeOfDay timeOfDay;

        public WeekdayDateSetPartEditor()
        {
            InitializeComponent();
            dayComboBox.Items.AddRange(WeekdayDateSetType.Weekdays);
        }

        protected override void OnDateSetChanged()
        {
            WeekdayDateSetType.WeekdayDateSetItem item = (WeekdayDateSetType.WeekdayDateSetItem)this.DateSet;
            // The weekday is used directly as the list index, so it must be -1 or a valid index
            // into Weekdays, or setting SelectedIndex throws ArgumentOutOfRangeException.
            dayComboBox.SelectedIndex = item.Weekday;
            timeOfDay.SetInitial(item.Start, item.Duration);
        }

        protected override void OnSave()
        {
            WeekdayDateSetType.WeekdayDateSetItem item = (WeekdayDateSetType.WeekdayDateSetItem)this.DateSet;
            // Stores -1 when no day is selected.
            item.Weekday = dayComboBox.SelectedIndex;
            item.Start = timeOfDay.Start;
            item.Duration = timeOfDay.Duration;
        }

        public override int ActualHeight
        {
            get
            {
                // The TimeOfDay control starts at y 27 and is 25 high, so it ends at 52, which
                // fits within the 55-pixel height set in InitializeComponent.
                return 55;
            }
        }

        public override string Description
        {
            get { return SR.GetText("Text_SelectDayOfWeek"); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dayComboBox = new System.Windows.Forms.ComboBox();
            this.timeOfDay = new TimeOfDay();
            this.SuspendLayout();
            // 
            // dayComboBox
            // 
            this.dayComboBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.dayComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dayComboBox.FormattingEnabled = true;
            this.dayComboBox.Location = new System.Drawing.Point(3, 3);
            this.dayComboBox.Name = "dayComboBox";
            this.dayComboBox.Size = new System.Drawing.Size(232, 21);
            this.dayComboBox.TabIndex = 0;
            // 
            // timeOfDay
            // 
            this.timeOfDay.Location = new System.Drawing.Point(0, 27);
            this.timeOfDay.Name = "timeOfDay";
            this.timeOfDay.Size = new System.Drawing.Size(238, 25);
            this.timeOfDay.TabIndex = 1;
            // 
            // WeekdayDateSetPartEditor
            // 
            this.Controls.Add(this.timeOfDay);
            this.Controls.Add(this.dayComboBox);
            this.Name = "WeekdayDateSetPartEditor";
            this.Size = new System.Drawing.Size(240, 55);
            this.ResumeLayout(false);
        }
    }
}
